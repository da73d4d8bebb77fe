/// <summary>
/// Clips of a war soldier. Each name is the clip label.
/// </summary>
public enum WarSoldierAnimations {
	Idle,
	Run_Init,
	Run,
	Win,
	Death,
}
