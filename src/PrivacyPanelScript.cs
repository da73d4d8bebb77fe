/*
 * Sets up a panel when it wakes: uses its own transform as rectTransform when none is assigned,
 * and hooks each assigned button to its handler, skipping any button left null.
 */
using UnityEngine;
using UnityEngine.Events;

public class PrivacyPanelScript : PanelScript
{
    protected override void Awake()
    {
        if (rectTransform == null)
        {
            rectTransform = (RectTransform)transform;    
        }

        if (yesButton != null)
        {
            yesButton.onClick.AddListener(YesButtonHandler);
        }

        if (noButton != null)
        {
            noButton.onClick.AddListener(NoButtonHandler);
        }

        if (smallCloseButton != null)
        {
            smallCloseButton.onClick.AddListener(SmallCloseButtonHandler);
        }

        if (bigCloseButton != null)
        {
            bigCloseButton.onClick.AddListener(BigCloseButtonHandler);
        }
    }

    /// <summary>
    /// The empty body replaces the base teardown, so no code runs when the panel is destroyed.
    /// </summary>
    protected override void OnDestroy()
    {
    }
}
