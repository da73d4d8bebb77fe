/// <summary>
/// Clips of the player in the net worth rank-up. Each name is the clip label.
/// </summary>
public enum NetworkPlayerAnim {
	RankUpStart,
	RankUpEnd,
}
