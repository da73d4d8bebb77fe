/// <summary>
/// Where a purchase was started from (logged in the IAP.Conversion event name).
/// </summary>
public enum PurchaseType {
	Bank,
}
