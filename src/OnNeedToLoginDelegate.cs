/// <summary>
/// Called when the server refuses a request because the player has to log in again.
/// </summary>
public delegate void OnNeedToLoginDelegate();
