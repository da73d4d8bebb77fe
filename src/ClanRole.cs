/// <summary>
/// Rank inside a clan. Names are the role strings the server sends; the number is the clanRole int.
/// </summary>
public enum ClanRole {
	Member = 0,
	CoLeader = 1,
	Leader = 2,
}
