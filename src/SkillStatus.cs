/// <summary>
/// State of one skill: locked until its first level, then ready, active while it runs, then
/// cooling down.
/// </summary>
public enum SkillStatus {
	Locked,
	Ready,
	Active,
	OnCooldown,
}
