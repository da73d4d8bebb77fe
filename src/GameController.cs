using System;
using UnityEngine;

/// <summary>
/// Loads the saves once the Awake phase of PlayScene is over, and tells every model through its
/// delegates: SaveFileLoadedDelegate first (the saved state is in place), then GameLoadedDelegate.
/// Both carry (isNewGame, isNewLocalWorld). GameResetDelegate runs before a world is loaded again.
/// </summary>
public class GameController : Singleton<GameController>
{
	public static bool isGameLoaded;

	public Action<bool, bool> SaveFileLoadedDelegate;
	public Action<bool, bool> GameLoadedDelegate;
	public Action GameResetDelegate;

	/// <summary>
	/// Set when loading fails; SaveModel then writes nothing, so a good save is not overwritten.
	/// </summary>
	public bool criticalExceptionFound;

	void Awake()
	{
		isGameLoaded = false;
	}

	// Every Awake has run before the first Start, so every model has subscribed by now.
	void Start()
	{
		LoadGame(true);
	}

	/// <summary>
	/// Leaving the game saves it and, on Android (the notifications go through the Android plugin),
	/// schedules the reminders to come back; returning clears them.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if (paused && isGameLoaded) {
			Singleton<SaveModel>.instance.Save(true);
		}
		if (Application.platform != RuntimePlatform.Android) return;
		LocalNotificationController notifications = Singleton<LocalNotificationController>.instance;
		notifications.ClearAllLocalNotifications();
		if (paused && isGameLoaded) {
			notifications.SetRetentionNotification(1, LocalNotificationController.LocalNotificationType.Retention1);
			notifications.SetRetentionNotification(3, LocalNotificationController.LocalNotificationType.Retention2);
			notifications.SetRetentionNotification(7, LocalNotificationController.LocalNotificationType.Retention3);
		}
	}

	/// <summary>
	/// Saves the world being left, then loads the other one.
	/// </summary>
	public void GoToWorld(WorldID worldID)
	{
		Singleton<SaveModel>.instance.Save(true);
		Singleton<GameModel>.instance.currentWorld = worldID;
		RestartGame();
	}

	/// <summary>
	/// Resets every model and loads the current world's save again; the global state stays.
	/// </summary>
	public void RestartGame()
	{
		isGameLoaded = false;
		if (GameResetDelegate != null) GameResetDelegate();
		LoadGame(false);
	}

	void LoadGame(bool loadGlobal)
	{
		bool isNewGame = false;
		bool isNewLocalWorld;
		try {
			if (loadGlobal) {
				isNewGame = Singleton<SaveModel>.instance.LoadGlobal();
			}
			isNewLocalWorld = Singleton<SaveModel>.instance.LoadLocal(Singleton<GameModel>.instance.currentWorld);
		} catch (Exception e) {
			criticalExceptionFound = true;
			Debug.LogError("Loading the save failed: " + e);
			return;
		}
		if (SaveFileLoadedDelegate != null) SaveFileLoadedDelegate(isNewGame, isNewLocalWorld);
		isGameLoaded = true;
		if (GameLoadedDelegate != null) GameLoadedDelegate(isNewGame, isNewLocalWorld);
	}
}
