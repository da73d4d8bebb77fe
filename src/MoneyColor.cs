/// <summary>
/// Tint of the money effects: none, the usual one, or the one shown while a skill runs.
/// </summary>
public enum MoneyColor {
	None = 0,
	Normal,
	Special,
}
