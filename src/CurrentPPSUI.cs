/*
 * Keeps a text showing total business profit per second in the current language, subscribed to the
 * business total and language change events while enabled. The first value is pulled one second
 * after enabling, through InitSoon.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrentPPSUI : MonoBehaviour {
    public Text currentPPSText;

    void OnEnable() {
        BusinessModel.instance.TotalBusinessPPSUpdatedAction += UpdatePPS;
        LocalizationModel.instance.LanguageChangedDelegate += UpdateLanguage;
        // Each enable schedules InitSoon, so the text fills even if no update event arrives.
        Invoke("InitSoon", 1f);
    }

    void OnDisable() {
        BusinessModel.instance.TotalBusinessPPSUpdatedAction -= UpdatePPS;
        LocalizationModel.instance.LanguageChangedDelegate -= UpdateLanguage;
    }

    void InitSoon() {
        UpdatePPS(BusinessModel.instance.currentTotalBusinessPPS);
    }

    void UpdatePPS(double currentPPS) {
		// The localized CURRENT_PPS string is the format, with the short-form value as {0}.
		currentPPSText.text = string.Format(LocalizationModel.GetLocalizedString("CURRENT_PPS"), TeltaRel.ShowDoubleInShortString(currentPPS));
    }

	void UpdateLanguage(Language language) {
		UpdatePPS(BusinessModel.instance.currentTotalBusinessPPS);
	}
}
