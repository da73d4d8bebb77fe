/*
 * Connects the game's clan screens to the server. Each request goes through ServerAPI, and each
 * reply is applied to the ClanModel singleton. Most calls pass a handler plus a context object
 * that comes back as the response's Sender, which can be a callback or a Clan; others use an
 * inline delegate that holds the caller's callback. Create and join keep their callbacks in shared
 * fields, so a newer request replaces the callback an earlier reply will use. Many handlers treat
 * error code "409" by calling ClearClanFully with the kicked alert. That method resets the clan
 * model, caches, bonus and forum UI together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClanController : Singleton<ClanController>
{
	/// <summary>
	/// Called at the end of every ReceivedNewMessagesHandler run, whether or not the request
	/// succeeded, with the number of new messages (0 on failure).
	/// </summary>
	public Action<int> newMessagesReceivedDelegate = null;

	public Action leaderboardUpdatedDelegate = null;

	/// <summary>
	/// Cleared at the start of each CreateClan and set only after diamonds are spent, so a failed
	/// spend leaves it null and no reply ever arrives to call it.
	/// </summary>
	private Action<bool> createClanCompletionCallback = null;

	/// <summary>
	/// Overwritten by every JoinClan; if two joins overlap, both replies call the most recent
	/// callback.
	/// </summary>
	private Action<bool> joinClanCompletionCallback = null;

	/// <summary>
	/// A half-open UTC window: true from clanSaleStartTime inclusive up to clanSaleEndTime
	/// exclusive, so at exactly the end time the normal price applies again.
	/// </summary>
	public bool clanSaleActive
	{
		get
		{
			return GHTime.currentTimeUTC >= ServerVarsModel.clanSaleStartTime && GHTime.currentTimeUTC < ServerVarsModel.clanSaleEndTime;
		}
	}

	/// <summary>
	/// Passes the lookup straight to ClanModel.GetClanInfo along with the caller's callback.
	/// </summary>
	public void SearchClan(string clanID, Action<Clan> completionCallback)
	{
		Singleton<ClanModel>.instance.GetClanInfo(clanID, completionCallback);
	}

	/// <summary>
	/// The callback is handed over as context and recovered from Sender in
	/// GetJoinableClans_ServerResponse.
	/// </summary>
	public void GetJoinableClans(Action<List<Clan>> completionCallback)
	{
		ServerAPI.ClanList(GetJoinableClans_ServerResponse, completionCallback);
	}

	public void GetJoinableClans_ServerResponse(ServerResponse serverReponse)
	{
		Action<List<Clan>> action = serverReponse.Sender as Action<List<Clan>>;
		List<Clan> list = new List<Clan>();
		// Each entry under "clans" becomes one Clan. An empty server list still reaches the
		// callback as an empty List.
		foreach (ServerResponse serverResponseList in serverReponse.GetServerResponseList("clans"))
		{
			list.Add(new Clan(serverResponseList));
		}
		// Invoked without a null check, so callers of GetJoinableClans must supply a callback.
		action(list);
	}

	public void CreateClan(string name, string description, bool localClan, bool privateClan, int requiredNetWorthExponents, Action<bool> completionCallback)
	{
		// Resetting first means a callback left over from an earlier creation cannot fire for this
		// one.
		createClanCompletionCallback = null;
		// This check only logs. The price selection and purchase below still run.
		if (Singleton<ClanModel>.instance.clan != null)
		{
			Debug.LogError("Player already has a clan, can't create one until quit current clan!");
		}
		// Price choice: when clanSaleActive is true the sale price replaces createClanCost,
		// otherwise the normal cost stands.
		int amount = ServerVarsModel.createClanCost;
		if (Singleton<ClanController>.instance.clanSaleActive)
		{
			amount = ServerVarsModel.createClanSaleCost;
		}
		// Diamonds are deducted locally before the request. If the check fails, nothing is stored
		// or sent and completionCallback is never called.
		if (Singleton<IAPModel>.instance.CheckEnoughDiamondThenSpend(amount, DiamondTransactionType.Server, "Create Clan"))
		{
			createClanCompletionCallback = completionCallback;
			// The clan is built locally from the requested settings and travels as Sender. The
			// reply then fills in the server-issued ID and join code.
			Clan clan = new Clan();
			clan.Name = name;
			clan.Description = description;
			clan.IsPrivateClan = privateClan;
			clan.RequiredNetWorthExponents = requiredNetWorthExponents;
			ServerAPI.ClanBuy(name, description, requiredNetWorthExponents, localClan, privateClan, CreateClan_ServerResponse, clan);
		}
	}

	public void CreateClan_ServerResponse(ServerResponse serverResponse)
	{
		if (serverResponse.IsSuccess)
		{
			// The server's total of server-side diamond spending replaces the client's record.
			int @int = serverResponse.GetInt("diamond_spent_server");
			Singleton<IAPModel>.instance.SetDiamondSpentServer(@int);
			// The server's diamond count is read as an int and compared with the client's. Any
			// mismatch forces a full SyncPlayer, and the error is logged only in test mode.
			float @float = serverResponse.GetInt("diamonds");
			if (@float != Singleton<IAPModel>.instance.diamonds)
			{
				if (GameModel.isTestMode)
				{
					Debug.LogError("server diamond" + @float + " does not match with client diamond:" + Singleton<IAPModel>.instance.diamonds);
				}
				Singleton<AccountModel>.instance.SyncPlayer();
			}
			// Sender is the Clan object created in CreateClan.
			Clan clan = (Clan)serverResponse.Sender;
			clan.ClanID = serverResponse.GetString("clan_code");
			clan.JoinCode = serverResponse.GetString("clan_password");
			// The creator becomes the clan's member with the Leader role. Net worth and tech card
			// count are copied from the local player models.
			ClanMember clanMember = new ClanMember();
			clanMember.playerID = Singleton<AccountModel>.instance.supportCode;
			clanMember.playerName = Singleton<AccountModel>.instance.displayName;
			clanMember.netWorth = Singleton<PlayerModel>.instance.netWorth;
			clanMember.techCards = Singleton<TechModel>.instance.techCardReceivedCount;
			clanMember.clanRole = ClanRole.Leader;
			clan.SetMember(clanMember);
			// The new clan's score starts at the player's highest net-worth exponent from
			// achievements.
			clan.Score = Singleton<AchievementModel>.instance.GetMaxNetworthExponent();
			// Only after all fields are set does the clan become the current one in ClanModel.
			Singleton<ClanModel>.instance.SetClan(clan);
			if (createClanCompletionCallback != null)
			{
				createClanCompletionCallback(obj: true);
			}
		}
		else
		{
			// On failure the clan's price is refunded and the player
			// is then re-synced from the server.
			Singleton<IAPModel>.instance.RefundDiamondSpentServer(clanSaleActive ? ServerVarsModel.createClanSaleCost : ServerVarsModel.createClanCost);
			Singleton<AccountModel>.instance.SyncPlayer();
			// The null/empty check guards Equals. Code "406" means the name is already taken and
			// shows a localized alert; other codes show no alert here.
			if (!string.IsNullOrEmpty(serverResponse.ErrorCode) && serverResponse.ErrorCode.Equals("406"))
			{
				Singleton<PanelModel>.instance.CreateAlertPanel(LocalizationModel.GetLocalizedString("CLAN_ERROR_UNIQUE_NAME"));
			}
			if (createClanCompletionCallback != null)
			{
				createClanCompletionCallback(obj: false);
			}
		}
	}

	public void JoinClan(Clan clan, string joinCode, Action<bool> completionCallback)
	{
		// Stored in the shared field, so JoinClan_ServerResponse reports to whichever callback was
		// set last.
		joinClanCompletionCallback = completionCallback;
		// The Clan passed in rides along as context and becomes the current clan if the join
		// succeeds.
		ServerAPI.ClanJoin(clan.ClanID, joinCode, JoinClan_ServerResponse, clan);
	}

	public void JoinClan_ServerResponse(ServerResponse serverResponse)
	{
		if (serverResponse.IsSuccess)
		{
			// The caller's Clan object is stored as-is; no clan fields are read from the join
			// response.
			Clan clan = (Clan)serverResponse.Sender;
			Singleton<ClanModel>.instance.SetClan(clan);
		}
		else
		{
			// The alert text is the base message plus a reason. For "403" it becomes base + " " +
			// wrong-password text, for "405" base + " " + clan-full text, and other codes show the
			// base text alone.
			string text = LocalizationModel.GetLocalizedString("CLAN_JOIN_FAIL");
			if (serverResponse.ErrorCode == "403")
			{
				text = text + " " + LocalizationModel.GetLocalizedString("CLAN_JOIN_FAIL_WRONG_PASSWORD");
			}
			else if (serverResponse.ErrorCode == "405")
			{
				text = text + " " + LocalizationModel.GetLocalizedString("CLAN_JOIN_FAIL_CLAN_FULL");
			}
			Singleton<PanelModel>.instance.CreateAlertPanel(text);
		}
		// Runs after the model update or alert on both paths, passing IsSuccess.
		if (joinClanCompletionCallback != null)
		{
			joinClanCompletionCallback(serverResponse.IsSuccess);
		}
	}

	public void LeaveClan(Action<bool> completionCallback)
	{
		// Returning here means completionCallback is never invoked when the player has no clan.
		if (Singleton<ClanModel>.instance.clan == null)
		{
			Debug.LogError("Player is not in a clan!");
			return;
		}
		ServerAPI.ClanLeave(LeaveClan_ServerResponse, completionCallback);
	}

	public void LeaveClan_ServerResponse(ServerResponse serverResponse)
	{
		// Cast directly and later called without a null check, so LeaveClan needs a non-null
		// callback.
		Action<bool> action = (Action<bool>)serverResponse.Sender;
		if (serverResponse.IsSuccess)
		{
			// A voluntary leave clears everything without the kicked alert.
			ClearClanFully();
		}
		else
		{
			Debug.LogError(serverResponse.ErrorMessage);
		}
		action(serverResponse.IsSuccess);
	}

	public void PromoteMember(string playerID, Action<bool> completionCallback)
	{
		// Only reports success or failure; no local member data is changed here. DemoteMember and
		// RemoveMember below follow the same pattern.
		ServerAPI.ClanPromoteMember(playerID, delegate(ServerResponse response)
		{
			if (response.IsSuccess)
			{
				if (completionCallback != null)
				{
					completionCallback(obj: true);
				}
			}
			else if (completionCallback != null)
			{
				completionCallback(obj: false);
			}
		});
	}

	public void DemoteMember(string playerID, Action<bool> completionCallback)
	{
		ServerAPI.ClanDemoteMember(playerID, delegate(ServerResponse response)
		{
			if (response.IsSuccess)
			{
				if (completionCallback != null)
				{
					completionCallback(obj: true);
				}
			}
			else if (completionCallback != null)
			{
				completionCallback(obj: false);
			}
		});
	}

	public void RemoveMember(string playerID, Action<bool> completionCallback)
	{
		ServerAPI.ClanKickMember(playerID, delegate(ServerResponse response)
		{
			if (response.IsSuccess)
			{
				if (completionCallback != null)
				{
					completionCallback(obj: true);
				}
			}
			else if (completionCallback != null)
			{
				completionCallback(obj: false);
			}
		});
	}

	public void FetchNewMessages(long lastMessageId)
	{
		// The server receives the caller's id, while the handler reads ClanModel.lastMessageId on
		// its own.
		ServerAPI.ClanBoard(lastMessageId, ReceivedNewMessagesHandler);
	}

	private void ReceivedNewMessagesHandler(ServerResponse response)
	{
		// Read before AppendMessages runs, so the later check against 0 sees the value from before
		// this batch.
		long lastMessageId = Singleton<ClanModel>.instance.lastMessageId;
		int num = 0;
		if (response.IsSuccess)
		{
			// A changed member count triggers a full member refetch with no callback. This
			// comparison must run before MemberCount is overwritten below.
			if (response.GetInt("member_count") != Singleton<ClanModel>.instance.clan.MemberCount)
			{
				Singleton<ClanController>.instance.GetClanMembers(null);
			}
			// Enum.Parse throws if "role" is missing or not a ClanRole name.
			Singleton<ClanModel>.instance.UpdatePlayerRole((ClanRole)Enum.Parse(typeof(ClanRole), response.GetString("role")));
			// The current clan must be non-null here, because its fields are overwritten from the
			// response without a check.
			Singleton<ClanModel>.instance.clan.ClanID = response.GetString("clan_code");
			Singleton<ClanModel>.instance.clan.Name = response.GetString("name");
			Singleton<ClanModel>.instance.clan.Description = response.GetString("description");
			Singleton<ClanModel>.instance.clan.CountryCode = response.GetString("country_code");
			Singleton<ClanModel>.instance.clan.Score = response.GetFloat("score");
			Singleton<ClanModel>.instance.clan.RequiredNetWorthExponents = response.GetInt("min_networth_exponent");
			Singleton<ClanModel>.instance.clan.Rank = response.GetInt("rank");
			Singleton<ClanModel>.instance.clan.IsPrivateClan = response.GetBool("private");
			Singleton<ClanModel>.instance.clan.JoinCode = response.GetString("password");
			Singleton<ClanModel>.instance.clan.MemberCount = response.GetInt("member_count");
			List<ServerResponse> serverResponseList = response.GetServerResponseList("messages");
			// num starts as the batch size and is what the delegate finally receives.
			num = serverResponseList.Count;
			if (num > 0)
			{
				// Tracks the highest id regardless of order: for ids 12, 15, 14 it ends at 15,
				// which AppendMessages receives.
				long latestMessageId = -1L;
				List<ForumMessage> list = new List<ForumMessage>();
				for (int i = 0; i < serverResponseList.Count; i++)
				{
					ServerResponse serverResponse = serverResponseList[i];
					ForumMessage forumMessage = new ForumMessage();
					forumMessage.messageId = serverResponse.GetLong("id");
					forumMessage.message = serverResponse.GetString("message");
					forumMessage.playerId = serverResponse.GetString("player_from");
					forumMessage.playerName = serverResponse.GetString("name");
					forumMessage.max_prestiged = serverResponse.GetBool("max_prestige");
					string @string = serverResponse.GetString("role");
					// A message role is optional; when it is absent, the ForumMessage keeps its
					// default role.
					if (!string.IsNullOrEmpty(@string))
					{
						forumMessage.role = (ClanRole)Enum.Parse(typeof(ClanRole), serverResponse.GetString("role"));
					}
					forumMessage.timeStamp = serverResponse.GetDateTime("timestamp");
					// message_type has no empty check, so an unknown or missing type makes
					// Enum.Parse throw.
					forumMessage.type = (ForumMessageType)Enum.Parse(typeof(ForumMessageType), serverResponse.GetString("message_type"));
					if (forumMessage.messageId > latestMessageId)
					{
						latestMessageId = forumMessage.messageId;
					}
					list.Add(forumMessage);
				}
				Singleton<ClanModel>.instance.AppendMessages(list, latestMessageId);
				// When the snapshot was 0, messages dropped by CleanCachedMessages are subtracted
				// from num. For example, 20 received and 5 cleaned gives 15 to the delegate.
				if (lastMessageId == 0L)
				{
					num -= Singleton<ClanModel>.instance.CleanCachedMessages();
				}
			}
		}
		else if (response.ErrorCode.Equals("409"))
		{
			ClearClanFully(wasKicked: true);
		}
		// Fires on failure too, with num still 0.
		if (newMessagesReceivedDelegate != null)
		{
			newMessagesReceivedDelegate(num);
		}
	}

	public void SendForumMessage(string message, Action<bool> completionCallback)
	{
		ServerAPI.ClanPostMessage(message, delegate(ServerResponse response)
		{
			if (response.IsSuccess)
			{
				// completionCallback is called without a null check on both branches.
				completionCallback(obj: true);
			}
			else
			{
				completionCallback(obj: false);
				// The caller hears false before a "409" reply clears the clan.
				if (response.ErrorCode.Equals("409"))
				{
					ClearClanFully(wasKicked: true);
				}
			}
		});
	}

	public void ShareRumor(Action<bool> completionCallback)
	{
		// Both -1 and 0 count as having no rumor id, which sends the call down the fetch-then-post
		// path.
		if (Singleton<GameModel>.instance.investmentGameRumorDailyID != -1 && Singleton<GameModel>.instance.investmentGameRumorDailyID != 0)
		{
			ServerAPI.ClanPostRumourMessage(delegate(ServerResponse response)
			{
				if (response.IsSuccess)
				{
					// lastRumorSharedTime changes only when a post succeeds.
					Singleton<ClanModel>.instance.lastRumorSharedTime = GHTime.GetCurrentTimeUTC();
				}
				else if (response.ErrorCode.Equals("409"))
				{
					ClearClanFully(wasKicked: true);
				}
				completionCallback(response.IsSuccess);
			});
		}
		else
		{
			// Two chained requests: fetch today's rumor, store its id, then post it. A failure at
			// either step reports false.
			ServerAPI.GetInvestmentGameRumor(delegate(ServerResponse response)
			{
				if (response != null)
				{
					if (response.IsSuccess)
					{
						// Storing the id lets the next ShareRumor skip the fetch.
						Singleton<GameModel>.instance.investmentGameRumorDailyID = response.GetInt("rumour");
						ServerAPI.ClanPostRumourMessage(delegate(ServerResponse serverResp)
						{
							if (serverResp.IsSuccess)
							{
								Singleton<ClanModel>.instance.lastRumorSharedTime = GHTime.GetCurrentTimeUTC();
							}
							else if (serverResp.ErrorCode.Equals("409"))
							{
								ClearClanFully(wasKicked: true);
							}
							completionCallback(serverResp.IsSuccess);
						});
					}
					else
					{
						completionCallback(obj: false);
					}
				}
				else
				{
					completionCallback(obj: false);
				}
			});
		}
	}

	public void UpdateClanSettings(string description, bool localClan, bool privateClan, int requiredNetWorthExponents, Action<bool> completionCallback)
	{
		// Only the server is changed; the local clan keeps its old settings until a later refresh
		// such as ReceivedNewMessagesHandler. populateNewToken: false keeps the current join code.
		ServerAPI.ClanConfigure(description, requiredNetWorthExponents, localClan, privateClan, populateNewToken: false, delegate(ServerResponse response)
		{
			if (completionCallback != null)
			{
				completionCallback(response.IsSuccess);
			}
		});
	}

	public void RefreshJoinCode(Action<string> completionCallback)
	{
		// Resends the clan's current settings unchanged, with localClan derived as !IsGlobalClan,
		// and asks for a new token. The callback runs only on success, so a failure produces no
		// call.
		ServerAPI.ClanConfigure(Singleton<ClanModel>.instance.clan.Description, Singleton<ClanModel>.instance.clan.RequiredNetWorthExponents, !Singleton<ClanModel>.instance.clan.IsGlobalClan, Singleton<ClanModel>.instance.clan.IsPrivateClan, populateNewToken: true, delegate(ServerResponse response)
		{
			if (completionCallback != null && response.IsSuccess)
			{
				// The new join code is not in this reply. It is read back through GetClanInfo and
				// copied onto the current clan before the callback runs.
				Singleton<ClanModel>.instance.GetClanInfo(Singleton<ClanModel>.instance.clan.ClanID, delegate(Clan clan)
				{
					Singleton<ClanModel>.instance.clan.JoinCode = clan.JoinCode;
					completionCallback(Singleton<ClanModel>.instance.clan.JoinCode);
				});
			}
		});
	}

	public void FetchClanLeaderboard(Action<bool> completionCallback)
	{
	}

	public void GetClanMemberInfo(string playerID, Action<bool> completionCallback)
	{
		ServerAPI.ClanMemberInfo(playerID, delegate(ServerResponse response)
		{
			// Member fields are read from a successful response, as long as the player is still in
			// the cached member list.
			if (!response.IsSuccess && response.ErrorCode.Equals("409"))
			{
				ClearClanFully(wasKicked: true);
			}
			if (response.IsSuccess && Singleton<ClanModel>.instance.clan != null && Singleton<ClanModel>.instance.clan.ClanMembers != null && Singleton<ClanModel>.instance.clan.ClanMembers.ContainsKey(playerID))
			{
				ClanMember clanMember = Singleton<ClanModel>.instance.clan.ClanMembers[playerID];
				// The timestamp records when this member's detail fields were last refreshed.
				clanMember.lastInfoUpdatedTimestamp = GHTime.GetCurrentTimeUTC();
				clanMember.clanRole = (ClanRole)Enum.Parse(typeof(ClanRole), response.GetString("role"));
				clanMember.netWorth = response.GetDouble("max_net_worth");
				clanMember.techCards = response.GetInt("tech_card_count");
				clanMember.cumulativeMiningCount = response.GetInt("fundraising_count");
				// max_prestiged only moves from false to true; a later false from the server never
				// clears it.
				if (!clanMember.max_prestiged)
				{
					clanMember.max_prestiged = response.GetBool("max_prestige");
				}
				Singleton<ClanModel>.instance.clan.SetMember(clanMember);
			}
			if (completionCallback != null)
			{
				completionCallback(response.IsSuccess);
			}
		});
	}

	public void GetClanMemberInfoNonClan(ClanMember member, Action<bool, ClanMember> completionCallback)
	{
		// Updates the given member object in place and returns it, without touching ClanModel and
		// without "409" handling, so it also works for players outside the player's clan.
		ServerAPI.ClanMemberInfo(member.playerID, delegate(ServerResponse response)
		{
			if (response.IsSuccess)
			{
				member.lastInfoUpdatedTimestamp = GHTime.GetCurrentTimeUTC();
				member.clanRole = (ClanRole)Enum.Parse(typeof(ClanRole), response.GetString("role"));
				member.netWorth = response.GetDouble("max_net_worth");
				member.techCards = response.GetInt("tech_card_count");
				member.cumulativeMiningCount = response.GetInt("fundraising_count");
				if (!member.max_prestiged)
				{
					member.max_prestiged = response.GetBool("max_prestige");
				}
			}
			if (completionCallback != null)
			{
				completionCallback(response.IsSuccess, member);
			}
		});
	}

	/// <summary>
	/// The name arrives with the server's reply, so it is handed to the callback.
	/// </summary>
	public void GetClanMemberName(string playerID, Action<string> completionCallback)
	{
		ServerAPI.PlayerName(playerID, delegate(ServerResponse response)
		{
			// "name" is read whether or not the request succeeded, and the callback has no null
			// check.
			completionCallback(response.GetString("name"));
		});
	}

	public void GetClanMembers(Action<bool> completionCallback)
	{
		// A null callback is allowed; ReceivedNewMessagesHandler passes null when it refetches
		// members.
		ServerAPI.ClanMembers(GetClanMembers_Callback, completionCallback);
	}

	private void GetClanMembers_Callback(ServerResponse response)
	{
		Action<bool> action = null;
		if (response.Sender != null)
		{
			action = (Action<bool>)response.Sender;
		}
		if (response.IsSuccess)
		{
			List<ServerResponse> serverResponseList = response.GetServerResponseList("members");
			// A fresh dictionary replaces the whole member list. If "members" is absent, an empty
			// dictionary is set and the timestamp stays unchanged.
			Dictionary<string, ClanMember> dictionary = new Dictionary<string, ClanMember>();
			if (serverResponseList != null)
			{
				for (int i = 0; i < serverResponseList.Count; i++)
				{
					ServerResponse serverResponse = serverResponseList[i];
					ClanMember clanMember = new ClanMember();
					clanMember.playerID = serverResponse.GetString("player_code");
					clanMember.playerName = serverResponse.GetString("name");
					clanMember.score = serverResponse.GetFloat("score");
					clanMember.rank = serverResponse.GetInt("rank");
					// Missing names become "Missing" and missing roles become Member, so list
					// entries always have both.
					if (string.IsNullOrEmpty(clanMember.playerName))
					{
						clanMember.playerName = "Missing";
					}
					string @string = serverResponse.GetString("role");
					if (string.IsNullOrEmpty(@string))
					{
						clanMember.clanRole = ClanRole.Member;
					}
					else
					{
						clanMember.clanRole = (ClanRole)Enum.Parse(typeof(ClanRole), @string);
					}
					if (!clanMember.max_prestiged)
					{
						clanMember.max_prestiged = serverResponse.GetBool("max_prestige");
					}
					clanMember.countryCode = serverResponse.GetString("country_code");
					clanMember.weeklyMiningCount = serverResponse.GetInt("fundraising_weekly_count");
					// Detail stats are zeroed here; GetClanMemberInfo fills them per member later.
					clanMember.cumulativeMiningCount = 0;
					clanMember.netWorth = 0.0;
					clanMember.techCards = 0;
					// Dictionary.Add throws if the server sends the same player_code twice.
					dictionary.Add(clanMember.playerID, clanMember);
				}
				Singleton<ClanModel>.instance.clan.LastMemberListUpdatedTimestamp = GHTime.GetCurrentTimeUTC();
			}
			Singleton<ClanModel>.instance.clan.SetMembers(dictionary);
			if (action != null)
			{
				action(obj: true);
			}
		}
		else
		{
			if (response.ErrorCode.Equals("409"))
			{
				ClearClanFully(wasKicked: true);
			}
			if (action != null)
			{
				action(obj: false);
			}
		}
	}

	public void ClearClanFully(bool wasKicked = false)
	{
		// Clears in order: current clan, cached data, the open-button count, the forum panel and
		// the clan bonus. The kicked alert is shown only when wasKicked is true.
		Singleton<ClanModel>.instance.SetClan(null);
		Singleton<ClanModel>.instance.ClearCache();
		ClanOpenButton.instance.ClearCount();
		ClanForumPanelScript.DestroyInstance();
		Singleton<ClanModel>.instance.SetClanBonus(0.0);
		if (wasKicked)
		{
			Singleton<PanelModel>.instance.CreateAlertPanel("CLAN_KICKED_MESSAGE", "CLAN_KICKED_MESSAGE_TITLE");
		}
	}

	public void GetFundraisingContributions(Action<bool> completionCallback)
	{
		ServerAPI.FundraisingContributions(GetFundraisingContributions_Callback, completionCallback);
	}

	private void GetFundraisingContributions_Callback(ServerResponse response)
	{
		Action<bool> action = null;
		if (response.Sender != null)
		{
			action = (Action<bool>)response.Sender;
		}
		if (response.IsSuccess)
		{
			List<ServerResponse> serverResponseList = response.GetServerResponseList("contributions");
			// Zeroing every member first means members missing from the reply end at 0 instead of
			// keeping stale values.
			foreach (KeyValuePair<string, ClanMember> clanMember in Singleton<ClanModel>.instance.clan.ClanMembers)
			{
				clanMember.Value.fundraisingContribution = 0;
			}
			int num = 0;
			if (serverResponseList != null)
			{
				for (int i = 0; i < serverResponseList.Count; i++)
				{
					string @string = serverResponseList[i].GetString("player_code");
					int @int = serverResponseList[i].GetInt("contribution");
					// Contributions from players not in the member list still count toward the
					// total. For example, a member with 10 and a former member with 5 give a total
					// of 15, while only the member's 10 is shown.
					if (Singleton<ClanModel>.instance.clan.ClanMembers.ContainsKey(@string))
					{
						Singleton<ClanModel>.instance.clan.SetContributor(@string, @int);
					}
					num += @int;
				}
			}
			Singleton<ClanModel>.instance.clan.fundraisingTotalContributions = num;
			Singleton<ClanModel>.instance.clan.fundraisingLevel = response.GetInt("clan_level");
			Singleton<GameModel>.instance.lastTimeContributed = response.GetDateTime("last_time_contributed");
			Singleton<ClanModel>.instance.player.fundraisingCost = response.GetInt("fundraise_diamond_cost");
			Singleton<ClanModel>.instance.clan.leveledUpToday = response.GetBool("goal_reached");
			Singleton<ClanModel>.instance.clan.fundraisingRequiredAmount = response.GetInt("clan_goal");
			Singleton<ClanModel>.instance.clan.fundraisingNextBonus = response.GetFloat("clan_next_bonus");
			// can_play_first_day defaults to true when the reply lacks it.
			Singleton<ClanModel>.instance.player.canPlayOnFirstDay = response.GetBool("can_play_first_day", defaultValue: true);
			Singleton<ClanModel>.instance.SetClanBonus(response.GetDouble("clan_bonus"));
			if (action != null)
			{
				action(obj: true);
			}
		}
		else if (action != null)
		{
			action(obj: false);
		}
	}

	public void ContributionToClanFundraising(int goldBars, bool usedDiamond, Action<bool> completionCallback)
	{
		// Contribution and total are raised locally before the server answers. The player's id
		// must be in ClanMembers or the indexer throws.
		Singleton<ClanModel>.instance.clan.ClanMembers[Singleton<ClanModel>.instance.player.playerID].fundraisingContribution += goldBars;
		Singleton<ClanModel>.instance.clan.fundraisingTotalContributions += goldBars;
		ServerAPI.FundraisingContribute(goldBars, usedDiamond, ContributionToClanFundraising_Callback, completionCallback);
	}

	private void ContributionToClanFundraising_Callback(ServerResponse response)
	{
		Action<bool> action = null;
		if (response.Sender != null)
		{
			action = (Action<bool>)response.Sender;
		}
		if (response.IsSuccess)
		{
			if (action != null)
			{
				action(obj: true);
			}
		}
		else
		{
			// On failure the code only logs and reports false; the local increments from
			// ContributionToClanFundraising stay as they are.
			Debug.LogError("Error when senting the contribution");
			Debug.LogError("RESET THE PLAYERS DIAMONDS --- LOCAL ---");
			if (action != null)
			{
				action(obj: false);
			}
		}
	}
}
