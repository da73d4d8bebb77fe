/// <summary>
/// Platform the game runs on. Lower-cased, the name is sent to the server and support.
/// </summary>
public enum DeviceType {
	iOS = 0,
	Android = 1,
}
