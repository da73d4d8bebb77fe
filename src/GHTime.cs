using System;
using UnityEngine;

/// <summary>
/// The game's clock. The current time is the real time at start moved on by the game's own time, so
/// timers follow the frames; totalActiveTime counts the seconds played over every session.
/// InactiveElapsedTime tells how many seconds the application was paused, on its return.
/// </summary>
public class GHTime : Singleton<GHTime>, ISavableGlobal
{
	static DateTime startTimeUTC = DateTime.UtcNow;
	static float startGameTime;
	static float sessionStartGameTime;
	static double savedActiveTime;

	public Action<float> InactiveElapsedTime;

	DateTime pausedAtUTC;

	public static DateTime currentTimeUTC {
		get { return startTimeUTC.AddSeconds(Time.time - startGameTime); }
	}

	public static DateTime currentTime {
		get { return currentTimeUTC.ToLocalTime(); }
	}

	public static float time {
		get { return Time.time; }
	}

	/// <summary>
	/// Seconds played in every session.
	/// </summary>
	public static int totalActiveTime {
		get { return (int)(savedActiveTime + Time.time - sessionStartGameTime); }
	}

	public static DateTime GetCurrentTimeUTC()
	{
		return currentTimeUTC;
	}

	public static DateTime GetCurrentTime()
	{
		return currentTime;
	}

	public TimeSpan GetTotalActiveTime()
	{
		return TimeSpan.FromSeconds(totalActiveTime);
	}

	void Awake()
	{
		startTimeUTC = DateTime.UtcNow;
		startGameTime = Time.time;
		sessionStartGameTime = Time.time;
	}

	void OnApplicationPause(bool paused)
	{
		if (paused) {
			pausedAtUTC = DateTime.UtcNow;
		} else {
			float elapsed = (float)(DateTime.UtcNow - pausedAtUTC).TotalSeconds;
			// The clock goes on from the real time of the return.
			startTimeUTC = DateTime.UtcNow;
			startGameTime = Time.time;
			if (InactiveElapsedTime != null) InactiveElapsedTime(elapsed);
		}
	}

	public SaveDict GetSaveDictGlobal()
	{
		SaveDict saveDict = new SaveDict();
		saveDict.Add("totalActiveTime", totalActiveTime);
		return saveDict;
	}

	public void LoadSaveDictGlobal(SaveDict saveDict)
	{
		savedActiveTime = saveDict.GetValueOrDefault("totalActiveTime", 0) - (Time.time - sessionStartGameTime);
	}
}
