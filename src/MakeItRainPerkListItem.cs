/*
 * Rebuilds the perk description every 10 seconds, appending the current amount as a short dollar
 * string, but only while the Perks tab is the active one.
 */
using UnityEngine;
using UnityEngine.UI;

public class MakeItRainPerkListItem : PerkListItem {
  protected override void Init() {
    base.Init();
    InvokeRepeating("RefreshDescription", 0.0f, 10.0f);
  }

  void RefreshDescription() {
    if (Singleton<HUD>.instance.menuBar.GetActiveTab() == Tab.Perks) {
      string translatedString = LocalizationModel.GetLocalizedString("PERK_DESCRIPTION_" + skillID.ToString());
      translatedString += ": $" + TeltaRel.ShowDoubleInShortString(Singleton<SkillModel>.instance.GetMakeItRainAmount(false));
    
      descriptionText.text = translatedString;
    }
  }
}
