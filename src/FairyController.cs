using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rocket boy and his gifts. Once the game has loaded, every ServerVarsModel.fairyInterval
/// seconds he crosses the sky at GHConst.FAIRY_Z; a tap on him drops his chest (FairyChest) where
/// he is. When it opens, ActivateRandomFairy draws one bonus
/// from the info doc FairyInfo (columns SkillID, Chance, Video) and starts it: each bonus is a
/// rocket skill of SkillModel, at the level of its main skill. Rows are drawn by weight: a row's
/// chance is its Chance over the sum of the Chances of the rows that can be given right now.
/// </summary>
public class FairyController : Singleton<FairyController>
{
	private const string INFO_DOC_NAME = "FairyInfo";

	public TouchableButton rocketBoy;
	private float flySpeed = 2f;
	private float flyHeight = 3.26f;
	// He starts just off one side of the stage and is gone past the other.
	private float flyHalfWidth = 6f;
	private bool facingRight;

	void Awake()
	{
		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
		rocketBoy.OnClick += RocketBoyClickedHandler;
		rocketBoy.gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
	}

	private void GameLoadedHandler(bool isNewGame, bool isNewWorld)
	{
		CancelInvoke("ShowRocketBoy");
		InvokeRepeating("ShowRocketBoy", ServerVarsModel.fairyInterval, ServerVarsModel.fairyInterval);
	}

	private void ShowRocketBoy()
	{
		if (rocketBoy.gameObject.activeSelf)
		{
			return;
		}
		// He comes from the left and the right by turns.
		facingRight = !facingRight;
		rocketBoy.transform.position = new Vector3(facingRight ? -flyHalfWidth : flyHalfWidth, flyHeight, GHConst.FAIRY_Z);
		rocketBoy.gameObject.SetActive(true);
		Singleton<AnalyticsModel>.instance.LogFairyShown();
	}

	void Update()
	{
		if (!rocketBoy.gameObject.activeSelf)
		{
			return;
		}
		rocketBoy.transform.position += (facingRight ? Vector3.right : Vector3.left) * flySpeed * Time.deltaTime;
		if (Mathf.Abs(rocketBoy.transform.position.x) > flyHalfWidth)
		{
			rocketBoy.gameObject.SetActive(false);
		}
	}

	private void RocketBoyClickedHandler(int touchIndex, TouchType touchType, Vector3 position)
	{
		Singleton<AnalyticsModel>.instance.LogFairyClicked();
		rocketBoy.gameObject.SetActive(false);
		GameObject chest = (GameObject)Instantiate(Resources.Load(GHConst.PATH_PREFAB + "FairyChest"), rocketBoy.transform.position, Quaternion.identity);
		chest.GetComponent<FairyChest>().DropChest(facingRight);
	}

	public void ActivateRandomFairy()
	{
		// Each opened chest is one rocket caught (the statistics' "Rockets Caught").
		Singleton<AchievementModel>.instance.statsFairyClicked++;
		Singleton<AchievementModel>.instance.RefreshAchievement(AchievementType.FairyPresent);

		List<FairyBonusInfo> bonuses = GetAvailableBonuses();
		float totalChance = 0f;
		foreach (FairyBonusInfo bonus in bonuses)
		{
			totalChance += bonus.chance;
		}
		if (bonuses.Count == 0 || totalChance <= 0f)
		{
			Debug.LogWarning("FairyController: no rocket bonus can be given now");
			return;
		}

		// E.g. chances 5, 3 and 2 split 0..10 into 0..5, 5..8 and 8..10.
		float roll = Random.Range(0f, totalChance);
		FairyBonusInfo chosen = bonuses[bonuses.Count - 1];
		for (int i = 0; i < bonuses.Count; i++)
		{
			if (roll < bonuses[i].chance)
			{
				chosen = bonuses[i];
				break;
			}
			roll -= bonuses[i].chance;
		}

		if (Singleton<SkillModel>.instance.ActivateSkill(chosen.releventSkill))
		{
			CreateActiveSkillNotification(chosen.releventSkill);
		}
	}

	/// <summary>
	/// Tells the player which skill has just started and what it does.
	/// </summary>
	public void CreateActiveSkillNotification(SkillID skillID)
	{
		SkillModel skillModel = Singleton<SkillModel>.instance;
		string message = string.Format(LocalizationModel.GetLocalizedString("SKILL_ACTIVATED"), skillModel.GetSkillName(skillID), skillModel.GetSkillDetails(skillID));
		Singleton<NotificationModel>.instance.ShowNotification(message, 5f);
	}

	/// <summary>
	/// The rows whose skill is ready now. A skill still locked (its main skill not bought yet) or
	/// already running is left out. A row marked Video is given only after watching a video ad;
	/// there is no ad service here (no video is ever available), so such rows are left out too.
	/// Duration and magnitude are the skill's current ones.
	/// </summary>
	private List<FairyBonusInfo> GetAvailableBonuses()
	{
		List<FairyBonusInfo> bonuses = new List<FairyBonusInfo>();
		SkillModel skillModel = Singleton<SkillModel>.instance;
		InfoDoc infoDoc = InfoDocs.GetInfoDoc(INFO_DOC_NAME);
		for (int row = 0; row < infoDoc.GetRowCount(); row++)
		{
			SkillID skillID;
			float chance;
			bool video;
			if (!infoDoc.TryGetCell<SkillID>(row, "SkillID", out skillID) || !infoDoc.TryGetCell<float>(row, "Chance", out chance))
			{
				continue;
			}
			infoDoc.TryGetCell<bool>(row, "Video", out video, false);

			SkillInfo skillInfo = skillModel.GetSkillInfo(skillID);
			if (video || skillInfo == null || skillInfo.status != SkillStatus.Ready)
			{
				continue;
			}
			bonuses.Add(new FairyBonusInfo((FairyBonusID)row, skillID, skillModel.GetSkillDuration(skillID), skillModel.GetCurrentSkillAmount(skillID), video, chance));
		}
		return bonuses;
	}
}
