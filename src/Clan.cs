using System;
using System.Collections.Generic;

/// <summary>
/// A clan as the server describes it, plus its members and its fundraising of the day. A clan with
/// no country code is global (open to every country); one with a code is its country's only.
/// </summary>
/// <remarks>
/// The save keeps the clan's properties and fields; the members are not saved with it (ClanModel
/// saves them under their own key and hands them back through SetMembers).
/// </remarks>
public class Clan
{
	public string ClanID { get; set; }
	public string Name { get; set; }
	public string Description { get; set; }
	public string CountryCode { get; set; }
	public float Score { get; set; }
	public int Rank { get; set; }
	public int RequiredNetWorthExponents { get; set; }
	public bool IsPrivateClan { get; set; }
	/// <summary>
	/// The password a private clan asks of those who join; empty or null for a public clan.
	/// </summary>
	public string JoinCode { get; set; }
	public int MemberCount { get; set; }
	public DateTime LastInfoUpdatedTimestamp { get; set; }
	public DateTime LastMemberListUpdatedTimestamp { get; set; }

	public bool IsGlobalClan
	{
		get { return string.IsNullOrEmpty(CountryCode); }
	}

	/// <summary>
	/// Keyed by player ID. Null until the member list is fetched (or a member is set).
	/// </summary>
	public Dictionary<string, ClanMember> ClanMembers
	{
		get { return clanMembers; }
	}

	// Fundraising of the day, from the fundraising reply.
	public int fundraisingLevel;
	public int fundraisingTotalContributions;
	public int fundraisingRequiredAmount;
	public double fundraisingNextBonus;
	public bool leveledUpToday;

	private Dictionary<string, ClanMember> clanMembers;

	public Clan()
	{
		LastInfoUpdatedTimestamp = DateTime.MinValue;
		LastMemberListUpdatedTimestamp = DateTime.MinValue;
	}

	/// <summary>
	/// Builds a clan from a clan info reply or from one entry of the clan list. The reply carries
	/// no members.
	/// </summary>
	public Clan(ServerResponse data) : this()
	{
		ClanID = data.GetString("clan_code");
		Name = data.GetString("name");
		Description = data.GetString("description");
		CountryCode = data.GetString("country_code");
		Score = data.GetFloat("score");
		Rank = data.GetInt("rank");
		RequiredNetWorthExponents = data.GetInt("min_networth_exponent");
		IsPrivateClan = data.GetBool("private");
		JoinCode = data.GetString("password");
		MemberCount = data.GetInt("members_count");
	}

	/// <summary>
	/// Adds the member, or replaces the one with the same player ID.
	/// </summary>
	public void SetMember(ClanMember member)
	{
		if (clanMembers == null)
		{
			clanMembers = new Dictionary<string, ClanMember>();
		}
		clanMembers[member.playerID] = member;
	}

	/// <summary>
	/// Replaces all members; null leaves them to be fetched.
	/// </summary>
	public void SetMembers(Dictionary<string, ClanMember> members)
	{
		clanMembers = members;
	}

	/// <summary>
	/// Sets how many gold bars the member gave today; a player who is not a member is ignored.
	/// </summary>
	public void SetContributor(string playerID, int contribution)
	{
		ClanMember member;
		if (clanMembers.TryGetValue(playerID, out member))
		{
			member.fundraisingContribution = contribution;
		}
	}
}
