using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Forum panel for the player's clan. DestroyPanel only hides it and stops polling, so one instance
/// is reused through OpenPanel. DestroyInstance is what really removes it.
/// </summary>
public class ClanForumPanelScript : PanelScript {
  public RectTransform scrollListContent;
  public ScrollRect scrollRect;
  public GameObject forumListItemPrefab;
  public GameObject forumNewMessagePrefab;
  public Text clanNameText;
  public Text clanMemberCountText;
  public Text clanRankText;
  public GameObject rumorWindowObject;
  public Text rumorText;
  public Button rumorToggleButton;
  public Button shareRumorButton;
  public Button memberButton;
  public Button sendMessageButton;
  public Button fundraisingButton;
  public Button searchButton;
  public Button settingsButton;
  public Button infoButton;
  public Button rumorHelpButton;
  public Button rumorCloseButtonBlocker;
  public Button investButton;
  public Image fundraisngCompleteImage;
  public Image fundraisngCanPlayImage;
  public Image flagImage;

  public Image buildingIcon;
  public Sprite[] buildingIcons;

  private bool scrollToBottom;
  private GameObject newMessageHeaderObject;

  private TouchScreenKeyboard keyboard;

  /// <summary>
  /// Set in Awake, so the most recently awoken panel is the one reachable here.
  /// </summary>
  public static ClanForumPanelScript instance {
    get;
    private set;
  }

  public Text rumorTimer;
  public Text investButtonText;
  public GameObject container;

  /// <summary>
  /// While false, incoming messages may insert the New Messages header. DestroyPanel resets it.
  /// </summary>
  private bool hasFetched = false;
  private string lastCountry = "EARTH";

  /// <summary>
  /// Copied into hasFetched after each batch, so while the panel is hidden later batches stay
  /// eligible for the header.
  /// </summary>
  private bool panelOpen = true;

  // Text that represents matching previously added
  private long lastMessageAdded = -1;

  protected override void Awake () {
    base.Awake();
    instance = this;
  }

  public void Start () {
    // Start with the Rumor Window closed
    rumorWindowObject.SetActive (false);

    // Wrap an anonymous function
    rumorToggleButton.onClick.AddListener (() => {
      ToggleRumorWindow ();
    });

    // Check string
    rumorText.text = LocalizationModel.GetLocalizedString ("CLAN_RUMOR_MESSAGE");

    scrollToBottom = true;

    DateTime now = GHTime.GetCurrentTimeUTC();

    // Wrap an anonymous function
    shareRumorButton.onClick.AddListener (() => {
      ShareRumorButtonHandler ();
    });

    // Wrap an anonymous function
    memberButton.onClick.AddListener (() => {
      MemberButtonHandler ();
    });

    // Wrap an anonymous function
    sendMessageButton.onClick.AddListener (() => {
      SendMessageButtonHandler ();
    });

    // Wrap an anonymous function
    fundraisingButton.onClick.AddListener (() => {
      FundraisingButtonHandler ();
    });

    // Wrap an anonymous function
    searchButton.onClick.AddListener (() => {
      SearchButtonHandler ();
    });

    infoButton.onClick.AddListener (() => {
      InfoButtonHandler ();
    });

    settingsButton.onClick.AddListener (() => {
      SettingsButtonHandler ();
    });

    // Wrap an anonymous function
    rumorHelpButton.onClick.AddListener (() => {
      RumorHelpButtonHandler ();
    });

    // Wrap an anonymous function
    rumorCloseButtonBlocker.onClick.AddListener (() => {
      RumorPopupCloseButtonHandler ();
    });

    // Wrap an anonymous function
    investButton.onClick.AddListener (() => {
      InvestButtonHandler ();
    });

    // Clear button
    settingsButton.gameObject.SetActive (false);
    infoButton.gameObject.SetActive (false);

    // Set initial clan info
    clanNameText.text = Singleton<ClanModel>.instance.clan.Name;
    UpdateClanRankText ();

    lastCountry = Singleton<ClanModel>.instance.clan.CountryCode;
    // A null or empty code shows the EARTH flag. lastCountry keeps the raw code, so later change
    // checks compare raw values.
    if (String.IsNullOrEmpty (Singleton<ClanModel>.instance.clan.CountryCode)) {
      flagImage.sprite = Singleton<CountryModel>.instance.GetCountrySprite ("EARTH");
    } else {
      flagImage.sprite = Singleton<CountryModel>.instance.GetCountrySprite (Singleton<ClanModel>.instance.clan.CountryCode);
    }

    // If members are already loaded, just show them -> otherwise update the list from the server
    if (Singleton<ClanModel>.instance.clan.ClanMembers != null) {
      UpdateMemberCount ();
      AddExistingMessagesToList ();
      StartCoroutine ("RefreshMessages");
    } else {
      // Request clan member list
      UpdateMembersThenGetCount ();
    }

    // The rumor is limited to one share per UTC day. A daily ID of 1 maps to buildingIcons[0]; an
    // ID larger than the array throws.
    if (now.Date == Singleton<ClanModel>.instance.lastRumorSharedTime.Date) {
      shareRumorButton.interactable = false;
      if (Singleton<GameModel>.instance.investmentGameRumorDailyID >= 1) {
        rumorText.text = LocalizationModel.GetLocalizedString ("RUMOR" + Singleton<GameModel>.instance.investmentGameRumorDailyID);
        buildingIcon.sprite = buildingIcons [(Singleton<GameModel>.instance.investmentGameRumorDailyID - 1)];
      }
    }

    // Register for call back; make sure to unregister when free
    Singleton<ClanController>.instance.newMessagesReceivedDelegate += NewMessageReceivedHandler;
    // The icon is refreshed only when the request succeeds.
    Singleton<ClanController>.instance.GetFundraisingContributions (UpdatePanel);

    // Show the newsfeed open button as being on
    ClanOpenButton.instance.ForumOpen (true);
    closeButtonDelegate += CloseButtonHandler;
    panelOpen = true;

  }

  void OnEnable(){
  }
  public void UpdatePanel(bool serverResponse){
    if(serverResponse){
      CheckFundraisingIcon();
    }
  }
  void CheckFundraisingIcon()
  {
    // The required > 0 check avoids dividing by zero. A ratio of at least 1 (e.g. 150/100 = 1.5)
    // means the goal is met, so there is nothing to play.
    if (Singleton<ClanModel>.instance.clan.fundraisingRequiredAmount > 0 && ((float)Singleton<ClanModel>.instance.clan.fundraisingTotalContributions / (float)Singleton<ClanModel>.instance.clan.fundraisingRequiredAmount >= 1f))
    {
      fundraisngCanPlayImage.gameObject.SetActive(false);
    }
    else if (ServerVarsModel.nextMinableInterval.Add(Singleton<GameModel>.instance.lastTimeContributed.Subtract(GHTime.currentTimeUTC)) <= TimeSpan.Zero)
    {
      fundraisngCanPlayImage.gameObject.SetActive(true);
    }
    else
    {
      fundraisngCanPlayImage.gameObject.SetActive(false);
    }
  }

  protected override void OnDestroy () {
    base.OnDestroy ();
    // Remove listener
    closeButtonDelegate -= CloseButtonHandler;
    Singleton<ClanController>.instance.newMessagesReceivedDelegate -= NewMessageReceivedHandler;
  }



  void Update () {
    // Check if Clan Model is still valid, if it isn't -> delete this panel
    if (Singleton<ClanModel>.instance.clan == null) {
      if (keyboard != null) {
        keyboard = null;
      }
      DestroyPanel ();
    }

    // Prevent user from putting in a string beyond 255 chars (the cutoff)
    if (keyboard != null && keyboard.active && keyboard.text.Length > 255) {
      keyboard.text = keyboard.text.Substring (0, 255);
    }

    if (keyboard != null && keyboard.done) {
      // Empty or cancelled input is discarded. The keyboard is cleared either way, so each result
      // is handled once.
      if (!string.IsNullOrEmpty (keyboard.text) && !keyboard.wasCanceled) {
        if (keyboard.text.Length > 255) {
          keyboard.text = keyboard.text.Substring (0, 255);
        }
        Singleton<ClanController>.instance.SendForumMessage (keyboard.text, success => {
          if (success) {
            // Stop first so only one polling loop runs. Restarting also fetches at once, so the
            // sent message appears.
            StopCoroutine ("RefreshMessages");
            StartCoroutine ("RefreshMessages");
          } else {
            Singleton<PanelModel>.instance.CreateAlertPanel ("FAILED_MESSAGE_SEND", "ERROR");
          }
        });
      }
      keyboard = null;
    }
  }

  // Wait a frame after all scroll position relevant change occur
  void LateUpdate () {
    if (scrollToBottom) {
      StartCoroutine ("WaitFrameThenScroll");
      scrollToBottom = false;
    }
  }

  /// <summary>
  /// Reopens a panel hidden by DestroyPanel and restarts the polling it stopped.
  /// </summary>
  public void OpenPanel() {

    panelOpen = true;
    container.SetActive (true);
    CheckFundraisingIcon();
    scrollToBottom = true;
    StartCoroutine ("RefreshMessages");
    ClanOpenButton.instance.ForumOpen (true);
    Singleton<PanelModel>.instance.ShowPanel(this.gameObject);
  }
  public override void DestroyPanel()
  {
    // Later messages are marked new on the next open, measured against this time.
    Singleton<ClanModel>.instance.lastViewMessageBoard = GHTime.GetCurrentTimeUTC();

    if (newMessageHeaderObject != null)
    {
      // Removed so the header can be placed again on the next open.
      Destroy(newMessageHeaderObject);
      newMessageHeaderObject = null;
    }
    StopCoroutine ("RefreshMessages");

    Singleton<PanelModel>.instance.HidePanel (this.gameObject);

    container.SetActive (false);

    hasFetched = false;
    panelOpen = false;

  }

  public static void DestroyInstance()
  {
    if (instance != null)
    {
      Destroy(instance.gameObject);
    }
  }

  private void RumorPopupCloseButtonHandler () {
    // Hide the Rumor Window
    rumorWindowObject.SetActive (false);
  }

  private void CloseButtonHandler (PanelScript panelScript) {
    ClanOpenButton.instance.ForumOpen (false);
  }

  private void UpdateMembersThenGetCount (bool fillList = true) {
    // Send request to server then update number of players
    Singleton<ClanController>.instance.GetClanMembers (success => {
      if (success) {
        // If player is not a member of the list, it means they got kicked out
        if (Singleton<ClanModel>.instance.clan.ClanMembers.ContainsKey (Singleton<ClanModel>.instance.player.playerID)) {
          UpdateMemberCount ();
          // Only the first load fills the list and starts polling; a refresh from new messages
          // just updates the count.
          if (fillList) {
            AddExistingMessagesToList ();
            StartCoroutine ("RefreshMessages");
          }
        } else {
          Singleton<PanelModel>.instance.CreateAlertPanel ("You have been kicked from the clan");
          Singleton<ClanModel>.instance.clan = null; // This would close the forum panel
        }
      }
    });
  }

  private void UpdateMemberCount () {
    clanMemberCountText.text = Singleton<ClanModel>.instance.clan.MemberCount + " " + LocalizationModel.GetLocalizedString ("CLAN_MEMBERS_LABEL");

    // Don't allow Co-Leader to modify Clan Settings, only Leader
    if (Singleton<ClanModel>.instance.player.clanRole == ClanRole.Leader) {
      settingsButton.gameObject.SetActive (true);
      infoButton.gameObject.SetActive (false);
    } else {
      settingsButton.gameObject.SetActive (false);
      infoButton.gameObject.SetActive (false);
    }
  }

  private void InfoButtonHandler () {
    // Create the Clan Info Panel
    Singleton<PanelModel>.instance.CreateClanInfoPanel (Singleton<ClanModel>.instance.clan, this);
  }

  private void RumorHelpButtonHandler () {
    // Create the Rumor Help Panel
    Singleton<PanelModel>.instance.CreateRumorHelpPanel ("CLAN_RUMOR_LABEL", "HELP_INVESTMENT_SHARE");
  }

  private void SettingsButtonHandler () {
    // Create the Clan Settings Panel
    Singleton<PanelModel>.instance.CreateClanSettingsPanel (this);
  }

  private void SearchButtonHandler () {
    // Create the Clan Search Panel
    Singleton<PanelModel>.instance.CreateClanSearchPanel ();
  }

  private void ToggleRumorWindow () {
    // Toggle Rumor Window
    rumorWindowObject.SetActive (!rumorWindowObject.activeSelf);
    ToggleRumorTimer (rumorWindowObject.activeSelf);
  }

  // This function determines if we need to start the Investment Game Rumor timer
  private void ToggleRumorTimer (bool isActive) {
    // Toggle time remaining display
    rumorTimer.gameObject.SetActive (isActive);

    if (isActive) {
      // Ticks immediately, then every second, while the rumor window is open.
      InvokeRepeating ("StartRumorTimer", 0.0f, 1.0f);
    } else {
      CancelInvoke ("StartRumorTimer");
    }
  }

  // This function starts the Investment Game rumor timer to let player know when they can play again
  private void StartRumorTimer () {
    if (Singleton<GameModel>.instance.investmentGamePlayed) {
      // Get time remaining
      DateTime targetDate = Singleton<GameModel>.instance.investmentGameRumorLastPulled.AddDays (1).Date;
      TimeSpan timeRemaining = TimeSpan.FromSeconds ((targetDate - GHTime.currentTimeUTC).TotalSeconds);

      if (timeRemaining > TimeSpan.Zero) {
        // Display time remaining
        rumorTimer.text = string.Format ("{0:D2} : {1:D2} : {2:D2}", timeRemaining.Hours, timeRemaining.Minutes, timeRemaining.Seconds);
        InvestmentButtonUsable (false);
      } else {
        // Reset the Investment Game so they can play again
        Singleton<HUD>.instance.InvestmentGameIsTheNextDay ();
        InvestmentButtonUsable (true);
      }
    } else {
      InvestmentButtonUsable (true);
    }
  }

  private void InvestmentButtonUsable (bool isAvail) {
    // Invest Button is avail
    if (isAvail) {
      investButton.interactable = true;
      rumorTimer.gameObject.SetActive (false);
      investButtonText.rectTransform.localPosition = Vector2.zero;
    } else {
      // Adjust the invest button text up
      investButtonText.rectTransform.localPosition = new Vector2 (0.0f, 15.0f);
      investButton.interactable = false;
      rumorTimer.gameObject.SetActive (true);
    }
  }

  private void InvestButtonHandler () {
    // Create the Investment Game Panel
    Singleton<PanelModel>.instance.CreateInvestmentGamePanel ();
  }

  private void ShareRumorButtonHandler () {
    // Share the Rumor
    Singleton<ClanController>.instance.ShareRumor (success => {
      if (success) {
        rumorText.text = LocalizationModel.GetLocalizedString ("RUMOR"+Singleton<GameModel>.instance.investmentGameRumorDailyID);
        buildingIcon.sprite = buildingIcons [(Singleton<GameModel>.instance.investmentGameRumorDailyID - 1)];
        shareRumorButton.interactable = false;

        // Retrieve any new messages now
        Singleton<ClanController>.instance.FetchNewMessages (Singleton<ClanModel>.instance.lastMessageId);

        // Close the Share Rumor window
        rumorWindowObject.SetActive (false);
      }
    });


  }

  private void SendMessageButtonHandler () {
    // Send up the keyboard
    keyboard = TouchScreenKeyboard.Open (string.Empty, TouchScreenKeyboardType.Default);
  }

  private void FundraisingButtonHandler () {
    // List to open
    AudioController.instance.PlaySound (SoundEnum.ButtonClick, null, 1f);
    // The blocker times out after 15 s and is also removed in the callback on either outcome.
    int screenBlockerID = ScreenBlocker.Add (15.0f, true);

    Singleton<ClanController>.instance.GetFundraisingContributions (success => {
      ScreenBlocker.Remove (screenBlockerID);
      if (success) {
        Singleton<PanelModel>.instance.CreateClanFundraisingPanel (this);
      } else {
        Singleton<PanelModel>.instance.CreateAlertPanel (LocalizationModel.GetLocalizedString ("INVESTMENT_GAME_SERVER_FAILED"));
      }
    });

  }

  private void MemberButtonHandler () {
    // Create Member List Panel
    Singleton<PanelModel>.instance.CreateClanMemberListPanel (this);
  }

  private IEnumerator WaitFrameThenScroll () {
    yield return null;

    // 0 is the bottom of a vertical ScrollRect, where the newest messages are.
    scrollRect.verticalNormalizedPosition = 0.0f;
  }

  public void JustJoinedClan () {
    // The next batch of messages is added without the New Messages header.
    hasFetched = true;
  }

  private void UpdateClanRankText () {
    clanRankText.text = String.Format (LocalizationModel.GetLocalizedString ("CLAN_RANK_MESSAGE"), Singleton<ClanModel>.instance.clan.Score.ToString ("N2"));
  }

  private void NewMessageReceivedHandler (int newMessageCount) {
    // Update Name, Members Count
    clanNameText.text = Singleton<ClanModel>.instance.clan.Name;
    clanMemberCountText.text = Singleton<ClanModel>.instance.clan.MemberCount + " " + LocalizationModel.GetLocalizedString ("CLAN_MEMBERS_LABEL");
    UpdateClanRankText ();

    // Set the correct country flag
    if (Singleton<ClanModel>.instance.clan.CountryCode != lastCountry) {
      lastCountry = Singleton<ClanModel>.instance.clan.CountryCode;
      if (String.IsNullOrEmpty (Singleton<ClanModel>.instance.clan.CountryCode)) {
        flagImage.sprite = Singleton<CountryModel>.instance.GetCountrySprite ("EARTH");
      } else {
        flagImage.sprite = Singleton<CountryModel>.instance.GetCountrySprite (Singleton<ClanModel>.instance.clan.CountryCode);
      }
    }

    // If members are already loaded, just show them -> otherwise update the list from the server
    if (Singleton<ClanModel>.instance.clan.ClanMembers != null) {
      UpdateMemberCount ();
    } else {
      UpdateMembersThenGetCount (false);
    }

    // See if the scrollrect is scrolled to the bottom, if not leave it alone
    if (scrollRect.verticalNormalizedPosition <= 0.05f) {
      scrollToBottom = true;
    } else {
      scrollToBottom = false;
    }

    // Get new messages
    List<ForumMessage> messages = Singleton<ClanModel>.instance.GetForumMessages ();
    // New messages are taken to be the last newMessageCount entries. E.g. 40 messages, 3 new →
    // indices 37..39. The clamp shows all of them when the count exceeds the list.
    int sizeWithoutNewMessages = messages.Count - newMessageCount;
    if (sizeWithoutNewMessages < 0) {
      sizeWithoutNewMessages = 0;
    }
    for (int i = sizeWithoutNewMessages; i < messages.Count; i++) {
      ForumMessage message = messages [i];
      AddMessageToList (message, !hasFetched);
    }

    hasFetched = panelOpen;
  }

  private void AddExistingMessagesToList () {
    // Runs before the read so the list is built from the cleaned cache.
    Singleton<ClanModel>.instance.CleanCachedMessages ();
    // Existing messages before new ones (will leave out new messages)
    List<ForumMessage> messages = Singleton<ClanModel>.instance.GetForumMessages ();
    for (int i = 0; i < messages.Count; i++) {
      ForumMessage message = messages [i];
      AddMessageToList (message, true);
    }
  }
		
  private void AddMessageToList (ForumMessage message, bool showNewMessages = false) {
    // Ignore duplicate messages
    if (lastMessageAdded == message.messageId) {
      return;
    }

    lastMessageAdded = message.messageId;

    // Demotion notices are shown only to the Leader and Co-Leader.
    if (message.type == ForumMessageType.Demote) {
      ClanRole role = Singleton<ClanModel>.instance.player.clanRole;
      if (role != ClanRole.Leader && role != ClanRole.CoLeader) {
        // Do not show messages if player is not leader or coleader
        return;
      }
    }

    // Check if we add in the New Messages header item
    if (showNewMessages && newMessageHeaderObject == null && message.timeStamp > Singleton<ClanModel>.instance.lastViewMessageBoard) {
      AddNewMessageHeaderToList ();
    }
			
    GameObject item = Instantiate (forumListItemPrefab);
    ClanForumListItemScript script = item.GetComponent<ClanForumListItemScript> ();
    script.Init (message);

    // Appended last, so list order follows call order. false keeps the prefab's local layout.
    script.transform.SetParent (scrollListContent, false);
  }

  private void AddNewMessageHeaderToList () {
    // Figure out where to add the New Messages item
    GameObject headerObject = Instantiate (forumNewMessagePrefab);
    newMessageHeaderObject = headerObject;

    headerObject.transform.SetParent (scrollListContent, false);
  }

  private IEnumerator AddToScrollListNextFrame (ClanForumListItemScript item, float indent) {
    yield return null;
    item.transform.SetParent (scrollListContent, false);
  }

  private IEnumerator RefreshMessages () {
    while (true) {
      //make some servercall
      Singleton<ClanController>.instance.FetchNewMessages (Singleton<ClanModel>.instance.lastMessageId);
      // Polls every 10 s until stopped. It was started by name, so StopCoroutine by name can stop
      // it.
      yield return new WaitForSeconds (10.0f);
    }
  }
}
