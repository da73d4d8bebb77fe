using System;

/// <summary>
/// The reward of one day of the daily reward calendar (a row of DailyRewardsInfo): what it is and
/// how much. Amount counts diamonds, tech cards, or hours for make-it-rain money and double
/// profit.
/// </summary>
[Serializable]
public class DailyRewardInfo
{
	public PrizeType type;
	public int amount;
}
