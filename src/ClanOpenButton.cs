/*
 * Drives the clan button on the main screen. A press sends the player to clan search, to the clan
 * forum or to a prestige notice, and may queue the sale panel. While the player is in a clan and
 * the forum is closed, a coroutine polls for new messages every 60 seconds, and a ClanController
 * delegate adds the incoming counts to a badge. ForumOpen stops polling and clears the badge when
 * the forum opens, and restarts polling when it closes. A separate sale check shows a sale icon,
 * pulses the button until the sale panel has been shown, and rechecks the sale each minute.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ClanOpenButton : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awoken instance; ClanSalePanelScript reads it to stop the
    /// pulsator.
    /// </summary>
    public static ClanOpenButton instance
    {
        get;
        private set;
    }

    public Button clanButton;
    public GameObject messageIndicator;
    public Text messageText;
    public GameObject saleIcon;
    public Text saleText;
    public Pulsator buttonPulsator;

    /// <summary>
    /// Running total of unread messages since the last ClearCount.
    /// </summary>
    int messageCount;

    /// <summary>
    /// Mirrored from ForumOpen; while it is true, incoming counts are dropped and the poll skips
    /// its fetch.
    /// </summary>
    bool isForumOpen;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        clanButton.onClick.AddListener(ClanButtonClicked);
        messageIndicator.SetActive(false);

        Singleton<ClanController>.instance.newMessagesReceivedDelegate += NewMessageReceivedHandler;

        // Polling starts here only if a clan already exists; otherwise it starts when
        // ForumOpen(false) is called.
        if (Singleton<ClanModel>.instance.clan != null)
        {
            StartCoroutine("CheckNewMessages");
        }

        //Check sale
        CheckShowSale();
        Singleton<CountryModel>.instance.PrestigeBonusChangedDelegate += Prestiged;
        Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHelper;
    }

    void OnDestroy()
    {
        Singleton<ClanController>.instance.newMessagesReceivedDelegate -= NewMessageReceivedHandler;
        Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHelper;
        Singleton<CountryModel>.instance.PrestigeBonusChangedDelegate -= Prestiged;

        // Stops by name, which matches the name-based StartCoroutine calls for the message poll.
        StopCoroutine("CheckNewMessages");
    }


    public void ForumOpen(bool open)
    {
        isForumOpen = open;
        if (!isForumOpen)
        {
            // Starting by name lets the name-based stops in this method and in OnDestroy find this
            // loop.
            StartCoroutine("CheckNewMessages");
        }
        else
        {
            ClearCount();
            StopCoroutine("CheckNewMessages");
        }
    }

    public void ClearCount()
    {
        messageCount = 0;
        messageIndicator.SetActive(false);
    }

    private void ClanButtonClicked()
    {
        AudioController.instance.PlaySound(SoundEnum.ButtonClick);

        // Clans require at least one prestige; without one, a five-second localized notification
        // is shown instead.
        if (Singleton<CountryModel>.instance.GetTotalPrestigeCount() > 0)
        {
            if (Singleton<ClanModel>.instance.clan == null)
            {
                Singleton<PanelModel>.instance.CreateClanSearchPanel();
            }
            else
            {
                // With no forum panel yet, the screen is blocked for half a second and the panel
                // is built 0.1 s later; an existing panel is just reopened.
                if (ClanForumPanelScript.instance == null)
                {
                    ScreenBlocker.Add(0.5f);
                    Invoke("CreateClanForumPanelSoon", 0.1f);
                }
                else
                {
                    ClanForumPanelScript.instance.OpenPanel();
                }
            }

            //Check sale
            if (Singleton<ClanController>.instance.clanSaleActive && !Singleton<ClanModel>.instance.hasShownSalePanel)
            {
                // Queued 0.1 s after the search or forum panel; CreateClanSalePanelSoon checks the
                // condition again, so nothing opens if it turned false in the meantime.
                Invoke("CreateClanSalePanelSoon", 0.1f);
            }
        }
        else
        {
            Singleton<NotificationModel>.instance.ShowNotification(LocalizationModel.GetLocalizedString("PRESTIGE_BEFORE_CLAN"), 5f);
        }
    }

    void CreateClanForumPanelSoon()
    {
        Singleton<PanelModel>.instance.CreateClanForumPanel();
    }

    void CreateClanSalePanelSoon()
    {
        if (Singleton<ClanController>.instance.clanSaleActive && !Singleton<ClanModel>.instance.hasShownSalePanel)
        {
            Singleton<PanelModel>.instance.CreateClanSalePanel();
        }
    }

    void Prestiged(double val1, double va2)
    {
    }

    void GameLoadedHelper(bool newGame, bool newLocalWorld)
    {
        CheckShowSale();
    }

    void NewMessageReceivedHandler(int newMessageCount)
    {
        // Counts that arrive while the forum is open are dropped, not stored.
        if (!isForumOpen)
        {
            messageCount += newMessageCount;

            if (messageCount > 0)
            {
                messageIndicator.SetActive(true);
                // Above 99 the badge shows "!", e.g. 98 plus 5 gives 103 and shows "!".
                if (messageCount > 99)
                {
                    messageText.text = "!";
                }
                else
                {
                    messageText.text = string.Empty + messageCount;
                }
            }
        }
    }

    IEnumerator CheckNewMessages()
    {
        // The loop ends once the player has no clan, checked at the start of each pass after the
        // 60-second wait.
        while (Singleton<ClanModel>.instance.clan != null)
        {
            if (!isForumOpen)
            {
                Singleton<ClanController>.instance.FetchNewMessages(Singleton<ClanModel>.instance.lastMessageId);

                // nextMinableInterval plus (lastTimeContributed minus now) is the time left until
                // the next contribution, and zero or less means it is due, e.g. a 4 h interval
                // with the last contribution 5 h ago gives 4 h + (-5 h) = -1 h.
                if (ServerVarsModel.nextMinableInterval.Add(Singleton<GameModel>.instance.lastTimeContributed.Subtract(GHTime.currentTimeUTC)) <= TimeSpan.Zero)
                {
                    // Alerts only while the fundraising total is below the required amount and the
                    // one-time flag is still set; clearing the flag makes the alert show once.
                    if (!((float)Singleton<ClanModel>.instance.clan.fundraisingTotalContributions / (float)Singleton<ClanModel>.instance.clan.fundraisingRequiredAmount >= 1f) && Singleton<GameModel>.instance.showFundRaisingNotification)
                    {
                        messageIndicator.SetActive(true);
                        messageText.text = "!";
                        //Do not show any further alerts because fundraising countdown is done
                        Singleton<GameModel>.instance.showFundRaisingNotification = false;
                    }
                }
            }
            yield return new WaitForSeconds(60f);
        }
    }

    private void CheckShowSale()
    {
        // Runs on Start and again after each game load.
        if (Singleton<CountryModel>.instance.GetTotalPrestigeCount() > 0 && Singleton<ClanController>.instance.clanSaleActive)
        {
            saleIcon.SetActive(true);
            saleText.text = LocalizationModel.GetLocalizedString("SALE").ToUpper();

            // Subscribe to sale update
            StartCoroutine(CheckIfSaleOngoing());

            // Pulsing continues until the sale panel has been shown; ClanSalePanelScript stops it
            // in its Awake.
            if (!Singleton<ClanModel>.instance.hasShownSalePanel)
            {
                buttonPulsator.StartPulsator();
            }
        }
        else
        {
            saleIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Rechecks the sale flag every 60 seconds by starting a fresh copy of itself. Once the sale is
    /// over, it stops the pulsator and hides the icon, which ends the chain.
    /// </summary>
    IEnumerator CheckIfSaleOngoing()
    {
        if (Singleton<ClanController>.instance.clanSaleActive)
        {
            yield return new WaitForSeconds(60f);
            StartCoroutine(CheckIfSaleOngoing());
        }
        else
        {
            buttonPulsator.StopPulsator();
            saleIcon.SetActive(false);
        }
    }
}
