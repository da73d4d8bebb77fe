/// <summary>
/// Where diamonds were earned or spent: on this device only, through the server, as a net worth
/// title reward or as an achievement reward.
/// </summary>
public enum DiamondTransactionType {
	Local,
	Server,
	Networth,
	Achievement,
}
