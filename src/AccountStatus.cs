/// <summary>
/// State of the player's email account: none, created and waiting for the e-mail's link, or verified.
/// </summary>
public enum AccountStatus {
	None,
	Unverified,
	Verified,
}
