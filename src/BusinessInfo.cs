using System;
using System.Collections.Generic;

/// <summary>
/// One business: its row of the "BusinessInfo" doc and its state in the current world. A business
/// of level n pays baseProfit * n every secondsPerCycle seconds, times its multipliers and the
/// AllProfit bonus; the AllBusinessSpeed bonus shortens the cycle.
/// </summary>
public class BusinessInfo
{
	// From the doc.
	public BusinessID ID;
	public double baseProfit;
	public float secondsPerCycle;
	public double baseCost;
	public int startLevel;

	// State of the current world.
	public int level;
	/// <summary>
	/// Product of the earning unlockables bought for this business and for all of them.
	/// </summary>
	public double profitMultiplier = 1d;
	/// <summary>
	/// Product of the cost unlockables bought for this business, e.g. 0.9 for 10% off.
	/// </summary>
	public double costMultiplier = 1d;
	/// <summary>
	/// A business that collects by itself also earns while the game is away.
	/// </summary>
	public bool autoCollect;
	/// <summary>
	/// The part of the current cycle done, from 0 to 1.
	/// </summary>
	public double cycleProgress;

	/// <summary>
	/// Cycles per second, e.g. 0.5 for a 2 s cycle; doubled while the AllBusinessSpeed bonus is 2.
	/// </summary>
	public double currentSpeed {
		get { return Singleton<BonusModel>.instance.GetBonus(BonusType.AllBusinessSpeed) / secondsPerCycle; }
	}

	/// <summary>
	/// Money paid at the end of one cycle; 0 while the business is not owned (level 0).
	/// </summary>
	public double GetCurrentProfit()
	{
		return baseProfit * level * profitMultiplier * Singleton<BonusModel>.instance.GetBonus(BonusType.AllProfit);
	}

	public double GetCurrentPPS()
	{
		if (level <= 0) {
			return 0d;
		}
		return currentSpeed * GetCurrentProfit();
	}

	/// <summary>
	/// Back to the state of a new world.
	/// </summary>
	public void ResetState()
	{
		level = startLevel;
		profitMultiplier = 1d;
		costMultiplier = 1d;
		autoCollect = false;
		cycleProgress = 0d;
	}

	public Dictionary<string, object> GetSaveDict()
	{
		Dictionary<string, object> saveDict = new Dictionary<string, object>();
		saveDict["level"] = level;
		saveDict["profitMultiplier"] = profitMultiplier;
		saveDict["costMultiplier"] = costMultiplier;
		saveDict["autoCollect"] = autoCollect;
		saveDict["cycleProgress"] = cycleProgress;
		return saveDict;
	}

	/// <summary>
	/// Keys missing or unreadable keep the state of a new world.
	/// </summary>
	public void LoadSaveDict(Dictionary<string, object> saveDict)
	{
		ResetState();
		level = Math.Max(ReadValue(saveDict, "level", startLevel), 0);
		double multiplier = ReadValue(saveDict, "profitMultiplier", 1d);
		profitMultiplier = multiplier > 0d ? multiplier : 1d;
		multiplier = ReadValue(saveDict, "costMultiplier", 1d);
		costMultiplier = multiplier > 0d ? multiplier : 1d;
		autoCollect = ReadValue(saveDict, "autoCollect", false);
		double progress = ReadValue(saveDict, "cycleProgress", 0d);
		cycleProgress = progress >= 0d && progress < 1d ? progress : 0d;
	}

	private static T ReadValue<T>(Dictionary<string, object> saveDict, string key, T valueIfNotFound)
	{
		object value;
		T converted;
		if (saveDict.TryGetValue(key, out value) && value != null && TeltaRel.TryConvert<T>(value, out converted)) {
			return converted;
		}
		return valueIfNotFound;
	}
}
