/*
 * Shows a clan's profile and its member list for a given clan code. Init sends a clan-info
 * request; its reply builds a Clan and then requests the members. The member reply becomes
 * ClanMember objects, which PopulateMemberList sorts by score and turns into rows before filling
 * the header texts. No rows or clan details are filled if either request fails or the member list
 * is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ClanLeaderboardMemberListScript : PanelScript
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

	private Clan clan;
	private List<ClanMember> members;


	void Start()
	{
		// Fills the static labels on start; they come from LocalizationModel whatever language is
		// passed, and the language is then handed to the base panel.
		UpdateLanguage(Language.English);
	}
	
	public void Init(string clanCode)
	{
		GetAllInfo(clanCode);
	}
	
	public override void UpdateLanguage(Language language)
	{
		memberCountNameText.text = LocalizationModel.GetLocalizedString("CLAN_MEMBERS_LABEL");
		privacySettingNameText.text = LocalizationModel.GetLocalizedString("CLAN_PRIVACY_TYPE_LABEL");
		requiredTitleNameText.text = LocalizationModel.GetLocalizedString("REQUIRED_NETWORTH_LABEL");
		clanCodeNameText.text = LocalizationModel.GetLocalizedString("CLAN_CODE");
		base.UpdateLanguage(language);
	}

	private void GetAllInfo(string clanCode)
	{
		ServerAPI.ClanInfo(clanCode, new RequestFinishedDelegate(response =>
			{
				if(response.IsSuccess)
				{
					// Builds the team from the server reply; member population reads it, so the
					// member list is asked for only once it is here.
					clan = new Clan();
					clan.ClanID = response.GetString("clan_code");
					clan.Name = response.GetString("name");
					clan.Description = response.GetString("description");
					clan.CountryCode = response.GetString("country_code");
					clan.Score = response.GetFloat("score");
					clan.RequiredNetWorthExponents = response.GetInt("min_networth_exponent");
					clan.Rank = response.GetInt("rank");
					clan.IsPrivateClan = response.GetBool("private", false);
					clan.JoinCode = response.GetString("password");
					GetMemberList(clanCode);
				}
			}
			), null);
	}

	private void GetMemberList(string clanCode)
	{
		ServerAPI.ClanMembersByCode(clanCode, new RequestFinishedDelegate(response =>
			{
				if(response.IsSuccess)
				{
					// A missing members list gives an empty list, so members is still set but no
					// rows are built.
					List<ServerResponse> membersResponses = response.GetServerResponseList("members");
					List<ClanMember> membersToPopulate = new List<ClanMember>();
					if(membersResponses != null)
					{
						for(int i = 0; i < membersResponses.Count; i++)
						{
							ServerResponse cmResponse = membersResponses[i];
							ClanMember member = new ClanMember();
							member.playerID = cmResponse.GetString("player_code");
							member.playerName = cmResponse.GetString("name");
							member.score = cmResponse.GetFloat("score");
							member.rank = cmResponse.GetInt("rank");
							//enforce default name
							if(string.IsNullOrEmpty(member.playerName))
							{
								member.playerName = "Dennilo";
							}
							// Enum.Parse throws ArgumentException when the role string names no
							// ClanRole member, which ends the callback before members is set.
							member.clanRole = (ClanRole)System.Enum.Parse(typeof(ClanRole), cmResponse.GetString("role"));
							member.countryCode = cmResponse.GetString("country_code");
							// Net worth and tech cards are not read from this reply and are
							// zeroed.
							member.netWorth = 0;
							member.techCards = 0;
							membersToPopulate.Add(member);
						}
					}
					members = membersToPopulate;
					if(membersToPopulate.Count > 0)
					{
						PopulateMemberList();
					}
				}
			}), null);
	}

	// Compare 2 members by score
	private static int MemberSorter(ClanMember mem1, ClanMember mem2)
	{
		// Highest score first; equal scores compare as 0, as List.Sort expects.
		return mem2.score.CompareTo(mem1.score);
	}

	void PopulateMemberList()
	{
		if(members != null)
		{
			// Sorts in place with MemberSorter, highest score first.
			members.Sort(MemberSorter);
			for(int i = 0; i < members.Count; i++)
			{
				ClanMember member = members[i];
				GameObject go = (GameObject)Instantiate(listItemPrefab);
				ClanMemberListItemScript script = go.GetComponent<ClanMemberListItemScript>();
				// Each row gets the server rank rather than its list position, and true for every
				// second row (indexes 1, 3, ...).
				script.Init(member, member.rank, i % 2 == 1, false);
				script.transform.SetParent(scrollListContent, false);
			}
			clanInfoText.text = string.Format(LocalizationModel.GetLocalizedString("CLAN_SHORT_DESCRIPTION"), (clan.IsPrivateClan ? LocalizationModel.GetLocalizedString("PRIVATE") : LocalizationModel.GetLocalizedString("PUBLIC")), (clan.IsGlobalClan ? LocalizationModel.GetLocalizedString("CLAN_VISIBILITY_GLOBAL") : LocalizationModel.GetLocalizedString("CLAN_VISIBILITY_COUNTRY")), clan.RequiredNetWorthExponents);
			clanNameText.text = clan.Name;
			clanDescriptionText.text = clan.Description;
			clanWealthText.text = string.Format(LocalizationModel.GetLocalizedString("CLAN_RANK_MESSAGE"), clan.Score.ToString());
			clanCodeText.text = clan.ClanID;

			// Shows the count against a fixed 25, e.g. 18/25.
			memberCountText.text = members.Count + "/" + 25;
			privacySettingText.text = clan.IsPrivateClan ? LocalizationModel.GetLocalizedString("PRIVATE") : LocalizationModel.GetLocalizedString("PUBLIC");
			requiredTitleText.text = clan.RequiredNetWorthExponents.ToString();
			// An empty country code falls back to the EARTH sprite.
			if(string.IsNullOrEmpty(clan.CountryCode))
			{
				flagIcon.sprite = Singleton<CountryModel>.instance.GetCountrySprite("EARTH");
			}
			else
			{
				flagIcon.sprite = Singleton<CountryModel>.instance.GetCountrySprite(clan.CountryCode);
			}
		}
	}
}
