/// <summary>
/// Kinds of achievement. Skill1Count..Skill5Count count the uses of SkillID 1..5.
/// </summary>
public enum AchievementType {
	Taps,
	Networth,
	BusinessPPS,
	FairyPresent,
	Skill1Count,
	Skill2Count,
	Skill3Count,
	Skill4Count,
	Skill5Count,
	TechCards,
	PrestigeBonus,
	TotalArmySent,
}
