/*
 * Shows the current profit per tap, refreshed on each tap profit change while enabled and filled
 * once, a second after enabling.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrentPPTUI : MonoBehaviour {
    public Text currentPPTText;

    void OnEnable() {
        PlayerModel.instance.TapProfitChangedDelegate += UpdatePPT;
        Invoke("InitSoon", 1f);
    }

    void OnDisable() {
        PlayerModel.instance.TapProfitChangedDelegate -= UpdatePPT;
    }

    void InitSoon() {
        UpdatePPT(PlayerModel.instance.currentProfit);
    }

    /// <summary>
    /// There is no language handler, so the text keeps its old language until the next profit
    /// change.
    /// </summary>
    void UpdatePPT(double currentPPT) {
        currentPPTText.text = string.Format(LocalizationModel.GetLocalizedString("CURRENT_PPT"), TeltaRel.ShowDoubleInShortString(currentPPT));
    }
}
