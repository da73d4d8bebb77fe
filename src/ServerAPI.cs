/*
 * Turns each server endpoint into one ServerRequest: a path, an optional GET method, named fields
 * added with AddData, then Send with the caller's callback, which later receives a ServerResponse.
 * The class keeps no state of its own. Prestige reads the live player, achievement and game models
 * when it is called, while SyncPlayer takes the same kind of values as arguments. The three
 * leaderboard reads carry a CacheResponse lifetime that CacheTime finds by reflection from the
 * method's own name. Every string placed in a path goes through PathPart first.
 */
using System;
using BestHTTP;

/// <summary>
/// One method per server endpoint. Writes are POSTs whose data is sent as the JSON body; reads are
/// GETs, which send no body, so their few arguments go in the path. The optional sender is given
/// back as ServerResponse.Sender.
/// </summary>
public static class ServerAPI
{
	#region Clan
	
	public static void ClanList(RequestFinishedDelegate callback, object sender = null)
	{
		ServerRequest request = new ServerRequest("/clan/list", HTTPMethods.Get);
		request.Send(callback, sender);
	}
	
	public static void ClanInfo(string clanID, RequestFinishedDelegate callback, object sender = null)
	{
		// PathPart escapes the id so a slash, space or question mark in it stays inside this one
		// path segment; a null id gives the bare "/clan/info/".
		ServerRequest request = new ServerRequest("/clan/info/" + PathPart(clanID), HTTPMethods.Get);
		request.Send(callback, sender);
	}
	
	/// <summary>
	/// Its five arguments become five body fields under their snake_case names; the server sees
	/// nothing that is not added here.
	/// </summary>
	public static void ClanBuy(string name, string description, int requiredNetWorthExponents, bool localClan, bool privateClan, RequestFinishedDelegate callback, object sender = null)
	{
		ServerRequest request = new ServerRequest("/clan/buy");
		request.AddData("name", name);
		request.AddData("description", description);
		request.AddData("required_net_worth_exponents", requiredNetWorthExponents);
		request.AddData("local_clan", localClan);
		request.AddData("private_clan", privateClan);
		request.Send(callback, sender);
	}
	
	/// <summary>
	/// This method takes no sender, so a caller cannot tell its replies apart through
	/// ServerResponse.Sender.
	/// </summary>
	public static void ClanConfigure(string description, int requiredNetWorthExponents, bool localClan, bool privateClan, bool populateNewToken, RequestFinishedDelegate callback)
	{
		ServerRequest request = new ServerRequest("/clan/configure");
		request.AddData("description", description);
		request.AddData("required_net_worth_exponents", requiredNetWorthExponents);
		request.AddData("local_clan", localClan);
		request.AddData("private_clan", privateClan);
		request.AddData("populate_new_token", populateNewToken);
		request.Send(callback);
	}
	
	public static void ClanJoin(string clanID, string joinCode, RequestFinishedDelegate callback, object sender = null)
	{
		ServerRequest request = new ServerRequest("/clan/join");
		request.AddData("clan_id", clanID);
		request.AddData("join_code", joinCode);
		request.Send(callback, sender);
	}
	
	public static void ClanLeave(RequestFinishedDelegate callback, object sender = null)
	{
		ServerRequest request = new ServerRequest("/clan/leave");
		request.Send(callback, sender);
	}
	
	public static void ClanMembers(RequestFinishedDelegate callback, object sender = null)
	{
		ServerRequest request = new ServerRequest("/clan/members", HTTPMethods.Get);
		request.Send(callback, sender);
	}
	
	public static void ClanMembersByCode(string clanCode, RequestFinishedDelegate callback, object sender = null)
	{
		ServerRequest request = new ServerRequest("/clan/members/" + PathPart(clanCode), HTTPMethods.Get);
		request.Send(callback, sender);
	}
	
	public static void ClanMemberInfo(string playerID, RequestFinishedDelegate callback)
	{
		ServerRequest request = new ServerRequest("/clan/member/" + PathPart(playerID), HTTPMethods.Get);
		request.Send(callback);
	}
	
	public static void ClanPromoteMember(string playerID, RequestFinishedDelegate callback)
	{
		ServerRequest request = new ServerRequest("/clan/promote");
		request.AddData("player_id", playerID);
		request.Send(callback);
	}
	
	public static void ClanDemoteMember(string playerID, RequestFinishedDelegate callback)
	{
		ServerRequest request = new ServerRequest("/clan/demote");
		request.AddData("player_id", playerID);
		request.Send(callback);
	}
	
	public static void ClanKickMember(string playerID, RequestFinishedDelegate callback)
	{
		ServerRequest request = new ServerRequest("/clan/kick");
		request.AddData("player_id", playerID);
		request.Send(callback);
	}
	
	public static void ClanBoard(long lastMessageId, RequestFinishedDelegate callback)
	{
		// The id is a number, so it goes into the path without PathPart.
		ServerRequest request = new ServerRequest("/clan/board/" + lastMessageId, HTTPMethods.Get);
		request.Send(callback);
	}
	
	public static void ClanPostMessage(string message, RequestFinishedDelegate callback)
	{
		ServerRequest request = new ServerRequest("/clan/message");
		request.AddData("message", message);
		request.Send(callback);
	}
	
	public static void ClanPostRumourMessage(RequestFinishedDelegate callback)
	{
		ServerRequest request = new ServerRequest("/clan/rumour");
		request.Send(callback);
	}
	
	/// <summary>
	/// CacheTime reads this 300-second lifetime when the method runs. An overload with the same
	/// name would make the GetMethod lookup in CacheTime ambiguous and throw.
	/// </summary>
	[CacheResponse(300)]
	public static void ClanLeaderboard(RequestFinishedDelegate callback, object sender = null)
	{
		ServerRequest request = new ServerRequest("/clan/leaderboard", HTTPMethods.Get);
		// Unlike the two world leaderboards, this read passes no forced flag to UseCache.
		request.UseCache(CacheTime(nameof(ClanLeaderboard)));
		request.Send(callback, sender);
	}
	
	public static void FundraisingContributions(RequestFinishedDelegate callback, object sender = null)
	{
		ServerRequest request = new ServerRequest("/clan/fundraising", HTTPMethods.Get);
		request.Send(callback, sender);
	}
	
	public static void FundraisingContribute(int goldBars, bool usedDiamond, RequestFinishedDelegate callback, object sender = null)
	{
		ServerRequest request = new ServerRequest("/clan/fundraising/contribute");
		request.AddData("gold_bars", goldBars);
		request.AddData("used_diamond", usedDiamond);
		request.Send(callback, sender);
	}
	
	#endregion
	
	#region Player, worlds and wars
	
	public static void PlayerName(string playerID, RequestFinishedDelegate callback)
	{
		ServerRequest request = new ServerRequest("/player/name/" + PathPart(playerID), HTTPMethods.Get);
		request.Send(callback);
	}
	
	/// <summary>
	/// Carries the progress the server checks, as the sync sends it. prestigeWithoutReset comes back
	/// as the Sender, so a failed prestige can refund the diamonds it cost.
	/// </summary>
	public static void Prestige(bool prestigeWithoutReset, RequestFinishedDelegate callback)
	{
		ServerRequest request = new ServerRequest("/prestige");
		request.AddData("prestige_without_reset", prestigeWithoutReset);
		// The obscured value is cast to a plain double for the body. These model values are read
		// now, so money earned after this call is not in the request.
		request.AddData("net_worth", (double)Singleton<PlayerModel>.instance.netWorth);
		request.AddData("max_net_worth", (double)Singleton<AchievementModel>.instance.statsMaxNetworth);
		// The cast makes the body carry the world as a plain number.
		request.AddData("current_world", (int)Singleton<GameModel>.instance.currentWorld);
		// The boolean is boxed as the sender, so the callback reads it back from
		// ServerResponse.Sender to know which kind of prestige failed.
		request.Send(callback, prestigeWithoutReset);
	}
	
	public static void MarketplaceInfo(RequestFinishedDelegate callback)
	{
		ServerRequest request = new ServerRequest("/marketplace/info", HTTPMethods.Get);
		request.Send(callback);
	}
	
	public static void Expand(int worldIndex, RequestFinishedDelegate callback)
	{
		ServerRequest request = new ServerRequest("/world/expand");
		request.AddData("world_index", worldIndex);
		request.Send(callback);
	}
	
	[CacheResponse(300)]
	public static void CountryLeaderboard(RequestFinishedDelegate callback, bool forced)
	{
		ServerRequest request = new ServerRequest("/leaderboard/country", HTTPMethods.Get);
		// forced is passed to UseCache unchanged; the caller decides whether this read may skip
		// the cache.
		request.UseCache(CacheTime(nameof(CountryLeaderboard)), forced);
		request.Send(callback);
	}
	
	[CacheResponse(300)]
	public static void GlobalLeaderboard(RequestFinishedDelegate callback, bool forced)
	{
		ServerRequest request = new ServerRequest("/leaderboard/global", HTTPMethods.Get);
		request.UseCache(CacheTime(nameof(GlobalLeaderboard)), forced);
		request.Send(callback);
	}
	
	public static void WarResults(RequestFinishedDelegate callback)
	{
		ServerRequest request = new ServerRequest("/war/results", HTTPMethods.Get);
		request.Send(callback);
	}
	
	#endregion
	
	#region Daily reward and investment game
	
	public static void CollectDailyReward(RequestFinishedDelegate callback)
	{
		ServerRequest request = new ServerRequest("/daily_reward/collect");
		request.Send(callback);
	}
	
	public static void GetInvestmentGameRumor(RequestFinishedDelegate callback)
	{
		ServerRequest request = new ServerRequest("/investment_game/rumour", HTTPMethods.Get);
		request.Send(callback);
	}
	
	public static void PlayInvestmentGame(int choice, RequestFinishedDelegate callback)
	{
		ServerRequest request = new ServerRequest("/investment_game/play");
		request.AddData("choice", choice);
		request.Send(callback);
	}
	
	#endregion
	
	#region Support and purchases
	
	public static void RegisterPlayer(string adID, RequestFinishedDelegate callback)
	{
		ServerRequest request = new ServerRequest("/player/register");
		request.AddData("ad_id", adID);
		request.Send(callback);
	}

	/// <summary>
	/// Every value comes from the caller, unlike Prestige, so the caller decides which snapshot of
	/// progress is sent.
	/// </summary>
	public static void SyncPlayer(string name, double netWorth, double maxNetWorth, int currentWorld, int diamondsReceived, int diamondsSpent, RequestFinishedDelegate callback, object sender = null)
	{
		ServerRequest request = new ServerRequest("/player/sync");
		request.AddData("name", name);
		request.AddData("net_worth", netWorth);
		request.AddData("max_net_worth", maxNetWorth);
		request.AddData("current_world", currentWorld);
		request.AddData("diamonds_received", diamondsReceived);
		request.AddData("diamonds_spent", diamondsSpent);
		request.Send(callback, sender);
	}

	public static void AccountCreateEmail(string email, string password, RequestFinishedDelegate callback)
	{
		ServerRequest request = new ServerRequest("/account/create");
		request.AddData("email", email);
		request.AddData("password", password);
		request.Send(callback);
	}

	public static void AccountVerificationStatus(RequestFinishedDelegate callback)
	{
		// The same request as the others, built and sent in one expression because it adds no
		// data.
		new ServerRequest("/account/status", HTTPMethods.Get).Send(callback);
	}

	public static void AccountLogin(string email, string password, RequestFinishedDelegate callback)
	{
		ServerRequest request = new ServerRequest("/account/login");
		request.AddData("email", email);
		request.AddData("password", password);
		request.Send(callback);
	}

	/// <summary>
	/// The global save and the three world saves go up together in one request with the
	/// description.
	/// </summary>
	public static void UploadSave(string description, string globalSave, string world1Save, string world2Save, string world3Save, RequestFinishedDelegate callback, object sender = null)
	{
		ServerRequest request = new ServerRequest("/support/save");
		request.AddData("description", description);
		request.AddData("global_save", globalSave);
		request.AddData("world1_save", world1Save);
		request.AddData("world2_save", world2Save);
		request.AddData("world3_save", world3Save);
		request.Send(callback, sender);
	}
	
	/// <summary>
	/// Apart from the path, this body matches VerifyReceiptAmazon field for field, so the server
	/// tells the stores apart by the endpoint alone.
	/// </summary>
	public static void VerifyReceiptAndroid(string identifier, string productId, string adId, string payload, RequestFinishedDelegate callback, object sender)
	{
		ServerRequest request = new ServerRequest("/iap/verify/android");
		request.AddData("identifier", identifier);
		request.AddData("product_id", productId);
		request.AddData("ad_id", adId);
		request.AddData("payload", payload);
		request.Send(callback, sender);
	}
	
	public static void VerifyReceiptAmazon(string identifier, string productId, string adId, string payload, RequestFinishedDelegate callback, object sender)
	{
		ServerRequest request = new ServerRequest("/iap/verify/amazon");
		request.AddData("identifier", identifier);
		request.AddData("product_id", productId);
		request.AddData("ad_id", adId);
		request.AddData("payload", payload);
		request.Send(callback, sender);
	}
	
	#endregion
	
	/// <summary>
	/// Seconds a read may be served from ServerCache, from the method's CacheResponse attribute.
	/// </summary>
	static double CacheTime(string methodName)
	{
		// Type.GetMethod with only a name finds a public method of that name. Only names of
		// methods that carry CacheResponse may be passed: without the attribute, the cast gives
		// null and the next line throws.
		CacheResponseAttribute attribute = (CacheResponseAttribute)Attribute.GetCustomAttribute(typeof(ServerAPI).GetMethod(methodName), typeof(CacheResponseAttribute));
		return attribute.ExpireTime;
	}
	
	static string PathPart(string value)
	{
		// Null becomes an empty string before escaping. Reserved characters are percent-encoded,
		// so "a b/c" becomes "a%20b%2Fc".
		return Uri.EscapeDataString(value ?? String.Empty);
	}
}
