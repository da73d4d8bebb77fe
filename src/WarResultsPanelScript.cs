/*
 * Fills the war results panel from server data. It shows the player's country flag and name, the
 * country's rank and total army sent, a medal for the top ranks, the bonus percentage, a tech or
 * news line, and the player's own army sent. If the data is null or any of the six expected keys
 * is missing, the panel is destroyed instead. Placeholders such as [XXX] in the localized strings
 * are replaced with these values.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

public class WarResultsPanelScript : PanelScript {
    
    public Text dateText;
    public Text countryText;
    public Text countryRankText;
    public Text countryArmySentText;
    public Text earnedMedalText;
    public Text countryBonusText;
    public Text techDiscoveryText;
    public Text selfArmySentText;
    public Image flagImage;
    public GameObject goldMedalImage;
    public GameObject silverMedalImage;
    public GameObject bronzeMedalImage;
    public GameObject noMedalText;
    public GameObject techDiscoveryIcons;
    
    //Business logic
    public void InitPanelData(Dictionary<string, object> serverData) {
        // The guard checks only that the keys are present. A present but non-numeric country_rank,
        // army_sent or country_army_sent makes the parse throw.
        if (serverData != null && serverData.ContainsKey("army_sent") && serverData.ContainsKey("country_army_sent") && serverData.ContainsKey("country_bonus") && serverData.ContainsKey("country_rank") && serverData.ContainsKey("tech_card_rewards") && serverData.ContainsKey("tech_cards_count")) {
            flagImage.sprite = Singleton<CountryModel>.instance.GetCountrySprite(Singleton<AccountModel>.instance.countryCode);
            
            string countryName = LocalizationModel.GetLocalizedString("COUNTRY_NAME_" + Singleton<AccountModel>.instance.countryCode);
            int countryRank = int.Parse(serverData["country_rank"].ToString());            
            
            // The date shown is the current game time, not a value from serverData.
            dateText.text = TeltaRel.GetDateString(GHTime.currentTime);
            
            SetTitle("WAR_END_TITLE");
            
            countryText.text = countryName;
            // The rank is inserted as #N inside a rich-text color tag.
            countryRankText.text = TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("RANK_TITLE"), "[XXX]", "<color=#357C9E>#" + countryRank.ToString() + "</color>");
            countryArmySentText.text = TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("SENT_SOLDIERS"), "[XXX]", TeltaRel.ShowDoubleInShortString(double.Parse(serverData["country_army_sent"].ToString())));
            
            // Ranks below 4 earn a medal: 1 is gold, 2 is silver, and any other value under 4,
            // such as 3, is bronze. The medal line uses the uppercased country name.
            if (countryRank < 4) {   
                if (countryRank == 1) {                    
                    goldMedalImage.SetActive(true);
                }
                
                else if (countryRank == 2) {
                    silverMedalImage.SetActive(true);
                }
                
                else {
                    bronzeMedalImage.SetActive(true);
                }                
                                
                earnedMedalText.text = TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("COUNTRY_EARN_MEDAL"), "[XXX]", countryName.ToUpper());
                earnedMedalText.gameObject.SetActive(true);
                
                noMedalText.SetActive(false);
            }
            
            else {                
                earnedMedalText.gameObject.SetActive(false);                
                noMedalText.SetActive(true);
            }
            
            // This string uses [YYY] rather than [XXX], and the bonus gets a % appended, so 15
            // shows as 15%.
            string bonusString = TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("BONUS_TITLE"), "[YYY]", serverData["country_bonus"].ToString() + "%");            
            countryBonusText.text = bonusString;            
            
            // tech_card_rewards must be a list. A non-empty list shows the discovery line and
            // icons; otherwise one of two news titles is picked with equal chance.
            if ((serverData["tech_card_rewards"] as List<object>).Count > 0) {
                techDiscoveryText.text = LocalizationModel.GetLocalizedString("NEW_TECH_DISCOVERY");
                techDiscoveryIcons.SetActive(true);
            }
            
            else {
                techDiscoveryIcons.SetActive(false);
                
                if (Random.value < 0.5f) {
                    techDiscoveryText.text = LocalizationModel.GetLocalizedString("NEWS_TITLE_1");
                }
                
                else {
                    techDiscoveryText.text = LocalizationModel.GetLocalizedString("NEWS_TITLE_2");
                }
            }
            
            selfArmySentText.text = TeltaRel.ReplaceStringInString(LocalizationModel.GetLocalizedString("YOU_ARMY_SENT"), "[XXX]", TeltaRel.ShowDoubleInShortString(double.Parse(serverData["army_sent"].ToString())));
        }
        
        else {
            DestroyPanel();
        }
    }
    
    /// <summary>
    /// Empty override, so this panel does no resizing of its own.
    /// </summary>
    public override void AutoResizePanel() {
    }
}
