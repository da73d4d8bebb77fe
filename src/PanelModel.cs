/*
 * Every panel is built the same way. CreatePanel loads the prefab from Resources and parents it to
 * the HUD's transform, keeping its local layout. It then moves the panel to the end of the HUD's
 * children, so it draws over the other panels, and returns the requested component. The typed
 * Create methods then hand that component its data or delegates, so each init step runs on a panel
 * that is already on the HUD. Showing and hiding only reorder siblings: nothing is activated,
 * deactivated or destroyed here. The help panels are all plain alert panels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creates the panels from their prefabs (Resources/Prefabs/&lt;name&gt;), on top of the HUD, and
/// hands each its data.
/// </summary>
public class PanelModel : Singleton<PanelModel>
{
	const string PREFAB_FOLDER = "Prefabs/";

	/// <summary>
	/// Loads a panel prefab and puts a copy of it on the HUD, above every other panel.
	/// </summary>
	public T CreatePanel<T>(string prefabName) where T : Component
	{
		// prefabName must name a prefab under Resources/Prefabs, because the loaded object is cast
		// to GameObject and copied.
		GameObject panel = (GameObject)Instantiate(Resources.Load(PREFAB_FOLDER + prefabName));
		// Passing false for worldPositionStays keeps the prefab's local position, scale and
		// anchors relative to the HUD, rather than its world placement.
		panel.transform.SetParent(Singleton<HUD>.instance.transform, false);
		ShowPanel(panel);
		// T must sit on the prefab's root object, since GetComponent searches only that object.
		return panel.GetComponent<T>();
	}

	public void ShowPanel(GameObject panel)
	{
		// In Unity UI later siblings draw on top, so the last sibling is the topmost panel.
		panel.transform.SetAsLastSibling();
	}

	public void HidePanel(GameObject panel)
	{
		// Moving the panel to the first sibling puts it behind all the others; it stays active and
		// in the hierarchy.
		panel.transform.SetAsFirstSibling();
	}

	/// <summary>
	/// message and title are string keys, or texts shown as they are.
	/// </summary>
	public PanelScript CreateAlertPanel(string message, string title = "ALERT_TITLE")
	{
		PanelScript panel = CreatePanel<PanelScript>("AlertPanel");
		panel.SetTitle(title);
		panel.SetDescription(message);
		return panel;
	}

	public PanelScript CreateAlertPanel(PanelScript.YesButtonDelegate yes, PanelScript.CloseButtonDelegate close, string message, string title)
	{
		PanelScript panel = CreateAlertPanel(message, title);
		panel.yesButtonDelegate = yes;
		panel.closeButtonDelegate = close;
		return panel;
	}

	public PanelScript CreateConfirmationPanel(PanelScript.YesButtonDelegate yes, PanelScript.NoButtonDelegate no, PanelScript.CloseButtonDelegate close, string message, string title)
	{
		PanelScript panel = CreatePanel<PanelScript>("ConfirmationPanel");
		panel.SetTitle(title);
		panel.SetDescription(message);
		panel.yesButtonDelegate = yes;
		panel.noButtonDelegate = no;
		panel.closeButtonDelegate = close;
		return panel;
	}

	/// <summary>
	/// The yes button hands the entered text on; maxLength 0 leaves it unlimited.
	/// </summary>
	public TextInputPanelScript CreateInputPanel(string description, string text, string placeHolder, Action<string> onEntered, int maxLength = 0)
	{
		TextInputPanelScript panel = CreatePanel<TextInputPanelScript>("TextInputPanel");
		panel.SetDescription(description);
		panel.SetText(text);
		panel.SetPlaceHolderText(placeHolder);
		panel.SetMaxLength(maxLength);
		// The lambda reads panel.GetText() only when the yes button fires, so it hands on what the
		// player has typed by then. Its PanelScript argument p is ignored.
		panel.yesButtonDelegate = (PanelScript p) => onEntered(panel.GetText());
		return panel;
	}

	public void CreateNameInputPanel()
	{
		AccountModel account = Singleton<AccountModel>.instance;
		// The name is capped at 20 characters. On yes, displayName is set first and
		// DisplayNameChangedDelegate fires only after, so its handlers read the new name.
		CreateInputPanel("NAME_INPUT_DESCRIPTION", account.displayName, "NAME_INPUT_PLACEHOLDER", (string name) => {
			account.displayName = name;
			if (account.DisplayNameChangedDelegate != null) account.DisplayNameChangedDelegate();
		}, 20);
	}

	public void CreatStatsPanel()
	{
		CreatePanel<StatsPanelScript>("StatsPanel");
	}

	public void CreateSkillsInfoPanel()
	{
		CreatePanel<SkillsInfoPanelScript>("SkillsInfoPanel").InitSkillsInfoPanelScript();
	}

	public void CreateSuperRewardPanel()
	{
		CreatePanel<SuperRewardPanel>("SuperRewardPanel");
	}

	public void CreateRequestSupportPanel()
	{
		CreatePanel<RequestSupportPanelScript>("RequestSupportPanel");
	}

	public void CreateTechHelpPanel()
	{
		CreatePanel<TechCardHelpPanelScript>("TechCardHelpPanel");
	}

	public PrestigePanelScript CreatePrestigePanel()
	{
		return CreatePanel<PrestigePanelScript>("PrestigePanel");
	}

	public void CreatePrestigeConfirmationPanel()
	{
		CreatePanel<PrestigeConfirmationPanelScript>("PrestigeConfirmationPanel");
	}

	public void CreateActivateWarButton(Dictionary<string, object> warResultData)
	{
		CreatePanel<ActivateWarPanel>("ActivateWarPanel").InitData(warResultData);
	}

	public void CreateWarResultsPanel(Dictionary<string, object> warResultData)
	{
		CreatePanel<WarResultsPanelScript>("WarResultsPanel").InitPanelData(warResultData);
	}

	public void CreateGloablLeaderboardPanel(List<object> leaderboard, List<object> countryLeaderboard, bool showCountry)
	{
		CreatePanel<GlobalLeaderboardPanelScript>("GlobalLeaderboardPanel").InitPanelData(leaderboard, countryLeaderboard, showCountry);
	}

	public void CreateLeaderboardMemberPanel(string clanCode)
	{
		CreatePanel<ClanMemberListPanelScript>("ClanMemberListPanel").Init(clanCode);
	}

	public void CreateWarHelpPanel(string title, string description)
	{
		// The argument order swaps here: description becomes the alert's message and title its
		// title. The four help methods below do the same.
		CreateAlertPanel(description, title);
	}

	public void CreateGroupLeaderBoardHelpPanel(string title, string description)
	{
		CreateAlertPanel(description, title);
	}

	public void CreateFundraisingHelpPanel(string title, string description)
	{
		CreateAlertPanel(description, title);
	}

	public void CreateInvestmentHelpPanel(string title, string description)
	{
		CreateAlertPanel(description, title);
	}

	public void CreateRumorHelpPanel(string title, string description)
	{
		CreateAlertPanel(description, title);
	}

	public void CreateClanSearchPanel()
	{
		CreatePanel<ClanSearchPanel>("ClanSearchPanel");
	}

	public void CreateClanCreatePanel()
	{
		CreatePanel<ClanCreatePanel>("ClanCreatePanel").Init(false);
	}

	public void CreateClanSettingsPanel(ClanForumPanelScript forumPanel)
	{
		// This uses the same ClanCreatePanel prefab as CreateClanCreatePanel, but calls Init with
		// true and the forum panel instead of false.
		CreatePanel<ClanCreatePanel>("ClanCreatePanel").Init(true, forumPanel);
	}

	public void CreateClanJoinPanel(Clan clan, ClanSearchPanel searchPanel)
	{
		CreatePanel<ClanJoinPanel>("ClanJoinPanel").Initialize(clan, searchPanel);
	}

	public void CreateClanInfoPanel(Clan clan, ClanForumPanelScript forumPanel)
	{
		// The ClanJoinPanel prefab is reused for clan info, with no search panel and the forum
		// panel passed in its place.
		CreatePanel<ClanJoinPanel>("ClanJoinPanel").Initialize(clan, null, forumPanel);
	}

	/// <summary>
	/// The forum panel is kept when closed: an existing one opens again.
	/// </summary>
	public ClanForumPanelScript CreateClanForumPanel()
	{
		// A kept instance is reopened and returned without going through CreatePanel, so here it
		// is neither reparented nor moved to the top.
		if (ClanForumPanelScript.instance != null) {
			ClanForumPanelScript.instance.OpenPanel();
			return ClanForumPanelScript.instance;
		}
		return CreatePanel<ClanForumPanelScript>("ClanForumPanel");
	}

	public void CreateClanMemberListPanel(ClanForumPanelScript forumPanel)
	{
		ClanMemberListPanelScript panel = CreatePanel<ClanMemberListPanelScript>("ClanMemberListPanel");
		// SetParentPanel runs before Init. CreateLeaderboardMemberPanel uses the same prefab but
		// calls Init(clanCode) and sets no parent.
		panel.SetParentPanel(forumPanel);
		panel.Init();
	}

	public ClanMemberInfoPanelScript CreateClanMemberInfoPanel()
	{
		return CreatePanel<ClanMemberInfoPanelScript>("ClanMemberInfoPanel");
	}

	public void CreateClanFundraisingPanel(ClanForumPanelScript forumPanel)
	{
		CreatePanel<ClanFundraisingPanelScript>("ClanFundraisingPanel").Initialize(forumPanel);
	}

	public void CreateClanSalePanel()
	{
		CreatePanel<ClanSalePanelScript>("ClanSalePanel");
	}

	public void CreateInvestmentGamePanel()
	{
		CreatePanel<InvestmentGamePanelScript>("InvestmentGamePanel");
	}
}
