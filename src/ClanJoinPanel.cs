/*
 * Shows one clan's details and lets the player ask to join it. Initialize fills the fields from
 * the passed Clan and picks which buttons show, then asks the server for fresh info and overwrites
 * them; a one-second coroutine shows a loading text only if that reply is slow. Joining goes
 * through a password prompt for private clans or a confirmation when the player is already in a
 * clan, and on success it opens the forum panel and closes this panel and the search panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ClanJoinPanel : PanelScript
{
	public Image flag;
	public Text clanNameText;
	public Text memberCountText;
	public Text descriptionText;
	public Text scoreText;
	public Text privacyText;
	public Text requiredNetWorthText;
	public Text clanCodeText;
	public Button joinButton;
	public Button leaveButton;
	public GameObject cannotJoinTextGO;
	public Text cannotJointText;

	/// <summary>
	/// Set in Initialize and read by the button handlers and SetButtonAccessibility.
	/// </summary>
	Clan clan;

	//hack needed before we have wrapping of popup controller, need to close out of search panel as well
	ClanSearchPanel searchPanel;
	ClanForumPanelScript forumPanel;

	protected override void Awake()
	{
		base.Awake();
		joinButton.onClick.AddListener(JoinButtonClicked);
		leaveButton.onClick.AddListener(LeaveButtonClicked);
		cannotJointText.text = LocalizationModel.GetLocalizedString("NOT_ENOUGH_NETWORTH_DESC");
	}

	public void Initialize(Clan clan, ClanSearchPanel searchPanel, ClanForumPanelScript forumPanel = null)
	{
		this.searchPanel = searchPanel;
		this.forumPanel = forumPanel;
		this.clan = clan;
		if(!clan.IsGlobalClan)
		{
			flag.sprite = Singleton<CountryModel>.instance.GetCountrySprite(clan.CountryCode);
		}
		clanNameText.text = clan.Name;
		memberCountText.text = string.Empty;
		descriptionText.text = LocalizationModel.GetLocalizedString("LOADING");
		// The loading text is cleared at once; ShowLoadingSoon puts it back after one second
		// unless the server reply stops the coroutine first.
		descriptionText.text = string.Empty;
		StartCoroutine("ShowLoadingSoon");

		scoreText.text = TeltaRel.ShowDoubleInShortString(clan.Score);
		privacyText.text = clan.IsPrivateClan ? LocalizationModel.GetLocalizedString("PRIVATE") : LocalizationModel.GetLocalizedString("PUBLIC");
		requiredNetWorthText.text = clan.RequiredNetWorthExponents.ToString();
		clanCodeText.text = clan.ClanID;

		// When opened from the forum or while the player is already in a clan, both buttons are
		// hidden and a notice is shown; it reads leave-before-join only when the player meets this
		// clan's requirement.
		if(forumPanel != null || Singleton<ClanModel>.instance.clan != null)
		{
			leaveButton.gameObject.SetActive(false);
			joinButton.gameObject.SetActive(false);
			cannotJoinTextGO.SetActive(true);
			//Check to see if player can qualify. If not, they should leave the current clan before selecting a new one to request.
			if(Singleton<AchievementModel>.instance.GetMaxNetworthExponent() >= clan.RequiredNetWorthExponents)
			{
				cannotJointText.text = LocalizationModel.GetLocalizedString("CLAN_LEAVE_BEFORE_JOIN");
			}
		}
		else
		{
			leaveButton.gameObject.SetActive(false);
			joinButton.gameObject.SetActive(true);
			SetButtonAccessibility();
		}

		ServerAPI.ClanInfo(clan.ClanID, new RequestFinishedDelegate(response =>
			{
				// The panel may have closed before the reply came.
				if(this == null)
				{
					return;
				}
				StopCoroutine("ShowLoadingSoon");
				if(response.IsSuccess)
				{
					clanNameText.text = response.GetString("name");
					descriptionText.text = response.GetString("description");
					memberCountText.text = string.Empty + response.GetInt("members_count") + " " + LocalizationModel.GetLocalizedString("CLAN_MEMBERS_LABEL");
					// The server's requirement replaces the local one so that
					// SetButtonAccessibility checks against it.
					clan.RequiredNetWorthExponents = response.GetInt("min_networth_exponent");
					requiredNetWorthText.text = string.Empty + clan.RequiredNetWorthExponents;
					scoreText.text = TeltaRel.ShowDoubleInShortString(response.GetDouble("score"));
					privacyText.text = response.GetBool("private", false) ? LocalizationModel.GetLocalizedString("PRIVATE") : LocalizationModel.GetLocalizedString("PUBLIC");
					SetButtonAccessibility();
				}
			}
			), null);
	}

	void SetButtonAccessibility()
	{
		if(clan != null)
		{
			int netWorthExponentAchievement = Singleton<AchievementModel>.instance.GetMaxNetworthExponent();
			// The player qualifies when their best net-worth exponent reaches the requirement:
			// with 10 against 12 the join button is disabled.
			bool playerNotQualifed = netWorthExponentAchievement < clan.RequiredNetWorthExponents;
			// While the player is already in a clan the notice stays shown even when they qualify.
			if(Singleton<ClanModel>.instance.clan == null)
			{
				cannotJoinTextGO.SetActive(playerNotQualifed);
			}
			else
			{
				cannotJoinTextGO.SetActive(true);
			}
			joinButton.interactable = !playerNotQualifed;
		}
	}

	void LeaveButtonClicked()
	{
		// Leaving asks for confirmation; on success it shows an alert and closes the forum panel,
		// if there is one, and this panel.
		if(Singleton<ClanModel>.instance.clan != null)
		{
			Singleton<PanelModel>.instance.CreateConfirmationPanel((PanelScript script) =>
				{
					Singleton<ClanController>.instance.LeaveClan((success) =>
						{
							if(success)
							{
								Singleton<PanelModel>.instance.CreateAlertPanel("CLAN_SUCCESSFUL_LEAVE", "CLAN_SUCCESSFUL_LEAVE_TITLE");
								if(forumPanel != null)
								{
									forumPanel.DestroyPanel();
								}
								DestroyPanel();
							}
						}
					);
				}, null, null, "CLAN_CONFIRMATION_LEAVE", "CLAN_TITLE");
		}
	}

	void JoinButtonClicked()
	{
		// Disabled to block double submits; JoinClanReturned re-enables it, and closing the
		// password prompt or cancelling or closing the confirmation all route there with false.
		joinButton.interactable = false;
		if(clan.IsPrivateClan)
		{
			TextInputPanelScript panel = Singleton<PanelModel>.instance.CreateInputPanel("CLAN_PASSWORD_PROMPT", string.Empty, "CLAN_PASSWORD_INPUT_PLACEHOLDER", JoinClan);
			panel.closeButtonDelegate += JoinClanClosed;
		}
		else
		{
			if(Singleton<ClanModel>.instance.clan != null)
			{
				Singleton<PanelModel>.instance.CreateConfirmationPanel(
					(PanelScript script) =>
					{
						JoinClan();
					},
					(PanelScript iPanelScript) =>
					{
						JoinClanReturned(false);
					},
					(PanelScript iPanelScript) =>
					{
						JoinClanReturned(false);
					},
					"CLAN_ALREADY_JOINED_DESCRIPTION",
					"CLAN_TITLE");
			}
			else
			{
				JoinClan();
			}
		}

	}

	void JoinClan(string password = "")
	{
		// Private clans pass the typed password; the other paths send an empty one.
		Singleton<ClanController>.instance.JoinClan(clan, password, JoinClanReturned);
	}

	void JoinClanClosed(PanelScript panel)
	{
		JoinClanReturned(false);
	}

	void JoinClanReturned(bool success)
	{
		joinButton.interactable = true;

		if(success)
		{
			// On success opens the forum panel marked as just joined before closing this panel and
			// the search panel.
			Singleton<PanelModel>.instance.CreateClanForumPanel().JustJoinedClan();
			DestroyPanel();

			if(searchPanel != null)
			{
				searchPanel.DestroyPanel();
			}
		}
	}

	IEnumerator ShowLoadingSoon()
	{
		yield return new WaitForSeconds(1);
		descriptionText.text = LocalizationModel.GetLocalizedString("LOADING");
	}
}
