/*
 * A perk-list row shows the diamond cost from SkillModel for resetting all active skill cooldowns,
 * refreshed once a second and on skill status changes, and picks the buy button sprite by whether
 * that cost is positive. Clicking while the skill is Ready prices a cooldown reset. It then asks
 * for confirmation unless the last purchase was under a minute ago, and BuySkill spends the
 * diamonds and activates the skill.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResetSkillCooldownPerkListItem : PerkListItem
{
    private bool isEnabled;

    protected override void Start()
    {
        base.Start();
        // Polls RefreshDescription every second, starting at once, so the shown cost follows the
        // cooldowns without needing events.
        InvokeRepeating("RefreshDescription", 0, 1);
    }

    /// <summary>
    /// Overridden as a no-op; this row updates through RefreshDescription instead.
    /// </summary>
    public override void Refresh() { }

    private void RefreshDescription()
    {
        // Cost and sprite are only updated while the Perks tab is active.
        if (Singleton<HUD>.instance.menuBar.GetActiveTab() == Tab.Perks)
        {
            cost = Singleton<SkillModel>.instance.GetCostForResetAllActiveSkillCooldowns();
            costText.text = cost.ToString();

            if (cost > 0)
            {
                buyButtonImage.sprite = buttonSpriteEnabled;
                isEnabled = true;
            }
            else
            {
                buyButtonImage.sprite = buttonSpriteDisabled;
                isEnabled = false;
            }
        }
    }

    protected override void OnBuyButtonClicked()
    {
        if (Singleton<SkillModel>.instance.GetSkillInfo(skillID).status == SkillStatus.Ready)
        {
            cost = Singleton<SkillModel>.instance.GetResetCooldownCost();
            if (Singleton<IAPModel>.instance.CheckEnoughDiamond(cost, true))
            {
                // A zero cost skips both confirmation and spending and activates the skill
                // directly.
                if (cost > 0)
                {
                    // A purchase within the last minute skips the confirmation dialog; for
                    // example, one made 30 seconds ago lets this click buy at once.
                    if ((GHTime.currentTimeUTC - lastPressed).TotalMinutes < 1)
                    {
                        BuySkill();
                    }
                    else
                    {
                        var message = string.Empty;
                        var messageFormat = LocalizationModel.GetLocalizedString("PURCHASE_CONFIMATION");
                        var skillName = Singleton<SkillModel>.instance.GetSkillName(skillID);
                        TeltaRel.TryFormat(messageFormat, out message, skillName, cost);

                        Singleton<PanelModel>.instance.CreateConfirmationPanel(
                            BuySkill,
                            null,
                            null,
                            message,
                            LocalizationModel.GetLocalizedString("PERKS"));
                    }
                }
                else
                {
                    Singleton<SkillModel>.instance.ActivateSkill(skillID);
                }
            }
            else
            {
                AudioController.instance.PlaySound(SoundEnum.ButtonClick);
            }
        }
    }

    protected override void BuySkill()
    {
        // Spends whatever the cost field holds now. The skill is activated and lastPressed is
        // stamped only if the spend succeeds.
        if (Singleton<IAPModel>.instance.CheckEnoughDiamondThenSpend(cost, DiamondTransactionType.Local, "Skill:Reset", true))
        {
            if (cost > 0)
            {
                AudioController.instance.PlaySound(SoundEnum.soundPurchase);
            }
            Singleton<SkillModel>.instance.ActivateSkill(skillID);
            lastPressed = GHTime.currentTimeUTC;
        }
    }

    protected override void SkillStatusChangedHandler(SkillID skillID, SkillStatus skillStatus)
    {
        RefreshDescription();
    }
}
