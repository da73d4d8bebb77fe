using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's settings and the player's choices that are not owned by another model: the current
/// world and outfit, the buy multiplier, the one-off flags of the clan mini-games. The static part
/// describes the build: its version, store and device.
/// </summary>
public class GameModel : Singleton<GameModel>, ISavableGlobal
{
	public const string APP_VERSION = "1.0.0";
	public const string BUNDLE_IDENTIFIER = "com.idle.tapper";

	public static string appVersion = string.Empty;
	public static string bundleIdentifier = string.Empty;
	public static bool isTestMode = false;
	public static bool isAmazonAppStore = false;
	public static DeviceType deviceType = DeviceType.Android;

	public bool isDev = false;

	public Action<UpgradeAmount> UpgradeAmountChangedDelegate;

	public WorldID currentWorld = WorldID.World1;
	public int currentCustomization;
	public UpgradeAmount upgradeAmount = UpgradeAmount.Upgrade1;
	public bool hitMaxBefore;
	public bool max_prestiged;
	public List<int> socialMediaBonuses = new List<int>();
	public DateTime lastTimeContributed = DateTime.MinValue;
	public bool showFundRaisingNotification;
	public bool investmentGamePlayed;
	public bool investmentGameIsEarlySet;
	public int investmentGameRumorDailyID;
	public DateTime investmentGameRumorLastPulled = DateTime.MinValue;

	/// <summary>
	/// Runs first of all, in LoadingScene: every request the game sends carries this version and
	/// the device, and the server answers an outdated version accordingly.
	/// </summary>
	public static void CheckAppVersion()
	{
		appVersion = APP_VERSION;
		bundleIdentifier = BUNDLE_IDENTIFIER;
		deviceType = Application.platform == RuntimePlatform.IPhonePlayer ? DeviceType.iOS : DeviceType.Android;
		if (isTestMode) Debug.Log("App version " + appVersion + " on " + deviceType);
	}

	public static string GetWorldName(WorldID worldID)
	{
		return LocalizationModel.GetLocalizedString("WORLD_NAME_" + ((int)worldID + 1));
	}

	/// <summary>
	/// A screen as wide for its height as an iPad's (768x1024, 3/4) or wider.
	/// </summary>
	public static bool IsIPad()
	{
		return (float)Screen.width / Screen.height >= GHConst.IPAD_ASPECT_RATIO;
	}

	public void SetUpgradeAmount(UpgradeAmount amount)
	{
		upgradeAmount = amount;
		if (UpgradeAmountChangedDelegate != null) UpgradeAmountChangedDelegate(amount);
	}

	public SaveDict GetSaveDictGlobal()
	{
		SaveDict saveDict = new SaveDict();
		saveDict.Add("currentWorld", (int)currentWorld);
		saveDict.Add("currentCustomization", currentCustomization);
		saveDict.Add("upgradeAmount", (int)upgradeAmount);
		saveDict.Add("hitMaxBefore", hitMaxBefore);
		saveDict.Add("max_prestiged", max_prestiged);
		saveDict.Add("socialMediaBonuses", socialMediaBonuses);
		saveDict.Add("lastTimeContributed", lastTimeContributed);
		saveDict.Add("showFundRaisingNotification", showFundRaisingNotification);
		saveDict.Add("investmentGamePlayed", investmentGamePlayed);
		saveDict.Add("investmentGameIsEarlySet", investmentGameIsEarlySet);
		saveDict.Add("investmentGameRumorDailyID", investmentGameRumorDailyID);
		saveDict.Add("investmentGameRumorLastPulled", investmentGameRumorLastPulled);
		return saveDict;
	}

	public void LoadSaveDictGlobal(SaveDict saveDict)
	{
		currentWorld = (WorldID)saveDict.GetValueOrDefault("currentWorld", 0);
		currentCustomization = saveDict.GetValueOrDefault("currentCustomization", 0);
		upgradeAmount = (UpgradeAmount)saveDict.GetValueOrDefault("upgradeAmount", (int)UpgradeAmount.Upgrade1);
		hitMaxBefore = saveDict.GetValueOrDefault("hitMaxBefore", false);
		max_prestiged = saveDict.GetValueOrDefault("max_prestiged", false);
		socialMediaBonuses = saveDict.GetValueOrDefault("socialMediaBonuses", new List<int>());
		lastTimeContributed = saveDict.GetValueOrDefault("lastTimeContributed", DateTime.MinValue);
		showFundRaisingNotification = saveDict.GetValueOrDefault("showFundRaisingNotification", false);
		investmentGamePlayed = saveDict.GetValueOrDefault("investmentGamePlayed", false);
		investmentGameIsEarlySet = saveDict.GetValueOrDefault("investmentGameIsEarlySet", false);
		investmentGameRumorDailyID = saveDict.GetValueOrDefault("investmentGameRumorDailyID", 0);
		investmentGameRumorLastPulled = saveDict.GetValueOrDefault("investmentGameRumorLastPulled", DateTime.MinValue);
	}
}
