/// <summary>
/// Clips of the war news screen and reporter. Each name is the clip label; Anim1..Anim3 are
/// looked up by name ("Anim" + number).
/// </summary>
public enum WarNewsAnimations {
	Enter,
	Anim1,
	Anim2,
	Anim3,
	AnimWarResult,
	AnimWarResultEnd,
	ShutDown,
}
