/*
 * Drives a marketplace panel with three daily deal cards, one promo "new card" slot and a booster
 * pack. On Start it localizes labels, wires the buttons and hides every section behind a spinner.
 * It then either shows the cached TechModel.currentMarketPlaceInfo or asks TechModel to refresh
 * it, and the reply lands in ServerSyncSuccessful or ServerSyncFailed. UpdatePanelContents starts
 * two 0.33 s timers that count down to the deal and promo dates and call ResetPanel when a date
 * passes, which fetches again. Buy buttons open a confirmation whose yes callback asks TechModel
 * to buy; NotifyCardPurchased then clears the matching "new" badges.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class MarketplacePanelScript : PanelScript 
{

	public GameObject dailyDealsContainer;
	public GameObject newCardContainer;
	public GameObject noPromoContainer;
	public GameObject boosterContainer;
  public GameObject loadingSpinner;
  public Text noInternetText;

  public Text dailyDealsTitle;
  public MarketplaceDailyCardContainer card1;
  public MarketplaceDailyCardContainer card2;
  public MarketplaceDailyCardContainer card3;
  public Text dailyDealNextTime;

  public Text newCardTitle;
  public Text newCardDescritpion;
  public Text newCardTimer;
  public GameObject newCardDiamondIcon;
  public GameObject newCardLockIcon;
  public MarketplaceDailyCardContainer newCard;
  
	public Button boosterButton;
	public Text boosterButtonBuyText;
	public Text boosterButtonCostText;
	public Text boosterTitleText;
	public Text boosterDescriptionText;

  public Button infoButton;

	/// <summary>
	/// Last confirmation opened for a single-card purchase, kept so ResetPanel can close it when
	/// the deals expire; the booster confirmation is not stored here.
	/// </summary>
	PanelScript buyconfpanel;
  
	void Start()
	{
		// The spinner stays on until UpdatePanelContents runs or a sync callback replaces it.
		loadingSpinner.SetActive(true);
		string newString = LocalizationModel.GetLocalizedString("NEW").ToUpper() + "!";
		card1.newIconText.text = newString;
		card2.newIconText.text = newString;
		card3.newIconText.text = newString;
		newCard.newIconText.text = newString;
		

		string buyString = LocalizationModel.GetLocalizedString("BUY");
		card1.buyText.text = buyString;
		card2.buyText.text = buyString;
		card3.buyText.text = buyString;
		newCard.buyText.text = buyString;
		boosterButtonBuyText.text = buyString;

    // Add info button event listeners.
    infoButton.onClick.AddListener(delegate() {
      // Display techhelp panel.
      Singleton<PanelModel>.instance.CreateTechHelpPanel();
    });

    // Set up helptext for daily deals and new panel.
    dailyDealsTitle.text = LocalizationModel.GetLocalizedString("DAILY_DEALS");
    newCardTitle.text = LocalizationModel.GetLocalizedString("NEW_CARD");
    newCardDescritpion.text = string.Empty;
    boosterTitleText.text = LocalizationModel.GetLocalizedString("BOOSTER_PACK_TITLE");
    boosterDescriptionText.text = LocalizationModel.GetLocalizedString("BOOSTER_PACK_DESCRIPTION");


		// Every named listener added here is removed again in OnDestroy.
		card1.buyButton.onClick.AddListener(HandleButton1);
		card2.buyButton.onClick.AddListener(HandleButton2);
		card3.buyButton.onClick.AddListener(HandleButton3);
    newCard.buyButton.onClick.AddListener(HandleNewCardButton);
		boosterButton.onClick.AddListener(HandleBoosterButton);
    card1.cardButton.onClick.AddListener(HandleInfoButton1);
    card2.cardButton.onClick.AddListener(HandleInfoButton2);
    card3.cardButton.onClick.AddListener(HandleInfoButton3);
    newCard.cardButton.onClick.AddListener(HandleInfoButtonNew);

    // All sections start hidden; which ones appear is decided once market info is available.
    boosterContainer.SetActive(false);
    newCardContainer.SetActive(false);
    noPromoContainer.SetActive(false);
    dailyDealsContainer.SetActive(false);
    noInternetText.gameObject.SetActive(false);


    TechModel.MarketPlaceInfo info = Singleton<TechModel>.instance.currentMarketPlaceInfo;

    // Cached info is reused only while its expiry is still ahead of UtcNow. A null or expired
    // entry triggers a server fetch, and the spinner stays up until the reply.
    if (info == null || info.expiryDate.Ticks < System.DateTime.UtcNow.Ticks) {
      Singleton<TechModel>.instance.RefreshMarketPlaceInfo(this);
    }
    else {
      loadingSpinner.SetActive(false);
      UpdatePanelContents(Singleton<TechModel>.instance.currentMarketPlaceInfo);
      // In test mode the cached contents are shown at once and a fetch still runs, so its reply
      // overwrites them.
      if (GameModel.isTestMode) {
        Singleton<TechModel>.instance.RefreshMarketPlaceInfo(this);
      }
    }

    // The panel is shrunk on iPad or when width/height exceeds 0.625. For example, 1080x1920 gives
    // 0.5625 and keeps full size, while 1536x2048 gives 0.75 and is resized.
    if (GameModel.IsIPad() || ((float)Screen.width / (float)Screen.height) > 0.625f) {
      if (GameModel.isTestMode ) {
        Debug.Log("resize for ipad");
      }
      StartCoroutine(WaitAndResize());
    }
  }

  /// <summary>
  /// Waits one frame, then places the panel 31 units up at 75% scale.
  /// </summary>
  IEnumerator WaitAndResize() {
    yield return null;
    rectTransform.localPosition = new Vector3(0, 31f, 0);
    rectTransform.localScale =  0.75f*Vector3.one;   
  }

	/// <summary>
	/// Runs every 0.33 s once UpdatePanelContents starts it. It shows only the Hours, Minutes and
	/// Seconds components, so whole days are dropped: 1 day 2 h 5 min 9 s shows as "02 : 05 : 09".
	/// Once the expiry has passed, it clears the text and calls ResetPanel, which cancels this
	/// timer.
	/// </summary>
	void UpdateDailyDealTimer()
	{
		DateTime now = DateTime.UtcNow;
		DateTime expiry = Singleton<TechModel>.instance.currentMarketPlaceInfo.expiryDate;
		TimeSpan diff = expiry - now;
		if (diff.TotalMilliseconds < 0)
		{
			dailyDealNextTime.text = string.Empty;
			ResetPanel();
		}
		else
		{
			// The "0#" format pads each part to two digits, so 7 becomes "07".
			dailyDealNextTime.text = LocalizationModel.GetLocalizedString("NEW_DEALS_IN") + " " + diff.Hours.ToString("0#") + " : " + diff.Minutes.ToString("0#") + " : " + diff.Seconds.ToString("0#");
		}
	}
	
	/// <summary>
	/// Has two cases, chosen by newCardID. A live promo (id above 0) counts down to
	/// newCardExpiryDate, days included: 3 days 4 h 0 min 5 s shows as "03 : 04 : 00 : 05". With no
	/// live promo the text stays empty and only newCardNextPromoDate is watched, and ResetPanel is
	/// called once that date passes so the next offer is fetched.
	/// </summary>
	void UpdateNewReleaseTimer()
	{
		DateTime now = DateTime.UtcNow;
		if (Singleton<TechModel>.instance.currentMarketPlaceInfo.newCardID > 0)
		{
			DateTime expiry = Singleton<TechModel>.instance.currentMarketPlaceInfo.newCardExpiryDate;
			TimeSpan diff = expiry - now;
			if (diff.TotalMilliseconds < 0)
			{
				newCardTimer.text = string.Empty;
				ResetPanel();
			}
			else
			{
				newCardTimer.text = LocalizationModel.GetLocalizedString("NEW_CARD_GONE") + ":\n" + diff.Days.ToString("0#") + " : " + diff.Hours.ToString("0#") + " : " + diff.Minutes.ToString("0#") + " : " + diff.Seconds.ToString("0#");
			}
		}
		else
		{
			DateTime expiry = Singleton<TechModel>.instance.currentMarketPlaceInfo.newCardNextPromoDate;
			TimeSpan diff = expiry - now;
			newCardTimer.text = string.Empty;
			if (diff.TotalMilliseconds < 0)
			{
				ResetPanel();
			}
		}
	}

	/// <summary>
	/// Closes any open buy confirmation, stops both timers until new info is shown, hides every
	/// section behind the spinner and asks the server for new info once; the reply comes back
	/// through ServerSyncSuccessful or ServerSyncFailed.
	/// </summary>
	void ResetPanel()
	{
		// Both timers are cancelled first; otherwise they would keep seeing a past date and call
		// ResetPanel again every 0.33 s while the fetch is pending.
		CancelInvoke("UpdateDailyDealTimer");
		CancelInvoke("UpdateNewReleaseTimer");
		if (buyconfpanel != null)
		{
			buyconfpanel.DestroyPanel();
		}
		loadingSpinner.SetActive(true);
		boosterContainer.SetActive(false);
		newCardContainer.SetActive(false);
		noPromoContainer.SetActive(false);
		dailyDealsContainer.SetActive(false);
    noInternetText.gameObject.SetActive(false);
		Singleton<TechModel>.instance.RefreshMarketPlaceInfo(this);
	}

  /// <summary>
  /// Removes the listeners that Start added, then runs the base teardown.
  /// </summary>
  protected override void OnDestroy()

  {
    card1.buyButton.onClick.RemoveListener(HandleButton1);
    card2.buyButton.onClick.RemoveListener(HandleButton2);
    card3.buyButton.onClick.RemoveListener(HandleButton3);
    newCard.buyButton.onClick.RemoveListener(HandleNewCardButton);
    boosterButton.onClick.RemoveListener(HandleBoosterButton);
    card1.cardButton.onClick.RemoveListener(HandleInfoButton1);
    card2.cardButton.onClick.RemoveListener(HandleInfoButton2);
    card3.cardButton.onClick.RemoveListener(HandleInfoButton3);
    newCard.cardButton.onClick.RemoveListener(HandleInfoButtonNew);



    base.OnDestroy();
  }
	
	/// <summary>
	/// Opens a yes/no confirmation for deal slot 1, putting that slot's cost in place of "{0}" in
	/// the description. It shows the diamond display and keeps the panel in buyconfpanel; both the
	/// no and close callbacks go to BuySingleTechNo. HandleButton2 and HandleButton3 do the same
	/// for slots 2 and 3.
	/// </summary>
	void HandleButton1()
	{
     PanelScript buyPanel = Singleton<PanelModel>.instance.CreateConfirmationPanel(
        BuyCard1, 
        BuySingleTechNo, 
        BuySingleTechNo, 
        string.Empty, 
        "BUY_TECH_CARD_SINGLE_TITLE");

     string newDesc = LocalizationModel.GetLocalizedString("BUY_TECH_CARD_SINGLE_DESCRIPTION");
     newDesc = TeltaRel.ReplaceStringInString(newDesc, "{0}", Singleton<TechModel>.instance.currentMarketPlaceInfo.cardCost1.ToString());
     buyPanel.SetDescription(newDesc);
     DiamondDisplay.Show(0);
     buyconfpanel = buyPanel;
	}
	
	void HandleButton2()
	{
     PanelScript buyPanel = Singleton<PanelModel>.instance.CreateConfirmationPanel(
        BuyCard2, 
        BuySingleTechNo, 
        BuySingleTechNo, 
        string.Empty, 
        "BUY_TECH_CARD_SINGLE_TITLE");
     string newDesc = LocalizationModel.GetLocalizedString("BUY_TECH_CARD_SINGLE_DESCRIPTION");
     newDesc = TeltaRel.ReplaceStringInString(newDesc, "{0}", Singleton<TechModel>.instance.currentMarketPlaceInfo.cardCost2.ToString());
     buyPanel.SetDescription(newDesc);
     DiamondDisplay.Show(0);
     buyconfpanel = buyPanel;
	}
	
	void HandleButton3()
	{
    PanelScript buyPanel = Singleton<PanelModel>.instance.CreateConfirmationPanel(
        BuyCard3, 
        BuySingleTechNo, 
        BuySingleTechNo, 
        string.Empty, 
        "BUY_TECH_CARD_SINGLE_TITLE");
     string newDesc = LocalizationModel.GetLocalizedString("BUY_TECH_CARD_SINGLE_DESCRIPTION");
     newDesc = TeltaRel.ReplaceStringInString(newDesc, "{0}", Singleton<TechModel>.instance.currentMarketPlaceInfo.cardCost3.ToString());
     buyPanel.SetDescription(newDesc);
     DiamondDisplay.Show(0);
     buyconfpanel = buyPanel;
	}

  /// <summary>
  /// Shared no/close handler for single-card confirmations: plays the click, hides the diamond
  /// display and destroys the panel.
  /// </summary>
  void BuySingleTechNo(PanelScript iPanelScript) {
    AudioController.instance.PlaySound(SoundEnum.ButtonClick);
    DiamondDisplay.Hide();
    DestroyObject(iPanelScript);
  }

	/// <summary>
	/// Closes the confirmation, then asks TechModel to buy slot 1's card. The id and cost are read
	/// from currentMarketPlaceInfo at the moment of confirming, not when the panel opened, so a
	/// refresh in between changes what is bought.
	/// </summary>
	void BuyCard1(PanelScript iPanelScript)
	{
		AudioController.instance.PlaySound(SoundEnum.ButtonClick);
		DiamondDisplay.Hide();
		DestroyObject(iPanelScript);
		Debug.Log("Buy card 1");
		Singleton<TechModel>.instance.BuyMarketplaceTechCard(this, Singleton<TechModel>.instance.currentMarketPlaceInfo.cardID1, Singleton<TechModel>.instance.currentMarketPlaceInfo.cardCost1);
	}
	
	void BuyCard2(PanelScript iPanelScript)
	{
		AudioController.instance.PlaySound(SoundEnum.ButtonClick);
		DiamondDisplay.Hide();
		DestroyObject(iPanelScript);
		Debug.Log("Buy card 2");
		Singleton<TechModel>.instance.BuyMarketplaceTechCard(this, Singleton<TechModel>.instance.currentMarketPlaceInfo.cardID2, Singleton<TechModel>.instance.currentMarketPlaceInfo.cardCost2);
	}
	
	void BuyCard3(PanelScript iPanelScript)
	{
		AudioController.instance.PlaySound(SoundEnum.ButtonClick);
		DiamondDisplay.Hide();
		DestroyObject(iPanelScript);
		Debug.Log("Buy card 3 ");
		Singleton<TechModel>.instance.BuyMarketplaceTechCard(this, Singleton<TechModel>.instance.currentMarketPlaceInfo.cardID3, Singleton<TechModel>.instance.currentMarketPlaceInfo.cardCost3);
	}

  /// <summary>
  /// A purchase is only possible while a promo is live (newCardID above 0); otherwise the click
  /// only logs.
  /// </summary>
  void HandleNewCardButton() {
    Debug.Log("Buy new promo card");
    if (Singleton<TechModel>.instance.currentMarketPlaceInfo.newCardID > 0) {
      PanelScript buyPanel = Singleton<PanelModel>.instance.CreateConfirmationPanel(
        BuyNewCard, 
        BuySingleTechNo, 
        BuySingleTechNo, 
        string.Empty, 
        "BUY_TECH_CARD_SINGLE_TITLE");
      string newDesc = LocalizationModel.GetLocalizedString("BUY_TECH_CARD_SINGLE_DESCRIPTION");
      newDesc = TeltaRel.ReplaceStringInString(newDesc, "{0}", Singleton<TechModel>.instance.currentMarketPlaceInfo.newCardCost.ToString());
      buyPanel.SetDescription(newDesc);
			DiamondDisplay.Show(0);
      buyconfpanel = buyPanel;
    }
  }
	
	void BuyNewCard( PanelScript iPanelScript )
	{
		AudioController.instance.PlaySound(SoundEnum.ButtonClick);
		DiamondDisplay.Hide();
		DestroyObject (iPanelScript);
    Debug.Log("Buy new promo card");
		Singleton<TechModel>.instance.BuyMarketplaceTechCard(this, Singleton<TechModel>.instance.currentMarketPlaceInfo.newCardID, Singleton<TechModel>.instance.currentMarketPlaceInfo.newCardCost);
	}

  /// <summary>
  /// Looks up the slot's card and returns on an unknown id. Otherwise it calls
  /// UpgradeWithoutApplyingBonus on a clone rather than on the stored TechInfo and shows that
  /// clone.
  /// </summary>
  void HandleInfoButton1() {
    TechInfo ti = Singleton<TechModel>.instance.GetTechInfo(Singleton<TechModel>.instance.currentMarketPlaceInfo.cardID1);
    if (ti == null) return;
    TechInfo infoToShow = ti.Clone();
    infoToShow.UpgradeWithoutApplyingBonus();
    ShowCardInfo(infoToShow);
  }

  void HandleInfoButton2() {
    TechInfo ti = Singleton<TechModel>.instance.GetTechInfo(Singleton<TechModel>.instance.currentMarketPlaceInfo.cardID2);
    if (ti == null) return;
    TechInfo infoToShow = ti.Clone();
    infoToShow.UpgradeWithoutApplyingBonus();
    ShowCardInfo(infoToShow);
  }

  void HandleInfoButton3() {
    TechInfo ti = Singleton<TechModel>.instance.GetTechInfo(Singleton<TechModel>.instance.currentMarketPlaceInfo.cardID3);
    if (ti == null) return;
    TechInfo infoToShow = ti.Clone();
    infoToShow.UpgradeWithoutApplyingBonus();
    ShowCardInfo(infoToShow);
  }

  /// <summary>
  /// Passes the raw promo id; ShowCardInfo(int) ignores ids of 0 or below, which is the case when
  /// no promo is live.
  /// </summary>
  void HandleInfoButtonNew() {
    ShowCardInfo(Singleton<TechModel>.instance.currentMarketPlaceInfo.newCardID);
  }


  void ShowCardInfo(int techID) {
    if (GameModel.isTestMode) {
      Debug.Log("show card info " + techID);
    }
    // Ids of 0 or below show nothing.
    if (techID > 0) {
      Singleton<TechModel>.instance.ShowCardInfo2(techID, false);
    }
  }

   void ShowCardInfo(TechInfo ti) {
    if (GameModel.isTestMode) {
      Debug.Log("show card info " + ti.techID);
    }
    // A null TechInfo shows nothing.
    if (ti != null) {
      Singleton<TechModel>.instance.ShowCardInfo2(ti, false);
    }
  }
	
	/// <summary>
	/// The booster confirmation takes its cost from ServerVarsModel.techPackDiamondCost rather than
	/// from the market info. The panel is not stored in buyconfpanel, so ResetPanel leaves it open.
	/// </summary>
	void HandleBoosterButton()
	{
		PanelScript buyPanel = Singleton<PanelModel>.instance.CreateConfirmationPanel(
			BuyTechYes, 
			BuyTechNo, 
			BuyTechNo, 
			string.Empty, 
			"BUY_TECH_CONFIRM_TITLE");

		string newDesc = LocalizationModel.GetLocalizedString("BUY_TECH_CONFIRM_DESCRIPTION");
		newDesc = TeltaRel.ReplaceStringInString(newDesc, "{0}", ServerVarsModel.techPackDiamondCost.ToString());
		buyPanel.SetDescription(newDesc);
		DiamondDisplay.Show(0);
	}
	
	void BuyTechYes( PanelScript iPanelScript )
	{
		// The pack is bought before the confirmation is closed.
		Singleton<TechModel>.instance.BuyTechCardPack();
		AudioController.instance.PlaySound(SoundEnum.ButtonClick);
		DiamondDisplay.Hide();
		DestroyObject (iPanelScript);
	}
	
	void BuyTechNo( PanelScript iPanelScript )
	{
		AudioController.instance.PlaySound(SoundEnum.ButtonClick);
		DiamondDisplay.Hide();
		DestroyObject (iPanelScript);
	}


	/// <summary>
	/// Hides the spinner and fills the panel from the info that is now stored in TechModel.
	/// </summary>
	public void ServerSyncSuccessful()
	{
		loadingSpinner.SetActive(false);
		UpdatePanelContents(Singleton<TechModel>.instance.currentMarketPlaceInfo);
	}
	
	/// <summary>
	/// Hides every section and shows the sync-needed message in their place; no timers are
	/// restarted here.
	/// </summary>
	public void ServerSyncFailed()
	{
		loadingSpinner.SetActive(false);
		dailyDealsContainer.SetActive(false);
		newCardContainer.SetActive(false);
		noPromoContainer.SetActive(false);
		boosterContainer.SetActive(false);
    noInternetText.gameObject.SetActive(true);
    noInternetText.text = LocalizationModel.GetLocalizedString("MARKETPLACE_NEED_SYNC");
	}

	/// <summary>
	/// Clears the "new" badge on each slot whose id matches, so a card offered in two slots loses
	/// both badges. Non-matching slots keep their badges.
	/// </summary>
	public void NotifyCardPurchased(int techID, TechModel.MarketPlaceInfo info)
	{
		if (GameModel.isTestMode)
		{
			Debug.Log("I got notified of card purchase: " + techID);
		}
		if (info.cardID1 == techID)
		{
			card1.newIcon.SetActive(false);
		}
		if (info.cardID2 == techID)
		{
			card2.newIcon.SetActive(false);
		}
		if (info.cardID3 == techID)
		{
			card3.newIcon.SetActive(false);
		}
		if (info.newCardID == techID)
		{
			newCard.newIcon.SetActive(false);
		}
	}
	
	/// <summary>
	/// Shows the booster and daily-deal sections, then fills each deal slot's cost, icon and badge.
	/// The promo area then takes one of three looks: the no-promo container, a purchasable card, or
	/// a lock with "later" text. Each timer is cancelled before InvokeRepeating, so calling this
	/// again never stacks a second repeating invoke.
	/// </summary>
	void UpdatePanelContents(TechModel.MarketPlaceInfo marketPlaceInfo)
	{
		boosterContainer.SetActive(true);
    // The promo flag picks a container here, but the date check below sets the final state of both
    // containers.
    if (ServerVarsModel.isNewCardPromoOn) {
      newCardContainer.SetActive(true);
    }
    else {
      noPromoContainer.SetActive(true);
    }
    dailyDealsContainer.SetActive(true);
		
    TechInfo card1Info = Singleton<TechModel>.instance.GetTechInfo(marketPlaceInfo.cardID1);
		card1.costText.text = marketPlaceInfo.cardCost1.ToString();
		// techCardIcons is indexed directly by card id, so a valid id must also be a valid index.
		card1.cardImage.sprite = Singleton<TechModel>.instance.techCardIcons[marketPlaceInfo.cardID1];
		// The "new" badge shows only for a card the player has not levelled yet; an unknown card
		// hides it.
		card1.newIcon.SetActive(true);
		if (card1Info == null || card1Info.level > 0)
		{
			card1.newIcon.SetActive(false);
		}
		
		TechInfo card2Info = Singleton<TechModel>.instance.GetTechInfo(marketPlaceInfo.cardID2);
		card2.costText.text = marketPlaceInfo.cardCost2.ToString();
		card2.cardImage.sprite = Singleton<TechModel>.instance.techCardIcons[marketPlaceInfo.cardID2];
		card2.newIcon.SetActive(true);
		if (card2Info == null || card2Info.level > 0)
		{
			card2.newIcon.SetActive(false);
		}
		
		TechInfo card3Info = Singleton<TechModel>.instance.GetTechInfo(marketPlaceInfo.cardID3);
		card3.costText.text = marketPlaceInfo.cardCost3.ToString();
		card3.cardImage.sprite = Singleton<TechModel>.instance.techCardIcons[marketPlaceInfo.cardID3];
		card3.newIcon.SetActive(true);
		if (card3Info == null || card3Info.level > 0)
		{
			card3.newIcon.SetActive(false);
		}
		
		// Only newCardNextPromoDate is tested; DateTime.MinValue shows the no-promo container and
		// starts no promo timer.
		if (marketPlaceInfo.newCardNextPromoDate == DateTime.MinValue && marketPlaceInfo.newCardNextPromoDate == DateTime.MinValue)
		{
			newCardContainer.SetActive(false);
      noPromoContainer.SetActive(true);
		}
		else
		{
      noPromoContainer.SetActive(false);
      newCardContainer.SetActive(true);
      
			if (marketPlaceInfo.newCardID > 0)
			{
        newCardLockIcon.SetActive(false);
        // Shown again after a locked state hid them.
        newCard.cardImage.gameObject.SetActive(true);
        newCard.buyButton.gameObject.SetActive(true);
        newCardDiamondIcon.SetActive(true);
        newCard.costText.gameObject.SetActive(true);
        newCard.newIcon.SetActive(true);
				TechInfo newCardInfo = Singleton<TechModel>.instance.GetTechInfo(marketPlaceInfo.newCardID);
				newCard.costText.text = marketPlaceInfo.newCardCost.ToString();
				newCard.cardImage.sprite = Singleton<TechModel>.instance.techCardIcons[marketPlaceInfo.newCardID];
				if (newCardInfo == null || newCardInfo.level > 0)
				{
					newCard.newIcon.SetActive(false);
				}
        newCardDescritpion.text = LocalizationModel.GetLocalizedString("NEW_CARD_NOW");
			}
			else
			{
        
        // Locked state: the card art, buy button, diamond icon, cost and badge are all hidden
        // behind the lock icon.
        newCardLockIcon.SetActive(true);
        newCard.cardImage.gameObject.SetActive(false);
        newCard.buyButton.gameObject.SetActive(false);
        newCardDiamondIcon.SetActive(false);
        newCard.costText.gameObject.SetActive(false);
        newCard.newIcon.SetActive(false);
				newCardDescritpion.text = LocalizationModel.GetLocalizedString("NEW_CARD_LATER");
			}
			
			CancelInvoke("UpdateNewReleaseTimer");
			// The timer fires immediately and then every 0.33 s.
			InvokeRepeating("UpdateNewReleaseTimer", 0, .33f);
		}
		
		CancelInvoke("UpdateDailyDealTimer");
		InvokeRepeating("UpdateDailyDealTimer", 0, .33f);
	}
}
