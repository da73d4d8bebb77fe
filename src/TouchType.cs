/// <summary>
/// Phase of a screen touch passed to touch listeners.
/// </summary>
public enum TouchType {
	Began,
	Ended,
}
