/*
 * Holds the player's own clan, a cache of other clans' info, cached forum messages and the clan
 * profit bonus, and saves and restores them with the global save. GetClanInfo answers from
 * cachedClans while an entry is fresh and otherwise asks the server, whose reply
 * GetClanInfo_ServerResponse caches and passes on. SetClanBonus feeds clan bonus changes into
 * BonusModel and announces them through ClanBonusChangedDelegate; it runs on load and again when
 * the game reports it has loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

public class ClanModel : Singleton<ClanModel>, ISavableGlobal
{
	private Dictionary<string, Clan> cachedClans = new Dictionary<string, Clan>();
	public Action<double, double> ClanBonusChangedDelegate;

	public ObscuredDouble clanBonus { get; private set; }

	public Clan clan { get; set; }

	/// <summary>
	/// Looks up the local player among the clan's members by the account support code; null when
	/// there is no clan.
	/// </summary>
	public ClanMember player
	{
		get
		{
			if (clan != null)
			{
				return clan.ClanMembers[Singleton<AccountModel>.instance.supportCode];
			}
			return null;
		}
	}

	public long lastMessageId { get; private set; }

	public DateTime lastRumorSharedTime { get; set; }
	public DateTime lastViewMessageBoard { get; set; }


	private List<ForumMessage> cachedMessages;
	private List<Clan> clanLeaderboard;
	public DateTime lastLeaderboardTimestamp { get; private set; }

	private static Dictionary<int, int> allFundraisingLevelInfo;

	public bool hasShownSalePanel;

	private double oldAmount;

	public void Awake()
	{
		cachedMessages = new List<ForumMessage>();
		clanLeaderboard = new List<Clan>();
		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
    }

	public void OnDestroy()
	{
		//do nothing
	}

	public void GameLoadedHandler(bool isNewGame, bool isNewWorld)
	{
		// If LoadSaveDictGlobal has already applied the same bonus, this passes a factor of 1 to
		// BonusModel and only raises ClanBonusChangedDelegate again.
		Singleton<ClanModel>.instance.SetClanBonus((double)Singleton<ClanModel>.instance.clanBonus);
	}

	public SaveDict GetSaveDictGlobal()
	{
		SaveDict saveDict = new SaveDict();
		if (clan != null)
		{
			saveDict.Add("clan", clan);
			// Members are saved under their own key and put back with SetMembers on load.
			saveDict.Add("clanMembers", clan.ClanMembers);
		}
		saveDict.Add("cachedMessages", cachedMessages);
		saveDict.Add("lastMessageId", lastMessageId);
		saveDict.Add("lastRumorSharedTime", lastRumorSharedTime);
		saveDict.Add("lastViewMessageBoard", lastViewMessageBoard);
		saveDict.Add("hasShownSalePanel", hasShownSalePanel);
		saveDict.Add("clanBonus",clanBonus);
		return saveDict;
	}

	public void LoadSaveDictGlobal(SaveDict saveDict)
	{
		clan = saveDict.GetValueOrDefault<Clan>("clan", null);
		if (clan != null)
		{
			clan.SetMembers(saveDict.GetValueOrDefault<Dictionary<string, ClanMember>>("clanMembers", null));
		}
		cachedMessages = saveDict.GetValueOrDefault<List<ForumMessage>>("cachedMessages", null);
		if (cachedMessages == null)
		{
			cachedMessages = new List<ForumMessage>();
		}
		lastMessageId = saveDict.GetValueOrDefault<long>("lastMessageId", 0);
		lastRumorSharedTime = saveDict.GetValueOrDefault<DateTime>("lastRumorSharedTime", default(DateTime));
		lastViewMessageBoard = saveDict.GetValueOrDefault<DateTime>("lastViewMessageBoard", default(DateTime));
		hasShownSalePanel = saveDict.GetValueOrDefault<bool>("hasShownSalePanel", false);
		clanBonus = saveDict.GetValueOrDefault<ObscuredDouble>("clanBonus", default(ObscuredDouble));
		SetClanBonus((double)clanBonus);
	}

	public void ClearCache()
	{
		cachedMessages.Clear();
		lastMessageId = 0;
	}

	public void SetClan(Clan clan)
	{
		this.clan = clan;
	}

	public void GetClanInfo(string clanID, Action<Clan> completionCallback, bool force = false)
	{
		bool retryServer = false;
		if (!cachedClans.ContainsKey(clanID) || force)
		{
			retryServer = true;
		}
		else
		{
			Clan cachedClan = cachedClans[clanID];
			// A cached entry younger than GHConst.MAX_CLANINFO_REFRESH_TIME calls the callback
			// synchronously; otherwise the answer arrives later from the server.
			if (DateTime.UtcNow - cachedClan.LastInfoUpdatedTimestamp > GHConst.MAX_CLANINFO_REFRESH_TIME)
			{
				retryServer = true;
			}
			else
			{
				if (GameModel.isTestMode)
					Debug.Log("Returning cached clan info: " + cachedClan.ClanID);
				completionCallback(cachedClan);
			}
		}
		// The callback travels with the request and comes back as the response's Sender.
		if (retryServer)
			ServerAPI.ClanInfo(clanID, GetClanInfo_ServerResponse, completionCallback);
	}
	private void GetClanInfo_ServerResponse(ServerResponse serverResponse)
	{
		Action<Clan> userCallback = (Action<Clan>)serverResponse.Sender;
		if (serverResponse.IsSuccess)
		{
			Clan clan = new Clan(serverResponse);
			clan.LastInfoUpdatedTimestamp = DateTime.UtcNow;
			// Stored by the ClanID read from the response, replacing any older entry.
			cachedClans[clan.ClanID] = clan;
			userCallback(clan);
		}
		//userCallback will execute callback function in GetClanInfo and pass clan object created
		else
        {
			//clan was not found in server code (400), or the request failed
			userCallback(null);
        }
	}
	public int CleanCachedMessages()
	{
		int numRemoved = 0;
		for (int i = cachedMessages.Count - 1; i >= 0; i--)
		{
			ForumMessage message = cachedMessages[i];
			// Whole calendar dates are compared, so a rumor from 23:59 yesterday is removed at
			// 00:01 today; the loop runs backwards so RemoveAt does not shift unvisited entries.
			TimeSpan timeDifference = (GHTime.GetCurrentTimeUTC().Date - message.timeStamp.Date);
			if (message.type == ForumMessageType.Rumor && timeDifference.Days > 0)
			{
				cachedMessages.RemoveAt(i);
				numRemoved++;
			}
		}
		return numRemoved;
	}
	public List<ForumMessage> GetForumMessages()
	{
		// A copy is returned, so adding or removing on it leaves the cache as it is.
		List<ForumMessage> forumMessages = new List<ForumMessage>(cachedMessages);
		return forumMessages;
	}
	public List<Clan> GetClanLeaderboard()
	{
		List<Clan> clans = new List<Clan>(clanLeaderboard);
		return clans;
	}
	public void AppendMessages(List<ForumMessage> newMessages, long lastMessageId)
	{
		if (newMessages != null && newMessages.Count > 0)
		{
			cachedMessages.AddRange(newMessages);
			cachedMessages.Sort();
			// Keeps at most 200 messages by dropping the first ones in sort order: 190 cached plus
			// 25 new gives 215, so 15 are removed.
			int overflowCount = cachedMessages.Count - 200;
			if (overflowCount > 0)
				cachedMessages.RemoveRange(0, overflowCount);
		}
		// lastMessageId is updated even when no messages arrived.
		this.lastMessageId = lastMessageId;
	}
	public void UpdatePlayerRole(ClanRole newRole)
	{
		ClanMember player = this.player;
		if (player != null)
		{
			player.clanRole = newRole;
			clan.SetMember(player);
		}
	}

	public int GetBarsFromTaps(int iClicks)
	{
		// Score is truncated to an int first: 3 clicks with a score of 12.7 give 36.
		return iClicks * (int)clan.Score;
	}
	public void SetClanBonus(double newClanBonus)
    {
		this.clanBonus = newClanBonus;
		// BonusModel gets the ratio of the new to the old (1 + bonus) factor: going from 0.1 to
		// 0.2 it gets 1.2 / 1.1 ≈ 1.091; oldAmount starts at 0, so the first call passes 1 +
		// bonus.
		Singleton<BonusModel>.instance.ModifyBonus(BonusType.AllProfit, (1 + (double)this.clanBonus) / (1 + oldAmount));
		double previousAmount = oldAmount;
		oldAmount = (double)clanBonus;
		if (ClanBonusChangedDelegate != null)
        {
			ClanBonusChangedDelegate(previousAmount, (double)this.clanBonus);
        }
    }
}
