/// <summary>
/// Anti-cheat state of the account: Clean until the server reports cheating.
/// </summary>
public enum CheaterState {
	Clean = 0,
	Caught = 1,
}
