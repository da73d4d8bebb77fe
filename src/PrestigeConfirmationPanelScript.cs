/*
 * Fills the prestige confirmation dialog and offers two ways to prestige. Start sets the localized
 * labels and previews the prestige bonus, the count of new tech cards and the army amount, all
 * computed from current net worth. The yes button calls Prestige(false). The no button calls
 * Prestige(true) only when the player has enough diamonds for the server-set cost. Both buttons
 * then fall through to the base panel handlers. The diamond display is shown in Start and hidden
 * in OnDestroy, so the two calls pair up over the panel's lifetime.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrestigeConfirmationPanelScript : PanelScript
{
    public Text bonusTitleText;
    public Text bonusText;
    public Text techTitleText;
    public Text techText;
    public Text armyTitleText;
    public Text armyText;

    public Text diamondCostText;
    public RectTransform diamondImage;

    // Use this for initialization
    void Start()
    {
        DiamondDisplay.Show();
        SetTitle(LocalizationModel.GetLocalizedString("PRESTIGE"));
        SetDescription(LocalizationModel.GetLocalizedString("PRESTIGE_CONFIRMATION_DESCRIPTION"));
        bonusTitleText.text = LocalizationModel.GetLocalizedString("PRESTIGE_BONUS") + ":";
        techTitleText.text = LocalizationModel.GetLocalizedString("TECH_CARDS") + ":";
        armyTitleText.text = LocalizationModel.GetLocalizedString("ARMY_SENT") + ":";
        yesButtonText.text = LocalizationModel.GetLocalizedString("PRESTIGE_BUTTON_TEXT");
        noButtonText.text = LocalizationModel.GetLocalizedString("PRESTIGE_BUTTON_NO_RESET_TEXT");

        diamondCostText.text = ServerVarsModel.prestigeDiamondCost.ToString();
        // The image is shifted left by the cost label's preferred width, measured after the cost
        // text was set on the line above, so the two lines must stay in this order. For example, a
        // label 40 units wide moves the image from x 0 to x -40. The shift is relative to the
        // current position, so each extra run moves the image further.
        diamondImage.localPosition = new Vector3(diamondImage.localPosition.x - diamondCostText.preferredWidth, diamondImage.localPosition.y, diamondImage.localPosition.z);
        bonusText.text = "+" + TeltaRel.ShowDoubleInShortString(CountryModel.instance.CalculatePrestigeAmountByNetworth());

        int newTechCardNumber = TechModel.instance.GetNewTechCardByNetworth(PlayerModel.instance.netWorth).Count;

        techText.text = newTechCardNumber.ToString();
        armyText.text = TeltaRel.ShowDoubleInShortString(CountryModel.instance.CalculateArmyAmountByNetworth());

    }

    protected override void YesButtonHandler()
    {
        AudioController.instance.PlaySound(SoundEnum.ButtonClick);

        CountryModel.instance.Prestige(false);
        base.YesButtonHandler();
    }
    protected override void NoButtonHandler()
    {
        AudioController.instance.PlaySound(SoundEnum.ButtonClick);

        // If the diamond check fails, no prestige happens, but the base handler still runs.
        if (IAPModel.instance.CheckEnoughDiamond(ServerVarsModel.prestigeDiamondCost))
        {
            CountryModel.instance.Prestige(true);
        }

        base.NoButtonHandler();
    }

    protected override void OnDestroy()
    {
        DiamondDisplay.Hide();
        base.OnDestroy();
    }
}
