using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills one leaderboard row and sends its button press, with its country code, to the owning
/// panel.
/// </summary>
public class GlobalLeaderboardListItem : MonoBehaviour {

    public Image flag;
    public Image star;
    public Text countryText;
    public Text armyCountText;
    public Text rankText;
    public Button leaderboardCountryButton;
    public GameObject selfBG;

    public float xOffset = 20f;

    public Image BG1;
    public Image BG2;
    public Image BG3;
    public Color BG1Colour1;
    public Color BG1Colour2;
    public Color BG2Colour1;
    public Color BG2Colour2;
    public Color BG3Colour1;
    public Color BG3Colour2;

    //Data
    string countryCode;
    /// <summary>
    /// Null until InitializeListItem runs; the click handler checks it, so an early press does
    /// nothing.
    /// </summary>
    GlobalLeaderboardPanelScript panel;


    public void InitializeListItem(string country, double armyCount, int rank, GlobalLeaderboardPanelScript leaderboardPanel) {
        countryCode = country;
        panel = leaderboardPanel;
        countryText.text = LocalizationModel.GetLocalizedString("COUNTRY_NAME_" + country);
        rankText.text = rank.ToString();

        flag.sprite = Singleton<CountryModel>.instance.GetCountrySprite(countryCode);
        // Only the player's own country shows the star and highlight; other rows hide both
        // explicitly.
        if (country == Singleton<AccountModel>.instance.countryCode) {
            star.gameObject.SetActive(true);
            selfBG.SetActive(true);

        } else {
            star.gameObject.SetActive(false);
            selfBG.SetActive(false);
        }

        // From one million up the short format is used; below that the value is truncated, so
        // 999999.7 shows as 999999.
        if(armyCount >= 1000000) {
            armyCountText.text = TeltaRel.ShowDoubleInShortString(armyCount);
        } else {
            armyCountText.text = ((int)armyCount).ToString();
        }   

        // Odd ranks take Colour1 and even ranks Colour2, so rank 3 and rank 4 get different
        // stripes.
        if(rank %2 ==1) {
            BG1.color = BG1Colour1;
            BG2.color = BG2Colour1;
            BG3.color = BG3Colour1;
        } else {
            BG1.color = BG1Colour2;
            BG2.color = BG2Colour2;
            BG3.color = BG3Colour2;
        }
        leaderboardCountryButton.onClick.AddListener(CountryLeaderboardButtonPressed);
    }

    void CountryLeaderboardButtonPressed() {
        if(panel != null) {
            panel.CountryButtonPressed(countryCode, this);
        }
    }

    public void SelectCountry(bool isSelected) {
        // Changes only the highlight background; the star keeps its state from initialization.
        selfBG.SetActive(isSelected);
    }
}
