using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The player's statistics over every world and prestige, shown in the stats panel: taps, money,
/// critical taps, purchases, skill uses, the best net worth and business profit, the army sent and
/// the day of install. Saved in the global save.
/// </summary>
public class AchievementModel : Singleton<AchievementModel>, ISavableGlobal
{
	/// <summary>
	/// statsSkillCount holds one count per main skill, SkillID 1..5 at index 0..4.
	/// </summary>
	private const int MAIN_SKILL_COUNT = 5;

	public int statsTaps;
	public double statsAccuCash;
	/// <summary>
	/// Critical taps ("cash stacks").
	/// </summary>
	public int statsAccuCritical;
	public int statsAccuUnlockables;
	public int statsAccuBusinessUpgrades;
	public int statsAccuImprovements;
	public int statsAccuPlayerUpgrades;
	public int statsFairyClicked;
	public double statsMaxBusinessPPS;
	/// <summary>
	/// The best net worth of any world. The rank titles and their diamonds follow it, hence obscured.
	/// </summary>
	public ObscuredDouble statsMaxNetworth { get; private set; }
	/// <summary>
	/// Boxed ints, one per main skill.
	/// </summary>
	public List<object> statsSkillCount = NewSkillCounts();
	public double statsTotalArmySent;

	private DateTime installTimeUTC;

	private Dictionary<AchievementType, AchievementInfo> achievements;

	void Awake()
	{
		ParseAchievementInfos();
		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
	}

	void OnDestroy()
	{
		Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
	}

	private void GameLoadedHandler(bool isNewGame, bool isNewWorld)
	{
		foreach (AchievementType achievementType in achievements.Keys) {
			RefreshAchievement(achievementType);
		}
	}

	/// <summary>
	/// One row per tier of an achievement: Type, Goal, Reward (diamonds), in tier order.
	/// </summary>
	private void ParseAchievementInfos()
	{
		achievements = new Dictionary<AchievementType, AchievementInfo>();
		InfoDoc infoDoc = InfoDocs.GetInfoDoc("AchievementInfo");
		for (int row = 0; row < infoDoc.GetRowCount(); row++) {
			AchievementType type;
			double goal;
			int reward;
			if (!infoDoc.TryGetCell<AchievementType>(row, "Type", out type) || !infoDoc.TryGetCell<double>(row, "Goal", out goal) || !infoDoc.TryGetCell<int>(row, "Reward", out reward)) {
				continue;
			}
			if (!achievements.ContainsKey(type)) {
				achievements[type] = new AchievementInfo(type);
			}
			achievements[type].AddTier(goal, reward);
		}
	}

	/// <summary>
	/// Null for a type that has no rows.
	/// </summary>
	public AchievementInfo GetAchievementInfo(AchievementType achievementType)
	{
		AchievementInfo info;
		achievements.TryGetValue(achievementType, out info);
		return info;
	}

	/// <summary>
	/// Hands the achievement the current value of the stat it counts.
	/// </summary>
	public void RefreshAchievement(AchievementType achievementType)
	{
		AchievementInfo info = GetAchievementInfo(achievementType);
		if (info == null || info.status == AchievementStatus.Completed) {
			return;
		}
		info.Refresh(GetAchievementValue(achievementType));
	}

	private double GetAchievementValue(AchievementType achievementType)
	{
		switch (achievementType) {
		case AchievementType.Taps: return statsTaps;
		case AchievementType.Networth: return statsMaxNetworth;
		case AchievementType.BusinessPPS: return statsMaxBusinessPPS;
		case AchievementType.FairyPresent: return statsFairyClicked;
		case AchievementType.TechCards: return Singleton<TechModel>.instance.techCardReceivedCount;
		case AchievementType.PrestigeBonus: return Singleton<CountryModel>.instance.prestigeBonus;
		case AchievementType.TotalArmySent: return statsTotalArmySent;
		default: return Convert.ToDouble(statsSkillCount[achievementType - AchievementType.Skill1Count]);
		}
	}

	private static List<object> NewSkillCounts()
	{
		List<object> counts = new List<object>(MAIN_SKILL_COUNT);
		for (int i = 0; i < MAIN_SKILL_COUNT; i++) {
			counts.Add(0);
		}
		return counts;
	}

	public void IncrementStatsTaps()
	{
		statsTaps++;
		StatChanged(AchievementType.Taps);
	}

	public void IncrementAccuCritical()
	{
		statsAccuCritical++;
	}

	public void IncrementAccuUnlockables(int amount)
	{
		statsAccuUnlockables += amount;
	}

	/// <summary>
	/// Counts the uses of the five main skills; other skills (perks, the fairy's) are not counted.
	/// </summary>
	public void IncrementSkillCount(SkillID skillID)
	{
		int index = (int)skillID - 1;
		if (index < 0 || index >= MAIN_SKILL_COUNT) {
			return;
		}
		statsSkillCount[index] = Convert.ToInt32(statsSkillCount[index]) + 1;
		StatChanged(AchievementType.Skill1Count + index);
	}

	public void IncrementTotalArmySent(double amount)
	{
		if (!(amount > 0d)) {
			return;
		}
		statsTotalArmySent += amount;
		StatChanged(AchievementType.TotalArmySent);
	}

	/// <summary>
	/// Keeps the best net worth seen in any world (the current one, or a world's last prestige
	/// from the server).
	/// </summary>
	public void UpdateMaxNetworth(double networth)
	{
		if (networth > statsMaxNetworth) {
			statsMaxNetworth = networth;
			StatChanged(AchievementType.Networth);
		}
	}

	/// <summary>
	/// Keeps the best total profit per second of the businesses.
	/// </summary>
	public void UpdateMaxBusinessPPS(double pps)
	{
		if (pps > statsMaxBusinessPPS) {
			statsMaxBusinessPPS = pps;
			StatChanged(AchievementType.BusinessPPS);
		}
	}

	/// <summary>
	/// log10 of the best net worth, e.g. 6.5 for about 3,160,000; 0 below 1.
	/// </summary>
	public double GetMaxNetworthExponentDouble()
	{
		if (statsMaxNetworth < 1d) {
			return 0d;
		}
		return Math.Log10(statsMaxNetworth);
	}

	/// <summary>
	/// The power of ten of the best net worth, e.g. 6 for 3,160,000.
	/// </summary>
	public int GetMaxNetworthExponent()
	{
		return (int)Math.Floor(GetMaxNetworthExponentDouble());
	}

	/// <summary>
	/// Whole days since the first start of the game.
	/// </summary>
	public int GetDaysPlayed()
	{
		TimeSpan played = GHTime.currentTimeUTC - installTimeUTC;
		return played.Ticks > 0 ? (int)played.TotalDays : 0;
	}

	private void StatChanged(AchievementType achievementType)
	{
		RefreshAchievement(achievementType);
	}

	public SaveDict GetSaveDictGlobal()
	{
		SaveDict saveDict = new SaveDict();
		saveDict.Add("statsTaps", statsTaps);
		saveDict.Add("statsAccuCash", statsAccuCash);
		saveDict.Add("statsAccuCritical", statsAccuCritical);
		saveDict.Add("statsAccuUnlockables", statsAccuUnlockables);
		saveDict.Add("statsAccuBusinessUpgrades", statsAccuBusinessUpgrades);
		saveDict.Add("statsAccuImprovements", statsAccuImprovements);
		saveDict.Add("statsAccuPlayerUpgrades", statsAccuPlayerUpgrades);
		saveDict.Add("statsFairyClicked", statsFairyClicked);
		saveDict.Add("statsMaxBusinessPPS", statsMaxBusinessPPS);
		saveDict.Add("statsMaxNetworth", (double)statsMaxNetworth);
		List<int> skillCounts = new List<int>(MAIN_SKILL_COUNT);
		for (int i = 0; i < MAIN_SKILL_COUNT; i++) {
			skillCounts.Add(Convert.ToInt32(statsSkillCount[i]));
		}
		saveDict.Add("statsSkillCount", skillCounts);
		saveDict.Add("statsTotalArmySent", statsTotalArmySent);
		saveDict.Add("installTimeUTC", installTimeUTC);
		foreach (AchievementInfo info in achievements.Values) {
			saveDict.Add("achievementTier_" + info.type, info.tier);
			saveDict.Add("achievementStatus_" + info.type, (int)info.status);
		}
		return saveDict;
	}

	/// <summary>
	/// A new game (empty dict) starts every stat at 0 and takes now as the install time.
	/// </summary>
	public void LoadSaveDictGlobal(SaveDict saveDict)
	{
		statsTaps = saveDict.GetValueOrDefault("statsTaps", 0);
		statsAccuCash = saveDict.GetValueOrDefault("statsAccuCash", 0d);
		statsAccuCritical = saveDict.GetValueOrDefault("statsAccuCritical", 0);
		statsAccuUnlockables = saveDict.GetValueOrDefault("statsAccuUnlockables", 0);
		statsAccuBusinessUpgrades = saveDict.GetValueOrDefault("statsAccuBusinessUpgrades", 0);
		statsAccuImprovements = saveDict.GetValueOrDefault("statsAccuImprovements", 0);
		statsAccuPlayerUpgrades = saveDict.GetValueOrDefault("statsAccuPlayerUpgrades", 0);
		statsFairyClicked = saveDict.GetValueOrDefault("statsFairyClicked", 0);
		statsMaxBusinessPPS = saveDict.GetValueOrDefault("statsMaxBusinessPPS", 0d);
		statsMaxNetworth = saveDict.GetValueOrDefault("statsMaxNetworth", 0d);
		// A short or missing list is padded with zeros, so every main skill has its count.
		List<int> skillCounts = saveDict.GetValueOrEmpty<List<int>>("statsSkillCount");
		statsSkillCount = NewSkillCounts();
		for (int i = 0; i < MAIN_SKILL_COUNT && i < skillCounts.Count; i++) {
			statsSkillCount[i] = skillCounts[i];
		}
		statsTotalArmySent = saveDict.GetValueOrDefault("statsTotalArmySent", 0d);
		installTimeUTC = saveDict.GetValueOrDefault("installTimeUTC", GHTime.currentTimeUTC);
		foreach (AchievementInfo info in achievements.Values) {
			info.tier = saveDict.GetValueOrDefault("achievementTier_" + info.type, 0);
			info.status = (AchievementStatus)saveDict.GetValueOrDefault("achievementStatus_" + info.type, (int)AchievementStatus.InProgress);
		}
	}
}
