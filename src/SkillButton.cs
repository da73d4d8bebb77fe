using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One of the HUD's buttons of the five main skills: hidden while its skill is locked, a click uses
/// the skill (SkillModel.ActivateSkill does nothing unless it is ready). Its status text says whether
/// the skill is ready, running or cooling down; while it cools down a ring fills over the time left.
/// </summary>
public class SkillButton : MonoBehaviour
{
	public SkillID skillID;
	public Button button;
	public LocalizedText statusText;
	public CircleSkillFiller cooldownRingPrefab;
	private CircleSkillFiller cooldownRing;

	void Awake()
	{
		button.onClick.AddListener(ButtonClicked);
		Singleton<SkillModel>.instance.skillStatusChangedDelegate += SkillStatusChangedHandler;
		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
	}

	void OnDestroy()
	{
		Singleton<SkillModel>.instance.skillStatusChangedDelegate -= SkillStatusChangedHandler;
		Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
	}

	void ButtonClicked()
	{
		Singleton<SkillModel>.instance.ActivateSkill(skillID);
	}

	void GameLoadedHandler(bool isNewGame, bool isNewWorld)
	{
		Refresh();
	}

	void SkillStatusChangedHandler(SkillID skillID, SkillStatus skillStatus)
	{
		if (skillID == this.skillID)
		{
			Refresh();
		}
	}

	void Refresh()
	{
		SkillInfo skillInfo = Singleton<SkillModel>.instance.GetSkillInfo(skillID);
		gameObject.SetActive(skillInfo.status != SkillStatus.Locked);
		// E.g. SKILL_STATUS_OnCooldown.
		statusText.SetStringID("SKILL_STATUS_" + skillInfo.status, true);
		if (cooldownRing != null)
		{
			Destroy(cooldownRing.gameObject);
		}
		if (skillInfo.status == SkillStatus.OnCooldown)
		{
			cooldownRing = Instantiate(cooldownRingPrefab);
			cooldownRing.transform.SetParent(transform, false);
			cooldownRing.animationTime = skillInfo.cooldownTimer;
		}
	}
}
