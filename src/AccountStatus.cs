/// <summary>
/// State of the player's email account.
/// </summary>
public enum AccountStatus {
	None,
}
