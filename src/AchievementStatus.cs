/// <summary>
/// Progress of an achievement: still short of its next tier, reward waiting, or every tier done.
/// </summary>
public enum AchievementStatus {
	InProgress,
	ToBeCollected,
	Completed,
}
