/*
 * Shows a clan's header details and a score-sorted list of its members, in one of two modes picked
 * by Init. With a clan code it shows another clan: GetAllInfo fetches the clan and draws the
 * header, then GetMemberList fetches the members and draws the rows. Without one it shows the
 * player's own clan from ClanModel and keeps it current through RefreshMembers, which
 * ClanMemberInfoPanelScript also calls after a promote, demote or kick. PopulateMemberList draws
 * from the shared clan and members fields, which each of these steps sets.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

public class ClanMemberListPanelScript : PanelScript 
{
	[Header("Top Text")]
	public Text clanNameText;
	public Text clanInfoText;
	public Text clanDescriptionText;
	public Text clanWealthText;

	[Header("Left Align Text")]
	public Text memberCountNameText;
	public Text privacySettingNameText;
	public Text requiredTitleNameText;
	public Text clanCodeNameText;

	[Header("Right Align Text")]
	public Text memberCountText;
	public Text privacySettingText; 
	public Text requiredTitleText; 
	public Text clanCodeText;

	[Header("Buttons")]
	public Button leaveGroupButton;

	public RectTransform scrollListContent;
	public GameObject listItemPrefab;

	public Image flagIcon;

	PanelScript parentPanel;

	private string clanCode;
	private Clan clan;
	//using a list to display members to easier preform sorting operations
	private List<ClanMember> members;

	//used to save number of members and compare to stored count to detetect changes
	private int lastCheckedMemberCount;

	void Start()
	{
		leaveGroupButton.onClick.AddListener(LeaveClan);
		UpdateLanguage(Language.English);
	}

	void Update()
	{
		// A null clanCode marks own-clan mode, so the panel closes once the player has no clan,
		// for example after leaving; a panel showing another clan stays open.
		if(clanCode == null && Singleton<ClanModel>.instance.clan == null)
		{
			DestroyPanel();
		}
	}
	public override void UpdateLanguage(Language language)
	{
		memberCountNameText.text = LocalizationModel.GetLocalizedString("CLAN_MEMBERS_LABEL");
		privacySettingNameText.text = LocalizationModel.GetLocalizedString("CLAN_PRIVACY_TYPE_LABEL");
		requiredTitleNameText.text = LocalizationModel.GetLocalizedString("REQUIRED_NETWORTH_LABEL");
		clanCodeNameText.text = LocalizationModel.GetLocalizedString("CLAN_CODE");
		base.UpdateLanguage(language);
	}

	public void Init(string clanCode = null)
	{
		this.clanCode = clanCode;
		// Another clan: the flag stays hidden until PopulateMemberList shows it, and the leave
		// button is hidden because LeaveClan acts on the player's own clan.
		if (this.clanCode != null)
		{
			flagIcon.gameObject.SetActive(false);
			GetAllInfo(clanCode);
			leaveGroupButton.gameObject.SetActive(false);
		}
		else
        {
			clan = Singleton<ClanModel>.instance.clan;
			members = Singleton<ClanModel>.instance.clan.ClanMembers.Values.ToList();

			// Rows are drawn at once from the cached members; RefreshMembers may then fetch a new
			// list and redraw it.
			PopulateMemberList();
			RefreshMembers();
		}
	}
	private void GetAllInfo(string clanCode)
    {
		ServerAPI.ClanInfo(clanCode, ((ServerResponse response) =>
		{
			if (response.IsSuccess)
			{
				clan = new Clan();
				clan.ClanID = response.GetString("clan_code");
				clan.Name = response.GetString("name");
				clan.Description = response.GetString("description");
				clan.CountryCode = (response.GetString("country_code"));
				clan.Score = response.GetFloat("score");
				clan.RequiredNetWorthExponents = response.GetInt("min_networth_exponent");
				clan.Rank = response.GetInt("rank");
				clan.IsPrivateClan = response.GetBool("private", false);
				clan.MemberCount = response.GetInt("members_count");

				// In this mode members has not been set yet, so only the header is drawn, showing
				// 0/25; the rows follow once GetMemberList returns.
				PopulateMemberList();
				GetMemberList(clanCode);
			}
		}
		));
	}
	private void GetMemberList(string clanCode)
    {
		ServerAPI.ClanMembersByCode(clanCode, ((ServerResponse response) =>
		{
			if (response.IsSuccess)
			{
				List<ServerResponse> serverResponseList = response.GetServerResponseList("members");
				List<ClanMember> tempMembers = new List<ClanMember>();
				if(serverResponseList != null)
				{ 
					for (int i = 0; i < serverResponseList.Count; i++)
					{
						ServerResponse memberResponse = serverResponseList[i];
						ClanMember member = new ClanMember();
						member.playerID = memberResponse.GetString("player_code");
						member.playerName = memberResponse.GetString("name");
						member.score = memberResponse.GetFloat("score");
						member.rank = memberResponse.GetInt("rank");
						if (string.IsNullOrEmpty(member.playerName))
						{
							member.playerName = "Missing";
						}
						
						if(!member.max_prestiged)
                        {
							member.max_prestiged = memberResponse.GetBool("max_prestige", false);
                        }
						// A missing role counts as Member; any other string must be a ClanRole
						// name, since Enum.Parse throws on anything else.
						string strRole = memberResponse.GetString("role");
						if (string.IsNullOrEmpty(strRole))
						{
							member.clanRole = ClanRole.Member;
						}
						else
						{
							member.clanRole = (ClanRole)Enum.Parse(typeof(ClanRole), strRole);
						}
						member.countryCode = memberResponse.GetString("country_code");
						// Net worth and tech cards are not read from this response; rows built
						// here are flagged non-clan, so the info panel fetches the full member
						// from the server.
						member.netWorth = 0;
						member.techCards = 0;
						tempMembers.Add(member);
					}
				}
				members = tempMembers;
				// The true flag marks each row as a non-clan member; no clear is needed because
				// the first draw in GetAllInfo added no rows.
				PopulateMemberList(true);
			}
		}));
    }
	public void RefreshMembers(bool force = false)
	{
		if (Singleton<ClanModel>.instance.clan != null)
		{
			TimeSpan elapsed = GHTime.GetCurrentTimeUTC() - Singleton<ClanModel>.instance.clan.LastMemberListUpdatedTimestamp;
			// lastCheckedMemberCount starts at 0, so the first call for a clan of 12 members
			// fetches (12 != 0); later calls fetch only when forced, more than 5 minutes after the
			// last member-list update, or when the stored count changes.
			if (force || elapsed.TotalMinutes > 5 || lastCheckedMemberCount != Singleton<ClanModel>.instance.clan.MemberCount)
			{
				Singleton<ClanController>.instance.GetClanMembers((success) =>
				{
					if (success)
					{
						lastCheckedMemberCount = Singleton<ClanModel>.instance.clan.MemberCount;
						members = Singleton<ClanModel>.instance.clan.ClanMembers.Values.ToList();
						// Old rows are destroyed before redrawing so the list is not duplicated.
						ClearMemberList();
						PopulateMemberList();
					}
				});
			}
		}
	}
	private void ClearMemberList()
	{
		foreach (Transform child in scrollListContent.transform)
		{
			Destroy(child.gameObject);
		}
	}
	/// <summary>
	/// Descending by score: mem2 is compared with mem1, so a score of 50 sorts before 30.
	/// </summary>
	private static int MemberSorter(ClanMember mem1, ClanMember mem2)
	{
		// Sorts by score, highest first; equal scores compare as 0.
		return mem2.score.CompareTo(mem1.score);
	}
	private void PopulateMemberList(bool nonClanMembers = false)
	{
		if (clan != null)
		{
			if (members != null)
			{
				members.Sort(MemberSorter);

				for (int i = 0; i < members.Count; i++)
				{
					ClanMember member = members[i];
					GameObject listItem = Instantiate(listItemPrefab);
					ClanMemberListItemScript script = listItem.GetComponent<ClanMemberListItemScript>();
					// The rank shown is the member's stored rank, not the row position; odd rows
					// get the alternate background.
					script.Init(member, member.rank, (i % 2) == 1, nonClanMembers);
					script.transform.SetParent(scrollListContent, false);
				}
			}
			clanInfoText.text = String.Format(LocalizationModel.GetLocalizedString("CLAN_SHORT_DESCRIPTION"),
				clan.IsPrivateClan ? LocalizationModel.GetLocalizedString("PRIVATE") : LocalizationModel.GetLocalizedString("PUBLIC"),
				clan.IsGlobalClan ? LocalizationModel.GetLocalizedString("CLAN_VISIBILITY_GLOBAL") : LocalizationModel.GetLocalizedString("CLAN_VISIBILITY_COUNTRY"),
				clan.RequiredNetWorthExponents);

			clanCodeText.text = String.Format(LocalizationModel.GetLocalizedString("CLAN_CODE_LABEL"),
				clan.ClanID);
			clanNameText.text = clan.Name;
			clanDescriptionText.text = clan.Description;
			clanWealthText.text = String.Format(LocalizationModel.GetLocalizedString("CLAN_RANK_MESSAGE"), clan.Score.ToString("N2"));
			clanCodeText.text = clan.ClanID;
			// The count is shown against a fixed 25, so 12 loaded members read 12/25.
			if (members != null)
			{
				memberCountText.text = members.Count + "/" + 25;
			}
			else
			{
				memberCountText.text = "0/" + 25;
			}
			privacySettingText.text = clan.IsPrivateClan ? LocalizationModel.GetLocalizedString("PRIVATE") : LocalizationModel.GetLocalizedString("PUBLIC");
			requiredTitleText.text = clan.RequiredNetWorthExponents.ToString();
			flagIcon.gameObject.SetActive(true);
			if (string.IsNullOrEmpty(clan.CountryCode))
			{
				flagIcon.sprite = Singleton<CountryModel>.instance.GetCountrySprite("EARTH");
			}
			else
			{
				flagIcon.sprite = Singleton<CountryModel>.instance.GetCountrySprite(clan.CountryCode);
			}
		}
	}
	private void LeaveClan()
	{
		if (Singleton<ClanModel>.instance.clan != null)
		{
			// The leave request is sent only from the confirmation panel's callback, after the
			// player confirms.
			Singleton<PanelModel>.instance.CreateConfirmationPanel((PanelScript script) =>
			{
				Singleton<ClanController>.instance.LeaveClan((success) =>
				{
					if (success)
					{
						Singleton<PanelModel>.instance.CreateAlertPanel("CLAN_SUCCESSFUL_LEAVE", "CLAN_SUCCESSFUL_LEAVE_TITLE");
						// The parent panel set through SetParentPanel is closed as well; clearing
						// the model's clan then makes open ClanMemberInfoPanelScript views of this
						// clan close on their next Update.
						if (parentPanel != null)
						{
							parentPanel.DestroyPanel();
						}
						Singleton<ClanModel>.instance.clan = null;
						DestroyPanel();
					}
				});
			},
			null, null, "CLAN_CONFIRMATION_LEAVE", "CLAN_TITLE");
		}
		
	}
	public void SetParentPanel(PanelScript ps)
	{
		parentPanel = ps;
	}
}
