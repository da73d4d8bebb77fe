/*
 * Fills a scrolling help panel with localized text once, when the panel starts. Each public Text
 * field, wired in the editor, gets the string stored under a fixed key. The fields fall into
 * intro, gameplay, game panels, global war and investment group sections. After all the text is
 * set, the scroll view is moved back to its top. The panel derives from PanelScript but ignores
 * any description passed to SetDescription.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpPanelScript : PanelScript {
	
	/// <summary>
	/// Every Text field below must be assigned in the inspector. Start sets them in order, so the
	/// first unassigned one stops it, and later fields keep their editor text.
	/// </summary>
	public ScrollRect scrollRect;
	public Text introTitle;
	public Text introDescription;

	public Text gameplayTitle;
	public Text tappingSubTitle;
	public Text tappingDescription;
	
	public Text skillsSubTitle;
	public Text skillsDescription;
	
	public Text rocketBoySubTitle;
	public Text rocketBoyDescription;
	
	public Text fatCatSubTitle;
	public Text fatCatDescription;

	public Text gamePanelsTitle;
	public Text playerPanelSubTitle;
	public Text playerPanelDescription1;
	public Text playerPanelDescription2;
	
	public Text businessPanelSubtitle;
	public Text businessPanelDescription;
	
	public Text technologyPanelSubTitle;
	public Text technologyPanelDescription;
	
	public Text perksPanelSubTitle;
	public Text perksPanelDescription;
	
	public Text globalWarTitle;
	public Text globalWarDescription;

	public Text sendingTroopsTitle;
	public Text sendingTroopsDescription;
	
	public Text multiplierTitle;
	public Text multiplierDescription;
	
	public Text globalLeaderboardTitle;
	public Text globalLeaderboardDescription;
	
	public Text trophiesTitle;
	public Text trophiesDescription;

	public Text investmentGroupTitle;
	public Text investmentGroupDescription;

	// Use this for initialization
	void Start () 
	{
		// Intro
		introTitle.text = LocalizationModel.GetLocalizedString("help_introTitle");
		introDescription.text = LocalizationModel.GetLocalizedString("help_introDescription");
		// GamePlay
		gameplayTitle.text = LocalizationModel.GetLocalizedString("help_gameplayTitle");
		// Each gameplay entry is a subtitle and description pair whose keys follow the pattern
		// "help_" plus the field name.
		tappingSubTitle.text = LocalizationModel.GetLocalizedString("help_tappingSubTitle");
		tappingDescription.text = LocalizationModel.GetLocalizedString("help_tappingDescription");
		
		skillsSubTitle.text = LocalizationModel.GetLocalizedString("help_skillsSubTitle");
		skillsDescription.text = LocalizationModel.GetLocalizedString("help_skillsDescription");
		
		rocketBoySubTitle.text = LocalizationModel.GetLocalizedString("help_rocketBoySubTitle");
		rocketBoyDescription.text = LocalizationModel.GetLocalizedString("help_rocketBoyDescription");
		
		fatCatSubTitle.text = LocalizationModel.GetLocalizedString("help_fatCatSubTitle");
		fatCatDescription.text = LocalizationModel.GetLocalizedString("help_fatCatDescription");		
		// GamePanels
		gamePanelsTitle.text = LocalizationModel.GetLocalizedString("help_gamePanelsTitle");
		playerPanelSubTitle.text = LocalizationModel.GetLocalizedString("help_playerPanelSubTitle");
		// The player panel text is split across two Text components, each with its own key.
		playerPanelDescription1.text = LocalizationModel.GetLocalizedString("help_playerPanelDescription1");
		playerPanelDescription2.text = LocalizationModel.GetLocalizedString("help_playerPanelDescription2");
		
		businessPanelSubtitle.text = LocalizationModel.GetLocalizedString("help_businessPanelSubtitle");
		businessPanelDescription.text = LocalizationModel.GetLocalizedString("help_businessPanelDescription");
		
		technologyPanelSubTitle.text = LocalizationModel.GetLocalizedString("help_technologyPanelSubTitle");
		// Only this description is post-processed. Every '*' in the localized string becomes a
		// line break, so "A*B" displays as two lines. Translations of this key mark line breaks
		// with asterisks.
		technologyPanelDescription.text = LocalizationModel.GetLocalizedString("help_technologyPanelDescription").Replace("*","\n");
		
		perksPanelSubTitle.text = LocalizationModel.GetLocalizedString("help_perksPanelSubTitle");
		perksPanelDescription.text = LocalizationModel.GetLocalizedString("help_perksPanelDescription");
		// GlobalWar
		globalWarTitle.text = LocalizationModel.GetLocalizedString("help_globalWarTitle");
		globalWarDescription.text = LocalizationModel.GetLocalizedString("help_globalWarDescription");
		
		sendingTroopsTitle.text = LocalizationModel.GetLocalizedString("help_sendingTroopsTitle");
		sendingTroopsDescription.text = LocalizationModel.GetLocalizedString("help_sendingTroopsDescription");
		
		multiplierTitle.text = LocalizationModel.GetLocalizedString("help_multiplierTitle");
		multiplierDescription.text = LocalizationModel.GetLocalizedString("help_multiplierDescription");

		globalLeaderboardTitle.text = LocalizationModel.GetLocalizedString("help_globalLeaderboardTitle");
		globalLeaderboardDescription.text = LocalizationModel.GetLocalizedString("help_globalLeaderboardDescription");
		
		trophiesTitle.text = LocalizationModel.GetLocalizedString("help_trophiesTitle");
		trophiesDescription.text = LocalizationModel.GetLocalizedString("help_trophiesDescription");

		// Investment group
		investmentGroupTitle.text = LocalizationModel.GetLocalizedString("CLANS");
		// Unlike every other section, the investment group keys have no help_ prefix. Its title
		// above reuses the CLANS key.
		investmentGroupDescription.text = LocalizationModel.GetLocalizedString("HELP_INVESTMENT_GROUP");

		// In a ScrollRect, a vertical normalized position of 1 is the top of the content and 0 the
		// bottom. The panel therefore opens at the intro, and this is set after all the text is
		// filled.
		scrollRect.verticalNormalizedPosition = 1f;
	}

	/// <summary>
	/// Left empty: this panel takes none of its text from the base class's description hook, only
	/// from the keys in Start.
	/// </summary>
	public override void SetDescription(string iDescription)
	{
	}
}
