using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The fat cat on the stage offers double profit (SkillID.DoubleProfitVideo) for watching a video
/// ad. There is no ad service here, so asking for the video always finds none and the player is
/// told so. Double profit still comes from the investment game and the daily reward: whoever
/// starts it calls FatCatBonusInEffectDelegate(true), and this calls it with false when no double
/// profit is left. The cat's offer shows only while no double profit runs.
/// </summary>
public class FatCatController : Singleton<FatCatController>
{
	public Action<bool> FatCatBonusInEffectDelegate;

	public Button fatCatButton;

	void Awake()
	{
		FatCatBonusInEffectDelegate += FatCatBonusInEffectHandler;
		Singleton<SkillModel>.instance.skillStatusChangedDelegate += SkillStatusChangedHandler;
		Singleton<GameController>.instance.SaveFileLoadedDelegate += SaveFileLoadedHandler;
		fatCatButton.onClick.AddListener(FatCatButtonClicked);
	}

	void OnDestroy()
	{
		FatCatBonusInEffectDelegate -= FatCatBonusInEffectHandler;
		Singleton<SkillModel>.instance.skillStatusChangedDelegate -= SkillStatusChangedHandler;
		Singleton<GameController>.instance.SaveFileLoadedDelegate -= SaveFileLoadedHandler;
	}

	private void SaveFileLoadedHandler(bool isNewGame, bool isNewWorld)
	{
		FatCatBonusInEffectDelegate(IsDoubleProfitOn());
	}

	private void SkillStatusChangedHandler(SkillID skillID, SkillStatus skillStatus)
	{
		if ((skillID == SkillID.DoubleProfitVideo || skillID == SkillID.DoubleProfitIG) && skillStatus == SkillStatus.Ready && !IsDoubleProfitOn())
		{
			FatCatBonusInEffectDelegate(false);
		}
	}

	private bool IsDoubleProfitOn()
	{
		return Singleton<SkillModel>.instance.IsFatCatOn() || Singleton<SkillModel>.instance.IsIGDoubleProfitOn();
	}

	private void FatCatBonusInEffectHandler(bool inEffect)
	{
		fatCatButton.gameObject.SetActive(!inEffect);
	}

	/// <summary>
	/// Where a video would be shown and, once watched, DoubleProfitVideo started: no ad is
	/// available here, so nothing starts.
	/// </summary>
	private void FatCatButtonClicked()
	{
		AudioController.instance.PlaySound(SoundEnum.ButtonClick);
		Singleton<NotificationModel>.instance.ShowNotification(LocalizationModel.GetLocalizedString("VIDEO_NOT_AVAILABLE"), 5f);
	}
}
