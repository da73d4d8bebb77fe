/*
 * Fills the tutorial panel's title, description and yes-button text from localization keys.
 */
using UnityEngine;
using UnityEngine.UI;

public class TechCardTutorialPanelScript : PanelScript {

	public TechCardTutorialPanelScript () {
	}

	public void InitializeTechCardTutorialPanel() {
		SetTitle("TECH_CARD_TUTORIAL_TITLE");
		SetDescription("TECH_CARD_TUTORIAL_DESCRIPTION");
		SetYesButtonText("OKAY");
	}
}
