using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The game's strings in each language. They come from the info doc LocalizationUpdateInfo: a
/// Key column and one column per Language value, named as the value (English, Chinese).
/// </summary>
/// <remarks>
/// Strings are read statically, often before this component wakes, so the doc is loaded on the
/// first lookup. The chosen language is kept in the global save.
/// </remarks>
public class LocalizationModel : Singleton<LocalizationModel>, ISavableGlobal {

	private const string INFO_DOC_NAME = "LocalizationUpdateInfo";
	private const string KEY_COLUMN = "Key";

	public static Language currentLanguage = Language.English;

	/// <summary>
	/// Called after the language changed; handlers refresh their texts (UpdateLanguage).
	/// </summary>
	public Action<Language> LanguageChangedDelegate;

	// key -> text per language. Null until the first lookup.
	private static Dictionary<string, Dictionary<Language, string>> allStrings;
	// Keys already reported as missing, so each is logged once.
	private static HashSet<string> missingKeys = new HashSet<string>();

	/// <summary>
	/// The text of key in the current language, or in English when that language has none.
	/// A key that is not in the doc comes back unchanged: panels pass text that is already
	/// localized through here again (PanelScript.SetTitle/SetDescription), and an unknown key on
	/// screen shows what is missing. Null or empty gives an empty string.
	/// </summary>
	public static string GetLocalizedString(string key) {
		if (string.IsNullOrEmpty(key)) {
			return string.Empty;
		}

		if (allStrings == null) {
			LoadStrings();
		}

		Dictionary<Language, string> texts;
		if (!allStrings.TryGetValue(key, out texts)) {
			if (missingKeys.Add(key)) {
				Debug.LogWarning("LocalizationModel: no string for key \"" + key + "\"");
			}
			return key;
		}

		string text;
		if (texts.TryGetValue(currentLanguage, out text)) {
			return text;
		}
		if (texts.TryGetValue(Language.English, out text)) {
			return text;
		}
		// The row exists but has no text in any language read here.
		return key;
	}

	public void SetLanguage(Language language) {
		currentLanguage = language;
		if (LanguageChangedDelegate != null) {
			LanguageChangedDelegate(language);
		}
	}

	public SaveDict GetSaveDictGlobal() {
		SaveDict saveDict = new SaveDict();
		saveDict.Add("currentLanguage", (int)currentLanguage);
		return saveDict;
	}

	public void LoadSaveDictGlobal(SaveDict saveDict) {
		SetLanguage((Language)saveDict.GetValueOrDefault("currentLanguage", (int)Language.English));
	}

	/// <summary>
	/// Reads every row of the doc. Empty cells are left out, so a missing translation falls back
	/// to English. A later row with the same key replaces an earlier one.
	/// </summary>
	private static void LoadStrings() {
		allStrings = new Dictionary<string, Dictionary<Language, string>>();

		InfoDoc infoDoc = InfoDocs.GetInfoDoc(INFO_DOC_NAME);
		if (infoDoc == null) {
			Debug.LogError("LocalizationModel: info doc " + INFO_DOC_NAME + " not found");
			return;
		}

		Language[] languages = (Language[])Enum.GetValues(typeof(Language));
		for (int row = 0; row < infoDoc.GetRowCount(); row++) {
			string key = infoDoc.GetCellString(row, KEY_COLUMN);
			if (string.IsNullOrEmpty(key)) {
				continue;
			}

			Dictionary<Language, string> texts = new Dictionary<Language, string>();
			foreach (Language language in languages) {
				string text = infoDoc.GetCellString(row, language.ToString());
				if (!string.IsNullOrEmpty(text)) {
					texts[language] = text;
				}
			}
			allStrings[key] = texts;
		}
	}
}
