/*
 * Shows the double-profit perk's buy button, or its countdown while the skill is on cooldown. The
 * check runs once a second after Init, but only while the Perks tab is active, and the countdown
 * reads the remaining seconds from the business model.
 */
using UnityEngine;
using UnityEngine.UI;


public class DoubleProfitPerkListItem : PerkListItem 
{
	public GameObject activatedTextGO;
	public Text activatedTimerText;

	protected override void Init()
	{
		base.Init ();
		InvokeRepeating("RefreshDescription", 0f, 1f);
	}

	void RefreshDescription()
	{
		if(HUD.instance.menuBar.GetActiveTab() != Tab.Perks)
			return;

		SkillInfo skillInfo = SkillModel.instance.GetSkillInfo(skillID);
		if(skillInfo.status == SkillStatus.OnCooldown)
		{
			buyButton.gameObject.SetActive(false);
			activatedTextGO.SetActive(true);
			activatedTimerText.text = TeltaRel.ShowTimeSpanHoursMinutesSeconds(System.TimeSpan.FromSeconds(BusinessModel.instance.GetDoubleDiamondTimeLeft()));
		}else{
			buyButton.gameObject.SetActive(true);
			activatedTextGO.SetActive(false);
		}
	}

}
