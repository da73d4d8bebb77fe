/*
 * Fills one clan leaderboard row with its rank, name, country flag, score and one of two colour
 * schemes. It also wires the row's button so that a press opens the member panel for the clan code
 * stored here.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClanLeaderboardListItem : MonoBehaviour
{
    public Image flag;
    public Text nameText;
    public Text scoreText;
    public Text rankText;
    public GameObject selfBG;
    public Button leaderboardClanButton;

    /// <summary>
    /// Set by InitializeListItem and read when the button is pressed, so it is null until the row
    /// is initialized.
    /// </summary>
    string clanCode;

    public Image BG1;
    public Image BG2;
    public Image BG3;

    public Color BG1Colour1;
    public Color BG1Colour2;

    public Color BG2Colour1;
    public Color BG2Colour2;

    public Color BG3Colour1;
    public Color BG3Colour2;

    public void InitializeListItem(string clanCode, string country, string name, double score, int rank, bool self, bool colour1)
    {
        rankText.text = rank.ToString();
        nameText.text = name;

        this.clanCode = clanCode;

        // A country of "None" is mapped to "EARTH" before the sprite lookup.
        if (country == "None")
        {
            country = "EARTH";
        }

        flag.sprite = Singleton<CountryModel>.instance.GetCountrySprite(country);


        // The self highlight is only switched on here; nothing in this class turns it off.
        if (self)
        {
            selfBG.SetActive(true);
        }

        // Scores of a million or more use the short formatter, and smaller ones use two decimals
        // with group separators, e.g. 12345.6 shows as 12,345.60 under an en-US culture.
        if (score >= 1000000)
        {
            scoreText.text = TeltaRel.ShowDoubleInShortString(score);
        }
        else
        {
            scoreText.text = score.ToString("n2");
        }

        //set colours here
        if (colour1)
        {
            BG1.color = this.BG1Colour1;
            BG2.color = this.BG2Colour1;
            BG3.color = this.BG3Colour1;
        }
        else
        {
            BG1.color = this.BG1Colour2;
            BG2.color = this.BG2Colour2;
            BG3.color = this.BG3Colour2;
        }

        // A listener is added on each call and none is removed here.
        leaderboardClanButton.onClick.AddListener(ClanLeaderboardButtonPressed);
    }

    void ClanLeaderboardButtonPressed()
    {
        Singleton<PanelModel>.instance.CreateLeaderboardMemberPanel(clanCode);
    }
}
