/*
 * Builds the all-tech-cards panel: initialisation wires the more-info button, sets localized
 * button labels, then creates one grid item for each unlocked tech card that has info. The
 * more-info button opens a help panel through the panel model.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TechCardPanelAllScript : PanelScript {
	public GameObject techCardItemForAllTechPanelPrefab;
	public GridLayoutGroup techCardGrid;

	public Button moreInfoButton;

	public Text okeyText;
	public Text moreInfoText;

	/// <summary>
	/// Grid items keyed by tech ID, filled in InitTechCardPanelAllScript and null until that runs.
	/// </summary>
	protected Dictionary<int, TechCardItemForAllTechPanel> allTechCardItems2;

	public TechCardPanelAllScript() {
	}

	public void InitTechCardPanelAllScript() {
		moreInfoButton.onClick.AddListener (MoreInfoButtonHandler);

		allTechCardItems2 = new Dictionary<int, TechCardItemForAllTechPanel> ();

		okeyText.text = LocalizationModel.GetLocalizedString("OKEY");
		moreInfoText.text = LocalizationModel.GetLocalizedString("MORE_INFO");

		for (int i = 0; i < Singleton<TechModel>.instance.unlockedTechCards.Count; i++) {
			int currentTechID = Singleton<TechModel>.instance.unlockedTechCards [i];
			TechInfo info = Singleton<TechModel>.instance.GetTechInfo (currentTechID);

			// Unlocked IDs with no tech info get no grid item.
			if(info == null)
				continue;
			
			GameObject newTechCardItemGO = (GameObject)Instantiate (techCardItemForAllTechPanelPrefab);
			// Passing false keeps the prefab's local layout values, so the grid positions the
			// item.
			newTechCardItemGO.transform.SetParent(techCardGrid.transform, false);
			newTechCardItemGO.name = "TechCardItemPrefab_Tech" + info.techID;

			allTechCardItems2 [info.techID] = newTechCardItemGO.GetComponent<TechCardItemForAllTechPanel> ();
			allTechCardItems2 [info.techID].InitTechCardItemForAllTechScript (info.techID);
		}
	}

	void MoreInfoButtonHandler() {
		Singleton<PanelModel>.instance.CreateTechHelpPanel ();
	}
}
