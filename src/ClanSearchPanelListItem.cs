/*
 * Shows one joinable clan in the search list; a press opens the join panel for that clan along
 * with the owning search panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanSearchPanelListItem : MonoBehaviour
{
    public Image flag;
    public Text nameText;
    public Text memberCountText;
    public Text scoreText;
    public Image bg;
    public Color[] bgColors;
    public Button button;

    private Clan clan;
    private ClanSearchPanel searchPanel;

    void Awake()
    {
        button.onClick.AddListener(ButtonClicked);
    }

    public void Initialize(ClanSearchPanel searchPanel, Clan clan, int index)
    {
        this.searchPanel = searchPanel;
        this.clan = clan;

        // Global clans keep the prefab's default flag sprite.
        if (!clan.IsGlobalClan)
        {
            flag.sprite = Singleton<CountryModel>.instance.GetCountrySprite(clan.CountryCode);
        }

        nameText.text = clan.Name;
        // Shown against a fixed capacity of 25, e.g. "12/25".
        memberCountText.text = clan.MemberCount.ToString() + "/" + 25;
        scoreText.text = TeltaRel.ShowDoubleInShortString(clan.Score) + " pts";
        // Colours cycle by index, so with two colours the rows alternate; an empty array makes the
        // modulo throw a DivideByZeroException.
        bg.color = bgColors[index % bgColors.Length];
    }

    private void ButtonClicked()
    {
        Singleton<PanelModel>.instance.CreateClanJoinPanel(clan, searchPanel);
    }
}
