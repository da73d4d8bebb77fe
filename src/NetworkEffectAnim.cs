/// <summary>
/// Clips of the net worth rank-up effect. Each name is the clip label.
/// </summary>
public enum NetworkEffectAnim {
	Start,
	End,
}
