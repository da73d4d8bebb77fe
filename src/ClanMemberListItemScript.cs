/*
 * Draws one row of a clan member list and opens that member's detail panel when its info button is
 * pressed. The list panel calls Init once per row, and the row keeps the member, rank and non-clan
 * flag so the info button can hand them on to ClanMemberInfoPanelScript.Init.
 */
using UnityEngine;
using UnityEngine.UI;


public class ClanMemberListItemScript : MonoBehaviour 
{
	private string playerID;

	public Text rankText;
	public Text nameText;
	public Text scoreText;
	public Text roleText;
	public Text mineText;

	public Image flagImage;
	public Image rankBG;
	public Image nameBG;
	public Image scoreBG;
	public Image mineBG;
	public Image selfOutline;

	public Color rankAltColor;
	public Color nameAltColor;
	public Color scoreAltColor;
	public Color mineAltColor;

	public Color coLeaderTextColor;
	public Color memberTextColor;

	public Button infoButton;
	ClanMember member;
	int rank;

	bool nonClanMember;

	void Start()
	{
		infoButton.onClick.AddListener(InfoButtonHandler);
	}

	void OnDestroy()
	{
		infoButton.onClick.RemoveListener(InfoButtonHandler);
	}
	public void Init(ClanMember member, int rank, bool changeBG, bool nonClanMember = false)
	{
		this.nonClanMember = nonClanMember;
		this.member = member;
		this.rank = rank;
		playerID = member.playerID;

		if (member.max_prestiged)
		{
			RainbowText rainbowText = nameText.gameObject.AddComponent<RainbowText>();
		}

		// The account's support code is compared with the player ID, so the outline marks only the
		// local player's own row.
		if (playerID == Singleton<AccountModel>.instance.supportCode)
		{
			selfOutline.gameObject.SetActive(true);
		}
		else
		{
			selfOutline.gameObject.SetActive(false);
		}

		// The list panel passes true for odd indexes, giving alternate rows these colours.
		if(changeBG)
		{
			rankBG.color = rankAltColor;
			nameBG.color = nameAltColor;
			scoreBG.color = scoreAltColor;
			mineBG.color = mineAltColor;
		}
		// A leader matches neither branch and keeps the role colour set on the prefab.
		if(member.clanRole == ClanRole.CoLeader)
		{
			roleText.color = coLeaderTextColor;
		}
		else if(member.clanRole == ClanRole.Member)
		{
			roleText.color = memberTextColor;
		}

		rankText.text = "" + rank;
		nameText.text = member.playerName;
		scoreText.text = "" + member.score.ToString("n2");
		mineText.text = "" + member.weeklyMiningCount;
		roleText.text = LocalizationModel.GetLocalizedString(member.clanRole.ToString());
	}
	private void InfoButtonHandler()
	{
		ClanMemberInfoPanelScript script = Singleton<PanelModel>.instance.CreateClanMemberInfoPanel();
		if(script != null)
		{
			script.Init(member, rank,nonClanMember);
		}
	}
}
