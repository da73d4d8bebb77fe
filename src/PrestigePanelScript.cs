/*
 * Shows the prestige overview panel, with current and after-prestige values for prestige bonus,
 * tech cards and army sent, a leaderboard percentile line, and a requirement hint. InitPanelData
 * reads the server's "leaderboard" list to set the percentile text. It then calls UpdateLanguage,
 * which refreshes every other label from CountryModel, TechModel and PlayerModel. The prestige
 * button checks the same two net-worth thresholds that UpdateLanguage displays. Only when both
 * thresholds are met does it open the confirmation panel, notify the close delegate and destroy
 * this panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PrestigePanelScript : PanelScript
{
    public Text rewardsTitleText;
    public Text nowTitleText;
    public Text afterTitleText;
    public Text prestigeBonusTitleText;
    public Text prestigeBonusOldText;
    public Text prestigeBonusText;
    public Text techCardsTitleText;
    public Text techCardsText;
    public Text armySentTitleText;
    public Text armySentOldText;
    public Text armySentText;
    public Text percentileText;

    public Button questionMarkButton;
    public Button rankButton;
    public Text rankButtonText;
    public Button prestigeButton;
    public Text prestigeButtonText;

    public Text prestigeRequirementText;

    // Use this for initialization
    void Start()
    {
        prestigeButton.onClick.AddListener(PrestigeButtonPressed);
        rankButton.onClick.AddListener(RankButtonPressed);
        questionMarkButton.onClick.AddListener(QuestionMarkButtonPressed);
    }

    public void InitPanelData(Dictionary<string, object> serverData)
    {
        // Null server data, or data without a "leaderboard" key, just clears the percentile line.
        if (serverData != null && serverData.ContainsKey("leaderboard"))
        {
            //Check the top % there are to populate bar
            double scorePercentile = 0;
            int topNPercentile = 0;
            bool foundPercentile = false;
            double armySentAllWorlds = CountryModel.instance.GetArmySentAllWorlds();

            // The as-cast yields null when the value is not a List<object>, so a wrong type is
            // handled like an empty list.
            List<object> leaderboardList = serverData["leaderboard"] as List<object>;
            if (leaderboardList == null || leaderboardList.Count == 0)
            {
                percentileText.text = string.Empty;
            }
            else
            {
                // Entries are read in list order, and the first one whose score is at or below the
                // player's army sent across all worlds wins. For example, with [{top_n 1, score
                // 1000}, {top_n 10, score 100}] and 500 army sent, the first entry fails and the
                // second shows "10%". Later entries still parse, so after the loop the two locals
                // hold the last entry that had both keys.
                foreach (object val in leaderboardList)
                {
                    Dictionary<string, object> percentileData = ((object)val) as Dictionary<string, object>;
                    if (percentileData != null && percentileData != null && percentileData.ContainsKey("top_n")
                        && percentileData.ContainsKey("score"))
                    {
                        // double.Parse and Int32.Parse throw on values that are not numeric, and
                        // such an exception leaves the panel partly filled.
                        scorePercentile = double.Parse(percentileData["score"].ToString());
                        topNPercentile = Int32.Parse(percentileData["top_n"].ToString());

                        if (!foundPercentile && armySentAllWorlds >= scorePercentile )
                        {
                            foundPercentile = true;
                            percentileText.text = TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("TOP_PERCENT"), "[XXX]", topNPercentile.ToString() + "%");
                        }
                    }
                }

            }

            // With no match, the scores compared below come from the last valid entry, or stay 0
            // when no entry had both keys.
            if (!foundPercentile)
            {
                // With no entry matched, the gap is negative only when no valid entry was parsed
                // and army sent is above 0. If army sent is exactly 0, the gap is 0 and the "send
                // more" message is shown, even after the empty-list branch cleared the text.
                if (scorePercentile - armySentAllWorlds < 0)
                {
                    percentileText.text = string.Empty;
                }
                else
                {
                    // A top_n of 0 means no valid entry was parsed, so the message falls back to a
                    // target of 1 army for the top 1%.
                    if (topNPercentile == 0)
                    {
                        topNPercentile = 1;
                        scorePercentile = 1;
                    }
                    string percentileString = LocalizationModel.GetLocalizedString("SEND_MORE_ARMY");
                    // For example, a last entry of {top_n 25, score 800} with 300 army sent
                    // replaces [XXX] with the short form of 500 and [YYY] with "25%".
                    percentileString = TeltaRel.ReplaceStringInString(percentileString, "[XXX]", TeltaRel.ShowDoubleInShortString(scorePercentile - armySentAllWorlds));
                    percentileString = TeltaRel.ReplaceStringInString(percentileString, "[YYY]", topNPercentile.ToString() + "%");
                    percentileText.text = percentileString;
                }
            }
        }
        else
        {
            percentileText.text = string.Empty;
        }
        // Called last so that all other labels refresh after the percentile line is set.
        this.UpdateLanguage(LocalizationModel.currentLanguage);
    }

    public override void UpdateLanguage(Language language)
    {
        base.UpdateLanguage(language);
        SetTitle("PRESTIGE");
        SetDescription("HELP_PRESTIGE");
        rewardsTitleText.text = LocalizationModel.GetLocalizedString("PRESTIGE_REWARDS");
        armySentTitleText.text = LocalizationModel.GetLocalizedString("ARMY_SENT") + ":";
        prestigeBonusTitleText.text = LocalizationModel.GetLocalizedString("PRESTIGE_BONUS") + ":";
        techCardsTitleText.text = LocalizationModel.GetLocalizedString("TECH_CARDS") + ":";

        // total army sent from all worlds
        armySentOldText.text = TeltaRel.ShowDoubleInShortString(CountryModel.instance.GetArmySentAllWorlds());

        double prestigeBonus = CountryModel.instance.prestigeBonus;
        // The "old" label shows the current bonus, and the line below shows the total bonus the
        // current net worth would give after prestiging.
        prestigeBonusOldText.text = "+" + TeltaRel.ShowDoubleInShortString(CountryModel.instance.prestigeBonus) + "%";
        prestigeBonusText.text = "+" + TeltaRel.ShowDoubleInShortString(CountryModel.instance.CalculateTotalPrestigeBonusByNetworth()) + "%";
        techCardsText.text = "+" + TechModel.instance.GetNewTechCardByNetworth(PlayerModel.instance.netWorth).Count.ToString();

        // army amount after prestige is new army + army sent from all worlds
        double newArmy = CountryModel.instance.CalculateArmyAmountByNetworth() + CountryModel.instance.GetArmySentAllWorlds();
        // A negative sum is clamped so the "after" army label never shows below zero.
        if (newArmy < 0)
        {
            newArmy = 0;
        }
        armySentText.text = TeltaRel.ShowDoubleInShortString(newArmy);

        prestigeButtonText.text = LocalizationModel.GetLocalizedString("PRESTIGE") + "!";
        rankButtonText.text = LocalizationModel.GetLocalizedString("RANK_REWARDS");
        nowTitleText.text = LocalizationModel.GetLocalizedString("NOW");
        afterTitleText.text = LocalizationModel.GetLocalizedString("AFTER");

        // update requirement text
        string requirementString = string.Empty;

        // The last-prestige threshold is checked first, so when net worth is below both
        // thresholds, that one is shown. For example, with net worth 5M, last prestige 8M and
        // server requirement 1M, the hint names $8M. When both thresholds are met, the text stays
        // empty.
        if(PlayerModel.instance.netWorth < CountryModel.instance.lastPrestigeNetworth)
        {
            requirementString = TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("PRESTIGE_REQUIREMENT"), "{0}", "$" + TeltaRel.ShowDoubleInShortString(CountryModel.instance.lastPrestigeNetworth));
        }
        else if (PlayerModel.instance.netWorth < ServerVarsModel.prestigeReq)
        {
            requirementString = TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("PRESTIGE_REQUIREMENT"), "{0}", "$" + TeltaRel.ShowDoubleInShortString(ServerVarsModel.prestigeReq));
        }

        prestigeRequirementText.text = requirementString;
    }

    public void QuestionMarkButtonPressed()
    {
    }

    public void RankButtonPressed()
    {
        // Passes true to GetGlobalLeaderboard, which the rank-rewards button needs.
        CountryModel.instance.GetGlobalLeaderboard(true);
    }

    public void PrestigeButtonPressed()
    {
        AudioController.instance.PlaySound(SoundEnum.ButtonClick);

        // These are the same two checks, in the same order, as the requirement text in
        // UpdateLanguage, so the 5-second notification matches the hint on screen.
        if(PlayerModel.instance.netWorth < CountryModel.instance.lastPrestigeNetworth)
        {
            string returnString = TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("PRESTIGE_REQUIREMENT"), "{0}", "$" + TeltaRel.ShowDoubleInShortString(CountryModel.instance.lastPrestigeNetworth));
            NotificationModel.instance.ShowNotification(returnString, 5.0f);
        }
        else if(PlayerModel.instance.netWorth < ServerVarsModel.prestigeReq)
        {
            string returnString = TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("PRESTIGE_REQUIREMENT"), "{0}", "$" + TeltaRel.ShowDoubleInShortString(ServerVarsModel.prestigeReq));
            NotificationModel.instance.ShowNotification(returnString, 5.0f);
        }
        else
        {
            // The confirmation panel is created before this one reports closing and destroys
            // itself.
            PanelModel.instance.CreatePrestigeConfirmationPanel();
            if (closeButtonDelegate != null)
            {
                closeButtonDelegate(this);
            }
            this.DestroyPanel();
        }
    }
}
