/*
 * Wraps a UI input field and its placeholder so callers can set localized text and placeholder,
 * cap length, and read typed text.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextInputPanelScript : PanelScript
{
	public InputField inputField;
	public Text placeHolderText;

	public void SetText(string text = "")
	{
		// The text shown is the localized string, so GetText returns that string rather than the
		// key passed in.
		inputField.text = LocalizationModel.GetLocalizedString (text);
	}

	public void SetPlaceHolderText(string text = "")
	{
		placeHolderText.text = LocalizationModel.GetLocalizedString (text);
	}

	public void SetMaxLength(int newLength = 0)
	{
		// In Unity's InputField a limit of 0 means no limit, so the default call removes any cap.
		inputField.characterLimit = newLength;
	}

	public string GetText()
	{
		return inputField.text;
	}

}
