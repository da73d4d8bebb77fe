/// <summary>
/// Effect of an unlockable, parsed by name from the Type column. None is the default (0); rows of
/// type None are skipped. Names are used in keys and icon paths.
/// </summary>
public enum UnlockableType {
	None = 0,
	BuildingAutoCollect,
	ThisBuildingCost,
	ThisBuildingEarning,
	TapProfit,
	TapCost,
	AllProfit,
	UnlockSkill,
	UpgradeSkill,
}
