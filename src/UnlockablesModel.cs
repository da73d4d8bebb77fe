/*
 * Holds the game's unlockable upgrades. Awake reads every typed row of the UnlockablesInfo doc
 * into a table keyed by gap-free sequential ids, then maps effect names to icon sprites. Players
 * see a window of at most ten ids, filled in id order from a cursor that only moves forward.
 * Buying one spends money, applies its effect to the business, skill, player or bonus models,
 * removes it from the window and refills the window. The window list is created only by
 * LoadSaveDictLocal, so a load must run before any refresh, buy or count call.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UnlockablesModel : Singleton<UnlockablesModel>, ISavableLocal {

	/// <summary>
	/// Upper bound on how many unlockables are offered at once; RefreshCurrentUnlockables tops the
	/// window up to this size while ids remain.
	/// </summary>
	public const int UNLOCKABLES_SHOW_COUNT = 10;
	public const int FIRST_ID = 0;

	/// <summary>
	/// Ids run from 0 to Count-1 with no gaps, because ParseInfoDoc numbers only the rows it keeps.
	/// </summary>
	private Dictionary<int, UnlockableInfo> allUnlockablesInfo;
	/// <summary>
	/// Ids on offer stay in ascending order, since they are only appended in id order and removed.
	/// BuyUnlockable takes an index into this list, not an id.
	/// </summary>
	public List<int> currentUnlockables { get; private set; }

	/// <summary>
	/// Next id to offer. Every id below it has been either offered or bought, which
	/// GetUnlockableCount relies on.
	/// </summary>
	private int lastShownUnlockableID;
	/// <summary>
	/// Raised once after each successful purchase, after the window has been refilled.
	/// </summary>
	public System.Action<UnlockableInfo> UnlockableChangedDelegate;

	// this is the id of the newest info doc available game data: it doesnt have to be the same as the amount of info docs (object) 
	private int lastAvailableUnlockableID;

	public Sprite[] unlockableIcons;
	/// <summary>
	/// Awake reads unlockableIcons[0] through [42], so the array must hold at least 43 sprites or
	/// Awake throws.
	/// </summary>
	public Dictionary<string, Sprite> unlockableIconDict = new Dictionary<string, Sprite> (45);

	void Awake () {
		ParseInfoDoc();

		this.unlockableIconDict ["AllProfit"] = this.unlockableIcons [0];
		this.unlockableIconDict ["BuildingAutoCollect_Business1"] = this.unlockableIcons [1];
		this.unlockableIconDict ["BuildingAutoCollect_Business2"] = this.unlockableIcons [2];
		this.unlockableIconDict ["BuildingAutoCollect_Business3"] = this.unlockableIcons [3];
		this.unlockableIconDict ["BuildingAutoCollect_Business4"] = this.unlockableIcons [4];
		this.unlockableIconDict ["BuildingAutoCollect_Business5"] = this.unlockableIcons [5];
		this.unlockableIconDict ["BuildingAutoCollect_Business6"] = this.unlockableIcons [6];
		this.unlockableIconDict ["BuildingAutoCollect_Business7"] = this.unlockableIcons [7];
		this.unlockableIconDict ["BuildingAutoCollect_Business8"] = this.unlockableIcons [8];
		this.unlockableIconDict ["BuildingAutoCollect_Business9"] = this.unlockableIcons [9];
		this.unlockableIconDict ["BuildingAutoCollect_Business10"] = this.unlockableIcons [10];
		this.unlockableIconDict ["TapCost"] = this.unlockableIcons [11];
		this.unlockableIconDict ["TapProfit"] = this.unlockableIcons [12];
		this.unlockableIconDict ["ThisBuildingCost_Business1"] = this.unlockableIcons [13];
		this.unlockableIconDict ["ThisBuildingCost_Business2"] = this.unlockableIcons [14];
		this.unlockableIconDict ["ThisBuildingCost_Business3"] = this.unlockableIcons [15];
		this.unlockableIconDict ["ThisBuildingCost_Business4"] = this.unlockableIcons [16];
		this.unlockableIconDict ["ThisBuildingCost_Business5"] = this.unlockableIcons [17];
		this.unlockableIconDict ["ThisBuildingCost_Business6"] = this.unlockableIcons [18];
		this.unlockableIconDict ["ThisBuildingCost_Business7"] = this.unlockableIcons [19];
		this.unlockableIconDict ["ThisBuildingCost_Business8"] = this.unlockableIcons [20];
		this.unlockableIconDict ["ThisBuildingCost_Business9"] = this.unlockableIcons [21];
		this.unlockableIconDict ["ThisBuildingCost_Business10"] = this.unlockableIcons [22];
		this.unlockableIconDict ["ThisBuildingEarning_Business1"] = this.unlockableIcons [23];
		this.unlockableIconDict ["ThisBuildingEarning_Business2"] = this.unlockableIcons [24];
		this.unlockableIconDict ["ThisBuildingEarning_Business3"] = this.unlockableIcons [25];
		this.unlockableIconDict ["ThisBuildingEarning_Business4"] = this.unlockableIcons [26];
		this.unlockableIconDict ["ThisBuildingEarning_Business5"] = this.unlockableIcons [27];
		this.unlockableIconDict ["ThisBuildingEarning_Business6"] = this.unlockableIcons [28];
		this.unlockableIconDict ["ThisBuildingEarning_Business7"] = this.unlockableIcons [29];
		this.unlockableIconDict ["ThisBuildingEarning_Business8"] = this.unlockableIcons [30];
		this.unlockableIconDict ["ThisBuildingEarning_Business9"] = this.unlockableIcons [31];
		this.unlockableIconDict ["ThisBuildingEarning_Business10"] = this.unlockableIcons [32];
		this.unlockableIconDict ["UnlockSkill_AutoTap"] = this.unlockableIcons [33];
		this.unlockableIconDict ["UnlockSkill_BurstCash"] = this.unlockableIcons [34];
		this.unlockableIconDict ["UnlockSkill_BusinessDuration"] = this.unlockableIcons [35];
		this.unlockableIconDict ["UnlockSkill_CritChance"] = this.unlockableIcons [36];
		this.unlockableIconDict ["UnlockSkill_SuperTap"] = this.unlockableIcons [37];
		this.unlockableIconDict ["UpgradeSkill_AutoTap"] = this.unlockableIcons [38];
		this.unlockableIconDict ["UpgradeSkill_BurstCash"] = this.unlockableIcons [39];
		this.unlockableIconDict ["UpgradeSkill_BusinessDuration"] = this.unlockableIcons [40];
		this.unlockableIconDict ["UpgradeSkill_CritChance"] = this.unlockableIcons [41];
		this.unlockableIconDict ["UpgradeSkill_SuperTap"] = this.unlockableIcons [42];

	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public SaveDict GetSaveDictLocal()
	{
		SaveDict saveDict = new SaveDict();
		saveDict["currentUnlockables"] = currentUnlockables;
		saveDict["lastUnlockableID"] = lastShownUnlockableID;
		return saveDict;
	}

	public void LoadSaveDictLocal(SaveDict saveDict)
	{
		currentUnlockables = saveDict.GetValueOrEmpty<List<int>>("currentUnlockables");
		// A missing cursor starts at FIRST_ID, so a fresh save offers ids from 0. The refresh then
		// fills any free room in the loaded window from the cursor.
		lastShownUnlockableID = saveDict.GetValueOrDefault<int>("lastUnlockableID", FIRST_ID);
		RefreshCurrentUnlockables(true);
	}

	private void ParseInfoDoc()
	{
		allUnlockablesInfo = new Dictionary<int, UnlockableInfo>();
		InfoDoc infoDoc = InfoDocs.GetInfoDoc("UnlockablesInfo");
		// Counts kept rows only, so a skipped None row leaves no gap: rows A, None, B get ids 0
		// and 1.
		int index = 0;
		for (int rowIndex = 0; rowIndex < infoDoc.GetRowCount(); rowIndex++) {
			UnlockableType type;
			infoDoc.TryGetCell<UnlockableType> (rowIndex, "Type", out type, false);
			if(type == UnlockableType.None) {continue;}
			double cost;
			infoDoc.TryGetCell<double> (rowIndex, "Cost", out cost, false);
			int itemID;
			infoDoc.TryGetCell<int> (rowIndex, "ItemID", out itemID, false);
			float amount;
			// A missing Amount cell falls back to 1.
			if(!infoDoc.TryGetCell<float> (rowIndex, "Amount", out amount, false)) {amount = 1;}
			string name = "Default";
			infoDoc.TryGetCell<string>(rowIndex, "Name", out name, true);
			UnlockableInfo unlockableInfo = new UnlockableInfo();
			unlockableInfo.InitInfo(index, type, cost, itemID, amount,name);
			allUnlockablesInfo[index] = unlockableInfo;
			// Ends as the highest id assigned, which is the last id AddNextCurrentUnlockable may
			// offer.
			lastAvailableUnlockableID = index;
			index++;
		}
	}

	public void RefreshCurrentUnlockables(bool needToRefreshHUD = true)
	{
		// Number of free slots: 7 offered leaves 3 additions. Each addition does nothing once the
		// cursor passes the last id, so near the end the window stays short.
		int unlockablesToRefreshAmount = UNLOCKABLES_SHOW_COUNT - currentUnlockables.Count;
		for(int index = 0; index < unlockablesToRefreshAmount; index++) {
			AddNextCurrentUnlockable();
		}

		if(needToRefreshHUD){
			// Callers that make several changes pass false and redraw once afterwards, as
			// BuyAllUnlockables does.
			Singleton<HUD>.instance.RefreshAllUnlockables();
		}
	}
	
	/**
	 *  Pick up the next unlockable info that index refers to.
	 */
	private void AddNextCurrentUnlockable()
	{
		// The cursor advances only when an id is added, so this path offers each id once and in
		// order.
		if(lastShownUnlockableID <= lastAvailableUnlockableID) {
			AddToCurrentUnlockable(lastShownUnlockableID);
			lastShownUnlockableID++;
		}

	}

	public int GetUnlockableCount()
	{
		// Every id below the cursor was offered, and the ones still offered are subtracted, which
		// leaves the bought count: cursor 15 with 10 offered gives 5.
		return lastShownUnlockableID - currentUnlockables.Count;
	}

	public int GetTotalUnlockableCount()
	{
		return allUnlockablesInfo.Count;
	}

	private void AddToCurrentUnlockable(int iID)
	{
		currentUnlockables.Add(iID);
	}
	
	public UnlockableInfo GetUnlockablesInfo(int unlockableID)
	{
		// Ids at or past the table size log an error and get the first entry instead of throwing.
		UnlockableInfo info = allUnlockablesInfo[FIRST_ID];
		if(unlockableID < allUnlockablesInfo.Count) {
			info = allUnlockablesInfo[unlockableID];
		} else {
			Debug.LogError("Can't find unlockable id:" + unlockableID);
		}
		return info;
	}

	public void BuyAllUnlockables()
	{
		bool anyboughtAvailable = true;
		int boughtCount = 0;

		// Always buys index 0, the lowest offered id, with HUD updates off. Each purchase refills
		// the window, so the loop can buy more than ten items. It stops at the first failure, from
		// too little money or an empty window.
		while(anyboughtAvailable) {
			anyboughtAvailable = BuyUnlockable(0, false);
			if(anyboughtAvailable) {
				boughtCount ++;
			}
		}

		if(boughtCount >= 1)
		{
			string notificationString =LocalizationModel.GetLocalizedString(""); 
			notificationString =  "Purchased " + boughtCount + " new unlockables";
			Singleton<NotificationModel>.instance.ShowNotification(notificationString, 3f);
		}


		// A single refresh redraws the HUD after the batch, even when nothing was bought.
		RefreshCurrentUnlockables();
	}

	public bool CanBuyAtLeastOneUnlockabe()
	{
		bool yesBuyLowestUnlockable = false;

		// Prices only the first offered entry, the same index BuyAllUnlockables buys from; money
		// is compared here, not spent.
		if(currentUnlockables.Count >= 1) {
			UnlockableInfo unlockableInfo = GetUnlockablesInfo(currentUnlockables[0]);
			if(Singleton<PlayerModel>.instance.money >= unlockableInfo.cost)
			{
				yesBuyLowestUnlockable = true;
			}
		}

		return yesBuyLowestUnlockable;
	}

	public bool BuyUnlockable(int listItemIndex, bool needToUpdateHUD = true)
	{
		bool isBought = false;
		// Rejects indexes outside the window; in test mode the log is skipped when the window is
		// simply empty.
		if(listItemIndex < 0 || listItemIndex >= currentUnlockables.Count) {
			if(GameModel.isTestMode && currentUnlockables.Count != 0) {Debug.Log("Can't buy unlockable at index:" + listItemIndex);}
			return false;
		}

		UnlockableInfo unlockableInfo = GetUnlockablesInfo(currentUnlockables[listItemIndex]);
		// On a false result nothing below runs and the method returns false.
		if(Singleton<PlayerModel>.instance.CheckEnoughMoneyThenSpend(unlockableInfo.cost, true)) {
			ApplyUnlockableEffect(unlockableInfo);
			// Removed before the refresh so the freed slot gets refilled. With cursor 10 and 10
			// offered, removal leaves 9, the refresh adds id 10 and moves the cursor to 11, and
			// GetUnlockableCount goes from 0 to 1.
			currentUnlockables.RemoveAt(listItemIndex);
			isBought = true;

			Singleton<AchievementModel>.instance.IncrementAccuUnlockables(1);

			RefreshCurrentUnlockables(needToUpdateHUD);

			if(needToUpdateHUD) {
				string notificationString = LocalizationModel.GetLocalizedString(unlockableInfo.GetDescription()); 
				Singleton<NotificationModel>.instance.ShowNotification(notificationString, 3f);
			}

			// Raised last, so listeners such as the count label read the refilled window and the
			// updated count.
			if(UnlockableChangedDelegate != null) {
				UnlockableChangedDelegate(unlockableInfo);
			}
		}
		return isBought;
	}

	public void ApplyUnlockableEffect(UnlockableInfo unlockableInfo)
	{
		int itemID = unlockableInfo.itemID;
		float amount = unlockableInfo.amount;
		// itemID is cast to BusinessID or SkillID according to the type, and amount is passed on
		// as the modifier. Types not listed, such as None, change nothing.
		switch(unlockableInfo.unlockableType) {
		case UnlockableType.BuildingAutoCollect:
			Singleton<BusinessModel>.instance.ModifyAutoCollect((BusinessID)itemID, true);
			break;
		case UnlockableType.ThisBuildingCost:
			Singleton<BusinessModel>.instance.ModifyBaseCost((BusinessID)itemID, amount);
			break;
		case UnlockableType.ThisBuildingEarning:
			Singleton<BusinessModel>.instance.ModifyBaseProfit((BusinessID)itemID, amount);
			break;
		case UnlockableType.UnlockSkill:
			Singleton<SkillModel>.instance.UpgradeSkill((SkillID)itemID, 1);
			// Unlocking, unlike upgrading, also checks whether to show the skill tutorial.
			Singleton<TutorialController>.instance.CheckToShowSkillTutorialMenu((SkillID)itemID);
			break;
		case UnlockableType.UpgradeSkill:
			Singleton<SkillModel>.instance.UpgradeSkill((SkillID)itemID, 1);
			break;
		case UnlockableType.AllProfit:
			Singleton<BusinessModel>.instance.ModifyAllBaseProfit(amount);
			//tap also is affected
			Singleton<PlayerModel>.instance.ModifyBaseProfit(amount);
			break;
		case UnlockableType.TapProfit:
			Singleton<PlayerModel>.instance.ModifyBaseProfit(amount);
			break;
		case UnlockableType.TapCost:
			Singleton<BonusModel>.instance.ModifyBonus(BonusType.TapCost, amount);
			break;
		}

	}
}
