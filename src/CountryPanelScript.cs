/*
 * Fills a country panel from a server dictionary and from local models. Start wires the three
 * buttons and calls UpdateLanguage, which writes every localized label and the prestige rewards
 * summary. InitPanelData then receives the server data and sets the rank, army, medal counts,
 * leaderboard percentile and update time. It picks one of two layouts by whether CountryModel's
 * prestigeCount is zero, and it destroys the panel when the data lacks a required key. The
 * prestige button checks two net-worth thresholds before it opens a confirmation panel and closes
 * this one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CountryPanelScript : PanelScript {
    public Text countryText;
    public Text rankTitleText;
    public Text rankText;
    public Text armyTitleText;
    public Text armyCountryText;
    public Text countryMedalText;
    public Text goldMedalText;
    public Text silverMedalText;
    public Text bronzeMedalText;
    public Text countryBonusText;
    public Text prestigeTitleText;
    public Text percentileText;
    public Text prestigeBonusTitleText;
    public Text prestigeBonusText;
    public Text armySentTitleText;
    public Text armySentText;
    public Text sendMoreArmyText;
    public Text rewardsTitleText;
    public Text rewardsText;
    public Text dateText;
    public Text prestigeButtonText;
    public Button prestigeButton;
    public Text leaderboardButtonText;
    public Button leaderboardButton;
    public Button questionMarkButton;
    public GameObject goldMedalGrey;
    public GameObject silverMedalGrey;
    public GameObject bronzeMedalGrey;
    public GameObject topBox;
    public Image flagImage;
    public Image armyImage;
    /// <summary>
    /// Horizontal gap added after the army number's preferred width when InitPanelData places
    /// armyImage beside it.
    /// </summary>
    public float armyImageOffset;

    void Start () {
        // These two values are written only here, once, so they do not refresh when UpdateLanguage
        // or InitPanelData runs later.
        prestigeBonusText.text = TeltaRel.ShowDoubleInShortString(CountryModel.instance.prestigeBonus);
        armySentText.text = TeltaRel.ShowDoubleInShortString(CountryModel.instance.armySent);
        leaderboardButton.onClick.AddListener(GlobalLeaderboardButtonPressed);
        questionMarkButton.onClick.AddListener(HelpButtonPressed);
        prestigeButton.onClick.AddListener(PrestigeButtonPressed);

        // Fills all localized labels right away, in the language that is current at startup.
        UpdateLanguage(LocalizationModel.currentLanguage);
    }

    /// <summary>
    /// Expects serverData to hold leaderboard, country_army, country_rank and the three medal
    /// counts. Numbers are read through ToString and then parsed, so boxed numbers and numeric
    /// strings both work, but a value that cannot be parsed throws FormatException.
    /// </summary>
    public void InitPanelData (Dictionary<string, object> serverData, DateTime dataDate) {
        // If serverData is null or any key is missing, the else branch hides the top box and
        // destroys the panel rather than showing partial data.
        if (serverData != null && serverData.ContainsKey("leaderboard") && serverData.ContainsKey("country_army") && serverData.ContainsKey("country_rank") && serverData.ContainsKey("gold_medals") && serverData.ContainsKey("silver_medals") && serverData.ContainsKey("bronze_medals")) {
            // A zero prestige count selects the short layout below: no percentile, no send-more
            // text, no date, and a panel shrunk to 850 high.
            if (CountryModel.instance.prestigeCount != 0) {
                double currentCountryArmy = CountryModel.instance.armySent;
                double sendMoreArmy = 0;
                // sendMoreArmy and nextTopN carry the score and top_n of the last record the army
                // did not reach; nextTopN stays 0 until such a record is seen.
                int nextTopN = 0;

                // set flag
                flagImage.sprite = CountryModel.instance.GetCountrySprite(AccountModel.instance.countryCode);

                List<object> globalLeaderboardList = serverData["leaderboard"] as List<object>;
                if (globalLeaderboardList != null) {
                    int leaderboardCount = globalLeaderboardList.Count;
                    // Counts only records that passed the key checks, so it equals
                    // leaderboardCount only when every record so far was valid.
                    int nIndex = 0;

                    foreach (object item in globalLeaderboardList) {

                        Dictionary<string, object> record = item as Dictionary<string, object>;
                        if (record == null)
                            continue;
                    
                        if (record != null && record.ContainsKey("top_n") && record.ContainsKey("score")) {
                            double score = double.Parse(record["score"].ToString());
                            int topN = int.Parse(record["top_n"].ToString());

                            // Stops at the first record whose score the army meets, or at a top_n
                            // of 100, which matches whatever the army. Example: records (1, 1000),
                            // (10, 500), (100, 0) and an army of 600. The first fails and becomes
                            // the target, and the second matches, so the text reads top 10% and
                            // asks for 400 more to reach 1%.
                            if (currentCountryArmy >= score || topN == 100) {
                                percentileText.text = TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("TOP_PERCENT"), "[XXX]", topN.ToString() + "%");
                                // A nonzero nextTopN means an earlier record was missed, so the
                                // gap to it is shown; matching the very first record hides the
                                // send-more text.
                                if (nextTopN != 0) {
                                    sendMoreArmyText.gameObject.SetActive(true);
                                    string sendLocalizedText = LocalizationModel.GetLocalizedString("SEND_MORE_ARMY");
                                    sendLocalizedText = TeltaRel.ReplaceStringInString(sendLocalizedText, "[XXX]", TeltaRel.ShowDoubleInShortString(sendMoreArmy - currentCountryArmy));
                                    sendLocalizedText = TeltaRel.ReplaceStringInString(sendLocalizedText, "[YYY]", nextTopN.ToString() + "%" );
                                    sendMoreArmyText.text = sendLocalizedText;
                                } 
                                else {
                                    HideSendMoreArmyText();
                                }
                                break;

                            } else {
                                // Remember this record as the next target before moving on.
                                sendMoreArmy = score;
                                nextTopN = topN;
                                nIndex++;
                                // No record matched at all, so the percentile is hidden and the
                                // gap to the last record's score is shown instead.
                                if (nIndex == leaderboardCount) {
                                    percentileText.gameObject.SetActive(false);
                                    sendMoreArmyText.gameObject.SetActive(true);
                                    string sendLocalizedText = LocalizationModel.GetLocalizedString("SEND_MORE_ARMY");
                                    sendLocalizedText = TeltaRel.ReplaceStringInString(sendLocalizedText, "[XXX]", TeltaRel.ShowDoubleInShortString(sendMoreArmy - currentCountryArmy));
                                    sendLocalizedText = TeltaRel.ReplaceStringInString(sendLocalizedText, "[YYY]", nextTopN.ToString() + "%" );
                                    sendMoreArmyText.text = sendLocalizedText;
                                }
                            }
                        }
                    }

                    // An empty list skips the loop, so the send-more text is hidden here.
                    if (globalLeaderboardList.Count == 0) {
                        HideSendMoreArmyText();
                    }

                    // With no army sent, the percentile is hidden even if the loop had set it.
                    if (currentCountryArmy == 0) {
                        percentileText.gameObject.SetActive(false);
                    }
                }

                // Shifts dataDate by the gap between GHTime's current time and its UTC time; with
                // a gap of +2 hours, 10:00 shows as 12:00.
                DateTime dataDateActual = dataDate + (GHTime.GetCurrentTime() - GHTime.GetCurrentTimeUTC());
                dateText.text = LocalizationModel.GetLocalizedString("LAST_UPDATE") + " " + dataDateActual.ToShortDateString() + " " + dataDateActual.ToShortTimeString();
            } else {
                percentileText.gameObject.SetActive(false);

                // Keeps the width and sets the panel to 850 high, alongside hiding the top box.
                rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, 850f);
                topBox.SetActive(false);
                HideSendMoreArmyText();
                dateText.text = string.Empty;
            }

            // this part of data always shows
            rankText.text = "#" + serverData["country_rank"].ToString();
            // country_army is parsed as a double so that large values go through the short-number
            // formatter.
            armyCountryText.text = TeltaRel.ShowDoubleInShortString(double.Parse(serverData["country_army"].ToString()));

            {
                // Places armyImage just right of the number, at its preferred width plus
                // armyImageOffset, and keeps its height. This must follow the text assignment
                // above so that the width matches the new number.
                Vector2 pos = new Vector2(armyCountryText.preferredWidth + armyImageOffset, armyImage.rectTransform.anchoredPosition.y);
                armyImage.rectTransform.anchoredPosition = pos;
            }
            

            int goldMedals = int.Parse(serverData["gold_medals"].ToString());
            int silverMedals = int.Parse(serverData["silver_medals"].ToString());
            int bronzeMedals = int.Parse(serverData["bronze_medals"].ToString());
            goldMedalText.text = goldMedals.ToString();
            silverMedalText.text = silverMedals.ToString();
            bronzeMedalText.text = bronzeMedals.ToString();

            // Each grey medal overlay is active only when that medal count is zero.
            goldMedalGrey.SetActive(goldMedals == 0);
            silverMedalGrey.SetActive(silverMedals == 0);
            bronzeMedalGrey.SetActive(bronzeMedals == 0);

        } else {
            topBox.SetActive(false);
            // Ends the panel when the server data is incomplete.
            DestroyPanel();
        }
    }

    /// <summary>
    /// Rebuilds every text that depends on the language; PanelScript's version runs first.
    /// </summary>
    public override void UpdateLanguage (Language language)
    {
        base.UpdateLanguage (language);

        // The country name key is built from the account's country code, and the name is reused in
        // the medals title.
        string countryName = LocalizationModel.GetLocalizedString("COUNTRY_NAME_" + AccountModel.instance.countryCode);
        countryText.text = countryName;
        rankTitleText.text = LocalizationModel.GetLocalizedString("RANK");
        armyTitleText.text = LocalizationModel.GetLocalizedString("ARMY");
        countryMedalText.text = TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("COUNTRYS_MEDALS"), "[XXX]", countryName);
        countryBonusText.text = TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("COUNTRY_BONUS_SELF"), "[XXX]", CountryModel.instance.countryBonus.ToString() + "%");
        prestigeTitleText.text = LocalizationModel.GetLocalizedString("PRESTIGE");
        prestigeBonusTitleText.text = LocalizationModel.GetLocalizedString("PRESTIGE_BONUS") + ":";
        armySentTitleText.text = LocalizationModel.GetLocalizedString("ARMY_SENT") + ":";
        rewardsTitleText.text = LocalizationModel.GetLocalizedString("REWARDS");

        // The rewards text has up to three lines: the prestige bonus gain in green rich text, the
        // tech card count only when it is above zero, and the soldiers to send.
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

        leaderboardButtonText.text = LocalizationModel.GetLocalizedString("LEADERBOARD");
        prestigeButtonText.text = LocalizationModel.GetLocalizedString("PRESTIGE") + "!";
    }

    public void GlobalLeaderboardButtonPressed() {
        AudioController.instance.PlaySound(SoundEnum.ButtonClick);
        // Passes false to GetGlobalLeaderboard; this panel itself stays open.
        CountryModel.instance.GetGlobalLeaderboard(false);
    }

    public void PrestigeButtonPressed() {
        AudioController.instance.PlaySound(SoundEnum.ButtonClick);
         
        // Two checks run in order: the net worth of the last prestige, then the server's minimum.
        // When both fail only the first message shows, for 5 seconds, and the panel stays open.
        if (PlayerModel.instance.netWorth < CountryModel.instance.lastPrestigeNetworth) {
            string localizedText = TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("PRESTIGE_REQUIREMENT"), "{0}", "$" + TeltaRel.ShowDoubleInShortString(CountryModel.instance.lastPrestigeNetworth));
            NotificationModel.instance.ShowNotification(localizedText, 5f);
            return;
        } else if (PlayerModel.instance.netWorth < ServerVarsModel.prestigeReq) {
            string localizedText = TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("PRESTIGE_REQUIREMENT"), "{0}", "$" + TeltaRel.ShowDoubleInShortString(ServerVarsModel.prestigeReq));
            NotificationModel.instance.ShowNotification(localizedText, 5f);
            return;
        }

        // Both checks passed, so the confirmation panel opens, the close callback runs if one is
        // set, and then this panel is destroyed.
        PanelModel.instance.CreatePrestigeConfirmationPanel();
        if (closeButtonDelegate != null) {
            closeButtonDelegate(this);
        }
        DestroyPanel();
    }

    public void HelpButtonPressed () {
        // Opens an alert with the HELP_PRESTIGE text and the PRESTIGE key, then plays the click.
        PanelModel.instance.CreateAlertPanel("HELP_PRESTIGE", "PRESTIGE");
        AudioController.instance.PlaySound(SoundEnum.ButtonClick);
    }

    public void WarResultsButtonPressed () {
        // Asks CountryModel for the war result; unlike the other handlers, it plays no sound.
        CountryModel.instance.GetWarResult();
    }

    private void HideSendMoreArmyText() {
        sendMoreArmyText.gameObject.SetActive(false);
    }
}
