/*
 * Lists the clans the player can join, fetched from ClanController when the panel opens and on
 * refresh. It also lets the player look up one clan by code or go to clan creation. Each result
 * replaces the whole list: old rows are destroyed, then a ClanSearchPanelListItem is built for
 * each clan, or an empty message is shown. Refreshes are limited to one per 15 seconds through a
 * static timestamp shared by every instance of the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ClanSearchPanel : PanelScript
{
    public RectTransform clanScrollList;
    public ScrollRect clanScrollRect;

    public Button searchClanButton;
    public Button createClanButton;
    public Button refreshButton;

    public GameObject clanListItemPrefab;
    public GameObject emptyText;

    public Button helpButton;
    public GameObject clanSaleIcon;
    public Text clanSaleIconText;

    /// <summary>
    /// Static, so the 15-second limit holds across reopening the panel; the default
    /// DateTime.MinValue lets the first refresh through. The fetch in Awake neither checks nor sets
    /// it.
    /// </summary>
    public static DateTime lastRefreshTimestamp;
    public static readonly TimeSpan MIN_TIME_FOR_REFRESH = TimeSpan.FromSeconds(15);

    protected override void Awake()
    {
        base.Awake();

        searchClanButton.onClick.AddListener(SeachClanButtonClicked);
        createClanButton.onClick.AddListener(CreateClanButtonClicked);
        refreshButton.onClick.AddListener(RefreshButtonClicked);

        // A player already in a clan gets no create button here.
        if (Singleton<ClanModel>.instance.clan != null)
        {
            createClanButton.gameObject.SetActive(false);
        }

        Singleton<ClanController>.instance.GetJoinableClans(delegate (List<Clan> newClanList)
        {
            ShowJoinableClans(newClanList);
        });



        helpButton.onClick.AddListener(ClanHelpButtonPressed);
        clanSaleIcon.SetActive(Singleton<ClanController>.instance.clanSaleActive);

        UpdateLanguage(LocalizationModel.currentLanguage);
    }

    void ShowJoinableClans(List<Clan> clans)
    {
        // Falls back to a scene lookup by object name when the field is not assigned.
        if (clanScrollList == null)
        {
            clanScrollList = GameObject.Find("ClanSearchScrollListContent").GetComponent<RectTransform>();
        }

        if (clanScrollRect != null)
        {
            // Scrolls back to the top, since 1 is the top for a vertical ScrollRect.
            clanScrollRect.verticalNormalizedPosition = 1f;
        }

        //Remove old clan items
        foreach (Transform child in clanScrollList.transform)
        {
            // Destroy takes effect at the end of the frame, so the old rows are still children
            // while the new ones are added.
            Destroy(child.gameObject);
        }

        //Instantiate new ones
        if (clans == null || clans.Count <= 0)
        {
            // A null or empty list only shows the empty text.
            emptyText.SetActive(true);
            return;
        }
        else if (clans.Count > 0)
        {
            emptyText.SetActive(false);
        }
        for (int i = 0; i < clans.Count; i++)
        {
            GameObject clanListItem = Instantiate(clanListItemPrefab);
            ClanSearchPanelListItem searchPanelListItem = clanListItem.GetComponent<ClanSearchPanelListItem>();
            // The index picks the row's background colour.
            searchPanelListItem.Initialize(this, clans[i], i);
            clanListItem.transform.SetParent(clanScrollList, false);
        }
    }

    private void SeachClanButtonClicked()
    {
        // The submitted text of the input panel is passed to SearchClan.
        Singleton<PanelModel>.instance.CreateInputPanel("SEARCH_CLAN_DESCRIPTION", String.Empty, "CLAN_CODE_INPUT_PLACEHOLDER", SearchClan, 20);
    }

    private void SearchClan(string clanID)
    {
        Singleton<ClanController>.instance.SearchClan(clanID, delegate (Clan clan)
        {
            // A null result shows a not-found alert and leaves the list as it is; a found clan is
            // shown alone in the list.
            if (clan == null)
            {
                Singleton<PanelModel>.instance.CreateAlertPanel("CLAN_NOT_FOUND", "CLAN_NOT_FOUND_TITLE");
            }
            else
            {
                ShowJoinableClans(new List<Clan>() { clan });
            }
        });
    }

    private void CreateClanButtonClicked()
    {
        Singleton<PanelModel>.instance.CreateClanCreatePanel();
        // The search panel closes once the create panel has been opened.
        DestroyPanel();
    }

    private void RefreshButtonClicked()
    {
        RefreshClans();
    }

    private void RefreshClans()
    {
        // E.g. a refresh 10 s after the last one returns without fetching, while one 16 s after it
        // goes through and resets the timestamp.
        if (GHTime.GetCurrentTimeUTC() - lastRefreshTimestamp < MIN_TIME_FOR_REFRESH)
        {
            return;
        }
        lastRefreshTimestamp = GHTime.GetCurrentTimeUTC();
        Singleton<ClanController>.instance.GetJoinableClans(delegate (List<Clan> newClanList)
        {
            ShowJoinableClans(newClanList);
        });
    }

    public void ClanHelpButtonPressed()
    {
        Singleton<PanelModel>.instance.CreateGroupLeaderBoardHelpPanel("HELP_TITLE", "CLAN_LEADERBOARD_DESC");

        AudioController.instance.PlaySound(SoundEnum.ButtonClick);
    }

    #region Localization

    public override void UpdateLanguage(Language language)
    {
        base.UpdateLanguage(language);

        clanSaleIconText.text = LocalizationModel.GetLocalizedString("SALE").ToUpper();
    }

    #endregion
}
