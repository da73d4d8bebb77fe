/*
 * Fills one card in the all-tech panel from the tech model: an icon dimmed to 20% opacity at level
 * zero or below, a level label, and a click that opens the card's info.
 */
using UnityEngine;
using UnityEngine.UI;

public class TechCardItemForAllTechPanel : MonoBehaviour {
    public Button techCardButton;
    public Image iconImage;
    public Text levelText;

    private int techID;

    public void InitTechCardItemForAllTechScript(int iTechID) {
        techID = iTechID;
        TechInfo ti = Singleton<TechModel>.instance.GetTechInfo(techID);

        // The tech ID indexes the icon array directly, so it must be within its bounds.
        iconImage.sprite = Singleton<TechModel>.instance.techCardIcons[techID];
        if (ti.level <= 0)
        {            
            iconImage.color = new Color(1f, 1f, 1f, 0.2f);
        }             
        else
        {
            iconImage.color = new Color(1f, 1f, 1f, 1f);            
        }
        levelText.text = string.Empty;
        // Level 1 shows no number, while level 3 shows "3".
        if (ti.level > 1) {
            levelText.text = ti.level + string.Empty;
        }
        techCardButton.onClick.AddListener(TechCardItemClicked);
    }

    void TechCardItemClicked() {
        AudioController.instance.PlayUISound(SoundEnum.ButtonClick, 1.0f);
        Singleton<TechModel>.instance.ShowCardInfo(techID, false);
    }
}
