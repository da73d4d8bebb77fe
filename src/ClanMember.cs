using UnityEngine;
using System.Collections.Generic;
using System;
/// <summary>
/// Server-side team member data; both comparisons order by net worth, highest first.
/// </summary>
public class ClanMember : IComparer<ClanMember>, IComparable<ClanMember> 
{
	public string playerID;
	public string playerName;
	public double netWorth;
	public float score;
	public int rank;
	public int techCards;
	public int weeklyMiningCount;
	public int cumulativeMiningCount;
	public ClanRole clanRole;
	public string countryCode;		// this is the country code of users
	public DateTime lastInfoUpdatedTimestamp;// We need a time stamp to know when did my clan request for update of player info (networth and tech card count) on clan member
	public bool canPlayOnFirstDay = true;
	public int fundraisingContribution;
	public int fundraisingCost;
	public bool max_prestiged;
	
	public ClanMember ()
	{
		this.lastInfoUpdatedTimestamp = System.DateTime.MinValue;
	}
	
	/// <summary>
	/// Builds a member from a server reply; fields not read here keep their defaults.
	/// </summary>
	public ClanMember(ServerResponse data)
	{
		playerID = data.GetString("playerID");
		playerName = data.GetString("playerName");
		netWorth = data.GetDouble("netWorth");
		techCards = data.GetInt("techCards");
		clanRole = (ClanRole)data.GetInt("clanRole");
		score = (float)data.GetFloat("score");
		max_prestiged = data.GetBool("max_prestiged", false);
	}
	
	public int Compare(ClanMember left, ClanMember right) 
	{
		return right.netWorth.CompareTo(left.netWorth);
	}
	
	public int CompareTo(ClanMember other)
	{
		return other.netWorth.CompareTo(netWorth);
	}
}
