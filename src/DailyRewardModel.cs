using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The daily reward calendar: the reward of each of its 14 days, read from the info doc
/// DailyRewardsInfo (columns Day, Type, Amount), and the player's streak, which the server's reply
/// to a collect sets: the date of the last collect and the number of days collected in a row.
/// </summary>
public class DailyRewardModel : Singleton<DailyRewardModel>, ISavableGlobal
{
	private const string INFO_DOC_NAME = "DailyRewardsInfo";

	/// <summary>
	/// Keyed by day number, 1 to 14.
	/// </summary>
	public Dictionary<int, DailyRewardInfo> allDailyRewardInfo;

	public DateTime dailyRewardDateLastCollected = DateTime.MinValue;
	public int dailyRewardDayNumberLastCollected;

	void Awake()
	{
		ParseAllDailyRewardInfos();
	}

	/// <summary>
	/// Rows without a readable day, type or amount are left out, so their day has no reward.
	/// </summary>
	private void ParseAllDailyRewardInfos()
	{
		allDailyRewardInfo = new Dictionary<int, DailyRewardInfo>();
		InfoDoc infoDoc = InfoDocs.GetInfoDoc(INFO_DOC_NAME);
		for (int row = 0; row < infoDoc.GetRowCount(); row++)
		{
			int day;
			DailyRewardInfo info = new DailyRewardInfo();
			if (!infoDoc.TryGetCell<int>(row, "Day", out day)
				|| !infoDoc.TryGetCell<PrizeType>(row, "Type", out info.type)
				|| !infoDoc.TryGetCell<int>(row, "Amount", out info.amount))
			{
				continue;
			}
			allDailyRewardInfo[day] = info;
		}
	}

	public SaveDict GetSaveDictGlobal()
	{
		SaveDict saveDict = new SaveDict();
		saveDict.Add("dailyRewardDateLastCollected", dailyRewardDateLastCollected);
		saveDict.Add("dailyRewardDayNumberLastCollected", dailyRewardDayNumberLastCollected);
		return saveDict;
	}

	public void LoadSaveDictGlobal(SaveDict saveDict)
	{
		dailyRewardDateLastCollected = saveDict.GetValueOrDefault("dailyRewardDateLastCollected", DateTime.MinValue);
		dailyRewardDayNumberLastCollected = saveDict.GetValueOrDefault("dailyRewardDayNumberLastCollected", 0);
	}
}
