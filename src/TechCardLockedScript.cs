/*
 * Localizes the locked label, places the icon to the left of the text's measured width, then
 * shifts both 40 units right.
 */
using UnityEngine;
using UnityEngine.UI;

public class TechCardLockedScript : MonoBehaviour {

    public Text lockedText;
    public Image lockedIcon;

    void Start() {
        lockedText.text = LocalizationModel.GetLocalizedString("LOCKED");

        RectTransform iconRect = lockedIcon.GetComponent<RectTransform>();
        // For example, text at x 0 that is 100 wide, with an icon 40 wide, gives posx = 0 - 50 -
        // 20 - 25 = -95.
        float posx = lockedText.rectTransform.anchoredPosition.x - lockedText.preferredWidth / 2 - lockedIcon.rectTransform.sizeDelta.x / 2 - 25;
        iconRect.anchoredPosition = new Vector2(posx, iconRect.anchoredPosition.y);

        float move = 40;
        lockedText.rectTransform.anchoredPosition += new Vector2(move, 0);
        lockedIcon.rectTransform.anchoredPosition += new Vector2(move, 0);
    }
}
