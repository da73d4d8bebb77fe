/*
 * Keeps a Text component showing the localized string for stringID, wrapped in an optional prefix
 * and postfix, and refreshes it on each language change. Awake subscribes to the language-changed
 * event only when a Text is found, OnDestroy unsubscribes, and Start does the first fill.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// 本土化的文本。
/// </summary>
public class LocalizedText : MonoBehaviour
{
	public Text		targetText;
	public string	stringID;
	public string	prefix;
	public string	postfix;
	
	private void Awake()
	{
		if (targetText == null)
			targetText	= GetComponent<Text>();
		if (targetText != null)
			LocalizationModel.instance.LanguageChangedDelegate += UpdateLanguage;
	}
	
	void OnDestroy()
	{
		LocalizationModel.instance.LanguageChangedDelegate -= UpdateLanguage;
	}
	
	// Use this for initialization
	void Start ()
	{
		UpdateLanguage(LocalizationModel.currentLanguage);
	}
	
	void UpdateLanguage(Language language)
	{
		if (targetText == null)
		    return;

		// The prefix is inserted at index 0 and the postfix appended; a null or empty prefix or
		// postfix is skipped.
		System.Text.StringBuilder localizedStringBuilder = new System.Text.StringBuilder(LocalizationModel.GetLocalizedString(stringID));
		if (!String.IsNullOrEmpty(prefix))
			localizedStringBuilder.Insert(0, prefix);
			
		if (!String.IsNullOrEmpty(postfix))
			localizedStringBuilder.Append(postfix);
			
        targetText.text = localizedStringBuilder.ToString();
	}

	public void SetPrefix(string s) {	// 设置前置
        prefix = s;
        UpdateLanguage(LocalizationModel.currentLanguage);
    }

    public void SetPostfix(string s) {	// 设置后置
        postfix = s;
        UpdateLanguage(LocalizationModel.currentLanguage);
    }

    /// <summary>
    /// Unlike the other setters, this one refreshes the text only when needToUpdateLanguage is
    /// true.
    /// </summary>
    public void SetStringID(string s, bool needToUpdateLanguage = false) {	// 设置文字编号
        stringID = s;
        if (needToUpdateLanguage)
            UpdateLanguage(LocalizationModel.currentLanguage);
    }
}
