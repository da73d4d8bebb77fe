/// <summary>
/// How a clip plays: once, or looping until another clip replaces it.
/// </summary>
public enum LWFAnimationClipType {
	PlayOnce,
	Loop,
}
