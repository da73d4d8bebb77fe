/*
 * Shows one perk for skillID as a row: its localized name, description and diamond cost, plus a
 * buy button whose sprite shows whether the skill is Ready. A click checks status and diamonds,
 * then buys at once, asks for confirmation through a panel, or activates a free skill.
 * Subscriptions to language, diamond and skill-status changes keep the row current, and OnDestroy
 * removes all three.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PerkListItem : MonoBehaviour 
{
	public SkillID skillID;
	public Text nameText;
	public Text descriptionText;
	public Text costText;
	public Button buyButton;
	public Image buyButtonImage;
	public Sprite buttonSpriteEnabled;
	public Sprite buttonSpriteDisabled;
	protected int cost;
	/// <summary>
	/// MinValue makes the first paid click always ask for confirmation, because the gap to now is
	/// far above one minute.
	/// </summary>
	protected DateTime lastPressed = DateTime.MinValue;

	void Awake()
	{
		buyButton.onClick.AddListener(OnBuyButtonClicked);
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate += UpdateLanguage;
	}

	protected virtual void Start()
	{
		// Subscribed in Start rather than Awake, just before Init reads the cost and sets the
		// sprite.
		Singleton<IAPModel>.instance.diamondChangedDelegate += DiamondChangedHandler;
		Singleton<SkillModel>.instance.skillStatusChangedDelegate += SkillStatusChangedHandler;
		Init();
	}

	void OnDestroy()
	{
		Singleton<IAPModel>.instance.diamondChangedDelegate -= DiamondChangedHandler;
		Singleton<SkillModel>.instance.skillStatusChangedDelegate -= SkillStatusChangedHandler;
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= UpdateLanguage;
	}

	protected virtual void OnBuyButtonClicked()
	{
		if (Singleton<SkillModel>.instance.GetSkillInfo(skillID).status == SkillStatus.Ready)
		{
			if (Singleton<IAPModel>.instance.CheckEnoughDiamond(cost, true))
			{
				if (cost > 0)
				{
					// Example: a purchase at 10:00:00 and a click at 10:00:45 give 0.75 minutes,
					// so the skill is bought again without a prompt.
					if ((GHTime.currentTimeUTC - lastPressed).TotalMinutes < 1d)
					{
						//if we just clicked buy, don't need to ask twice
						BuySkill();
					}
					else
					{
						//if it has been a while since we clicked it, ask again 
						string yesButtonMessage = string.Empty;
						string description = LocalizationModel.GetLocalizedString("PURCHASE_CONFIMATION");
						string skillName = Singleton<SkillModel>.instance.GetSkillName(skillID);
						
						TeltaRel.TryFormat(description, out yesButtonMessage, skillName, cost);
						
						// The yes callback is the BuySkill overload that takes a PanelScript, so
						// confirming the panel runs the purchase.
						Singleton<PanelModel>.instance.CreateConfirmationPanel(BuySkill, null, null, yesButtonMessage, LocalizationModel.GetLocalizedString("PERKS"));
					}
				}
				else
				{
					// A zero-cost skill skips both the spend and the prompt.
					Singleton<SkillModel>.instance.ActivateSkill(skillID);
				}

			}

			// Plays for any click while the skill is Ready, whether or not a purchase happened.
			AudioController.instance.PlaySound(SoundEnum.ButtonClick);
		}
	}

	/// <summary>
	/// Adapts BuySkill to the panel delegate signature; the panel argument is ignored.
	/// </summary>
	protected virtual void BuySkill(PanelScript panel)
	{
		BuySkill();
	}

	protected virtual void BuySkill()
	{
		if (Singleton<IAPModel>.instance.CheckEnoughDiamondThenSpend (cost, DiamondTransactionType.Local, ("Skill:" + skillID), true)) 
		{

			if (cost > 0)
			{
				AudioController.instance.PlaySound(SoundEnum.soundPurchase);
			}

			Singleton<SkillModel>.instance.ActivateSkill(skillID);
			// Recorded only after a successful spend, so a failed purchase does not skip the next
			// confirmation.
			lastPressed = GHTime.currentTimeUTC;
		}
	}

	protected virtual void Init()
	{
		nameText.text = Singleton<SkillModel>.instance.GetSkillName(skillID);
		descriptionText.text = LocalizationModel.GetLocalizedString("PERK_DESCRIPTION_" + skillID);
		cost = Singleton<SkillModel>.instance.GetSkillDiamondCost(skillID);
		costText.text = cost.ToString();

		Refresh();
	}

	void UpdateLanguage(Language language)
	{
		nameText.text = Singleton<SkillModel>.instance.GetSkillName(skillID);
		descriptionText.text = LocalizationModel.GetLocalizedString("PERK_DESCRIPTION_" + skillID);
	}

	public virtual void Refresh()
	{
		if (Singleton<SkillModel>.instance.GetSkillInfo(skillID).status == SkillStatus.Ready)
		{
			buyButtonImage.sprite = buttonSpriteEnabled;
		}
		else
		{
			buyButtonImage.sprite = buttonSpriteDisabled;
		}
	}


	protected virtual void SkillStatusChangedHandler(SkillID skillID, SkillStatus skillStatus)
	{
		if (skillID == this.skillID)
		{
			Refresh();
		}
	}

	private void DiamondChangedHandler(int diamond)
	{
		// The diamond amount is ignored; the sprite depends only on skill status.
		Refresh();
	}
}
