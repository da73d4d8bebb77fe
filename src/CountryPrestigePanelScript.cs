/*
 * Shows what prestiging would give and offers a prestige button. Start wires the help and prestige
 * buttons and fills the texts through UpdateLanguage, which builds the rewards list from
 * CountryModel, TechModel and the player's net worth. Pressing prestige checks the last-prestige
 * net worth and then the server minimum. Only when both pass does it open the confirmation panel
 * and close this one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CountryPrestigePanelScript : PanelScript {
    public Text rewardsTitleText;
    public Text rewardsText;
    public Text prestigeButtonText;
    public Button prestigeButton;
    public Button questionMarkButton;

    void Start () {
        questionMarkButton.onClick.AddListener(HelpButtonPressed);
        prestigeButton.onClick.AddListener(PrestigeButtonPressed);

        UpdateLanguage(LocalizationModel.currentLanguage);
    }

    public override void UpdateLanguage (Language language)
    {
        base.UpdateLanguage (language);

        rewardsTitleText.text = LocalizationModel.GetLocalizedString("REWARDS");

        // The green rich-text prestige bonus gain comes first, then a tech cards line only when
        // the count is above zero, then the soldiers line.
        string rewards = "<color=#62A001>+" + TeltaRel.ShowDoubleInShortString(CountryModel.instance.CalculatePrestigeAmountByNetworth()).ToString() + " </color>" + LocalizationModel.GetLocalizedString("PRESTIGE_BONUS");
        int techCardCount = TechModel.instance.GetNewTechCardByNetworth(PlayerModel.instance.netWorth).Count;
        if (techCardCount > 0) {
            rewards += Environment.NewLine;
            rewards += ("+" + techCardCount.ToString() + " " + LocalizationModel.GetLocalizedString("TECH_CARDS"));
        }

        rewards += Environment.NewLine;
        double largeCount = CountryModel.instance.CalculateArmyAmountByNetworth();
        // A negative army amount is shown as 0.
        if (largeCount < 0) {
            largeCount = 0;
        }
        rewards += TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("SEND_SOLDIERS"), "[XXX]", TeltaRel.ShowDoubleInShortString(largeCount));
        rewardsText.text = rewards;



        prestigeButtonText.text = LocalizationModel.GetLocalizedString("PRESTIGE") + "!";
    }

    public void PrestigeButtonPressed() {
        AudioController.instance.PlaySound(SoundEnum.ButtonClick);

        // The last-prestige threshold is checked first, so when both fail its figure is the one
        // shown; either failure keeps the panel open with a 5 second notice.
        if (PlayerModel.instance.netWorth < CountryModel.instance.lastPrestigeNetworth) {
            string localizedText = TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("PRESTIGE_REQUIREMENT"), "{0}", "$" + TeltaRel.ShowDoubleInShortString(CountryModel.instance.lastPrestigeNetworth));
            NotificationModel.instance.ShowNotification(localizedText, 5f);
            return;
        } else if (PlayerModel.instance.netWorth < ServerVarsModel.prestigeReq) {
            string localizedText = TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("PRESTIGE_REQUIREMENT"), "{0}", "$" + TeltaRel.ShowDoubleInShortString(ServerVarsModel.prestigeReq));
            NotificationModel.instance.ShowNotification(localizedText, 5f);
            return;
        }

        // The confirmation panel opens, the optional close callback receives this panel, and then
        // this panel is destroyed.
        PanelModel.instance.CreatePrestigeConfirmationPanel();
        if (closeButtonDelegate != null) {
            closeButtonDelegate(this);
        }
        DestroyPanel();
    }

    public void HelpButtonPressed () {
        PanelModel.instance.CreateAlertPanel("HELP_PRESTIGE", "PRESTIGE");
        AudioController.instance.PlaySound(SoundEnum.ButtonClick);
    }
}
