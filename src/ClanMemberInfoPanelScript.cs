using UnityEngine;
using UnityEngine.UI;
using System;

public class ClanMemberInfoPanelScript : PanelScript 
{
	public Text scoreText;
    public Text rankText;
    public Text netWorthText;
    public Text techCardsText;
    public Text totalMiningText;
    public Text roleText;
    public Text nameText;
    public Text promoteDemoteText;
    public Button promoteDemoteButton;
    public Button kickButton;
    public Sprite purpleButtonSprite;
    public Image flagIcon;

    private ClanMember member;
    private int rank;
    private bool nonClanMember;

    //used to prevent user from spamming buttons bypassing delayed update
    private int screenBlockID;

    void Start()
    {
        promoteDemoteButton.onClick.AddListener(PromoteDemoteButtonHandler);
        kickButton.onClick.AddListener(KickButtonHandler);
    }

    void Update()
    {
        //if the panel is opening for clan info and the player currently isn't in a clan we should close the panel
        if (!nonClanMember && Singleton<ClanModel>.instance.clan == null)
        {
            DestroyPanel();
        }

    }


    public void Init(ClanMember member, int rank, bool fromLeaderboard = false)
    {
        nonClanMember = fromLeaderboard;
        this.member = member;
        this.rank = rank;

        // The RainbowText component is added on every Init, so calling Init twice on one panel
        // adds it twice.
        if (member.max_prestiged)
        {
            RainbowText rainbowText = nameText.gameObject.AddComponent<RainbowText>();
        }

        UpdateMemberInfo();

        //refresh all data if panel is clan info
        if (!fromLeaderboard)
        {
            //set up button interaction if we're not from leaderboard (viewing info on this clan)
            if (ClanRole.Member == Singleton<ClanModel>.instance.player.clanRole)
            {
                //player is a regular member, they can neither promote nor kick, but should still be able to check member worth
                promoteDemoteButton.gameObject.SetActive(false);
                kickButton.gameObject.SetActive(false);
            }
            else if (Singleton<ClanModel>.instance.player.clanRole == ClanRole.CoLeader)
            {
                //player is coleader, they cannot promote and hence should not be able to set promote button visible
                promoteDemoteButton.gameObject.SetActive(false);

                //if it is the leader, player shouldn't see the kick button
                if (member.clanRole == ClanRole.Leader)
                {
                    kickButton.gameObject.SetActive(false);
                }

                // A co-leader's promote button is already hidden, so this only sets its label and
                // colour for consistency.
                UpdatePromoteDemoteButton();
            }
            else
            {
                //update promote/demote button only if player can
                UpdatePromoteDemoteButton();
            }
            // This runs after the role checks so it overrides any button they left visible when
            // the player opens their own entry.
            if (member.playerID == Singleton<ClanModel>.instance.player.playerID)
            {
                //kick and promote buttons should not be visible if clicked on self
                promoteDemoteButton.gameObject.SetActive(false);
                kickButton.gameObject.SetActive(false);
            }

            //fetch new member info every now and then if data is out of date (prevents spam)
            TimeSpan elapsedSinceLastUpdate = GHTime.GetCurrentTimeUTC() - member.lastInfoUpdatedTimestamp;
            // Member info is refetched at most once per two minutes per member; a newer
            // lastInfoUpdatedTimestamp skips the call and shows cached values.
            if (elapsedSinceLastUpdate.TotalMinutes > 2)
            {
                Singleton<ClanController>.instance.GetClanMemberInfo(member.playerID, (success) =>
                {
                    if (success)
                    {
                        UpdateMemberInfo();
                    }
                });
            }
        }
        else //if panel was opened from leaderboard, fetch all data for this member from the server
        {
            promoteDemoteButton.gameObject.SetActive(false);
            kickButton.gameObject.SetActive(false);
            Singleton<ClanController>.instance.GetClanMemberInfoNonClan(member, (success, newMember) =>
            {
                if (success)
                {
                    // The fetched member comes back through the callback, so the field is replaced
                    // with it before redrawing.
                    this.member = newMember;
                    UpdateMemberInfo();
                }
            });
        }
    }
    private void UpdateMemberInfo()
    {
        scoreText.text = "" + member.score.ToString("n2");
        rankText.text = "" + member.rank;
        netWorthText.text = TeltaRel.ShowDoubleInShortString(member.netWorth);
        techCardsText.text = "" + member.techCards;
        totalMiningText.text = "" + member.cumulativeMiningCount;
        // An empty or null country code falls back to the "EARTH" sprite.
        if (string.IsNullOrEmpty(member.countryCode))
        {
            flagIcon.sprite = Singleton<CountryModel>.instance.GetCountrySprite("EARTH");
        }
        else
        {
            flagIcon.sprite = Singleton<CountryModel>.instance.GetCountrySprite(member.countryCode);
        }
        roleText.text = LocalizationModel.GetLocalizedString(member.clanRole.ToString());
        nameText.text = member.playerName.ToString();
    }
    /// <summary>
    /// Leaders and any role other than Member or CoLeader keep the prefab's default label and
    /// colour.
    /// </summary>
    private void UpdatePromoteDemoteButton()
    {
        if (member.clanRole == ClanRole.Member)
        {
            promoteDemoteText.text = LocalizationModel.GetLocalizedString("PROMOTE");
        }
        else if (member.clanRole == ClanRole.CoLeader)
        {
            promoteDemoteText.text = LocalizationModel.GetLocalizedString("DEMOTE");
            promoteDemoteButton.image.color = Color.magenta;
        }
    }
    /// <summary>
    /// A leader target matches neither branch, so the click sends nothing and adds no screen
    /// blocker.
    /// </summary>
    private void PromoteDemoteButtonHandler()
    {
        if(member.clanRole == ClanRole.CoLeader)
        {
            Singleton<ClanController>.instance.DemoteMember(member.playerID, DemoteCallback);
            // The blocker is added after the request is sent; its ID is stored so the callback can
            // remove it, and a second click would overwrite the stored ID.
            screenBlockID = ScreenBlocker.Add(30, true);
        }
        else if(member.clanRole == ClanRole.Member)
        {
            Singleton<ClanController>.instance.PromoteMember(member.playerID, PromoteCallback);
            screenBlockID = ScreenBlocker.Add(30, true);
        }
    }
    private void KickButtonHandler()
    {
        Singleton<ClanController>.instance.RemoveMember(member.playerID, KickCallback);
        screenBlockID = ScreenBlocker.Add(30, true);
    }
    private void PromoteCallback(bool success)
    {
        if (success)
        {
            // The local role is changed only after the server confirms, and written back to the
            // clan model before the list refreshes so the list shows the new role.
            member.clanRole = ClanRole.CoLeader;
            Singleton<ClanModel>.instance.clan.SetMember(member);
            ClanMemberListPanelScript memberListPanelScript = FindObjectOfType<ClanMemberListPanelScript>();
            if(memberListPanelScript != null)
            {
                memberListPanelScript.RefreshMembers(true);
            }
            Singleton<PanelModel>.instance.CreateAlertPanel("Successfully promoted the member.", "Notifications");
        }
        else
        {
            Singleton<PanelModel>.instance.CreateAlertPanel("Failed to promote the member.", "Notifications");
        }
        // The panel closes on success and on failure, and the blocker is released either way.
        DestroyPanel();
        ScreenBlocker.Remove(screenBlockID);
    }
    private void DemoteCallback(bool success)
    {
        if (success)
        {
            member.clanRole = ClanRole.Member;
            Singleton<ClanModel>.instance.clan.SetMember(member);
            ClanMemberListPanelScript memberListPanelScript = FindObjectOfType<ClanMemberListPanelScript>();
            if (memberListPanelScript != null)
            {
                memberListPanelScript.RefreshMembers(true);
            }
            Singleton<PanelModel>.instance.CreateAlertPanel("Successfully demoted the member.", "Notifications");
        }
        else
        {
            Singleton<PanelModel>.instance.CreateAlertPanel("Failed to demote the member.", "Notifcations");
        }
        DestroyPanel();
        ScreenBlocker.Remove(screenBlockID);
    }
    private void KickCallback(bool success)
    {
        if (success)
        {
            ClanMemberListPanelScript memberListPanelScript = FindObjectOfType<ClanMemberListPanelScript>();
            // Unlike the promote and demote callbacks, this does not check whether the list panel
            // exists.
            memberListPanelScript.RefreshMembers(true);
            Singleton<PanelModel>.instance.CreateAlertPanel("Successfully kicked the member.", "Notifcations");
        }
        else
        {
            Singleton<PanelModel>.instance.CreateAlertPanel("Failed to kick the member.", "Notifcations");
        }
        DestroyPanel();
        ScreenBlocker.Remove(screenBlockID);
    }
}
