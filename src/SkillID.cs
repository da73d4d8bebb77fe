/// <summary>
/// Skills, perks and the fairy versions of the skills. Numbers are stored: (SkillID)1..5 are the
/// five main skills (statistics Skill1Count..Skill5Count, index = ID - 1), and the ItemID column
/// of skill unlockables holds these numbers. Names are used in keys and icon paths, such as
/// UnlockSkill_AutoTap. None (0) is the default and means no skill.
/// </summary>
public enum SkillID {
	None = 0,

	// main skills
	BusinessDuration = 1,
	BurstCash = 2,
	AutoTap = 3,
	SuperTap = 4,
	CritChance = 5,

	// perks
	MakeItRain = 6,
	DoubleProfitDiamond = 7,
	DoubleProfitVideo = 8,
	DoubleProfitIG = 9,
	ResetSkillCooldown = 10,
	FacebookLike = 11,
	TwitterLike = 12,

	// the same skills given by the fairy
	BusinessDurationFairy = 13,
	BurstCashFairy = 14,
	AutoTapFairy = 15,
	SuperTapFairy = 16,
	CritChanceFairy = 17,
	MakeItRainFairy = 18,
}
