/*
 * Drives a 14-day daily reward cycle keyed on UTC dates. Start builds one slot per anchor and
 * selects the next day to collect, which is (days collected % 14) + 1; with 15 collected that is
 * day 2. Update counts down to the next UTC midnight and, once it passes, re-runs resetCollected
 * and ResetSlotData. Collect calls the server only for that day's slot while it is uncollected.
 * DailyRewardCallback stores the server's date and count, refreshes the header, collected flag and
 * slots, and spawns one opened chest per rewarded type.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class DailyRewardPanelScript : PanelScript
{
	public GameObject chestPrefab;
	List<DailyRewardSlot> slots = new List<DailyRewardSlot> ();
	/// <summary>
	/// Id returned by ScreenBlocker.Add in Collect, kept so that the callback can remove the same
	/// blocker.
	/// </summary>
	int screenBlockerId = 0;
	public Transform chestPosition;
	public GameObject dailyRewardSlotPrefab;
	public RectTransform[] DailyRewardSlots;
	public DailyRewardCursorScript cursor;

	public Image displayRewardImage;
	public Text displayDayText;
	public Text displayRewardText;
	public Button collectButton;
	/// <summary>
	/// True once today's UTC reward has been taken; it gates the collect button and picks which
	/// timer text is shown.
	/// </summary>
	bool collected = false;
	public Text timerText;
	protected DailyRewardSlot selectedSlot;
	public Text headerText;
	public Text collectButtonText;

	/// <summary>
	/// Start of the next UTC day; the countdown in timer is measured to it.
	/// </summary>
	DateTime tomorrow;
	TimeSpan timer;
	// Use this for initialization
	void Start ()
	{
		yesButtonDelegate += Collect;
		collectButtonText.text = LocalizationModel.GetLocalizedString ("DAILY_REWARD_COLLECT");
		this.description.text = LocalizationModel.GetLocalizedString ("DAILY_REWARD_DESC_2");
		tomorrow = GHTime.currentTimeUTC.AddDays (1).Date;
		timer = (tomorrow - GHTime.currentTimeUTC);
		resetCollected ();
		resetHeaderDayText ();
		for (int i = 0; i < DailyRewardSlots.Length; i++) {
			GameObject slotGO = Instantiate (dailyRewardSlotPrefab, DailyRewardSlots [i].position, Quaternion.identity) as GameObject;
			// Setting parent keeps the world position from Instantiate, and the scale is then
			// reset to one under the new parent.
			slotGO.transform.parent = DailyRewardSlots [i];
			slotGO.transform.localScale = Vector3.one;
			DailyRewardSlot dailyRewardSlot = slotGO.GetComponent<DailyRewardSlot> ();
			dailyRewardSlot.dayNumber = i + 1; 
			dailyRewardSlot.setDailyRewardsPanel (this);
			// Slot index i holds day i + 1, so matching index days % 14 selects the next day to
			// collect.
			if (i == (DailyRewardModel.instance.dailyRewardDayNumberLastCollected % 14)) {
				cursor.transform.position = slotGO.transform.position;
				setSelectedSlot (dailyRewardSlot);
			}
			slots.Add (dailyRewardSlot);
		}
	}

	/// <summary>
	/// Compares the last collection date with today in UTC. The same day hides the HUD button. The
	/// previous day leaves the streak and shows the button. An older date also zeroes the day
	/// count, so the cycle restarts at day 1. A future date only hides the button.
	/// </summary>
	public void resetCollected ()
	{
		if (DailyRewardModel.instance.dailyRewardDateLastCollected.Date == GHTime.currentTimeUTC.Date) {
			collected = true;
			HUD.instance.dailyRewardsButton.gameObject.SetActive (false);
		}else if(DailyRewardModel.instance.dailyRewardDateLastCollected.Date.AddDays(1)==GHTime.currentTimeUTC.Date){
			collected = false;
			HUD.instance.dailyRewardsButton.gameObject.SetActive (true);
		}else if(DailyRewardModel.instance.dailyRewardDateLastCollected.Date.AddDays(1)<GHTime.currentTimeUTC.Date){
			collected = false;
			HUD.instance.dailyRewardsButton.gameObject.SetActive (true);
			DailyRewardModel.instance.dailyRewardDayNumberLastCollected = 0;
			resetHeaderDayText ();
		}else if(DailyRewardModel.instance.dailyRewardDateLastCollected.Date > GHTime.currentTimeUTC.Date){
			HUD.instance.dailyRewardsButton.gameObject.SetActive (false);
		}else{
			DestroyPanel();
		}
	}

	public void ResetSlotData(){
		foreach (DailyRewardSlot dailyRewardSlot in slots) {
			dailyRewardSlot.SetPanelStatus ();
			// Called after the day count changes, so the cursor moves to the new next day.
			if (dailyRewardSlot.dayNumber == (DailyRewardModel.instance.dailyRewardDayNumberLastCollected % 14)+1) {
				cursor.transform.position = dailyRewardSlot.transform.position;
				setSelectedSlot (dailyRewardSlot);
			}
		}
	}

	public void resetHeaderDayText ()
	{
		// Shows the day to collect next, with days % 14 + 1 substituted for the {0} placeholder.
		headerText.text = LocalizationModel.GetLocalizedString ("DAILY_REWARDS_PANEL_HEADER_DAY").Replace ("{0}", ((DailyRewardModel.instance.dailyRewardDayNumberLastCollected % 14) + 1).ToString ());
	}
	
	// Update is called once per frame
	void Update ()
	{
		timer = (tomorrow - GHTime.currentTimeUTC);
		// A negative span means UTC midnight has passed, so the target moves to the following
		// midnight before state is refreshed.
		if (timer.Ticks < 0) {
			tomorrow = GHTime.currentTimeUTC.AddDays (1).Date;
			resetCollected ();
			ResetSlotData ();
			// Only a day missed breaks the streak; a reward collected yesterday leaves it intact.
			if (DailyRewardModel.instance.dailyRewardDateLastCollected.Date.AddDays (1) < GHTime.currentTimeUTC.Date) {
				PanelModel.instance.CreateAlertPanel (LocalizationModel.GetLocalizedString ("DAILY_REWARD_EXPIRED"), LocalizationModel.GetLocalizedString ("DAILY_REWARD_EXPIRED_TITLE"));
			}
		}
		if (collected) {
			// The span is always under a day, so Hours, Minutes and Seconds suffice; 5h 3m 9s
			// shows as 05:03:09.
			timerText.text = LocalizationModel.GetLocalizedString ("DAILY_REWARD_NEXT_REWARD").Replace ("{0}", string.Format ("{0:D2}:{1:D2}:{2:D2}", timer.Hours, timer.Minutes, timer.Seconds));
		} else {
			timerText.text = LocalizationModel.GetLocalizedString ("DAILY_REWARD_COLLECT_WITHIN").Replace ("{0}", string.Format ("{0:D2}:{1:D2}:{2:D2}", timer.Hours, timer.Minutes, timer.Seconds));
		}
	}

	// Called when yes is clicked / popup's "Collect" click
	public void Collect (PanelScript iScript)
	{
		// Any other slot, or a day that is already collected, just moves the selection back to the
		// day that is due.
		if (selectedSlot.dayNumber == (DailyRewardModel.instance.dailyRewardDayNumberLastCollected % 14) + 1 && !collected) {
			screenBlockerId = ScreenBlocker.Add (0, true);
			ServerAPI.CollectDailyReward (DailyRewardCallback);
		} else {
			foreach (DailyRewardSlot slot in slots) {
				if (slot.dayNumber == (DailyRewardModel.instance.dailyRewardDayNumberLastCollected % 14) + 1) {
					setSelectedSlot (slot);
				}
			}
		}
	}

	// 其他Slot被点击
	public void setSelectedSlot (DailyRewardSlot slot)
	{
		// Also refreshes the reward preview and the collect button for this slot.
		selectedSlot = slot;
		SetDisplayRewardInfo (slot);
		cursor.ChangePos (slot.gameObject.transform.position);
	}

	void DailyRewardCallback (ServerResponse result)
	{
		// The blocker is removed before the result is checked, so the screen is unblocked on
		// failure too.
		ScreenBlocker.Remove (screenBlockerId);
		if (result.IsSuccess) {
			// The server's date and count replace the local ones first, because the three refresh
			// calls below read them.
			DailyRewardModel.instance.dailyRewardDateLastCollected = result.GetDateTime ("last_collected");
			DailyRewardModel.instance.dailyRewardDayNumberLastCollected = result.GetInt ("num_days");
			resetHeaderDayText ();
			resetCollected ();
			ResetSlotData ();

			if (result.GetBool ("did_collect")) {
				if (result.GetData ().ContainsKey ("reward")) {
					ServerResponse rewardData = result.GetServerResponse ("reward");
					// Spawn Prizes

					if (rewardData.GetData ().ContainsKey ("tech_card_rewards")) {
						List<int> techCards = rewardData.GetIntList ("tech_card_rewards");
						if (techCards.Count > 0) {
							// Whether the card reward is gold or normal is decided only by the
							// first card in the list.
							TechInfo techInfo = TechModel.instance.GetTechInfo (techCards [0]);
							if (techInfo.isGolden) {
								SpawnPrize (PrizeType.GOLD_CARD, 0, techCards);
							} else {
								SpawnPrize (PrizeType.NORMAL_CARD, 0, techCards);
							}
						}
					}

					if (rewardData.GetData ().ContainsKey ("diamonds_reward")) {
						int diamondsReward = rewardData.GetInt ("diamonds_reward");
						if (diamondsReward > 0) {
							SpawnPrize (PrizeType.DIAMOND, diamondsReward);
						}
					}

					if (rewardData.GetData ().ContainsKey ("make_it_rain_reward")) {
						int makeItRainReward = rewardData.GetInt ("make_it_rain_reward");
						if (makeItRainReward > 0) {
							SpawnPrize (PrizeType.MONEY, makeItRainReward);
						}
					}

					if (rewardData.GetData ().ContainsKey ("profit_boost_reward")) {
						int profitBoostReward = rewardData.GetInt ("profit_boost_reward");
						if (profitBoostReward > 0) {
							SpawnPrize (PrizeType.DOUBLE_PROFIT, profitBoostReward);						
						}			
					}
				}
			} else {
				NotificationModel.instance.ShowNotification (LocalizationModel.GetLocalizedString ("DAILY_REWARD_ALREADY_COLLECTED"));
			}
		} else {
			// Of the failed responses, only the "Unknown" error code shows a notification; other
			// errors give no message.
			if (result.ErrorCode == "Unknown") {
				NotificationModel.instance.ShowNotification (LocalizationModel.GetLocalizedString ("INTERNET_REQUIRED"));
			}
		}
	}

	void SetDisplayRewardInfo (DailyRewardSlot slot)
	{
		displayDayText.text = LocalizationModel.GetLocalizedString ("DAILY_REWARD_DAY").Replace ("{0}", slot.dayNumber.ToString ());

		// The button is interactable only for the slot due next and only while today is
		// uncollected.
		if (slot.dayNumber == (DailyRewardModel.instance.dailyRewardDayNumberLastCollected % 14) + 1 && !collected) {
			collectButton.interactable = true;
		} else {
			collectButton.interactable = false;
		}

		// Prize types with no case keep the previous image and text.
		switch (slot.info.type) {
		case PrizeType.DIAMOND:
			displayRewardImage.sprite = slot.diamondSprite;
			displayRewardText.text = LocalizationModel.GetLocalizedString ("DIAMOND_AMOUNT").Replace ("[XXX]", slot.info.amount.ToString ());
			displayRewardImage.transform.GetComponent<RectTransform> ().sizeDelta = new Vector2 (170f, 170f);
			break;
		case PrizeType.DOUBLE_PROFIT:
			displayRewardImage.sprite = slot.doubleProfitSprite;
			displayRewardText.text = LocalizationModel.GetLocalizedString ("SKILL_NAME_DoubleProfitDiamond");
			displayRewardImage.transform.GetComponent<RectTransform> ().sizeDelta = new Vector2 (170f, 170f);
			break;
		case PrizeType.GOLD_CARD:
			displayRewardImage.sprite = slot.goldTechCardSprite;
			displayRewardText.text = slot.info.amount.ToString () + "x " + LocalizationModel.GetLocalizedString ("GOLD_TECH");
			displayRewardImage.transform.GetComponent<RectTransform> ().sizeDelta = new Vector2 (220f, 300f);
			break;
		case PrizeType.NORMAL_CARD:
			displayRewardImage.sprite = slot.normalTechCardSprite;
			displayRewardText.text = slot.info.amount.ToString () + "x " + LocalizationModel.GetLocalizedString ("NORMAL_TECH");
			displayRewardImage.transform.GetComponent<RectTransform> ().sizeDelta = new Vector2 (170f, 250f);
			break;
		case PrizeType.MONEY:
			displayRewardImage.transform.GetComponent<RectTransform> ().sizeDelta = new Vector2 (170f, 170f);
			displayRewardImage.sprite = slot.makeItRainSprite;
			displayRewardText.text = LocalizationModel.GetLocalizedString ("SKILL_NAME_MakeItRain");
			break;
		}
	}

	/// <summary>
	/// Each call makes a separate chest under chestPosition and opens it at once, so the reward is
	/// granted as soon as it spawns.
	/// </summary>
	void SpawnPrize (PrizeType pType, int amount, List<int> techCards = null)
	{
		DailyRewardChest chest = Instantiate (chestPrefab).GetComponent<DailyRewardChest> ();
		chest.gameObject.transform.parent = chestPosition;
		chest.gameObject.transform.localPosition = Vector3.zero;
		chest.SetChestPrize (pType, amount, techCards);
		chest.OpenChest ();
	}
}
