/// <summary>
/// Called once when a server request has finished, with its parsed response.
/// </summary>
public delegate void RequestFinishedDelegate(ServerResponse response);
