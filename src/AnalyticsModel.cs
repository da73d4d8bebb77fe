/*
 * Sends gameplay and purchase analytics to two services: GameAnalytics calls go out directly,
 * while Swrve calls happen only when canDoSwr and swrveInitialized are both true. canDoSwr is
 * drawn at random once on a new game, then saved and restored through the ISavableGlobal methods,
 * and the save-loaded handler starts Swrve at most once per session. Most logging methods funnel
 * into LogEvent, which drops events unless the account's cheater state is Clean. A repeating timer
 * pushes a snapshot of player stats to Swrve as user attributes.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using GameAnalyticsSDK;


public class AnalyticsModel : Singleton<AnalyticsModel>,ISavableGlobal
{
	/// <summary>
	/// Whether this player takes part in Swrve; it is kept in the global save and only ever set to
	/// true on a new game.
	/// </summary>
	private bool canDoSwr = false;
	/// <summary>
	/// Not saved, so each session must start Swrve again through TryInitSwrve before any Swrve call
	/// is made.
	/// </summary>
	private bool swrveInitialized = false;
	
	void Awake() {
		// Paired with the removal in OnDestroy so the delegate does not keep calling a destroyed
		// component.
		Singleton<GameController>.instance.SaveFileLoadedDelegate += SaveFileLoadedHandler;
	}
	
	void OnDestroy() {
		Singleton<GameController>.instance.SaveFileLoadedDelegate -= SaveFileLoadedHandler;
	}
	
	void Start() {
		// The first attribute push comes after 3 seconds, then every 60 seconds; the method
		// returns early while PlayerModel is missing.
		InvokeRepeating("UpdatePlayerAttribute", 3, 60);
		if (GameModel.isTestMode) Invoke("TestGA", 2);
	}
	
	void Update() {
	}
	
	public SaveDict GetSaveDictGlobal() {
		SaveDict saveDict = new SaveDict();
		saveDict.Add("canDoSwr", canDoSwr);
		return saveDict;
	}

	public void LoadSaveDictGlobal(SaveDict saveDict) {
		canDoSwr = saveDict.GetValueOrDefault("canDoSwr", false);
	}
	
	public bool CanDoSwrve() {
		return canDoSwr;
	}

	public void UpdatePlayerAttribute() {
		PlayerModel playerModel = Singleton<PlayerModel>.instance;
		if (playerModel == null) return;

		if (Singleton<AccountModel>.instance.cheaterState != CheaterState.Clean) {
			// Log HONEST cheat state only, so we don't have to track users every single cheat type.
			return;
		}

		IAPModel iapModel = Singleton<IAPModel>.instance;

		if (canDoSwr && swrveInitialized) {
			System.Collections.Generic.Dictionary<string, string> attributeDict = new System.Collections.Generic.Dictionary<string, string>();
			attributeDict.Add("appVersion", GameModel.appVersion);
			attributeDict.Add("isDev", Singleton<GameModel>.instance.isDev+"");
			attributeDict.Add("diamondsReceived", iapModel.GetDiamondsReceived()+"");
			attributeDict.Add("diamondsSpent", iapModel.GetDiamondsSpent()+"");
			attributeDict.Add("diamondsReceivedServer", iapModel.diamondReceivedServer+"");
			attributeDict.Add("maxNetWorth", Singleton<AchievementModel>.instance.GetMaxNetworthExponent()+"");
			attributeDict.Add("allTechCount", Singleton<TechModel>.instance.techCardReceivedCount+"");
			// Only the order of magnitude is sent: a bonus of 2500 gives a Log10 of about 3.4,
			// which is truncated to 3.
			attributeDict.Add("countryBonus", (int)Math.Log10(Singleton<CountryModel>.instance.countryBonus)+"");
			attributeDict.Add("prestigeCount1", Singleton<CountryModel>.instance.GetPrestigeCount(WorldID.World1)+"");
			attributeDict.Add("prestigeCount2", Singleton<CountryModel>.instance.GetPrestigeCount(WorldID.World2)+"");
			attributeDict.Add("prestigeCount3", Singleton<CountryModel>.instance.GetPrestigeCount(WorldID.World3)+"");
			SwrveComponent.Instance.SDK.UserUpdate(attributeDict);
		}
	}
	
	public void LogIAP(
		IAPItem iIapItem,
		string receipt,
		string signature,
		PurchaseType purchaseType, 
		string itemName) 
	{
		// SWRVE
		if (canDoSwr && swrveInitialized) {
			// The reward records the diamond amount of the purchased item, cast to long.
			IapRewards reward = new IapRewards(ResourceType.Diamond+"", (long)IAPModel.GetIAPAmount(iIapItem));
			SwrveComponent.Instance.SDK.Iap(1, iIapItem+"", IAPModel.GetDefaultIAPPriceInUSD(iIapItem), "USD", reward);
		}

		// GAME ANALYTICS
		GameAnalytics.NewBusinessEvent("USD", (int)(IAPModel.GetDefaultIAPPriceInUSD(iIapItem)*100), "Diamonds_no_validate", iIapItem + "", "Bank");
		GameAnalytics.NewBusinessEventGooglePlay("USD", (int)(IAPModel.GetDefaultIAPPriceInUSD(iIapItem)*100), "Diamonds", iIapItem + "", "Bank", receipt, signature);

		// OTHER LOGGING
		
		string iEvent = "IAP.Conversion."+purchaseType;
		if (itemName != null && itemName.Length > 0) {
			iEvent = iEvent + "." + itemName;
		}
		LogEvent(iEvent);
	}

	string GetMinutesPlayed() {
		// Total active minutes as a string, which may include a fractional part.
		return Singleton<GHTime>.instance.GetTotalActiveTime().TotalMinutes+"";
	}

	public void LogTutorialStart() {
		var minsDic = new Dictionary<string, string>();
		minsDic.Add("Time",GetMinutesPlayed());
		LogEvent("Tutorial.Start", minsDic);
	}

	public void LogTutorialFinished(string tutorialID) {
		var minsDic = new Dictionary<string, string>();
		minsDic.Add("Time",GetMinutesPlayed());
		LogEvent("Tutorial.Finished."+tutorialID, minsDic);
	}

	public void LogPurchaseItem(string itemName, ResourceType currency, int cost, int quantity=1) {
		// log purchase item only for HONEST cheat state, so we don't have to track users every single cheat type.
		if (Singleton<AccountModel>.instance.cheaterState != CheaterState.Clean) {
			return;
		}

		if (canDoSwr && swrveInitialized) {
			SwrveComponent.Instance.SDK.Purchase(itemName, currency+"", cost, quantity);
		}
		
		GameAnalytics.NewResourceEvent(GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, currency + "", (float)cost, "MISC", itemName);
	}

	public void LogFairyShown() {
		LogEvent("Fairy.Shown");
	}

	public void LogFairyClicked() {
		LogEvent("Fairy.Clicked");
	}
	
	public void LogFairyVideoShown() {
		LogEvent("FairyVideo.Shown");
	}
	
	public void LogFairyVideoAccepted() {
		LogEvent("FairyVideo.Accepted");
	}

	public void LogEvent(string iEvent, Dictionary<string, string> iPayLoad=null)
	{
		// log event only for HONEST cheat state, so we don't have to track users every single cheat type.
		if (Singleton<AccountModel>.instance.cheaterState != CheaterState.Clean) {
			return;
		}
		
		if (canDoSwr && swrveInitialized)
		{
			// A null payload uses the Swrve overload without a payload instead of passing null.
			if (iPayLoad == null) {
				SwrveComponent.Instance.SDK.NamedEvent(iEvent);
			}
			else {
				SwrveComponent.Instance.SDK.NamedEvent(iEvent, iPayLoad);
			}
		}
		
		// GameAnalytics design events use colons as separators, so an ID such as
		// Tutorial.Finished.Intro is sent as Tutorial:Finished:Intro.
		string designEvent = iEvent.Replace(".", ":");
		GameAnalytics.NewDesignEvent(designEvent);
	}
	
	public void SaveFileLoadedHandler(bool newGame, bool newWorld) {
		// The enrolment roll happens only on a new game; otherwise the flag keeps the value it
		// already holds, such as one restored by LoadSaveDictGlobal.
		if(newGame) {
			float value = UnityEngine.Random.value;
			// Random.value lies between 0 and 1, so a swrvePercentage of 0.2 enrolls about a fifth
			// of new players, and dev builds always enroll.
			if (Singleton<GameModel>.instance.isDev || value < ServerVarsModel.swrvePercentage) {
				canDoSwr = true;
			}
		}
		
		// Runs on every save load, but Init is reached only the first time the flag is true.
		TryInitSwrve();
	}
	
	private void TryInitSwrve() {
		if (canDoSwr) {
			// This guard keeps repeated save loads from calling Init more than once.
			if (!swrveInitialized) {
				if (GameModel.isTestMode) Debug.Log("GH: initing swrve:"+GetSwrveGameID());
				SwrveComponent.Instance.Init();
				swrveInitialized = true;
			}
		} else {
			if (GameModel.isTestMode) Debug.Log("GH: not initing swrve because canDoSwr == false");
		}
	}
	
	public int GetSwrveGameID() {
		int gameID = 0;
		if (!Singleton<GameModel>.instance.isDev) {
			gameID = 0;
		}
		return gameID;
	}

	public string GetSwrveApiKey() {
		string key = "YOUR_DEV_SWRVE_API_KEY";
		if (!Singleton<GameModel>.instance.isDev) {
			key = "YOUR_PROD_SWRVE_API_KEY";
		}
		return key;
	}
	
	/// <summary>
	/// Scheduled only in test mode from Start; it sends one design event tagged with the build
	/// type, for example TestEvent:AndroidDev.
	/// </summary>
	void TestGA() {
		string iEvent = "TestEvent";
		iEvent += ":Android";
		if (Singleton<GameModel>.instance.isDev) {
			iEvent += "Dev";
		} else {
			iEvent += "Regular";
		}
		GameAnalytics.NewDesignEvent(iEvent);
	}
}
