using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One achievement: a goal per tier from the AchievementInfo doc, each paying diamonds once when
/// collected. status is InProgress until the stat reaches the current tier's goal, ToBeCollected
/// until the reward is taken, and Completed after the last tier.
/// </summary>
public class AchievementInfo
{
	public AchievementType type;
	public int tier;
	public AchievementStatus status = AchievementStatus.InProgress;
	public Action AchievementUpdatedAction;

	readonly List<double> goals = new List<double>();
	readonly List<int> rewards = new List<int>();
	double progress;

	public AchievementInfo(AchievementType type)
	{
		this.type = type;
	}

	public void AddTier(double goal, int reward)
	{
		goals.Add(goal);
		rewards.Add(reward);
	}

	public Sprite GetAchievementIcon()
	{
		return Resources.Load<Sprite>("Images/Achievements/" + type);
	}

	public string GetAchievementStringWithProgress()
	{
		double goal = goals[Math.Min(tier, goals.Count - 1)];
		return string.Format(LocalizationModel.GetLocalizedString("ACHIEVEMENT_" + type), TeltaRel.ShowDoubleInShortString(goal))
			+ " (" + TeltaRel.ShowDoubleInShortString(Math.Min(progress, goal)) + "/" + TeltaRel.ShowDoubleInShortString(goal) + ")";
	}

	public int GetCurrentReward()
	{
		return rewards[Math.Min(tier, rewards.Count - 1)];
	}

	/// <summary>
	/// The stat's new value: reaching the tier's goal makes its reward collectable.
	/// </summary>
	public void Refresh(double value)
	{
		progress = value;
		if (status == AchievementStatus.InProgress && progress >= goals[tier]) {
			status = AchievementStatus.ToBeCollected;
		}
		if (AchievementUpdatedAction != null) AchievementUpdatedAction();
	}

	/// <summary>
	/// Pays the tier's diamonds once, flying from the given position unless noAnimation, and moves
	/// on to the next tier.
	/// </summary>
	public void CollectReward(Vector3 fromPosition, bool noAnimation)
	{
		if (status != AchievementStatus.ToBeCollected) return;
		int reward = GetCurrentReward();
		tier++;
		status = tier >= goals.Count ? AchievementStatus.Completed : AchievementStatus.InProgress;
		if (noAnimation) {
			Singleton<IAPModel>.instance.AddDiamondsWithAnimation(reward, DiamondTransactionType.Achievement);
		} else {
			Singleton<IAPModel>.instance.AddDiamondsWithAnimation(reward, DiamondTransactionType.Achievement, fromPosition);
		}
		if (status == AchievementStatus.InProgress) {
			Refresh(progress);
		} else if (AchievementUpdatedAction != null) {
			AchievementUpdatedAction();
		}
		Singleton<SaveModel>.instance.Save();
	}
}
