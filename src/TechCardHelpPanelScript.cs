/*
 * Fills the tech help panel's texts from numbered localization keys, then stacks the icons and
 * descriptions vertically and sizes the area to fit them.
 */
using UnityEngine;
using UnityEngine.UI;

public class TechCardHelpPanelScript : PanelScript
{
    public RectTransform area;
    public Image[] icons;
    public Text[] descs;
    public string locDesc;
    public float buffer = 10f;
    // Use this for initialization
    public void Start()
    {
        title.text = LocalizationModel.GetLocalizedString("TECH_PANEL_TITLE");
        if (icons.Length != descs.Length)
        {
            Debug.LogError("Images != Texts");
        }

        for (int i = 0; i < descs.Length; i++)
        {
            // Key suffixes start at 2, so the first text uses locDesc + "2" and the second uses
            // locDesc + "3".
            descs[i].text = LocalizationModel.GetLocalizedString(locDesc + (i + 2).ToString());
        }

        // Layout runs 0.1 s later in LateStart.
        Invoke("LateStart", 0.1f);
    }

    void LateStart()
    {
        Vector2 size = area.sizeDelta;
        Vector2 anchor;
        float p = buffer;
        // Icons and descriptions alternate from the top with buffer gaps, e.g. buffer 10, icon
        // height 50 and description height 30 put the icon at -10, the description at -70 and the
        // next icon at -110. The loop runs over icons, so descs needs at least as many entries.
        for (int i = 0; i < icons.Length; i++)
        {
            anchor = icons[i].rectTransform.anchoredPosition;
            anchor.y = -p;
            icons[i].rectTransform.anchoredPosition = anchor;
            p += icons[i].rectTransform.sizeDelta.y + buffer;

            anchor = descs[i].rectTransform.anchoredPosition;
            anchor.y = -p;
            descs[i].rectTransform.anchoredPosition = anchor;
            p += descs[i].rectTransform.sizeDelta.y + buffer;
        }
        size.y = p;
        area.sizeDelta = size; 
    }
}
