/// <summary>
/// How many levels one buy adds. The number is the count (shown as x10); UpgradeMax stands for
/// PlayerModel.upgradeMaxLevel levels.
/// </summary>
public enum UpgradeAmount {
	Upgrade1 = 1,
	Upgrade10 = 10,
	Upgrade100 = 100,
	UpgradeMax = -1,
}
