/// <summary>
/// Sound effects. Each name is the clip name under Resources/Audio/Sounds/.
/// </summary>
public enum SoundEnum {
	ButtonClick,
	soundPurchase,
	soundBusinessManUpgrade,
	moneyCollect,
	MoneyTapSound,
	MoneyBagDrop,
	DiamondSound,
	BurstCashSound,
	PrestigeSound,
	TimerEnd,
	Hit1,
	GoldMineSound,
	CarDrive,
	whiteNoise,
	FairyTap,
	FairyBoxOpen,
	InvestmentGameFirstGasp,
	InvestmentGameSecondGasp,
	InvestmentGameCheer,
	InvestmentGameDissapointed,
	Newscaster,
	warCharge,
	warImpact,
	warCrowdCheer,
}
