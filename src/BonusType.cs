/// <summary>
/// Kinds of game-wide multiplier kept by BonusModel, one per value.
/// </summary>
public enum BonusType {
	None = 0,
	AllProfit,
	AllBusinessSpeed,
	AllUpgradeCost,
	TapProfit,
	TapCost,
	CritChance,
	SkillAmount,
}
