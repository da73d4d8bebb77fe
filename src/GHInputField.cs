/*
 * Extends the UI InputField, passing selection straight to the base handler and keeping an index
 * used to remove a ScreenBlocker entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class GHInputField : InputField {

    private int blockedIndex = -1;

    public override void OnSelect (UnityEngine.EventSystems.BaseEventData eventData)
    {
        base.OnSelect(eventData);
    }

    private void RemoveBlocker(string value)
    {
        ScreenBlocker.Remove(blockedIndex);
    }

}
