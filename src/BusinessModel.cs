using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ten businesses of the current world, from the "BusinessInfo" doc. Each owned business pays
/// its profit into PlayerModel at the end of every cycle; the ones that collect by themselves also
/// earn for the time the game was away (paused, or closed since the world was last saved).
/// Businesses run at the level they start with; unlockables change their profit, cost and
/// collecting. The double-profit times of the perks are kept here too, in seconds that run down with
/// the game's time and the time away (the doubling itself is the AllProfit bonus SkillModel sets).
/// Businesses are saved per world, the double-profit times globally.
/// </summary>
public class BusinessModel : Singleton<BusinessModel>, ISavableGlobal, ISavableLocal
{
	/// <summary>
	/// Seconds between two runs of the business cycles.
	/// </summary>
	private const float BUSINESS_TIMER_INTERVAL = 0.2f;
	/// <summary>
	/// Seconds between two updates of currentTotalBusinessPPS.
	/// </summary>
	private const float PPS_TIMER_INTERVAL = 1f;

	/// <summary>
	/// The new total profit per second, each time it changes.
	/// </summary>
	public Action<double> TotalBusinessPPSUpdatedAction;
	/// <summary>
	/// The money earned while the game was away, once it is added.
	/// </summary>
	public Action<double> InactiveMoneyCollectedDelegate;

	/// <summary>
	/// Money per second of every owned business, with all bonuses.
	/// </summary>
	public double currentTotalBusinessPPS { get; private set; }
	/// <summary>
	/// True while a business-speed skill runs.
	/// </summary>
	public bool isSupercharged { get; private set; }

	private Dictionary<BusinessID, BusinessInfo> allBusinessInfos;

	// Seconds of double profit left; 0 when none runs.
	private double doubleProfitDiamondTimeLeft;
	private double doubleProfitVideoTimeLeft;

	/// <summary>
	/// Seconds since the loaded world was last saved, paid once the game has loaded.
	/// </summary>
	private double secondsSinceLastSave;
	/// <summary>
	/// Seconds since the global save was written, taken off the double-profit times once the game
	/// has loaded.
	/// </summary>
	private double secondsSinceGlobalSave;

	void Awake()
	{
		Singleton<GHTime>.instance.InactiveElapsedTime += InactiveElapsedTimeHandler;
		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
		Singleton<GameController>.instance.GameResetDelegate += GameResetHandler;
		ParseBusinessInfos();
	}

	void OnDestroy()
	{
		Singleton<GHTime>.instance.InactiveElapsedTime -= InactiveElapsedTimeHandler;
		Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
		Singleton<GameController>.instance.GameResetDelegate -= GameResetHandler;
	}

	/// <summary>
	/// Columns: BusinessID (Business1..Business10), BaseProfit (per cycle at level 1), Speed
	/// (seconds per cycle), BaseCost, StartLevel. Rows without a readable BusinessID or with a
	/// Speed not above 0 are skipped.
	/// </summary>
	private void ParseBusinessInfos()
	{
		allBusinessInfos = new Dictionary<BusinessID, BusinessInfo>();
		InfoDoc infoDoc = InfoDocs.GetInfoDoc("BusinessInfo");
		for (int row = 0; row < infoDoc.GetRowCount(); row++) {
			BusinessID businessID;
			if (!infoDoc.TryGetCell<BusinessID>(row, "BusinessID", out businessID)) {
				continue;
			}
			BusinessInfo businessInfo = new BusinessInfo();
			businessInfo.ID = businessID;
			infoDoc.TryGetCell<double>(row, "BaseProfit", out businessInfo.baseProfit);
			infoDoc.TryGetCell<float>(row, "Speed", out businessInfo.secondsPerCycle);
			infoDoc.TryGetCell<double>(row, "BaseCost", out businessInfo.baseCost, false);
			infoDoc.TryGetCell<int>(row, "StartLevel", out businessInfo.startLevel, false);
			if (businessInfo.secondsPerCycle <= 0f) {
				Debug.LogError("BusinessInfo: " + businessID + " needs a Speed above 0");
				continue;
			}
			businessInfo.ResetState();
			allBusinessInfos[businessID] = businessInfo;
		}
	}

	private void GameLoadedHandler(bool isNewGame, bool isNewWorld)
	{
		// After SkillModel has put the double profit of a saved skill back on.
		RunDoubleProfitTimes(secondsSinceGlobalSave);
		secondsSinceGlobalSave = 0d;
		RunCurrentTotalBusinessPPSTimer();
		InvokeRepeating("RunBusinessTimer", BUSINESS_TIMER_INTERVAL, BUSINESS_TIMER_INTERVAL);
		if (secondsSinceLastSave > 0d) {
			// Paid on the next frame, once every model has applied its bonuses on load.
			Invoke("CollectMoneySinceLastSave", 0f);
		}
	}

	private void GameResetHandler()
	{
		CancelInvoke("RunBusinessTimer");
		CancelInvoke("UpdateCurrentTotalBusinessPPS");
		CancelInvoke("CollectMoneySinceLastSave");
	}

	/// <summary>
	/// Moves every owned business on by one timer interval and pays the cycles that ended.
	/// </summary>
	private void RunBusinessTimer()
	{
		double earned = 0d;
		foreach (BusinessInfo businessInfo in allBusinessInfos.Values) {
			if (businessInfo.level <= 0) {
				continue;
			}
			businessInfo.cycleProgress += BUSINESS_TIMER_INTERVAL * businessInfo.currentSpeed;
			if (businessInfo.cycleProgress >= 1d) {
				// A cycle shorter than the interval ends several times in one run.
				double cycles = Math.Floor(businessInfo.cycleProgress);
				businessInfo.cycleProgress -= cycles;
				earned += cycles * businessInfo.GetCurrentProfit();
			}
		}
		if (earned > 0d) {
			Singleton<PlayerModel>.instance.AddMoney(earned);
		}
		RunDoubleProfitTimes(BUSINESS_TIMER_INTERVAL);
	}

	/// <summary>
	/// Works the total out now and from then on every PPS_TIMER_INTERVAL.
	/// </summary>
	public void RunCurrentTotalBusinessPPSTimer()
	{
		UpdateCurrentTotalBusinessPPS();
		CancelInvoke("UpdateCurrentTotalBusinessPPS");
		InvokeRepeating("UpdateCurrentTotalBusinessPPS", PPS_TIMER_INTERVAL, PPS_TIMER_INTERVAL);
	}

	private void UpdateCurrentTotalBusinessPPS()
	{
		double totalPPS = 0d;
		foreach (BusinessInfo businessInfo in allBusinessInfos.Values) {
			totalPPS += businessInfo.GetCurrentPPS();
		}
		if (totalPPS > ServerVarsModel.maxMoney) {
			totalPPS = ServerVarsModel.maxMoney;
		}
		bool changed = totalPPS != currentTotalBusinessPPS;
		currentTotalBusinessPPS = totalPPS;
		Singleton<AchievementModel>.instance.UpdateMaxBusinessPPS(totalPPS);
		if (changed && TotalBusinessPPSUpdatedAction != null) {
			TotalBusinessPPSUpdatedAction(currentTotalBusinessPPS);
		}
	}

	/// <summary>
	/// What the businesses that collect by themselves earn in that many seconds at today's profit:
	/// what time away pays.
	/// </summary>
	public double EstimateAllBusinessProfitByTime(int seconds)
	{
		return EstimateInactiveProfit(seconds);
	}

	private double EstimateInactiveProfit(double seconds)
	{
		if (!(seconds > 0d)) {
			return 0d;
		}
		double profit = 0d;
		foreach (BusinessInfo businessInfo in allBusinessInfos.Values) {
			if (businessInfo.autoCollect) {
				profit += businessInfo.GetCurrentPPS() * seconds;
			}
		}
		return Math.Min(profit, ServerVarsModel.maxMoney);
	}

	/// <summary>
	/// Back from a pause of that many seconds.
	/// </summary>
	private void InactiveElapsedTimeHandler(float seconds)
	{
		if (!GameController.isGameLoaded) {
			return;
		}
		CollectInactiveMoney(seconds);
		RunDoubleProfitTimes(seconds);
	}

	private void CollectMoneySinceLastSave()
	{
		double seconds = secondsSinceLastSave;
		secondsSinceLastSave = 0d;
		CollectInactiveMoney(seconds);
	}

	private void CollectInactiveMoney(double seconds)
	{
		double amount = EstimateInactiveProfit(seconds);
		if (amount <= 0d) {
			return;
		}
		Singleton<PlayerModel>.instance.AddMoney(amount);
		if (InactiveMoneyCollectedDelegate != null) {
			InactiveMoneyCollectedDelegate(amount);
		}
	}

	public BusinessInfo GetBusinessInfo(BusinessID businessID)
	{
		BusinessInfo businessInfo;
		if (allBusinessInfos.TryGetValue(businessID, out businessInfo)) {
			return businessInfo;
		}
		Debug.LogError("No business info for " + businessID);
		return null;
	}

	public static string GetBusinessName(BusinessID businessID)
	{
		return LocalizationModel.GetLocalizedString("BUSINESS_NAME_" + businessID.ToString());
	}

	/// <summary>
	/// Multiplies the profit of one business, e.g. 2 doubles it.
	/// </summary>
	public void ModifyBaseProfit(BusinessID businessID, float amount)
	{
		BusinessInfo businessInfo = GetBusinessInfo(businessID);
		if (businessInfo == null || !IsValidMultiplier(amount)) {
			return;
		}
		businessInfo.profitMultiplier *= amount;
		UpdateCurrentTotalBusinessPPS();
	}

	/// <summary>
	/// Multiplies the profit of every business.
	/// </summary>
	public void ModifyAllBaseProfit(float amount)
	{
		if (!IsValidMultiplier(amount)) {
			return;
		}
		foreach (BusinessInfo businessInfo in allBusinessInfos.Values) {
			businessInfo.profitMultiplier *= amount;
		}
		UpdateCurrentTotalBusinessPPS();
	}

	/// <summary>
	/// Multiplies the cost of one business, e.g. 0.9 takes 10% off.
	/// </summary>
	public void ModifyBaseCost(BusinessID businessID, float amount)
	{
		BusinessInfo businessInfo = GetBusinessInfo(businessID);
		if (businessInfo == null || !IsValidMultiplier(amount)) {
			return;
		}
		businessInfo.costMultiplier *= amount;
	}

	public void ModifyAutoCollect(BusinessID businessID, bool autoCollect)
	{
		BusinessInfo businessInfo = GetBusinessInfo(businessID);
		if (businessInfo == null) {
			return;
		}
		businessInfo.autoCollect = autoCollect;
	}

	private static bool IsValidMultiplier(float amount)
	{
		// A multiplier of 0 could never be undone.
		if (!(amount > 0f)) {
			Debug.LogError("Business multiplier must be above 0: " + amount);
			return false;
		}
		return true;
	}

	public void ShowSupercharged()
	{
		isSupercharged = true;
	}

	public void HideSupercharged()
	{
		isSupercharged = false;
	}

	/// <summary>
	/// Adds seconds to the diamond perk's double profit, to what is left if it runs.
	/// </summary>
	public void AddDoubleProfitDiamondTime(float seconds)
	{
		if (seconds > 0f) {
			doubleProfitDiamondTimeLeft += seconds;
		}
	}

	/// <summary>
	/// Adds seconds to the video's (and the mini-games') double profit.
	/// </summary>
	public void AddDoubleProfitVideoTime(float seconds)
	{
		if (seconds > 0f) {
			doubleProfitVideoTimeLeft += seconds;
		}
	}

	public double GetDoubleDiamondTimeLeft()
	{
		return doubleProfitDiamondTimeLeft;
	}

	public double GetDoubleVideoTimeLeft()
	{
		return doubleProfitVideoTimeLeft;
	}

	/// <summary>
	/// Runs both double-profit times down by that many seconds.
	/// </summary>
	private void RunDoubleProfitTimes(double seconds)
	{
		if (!(seconds > 0d)) {
			return;
		}
		if (doubleProfitDiamondTimeLeft > 0d) {
			doubleProfitDiamondTimeLeft -= seconds;
			if (doubleProfitDiamondTimeLeft <= 0d) {
				doubleProfitDiamondTimeLeft = 0d;
				DoubleProfitTimeEnded(SkillID.DoubleProfitDiamond);
			}
		}
		if (doubleProfitVideoTimeLeft > 0d) {
			doubleProfitVideoTimeLeft -= seconds;
			if (doubleProfitVideoTimeLeft <= 0d) {
				doubleProfitVideoTimeLeft = 0d;
				DoubleProfitTimeEnded(SkillID.DoubleProfitVideo);
			}
		}
	}

	/// <summary>
	/// A double-profit time has run out: SkillModel returns the skill to Ready, which takes its
	/// AllProfit bonus back out.
	/// </summary>
	private void DoubleProfitTimeEnded(SkillID skillID)
	{
		Singleton<SkillModel>.instance.ResetSkillCooldown(skillID);
	}

	public SaveDict GetSaveDictGlobal()
	{
		SaveDict saveDict = new SaveDict();
		saveDict.Add("doubleProfitDiamondTimeLeft", doubleProfitDiamondTimeLeft);
		saveDict.Add("doubleProfitVideoTimeLeft", doubleProfitVideoTimeLeft);
		saveDict.Add("lastSaveTimeUTC", GHTime.currentTimeUTC);
		return saveDict;
	}

	public void LoadSaveDictGlobal(SaveDict saveDict)
	{
		doubleProfitDiamondTimeLeft = Math.Max(saveDict.GetValueOrDefault("doubleProfitDiamondTimeLeft", 0d), 0d);
		doubleProfitVideoTimeLeft = Math.Max(saveDict.GetValueOrDefault("doubleProfitVideoTimeLeft", 0d), 0d);
		secondsSinceGlobalSave = GetSecondsSince(saveDict);
	}

	/// <summary>
	/// The time of the save goes with it, so the next load can pay the time in between.
	/// </summary>
	public SaveDict GetSaveDictLocal()
	{
		Dictionary<BusinessID, Dictionary<string, object>> businesses = new Dictionary<BusinessID, Dictionary<string, object>>();
		foreach (BusinessInfo businessInfo in allBusinessInfos.Values) {
			businesses[businessInfo.ID] = businessInfo.GetSaveDict();
		}
		SaveDict saveDict = new SaveDict();
		saveDict.Add("allBusinesses", businesses);
		saveDict.Add("lastSaveTimeUTC", GHTime.currentTimeUTC);
		return saveDict;
	}

	/// <summary>
	/// An empty dict (a new world, or after a prestige) starts every business over and pays no
	/// time away.
	/// </summary>
	public void LoadSaveDictLocal(SaveDict saveDict)
	{
		Dictionary<BusinessID, Dictionary<string, object>> businesses = saveDict.GetValueOrDefault<Dictionary<BusinessID, Dictionary<string, object>>>("allBusinesses", null);
		foreach (BusinessInfo businessInfo in allBusinessInfos.Values) {
			Dictionary<string, object> businessSave;
			if (businesses != null && businesses.TryGetValue(businessInfo.ID, out businessSave) && businessSave != null) {
				businessInfo.LoadSaveDict(businessSave);
			} else {
				businessInfo.ResetState();
			}
		}

		secondsSinceLastSave = GetSecondsSince(saveDict);
	}

	/// <summary>
	/// Seconds from the time a save was written until now; 0 for a save without one (new) or a
	/// clock set back.
	/// </summary>
	private static double GetSecondsSince(SaveDict saveDict)
	{
		if (!saveDict.ContainsKey("lastSaveTimeUTC")) {
			return 0d;
		}
		DateTime lastSaveTimeUTC = saveDict.GetValueOrDefault("lastSaveTimeUTC", GHTime.currentTimeUTC);
		return Math.Max((GHTime.currentTimeUTC - lastSaveTimeUTC).TotalSeconds, 0d);
	}
}
