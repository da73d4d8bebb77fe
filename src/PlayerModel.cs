using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// The tapper of the current world: the money in hand, the net worth earned since the world began
/// (or since the last prestige), the tapper's level and what one tap earns. The level is bought up to
/// TRANSFORM_LEVEL; there the tapper transforms once and levels no further. Saved per world.
/// </summary>
public class PlayerModel : Singleton<PlayerModel>, ISavableLocal
{
	private const int TRANSFORM_LEVEL = 100;
	private const double BASE_TAP_PROFIT = 1d;
	/// <summary>
	/// A tap earns BASE_TAP_PROFIT * level * PROFIT_GROWTH^(level - 1), e.g. 2 * 1.05 = 2.1 at level 2.
	/// </summary>
	private const double PROFIT_GROWTH = 1.05d;
	private const double TRANSFORM_PROFIT_MULTIPLIER = 5d;
	/// <summary>
	/// Going from level n to n + 1 costs BASE_UPGRADE_COST * COST_GROWTH^(n - 1): 5 at level 1.
	/// </summary>
	private const double BASE_UPGRADE_COST = 5d;
	private const double COST_GROWTH = 1.15d;
	/// <summary>
	/// Chance of a critical tap before the CritChance bonus (the CritChance skill multiplies it).
	/// </summary>
	private const double BASE_CRIT_CHANCE = 0.02d;
	private const double CRIT_MULTIPLIER = 10d;
	/// <summary>
	/// SlowMoneyChangedDelegate is told at most this often, in seconds.
	/// </summary>
	private const float SLOW_MONEY_INTERVAL = 0.2f;

	/// <summary>
	/// The money, at most SLOW_MONEY_INTERVAL after it changed.
	/// </summary>
	public Action<double> SlowMoneyChangedDelegate;
	public Action<double> TapProfitChangedDelegate;
	public Action levelChangedDelegate;

	public ObscuredDouble money { get; private set; }
	public ObscuredDouble netWorth { get; private set; }
	public int level { get; private set; }
	public double currentProfit { get; private set; }

	private ObscuredBool isTransformed;
	/// <summary>
	/// Product of the TapProfit and AllProfit unlockables bought in this world.
	/// </summary>
	private double baseProfitMultiplier = 1d;
	private bool moneyChanged;

	// Copies of the BonusModel multipliers, taken once the game has loaded and on every change, so
	// the list item can price an upgrade before BonusModel has woken.
	private double tapProfitBonus = 1d;
	private double tapCostBonus = 1d;
	private double critChanceBonus = 1d;

	/// <summary>
	/// How many levels the money buys now, up to the transform level: what the Max buy multiplier
	/// buys and shows. 0 when not even one level is affordable.
	/// </summary>
	public int upgradeMaxLevel {
		get {
			int levelsLeft = TRANSFORM_LEVEL - level;
			if (levelsLeft <= 0 || money < GetUpgradeCost(1)) {
				return 0;
			}
			// The geometric sum solved for n: cost(n) = firstCost * (g^n - 1) / (g - 1) <= money.
			double firstCost = GetUpgradeCost(1);
			double count = Math.Log(money * (COST_GROWTH - 1d) / firstCost + 1d) / Math.Log(COST_GROWTH);
			int levels = (int)Math.Min(Math.Floor(count), levelsLeft);
			// Rounding can put the sum one level over the money either way; step to the exact count.
			while (levels > 0 && GetUpgradeCost(levels) > money) {
				levels--;
			}
			while (levels < levelsLeft && GetUpgradeCost(levels + 1) <= money) {
				levels++;
			}
			return levels;
		}
	}

	void Awake()
	{
		Singleton<GameController>.instance.SaveFileLoadedDelegate += SaveFileLoadedHandler;
		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
		Singleton<BonusModel>.instance.bonusUpdatedDelegate += BonusUpdatedHandler;
		ResetPlayer();
		InvokeRepeating("CheckMoneyChanged", SLOW_MONEY_INTERVAL, SLOW_MONEY_INTERVAL);
	}

	void OnDestroy()
	{
		Singleton<GameController>.instance.SaveFileLoadedDelegate -= SaveFileLoadedHandler;
		Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
		Singleton<BonusModel>.instance.bonusUpdatedDelegate -= BonusUpdatedHandler;
	}

	private void ResetPlayer()
	{
		money = 0d;
		netWorth = 0d;
		level = 1;
		isTransformed = false;
		baseProfitMultiplier = 1d;
		RecalculateProfit(false);
		moneyChanged = true;
	}

	/// <summary>
	/// The loaded level and profit are told even when equal to the defaults, since the list item may
	/// have shown nothing yet.
	/// </summary>
	private void SaveFileLoadedHandler(bool isNewGame, bool isNewWorld)
	{
		ReadBonuses();
		RecalculateProfit(false);
		if (TapProfitChangedDelegate != null) TapProfitChangedDelegate(currentProfit);
		if (levelChangedDelegate != null) levelChangedDelegate();
	}

	/// <summary>
	/// Bonuses set while loading (prestige, skills) told nobody, so they are read again here.
	/// </summary>
	private void GameLoadedHandler(bool isNewGame, bool isNewWorld)
	{
		ReadBonuses();
		RecalculateProfit(true);
		moneyChanged = true;
	}

	private void BonusUpdatedHandler(BonusType bonusType, double newValue)
	{
		if (bonusType == BonusType.TapProfit || bonusType == BonusType.AllProfit || bonusType == BonusType.TapCost || bonusType == BonusType.AllUpgradeCost || bonusType == BonusType.CritChance) {
			ReadBonuses();
			RecalculateProfit(true);
			// A cheaper upgrade may now be affordable.
			moneyChanged = true;
		}
	}

	private void ReadBonuses()
	{
		BonusModel bonusModel = Singleton<BonusModel>.instance;
		tapProfitBonus = bonusModel.GetBonus(BonusType.TapProfit) * bonusModel.GetBonus(BonusType.AllProfit);
		tapCostBonus = bonusModel.GetBonus(BonusType.TapCost) * bonusModel.GetBonus(BonusType.AllUpgradeCost);
		critChanceBonus = bonusModel.GetBonus(BonusType.CritChance);
	}

	private void RecalculateProfit(bool notify)
	{
		double profit = BASE_TAP_PROFIT * level * Math.Pow(PROFIT_GROWTH, level - 1) * baseProfitMultiplier * tapProfitBonus;
		if (isTransformed) {
			profit *= TRANSFORM_PROFIT_MULTIPLIER;
		}
		if (profit > ServerVarsModel.maxMoney) {
			profit = ServerVarsModel.maxMoney;
		}
		bool changed = profit != currentProfit;
		currentProfit = profit;
		if (notify && changed && TapProfitChangedDelegate != null) {
			TapProfitChangedDelegate(currentProfit);
		}
	}

	private void CheckMoneyChanged()
	{
		// Listeners read other models too, which are ready only once the game has loaded.
		if (!moneyChanged || !GameController.isGameLoaded) {
			return;
		}
		moneyChanged = false;
		if (SlowMoneyChangedDelegate != null) SlowMoneyChangedDelegate(money);
	}

	/// <summary>
	/// Money earned in any way: taps, businesses, skills, time away. It adds to the net worth and
	/// the total profit too. Both stay at or under ServerVarsModel.maxMoney.
	/// </summary>
	public void AddMoney(double amount)
	{
		// Also refuses NaN.
		if (!(amount > 0d)) {
			return;
		}
		money = Math.Min(money + amount, ServerVarsModel.maxMoney);
		netWorth = Math.Min(netWorth + amount, ServerVarsModel.maxMoney);
		moneyChanged = true;

		AchievementModel achievementModel = Singleton<AchievementModel>.instance;
		achievementModel.statsAccuCash = Math.Min(achievementModel.statsAccuCash + amount, ServerVarsModel.maxMoney);
		achievementModel.UpdateMaxNetworth(netWorth);
	}

	/// <summary>
	/// The money of one tap. PlayerController passes the amount of a critical tap, and 0 for a plain
	/// tap, which earns currentProfit.
	/// </summary>
	public void EarnTapMoney(double amount)
	{
		if (amount <= 0d) {
			amount = currentProfit;
		}
		AddMoney(Math.Min(amount, ServerVarsModel.maxMoney));
	}

	/// <summary>
	/// Spends cost if the money covers it. needToSave asks for a save after spending (SaveModel
	/// spaces saves out itself).
	/// </summary>
	public bool CheckEnoughMoneyThenSpend(double cost, bool needToSave = false)
	{
		if (cost < 0d || double.IsNaN(cost) || money < cost) {
			return false;
		}
		money = money - cost;
		moneyChanged = true;
		if (needToSave) {
			Singleton<SaveModel>.instance.Save();
		}
		return true;
	}

	public bool IsTapMoneyCritical()
	{
		double chance = Math.Min(BASE_CRIT_CHANCE * critChanceBonus, 1d);
		return UnityEngine.Random.value < chance;
	}

	public double GetCritialAmount()
	{
		return Math.Min(currentProfit * CRIT_MULTIPLIER, ServerVarsModel.maxMoney);
	}

	/// <summary>
	/// Cost of the next levels, at most the levels left before the transform; 0 when none is left.
	/// The TapCost and AllUpgradeCost bonuses scale it.
	/// </summary>
	public double GetUpgradeCost(int levels)
	{
		int count = Math.Min(levels, TRANSFORM_LEVEL - level);
		if (count <= 0) {
			return 0d;
		}
		double firstCost = BASE_UPGRADE_COST * Math.Pow(COST_GROWTH, level - 1);
		double cost = firstCost * (Math.Pow(COST_GROWTH, count) - 1d) / (COST_GROWTH - 1d) * tapCostBonus;
		return Math.Min(cost, ServerVarsModel.maxMoney);
	}

	/// <summary>
	/// Buys the levels the multiplier names (UpgradeMax: upgradeMaxLevel), all or none.
	/// </summary>
	public void Upgrade(UpgradeAmount upgradeAmount)
	{
		if (isTransformed) {
			return;
		}
		int levels = upgradeAmount == UpgradeAmount.UpgradeMax ? upgradeMaxLevel : (int)upgradeAmount;
		levels = Math.Min(levels, TRANSFORM_LEVEL - level);
		if (levels <= 0) {
			return;
		}
		if (!CheckEnoughMoneyThenSpend(GetUpgradeCost(levels), true)) {
			return;
		}
		level += levels;
		Singleton<AchievementModel>.instance.statsAccuPlayerUpgrades += levels;
		RecalculateProfit(true);
		if (levelChangedDelegate != null) levelChangedDelegate();
	}

	public bool IsReadyToTransform()
	{
		return !isTransformed && level >= TRANSFORM_LEVEL;
	}

	public bool IsTransformed()
	{
		return isTransformed;
	}

	/// <summary>
	/// Free once the last level is bought; multiplies tap profit by TRANSFORM_PROFIT_MULTIPLIER.
	/// </summary>
	public void TransformPlayer()
	{
		if (!IsReadyToTransform()) {
			return;
		}
		isTransformed = true;
		RecalculateProfit(true);
		if (levelChangedDelegate != null) levelChangedDelegate();
		Singleton<SaveModel>.instance.Save();
	}

	/// <summary>
	/// Multiplies tap profit (TapProfit and AllProfit unlockables), e.g. 2 doubles it.
	/// </summary>
	public void ModifyBaseProfit(float amount)
	{
		baseProfitMultiplier *= amount;
		RecalculateProfit(true);
	}

	/// <summary>
	/// The rank of the best net worth ever: a title per three powers of ten (thousands, millions,
	/// ...), up to ServerVarsModel.maxPlayerTitleIndex.
	/// </summary>
	public string GetCurrentTitle()
	{
		int titleIndex = Singleton<AchievementModel>.instance.GetMaxNetworthExponent() / 3;
		titleIndex = Mathf.Clamp(titleIndex, 0, ServerVarsModel.maxPlayerTitleIndex);
		return LocalizationModel.GetLocalizedString("PLAYER_TITLE_" + titleIndex);
	}

	public SaveDict GetSaveDictLocal()
	{
		SaveDict saveDict = new SaveDict();
		saveDict.Add("money", (double)money);
		saveDict.Add("netWorth", (double)netWorth);
		saveDict.Add("level", level);
		saveDict.Add("isTransformed", (bool)isTransformed);
		saveDict.Add("baseProfitMultiplier", baseProfitMultiplier);
		// Only the TapCost unlockables bought in this world set this bonus, and BonusModel is not saved.
		saveDict.Add("tapCostBonus", Singleton<BonusModel>.instance.GetBonus(BonusType.TapCost));
		return saveDict;
	}

	/// <summary>
	/// An empty dict (a new world, or after a prestige) starts the tapper over.
	/// </summary>
	public void LoadSaveDictLocal(SaveDict saveDict)
	{
		ResetPlayer();
		money = Math.Min(Math.Max(saveDict.GetValueOrDefault("money", 0d), 0d), ServerVarsModel.maxMoney);
		netWorth = Math.Min(Math.Max(saveDict.GetValueOrDefault("netWorth", 0d), 0d), ServerVarsModel.maxMoney);
		level = Mathf.Clamp(saveDict.GetValueOrDefault("level", 1), 1, TRANSFORM_LEVEL);
		isTransformed = saveDict.GetValueOrDefault("isTransformed", false);
		double multiplier = saveDict.GetValueOrDefault("baseProfitMultiplier", 1d);
		baseProfitMultiplier = multiplier > 0d ? multiplier : 1d;
		Singleton<BonusModel>.instance.ModifyBonus(BonusType.TapCost, saveDict.GetValueOrDefault("tapCostBonus", 1d));
		RecalculateProfit(false);
	}
}
