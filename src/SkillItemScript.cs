using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the skills info panel: a skill's icon, name, what it does at its current level, and
/// that level (or "Locked" before the skill is bought).
/// </summary>
public class SkillItemScript : MonoBehaviour
{
	public Image iconImage;
	public Text nameText;
	public Text descriptionText;
	public Text levelText;

	public void InitSkillItem(SkillID skillID)
	{
		SkillModel skillModel = Singleton<SkillModel>.instance;
		// The same icon as the skill's unlockable, e.g. "Images/UnlockableIcons/UnlockSkill_AutoTap".
		iconImage.sprite = Resources.Load<Sprite>("Images/UnlockableIcons/" + UnlockableType.UnlockSkill.ToString() + "_" + skillID.ToString());
		nameText.text = skillModel.GetSkillName(skillID);
		descriptionText.text = skillModel.GetSkillDetails(skillID);

		SkillInfo skillInfo = skillModel.GetSkillInfo(skillID);
		if (skillInfo != null && skillInfo.level > 0)
		{
			levelText.text = "Lv. " + skillInfo.level;
		}
		else
		{
			levelText.text = LocalizationModel.GetLocalizedString("LOCKED");
		}
	}
}
