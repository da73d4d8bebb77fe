/*
 * Shows a clan's daily fundraising challenge: a progress bar and totals, reward multipliers, a
 * ranked contributor list, and a play button that costs diamonds during a cooldown and is free
 * once it has passed. Initialize reads the clan model and builds the list and texts, then
 * ChallengeStatusCheck picks the completed or in-progress layout and starts one of two
 * once-per-second countdowns driven by InvokeRepeating. A play instantiates a separate game panel,
 * and its result comes back through ReturnToPanel, which submits the contribution, refetches
 * totals and calls Initialize again. The countdowns also refetch and re-run Initialize when they
 * reach zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections.Generic;

public class ClanFundraisingPanelScript : PanelScript 
{
	public Text bannerTitleText;
	public GameObject fundraisingGamePrefab;
	public Button helpButton;

	[Header("Top Section")]
	public Text topTitleText;
	public Text descText;
	public Text progressText;
	public Text challengeRemainingTimer;
	public RectTransform outterBar;
	public RectTransform innerBar;

	[Header("Reward Section")]
	public Text rewardTitleText;
	public Text currentGroupBonusText;
	public Text nextGroupBonusText;
	public GameObject rewardArrow;
	public GameObject rewardMoney;

	[Header("Scroll List Section")]
	public Text scrollTitleText;
	public GameObject clanListItemPrefab;
	public RectTransform panelClanScrollRect;

	[Header("Mine Section")]
	public Button mineButton;
	public Image freePlayImage;
	public Image diamondPlayImage;
	public Image congratsImage;
	public Text diamondCountText;
	public Text nextMineTimeText;
	public Text perTapFree;
	public Text perTapDiamond;

	/// <summary>
	/// Time of the player's last free contribution, copied from GameModel in ChallengeStatusCheck;
	/// the cooldown in StartNextMinableTimer and MineButtonClicked is measured from it.
	/// </summary>
	private DateTime lastTime;
	/// <summary>
	/// Target of StartNextChallengeTimer, set only when the challenge is shown as completed.
	/// </summary>
	private DateTime nextChallengeTime;
	private ClanForumPanelScript basePanel;
	/// <summary>
	/// Set when the challenge countdown first triggers a refetch and never cleared here, so only
	/// the first arrival at zero refetches.
	/// </summary>
	private bool hasCompletedLastTime = false;

	public void Start()
	{
		// Without the first-day permission the button gets no listener and is disabled, so no play
		// can start from it.
		if (Singleton<ClanModel>.instance.player.canPlayOnFirstDay)
		{
			mineButton.onClick.AddListener(MineButtonClicked);
		}
		else
		{
			mineButton.interactable = false;
		}

		helpButton.onClick.AddListener(HelpButtonClicked);

		if(Singleton<ClanModel>.instance.clan == null)
		{
			Debug.LogError("You are not in a Clan");
			OnDestroy();
		}
	}

	/// <summary>
	/// Runs on open, after each contribution and when a countdown expires; basePanel is kept from
	/// the first call because the later calls pass null.
	/// </summary>
	public void Initialize(ClanForumPanelScript iBasePanel = null)
	{
		int clanContribution = Singleton<ClanModel>.instance.clan.fundraisingTotalContributions;
		int clanFundRaisingRequirement = Singleton<ClanModel>.instance.clan.fundraisingRequiredAmount;

		// Refreshes the time-left-today label every 0.8 s; ChallengeStatusCheck cancels it when
		// the challenge is completed.
		InvokeRepeating("ChallengeRemainderTimer", 0, 0.8f);
		if(iBasePanel != null)
		{
			basePanel = iBasePanel;
		}
		PopulateContributorsList();
		// Must run before ChallengeStatusCheck, which overwrites the title when the challenge is
		// completed.
		InitTextStrings();

		bool isCompleted = clanContribution >= clanFundRaisingRequirement;
		ChallengeStatusCheck(isCompleted);
		// Clamps the shown total so the text and the bar stop at full: 1200 of 1000 shows 1000 /
		// 1000.
		if (isCompleted)
		{
			clanContribution = clanFundRaisingRequirement;
		}
		if(progressText)
		{
			progressText.text = TeltaRel.ShowDoubleInShortString(clanContribution) + " / " + TeltaRel.ShowDoubleInShortString(clanFundRaisingRequirement);
		}
		innerBar.transform.localScale = Vector3.one;
		// Resets the bar, then tweens its x scale to the completed fraction times 680 over 0.5 s
		// while y stays 1; for 250 of 1000 the target is (170, 1, 0).
		LeanTween.scale(innerBar.gameObject, Vector3.right * (float)clanContribution/(float)clanFundRaisingRequirement * 680f + Vector3.up, 0.5f);

		if(basePanel != null)
		{
			basePanel.UpdatePanel(true);
		}
		GetComponent<RectTransform>().sizeDelta = new Vector2(1000, 1700);
	}

	private void PopulateContributorsList()
	{
		ResetScrollList();
		Dictionary<string, ClanMember> customPlayerDict = Singleton<ClanModel>.instance.clan.ClanMembers;
		List<KeyValuePair<string, ClanMember>> fundraisingContributors = Singleton<ClanModel>.instance.clan.ClanMembers.ToList();
		// Orders members by contribution, largest first.
		fundraisingContributors.Sort((pair1,pair2) => pair2.Value.fundraisingContribution.CompareTo(pair1.Value.fundraisingContribution));

		int index = 0;
		for (int i = 0; i < fundraisingContributors.Count; i++)
		{
			KeyValuePair<string, ClanMember> memberPair = fundraisingContributors[i];
			// The rank counts every member, including skipped ones with an empty playerID, so the
			// shown ranks can skip a number, e.g. 1 then 3.
			index++;

			if (memberPair.Value.playerID != String.Empty)
			{
				ClanFundraisingListItem listItem = AddFundraisingListItem();
				listItem.InitializeListItem(index, memberPair.Value.playerName, memberPair.Value.fundraisingContribution);

				if (memberPair.Value.max_prestiged)
				{
					listItem.nameText.gameObject.AddComponent<RainbowText>();
				}
			}
		}
	}

	private void InitTextStrings()
	{
		topTitleText.text = LocalizationModel.GetLocalizedString("TODAYS_CHALLENGE") + " " + Singleton<ClanModel>.instance.clan.fundraisingLevel;
		bannerTitleText.text = LocalizationModel.GetLocalizedString("FUNDRAISING_CHALLENGE");
		descText.text = LocalizationModel.GetLocalizedString("CLAN_FUNDRAISING_DEC_" + Singleton<ClanModel>.instance.clan.fundraisingLevel).Replace("{0}", TeltaRel.ShowDoubleInShortString(Singleton<ClanModel>.instance.clan.fundraisingRequiredAmount)) ;
		rewardTitleText.text = LocalizationModel.GetLocalizedString("REWARD");
		// Multipliers are shown as 1 plus the bonus rounded to two places, so a bonus of 0.256
		// reads x1.26.
		currentGroupBonusText.text = LocalizationModel.GetLocalizedString("ALL_PROFITS") + " x" + (1 + Math.Round((double)Singleton<ClanModel>.instance.clanBonus, 2));
		nextGroupBonusText.text = "x" + (1 + Math.Round((double)Singleton<ClanModel>.instance.clan.fundraisingNextBonus, 2));
		scrollTitleText.text = LocalizationModel.GetLocalizedString("TOP_CONTRIBUTORS");
	}

	private void ChallengeStatusCheck(bool isCompeleted)
	{
		// Cancels both countdowns first so repeated Initialize calls do not stack these two
		// timers.
		CancelInvoke("StartNextMinableTimer");
		CancelInvoke("StartNextChallengeTimer");

		if(isCompeleted)
		{
			// The next challenge starts at the UTC midnight after the completion was seen.
			nextChallengeTime = (GHTime.currentTimeUTC.Date).AddDays(1);
			InvokeRepeating("StartNextChallengeTimer", 0, 1);

			mineButton.targetGraphic = congratsImage;

			diamondPlayImage.gameObject.SetActive(false);
			freePlayImage.gameObject.SetActive(false);
			congratsImage.gameObject.SetActive(true);

			rewardArrow.SetActive(false);
			rewardMoney.SetActive(false);
			nextGroupBonusText.gameObject.SetActive(false);
			currentGroupBonusText.rectTransform.anchoredPosition = Vector3.right * 70;

			CancelInvoke("ChallengeRemainderTimer");
			challengeRemainingTimer.text = "Completed!";

			// Overrides the title set in InitTextStrings with the level minus one.
			topTitleText.text = LocalizationModel.GetLocalizedString("TODAYS_CHALLENGE") + " " + (Singleton<ClanModel>.instance.clan.fundraisingLevel - 1);
			return;
		}
		lastTime = Singleton<GameModel>.instance.lastTimeContributed;
		// Time left on the free-play cooldown is the interval minus the time since the last
		// contribution: with a 10-minute interval and a contribution 4 minutes ago it is 6
		// minutes, so the diamond layout shows.
		TimeSpan nextAllowedTime = ServerVarsModel.nextMinableInterval.Add(lastTime.Subtract(GHTime.currentTimeUTC));
		if (nextAllowedTime > TimeSpan.Zero)
		{
			ShowDiamondInfo(true);
		}
		else
		{
			ShowDiamondInfo(false);
		}
	}

	private void ShowDiamondInfo(bool hasPlayed)
	{
		// The diamond image becomes the button's target graphic only for players allowed to play
		// on the first day.
		if (hasPlayed && Singleton<ClanModel>.instance.player.canPlayOnFirstDay)
		{
			mineButton.targetGraphic = diamondPlayImage;
		}
		else
		{
			mineButton.targetGraphic = freePlayImage;
		}
		diamondPlayImage.gameObject.SetActive(hasPlayed);
		freePlayImage.gameObject.SetActive(!hasPlayed);
		congratsImage.gameObject.SetActive(false);


		if (hasPlayed)
		{
			if(diamondCountText)
			{
				diamondCountText.text = Singleton<ClanModel>.instance.player.fundraisingCost + string.Empty;
			}
			// Counts down to the next free play and refetches when it ends.
			InvokeRepeating("StartNextMinableTimer", 0, 1);
		}
		else
		{
			nextMineTimeText.text =  LocalizationModel.GetLocalizedString("CLAN_FUNDRAISING_FREE");
		}
		perTapFree.text = string.Format(LocalizationModel.GetLocalizedString("PER_TAP"), (int)Singleton<ClanModel>.instance.clan.Score);
		perTapDiamond.text = string.Format(LocalizationModel.GetLocalizedString("PER_TAP"), (int)Singleton<ClanModel>.instance.clan.Score);
	}

	private void ResetScrollList()
	{
		ClanFundraisingListItem[] items = panelClanScrollRect.GetComponentsInChildren<ClanFundraisingListItem>();
		foreach (ClanFundraisingListItem item in items)
		{
			Destroy(item.gameObject);
		}
	}

	/// <summary>
	/// Returns null when the prefab instance has no ClanFundraisingListItem; a found item is
	/// parented under the scroll content without keeping its world position.
	/// </summary>
	private ClanFundraisingListItem AddFundraisingListItem()
	{
		ClanFundraisingListItem item = null;

		GameObject go = (GameObject) Instantiate(clanListItemPrefab);

		if(go != null)
		{
			item = go.GetComponent<ClanFundraisingListItem>();

			if(item != null)
			{
				go.transform.SetParent(panelClanScrollRect,false);
			}
		}

		return item;
	}

	private void StartNextMinableTimer()
	{
		TimeSpan nextAllowedTime = ServerVarsModel.nextMinableInterval.Add(lastTime.Subtract(GHTime.currentTimeUTC));
		// At zero the timer stops itself before refetching, so only one request goes out; on
		// success Initialize rebuilds the panel in free-play mode.
		if (nextAllowedTime <= TimeSpan.Zero)
		{
			CancelInvoke("StartNextMinableTimer");
			Singleton<ClanController>.instance.GetFundraisingContributions((success) =>
				{
					if(success)
					{
						Initialize();
					}
					else
					{
						Singleton<PanelModel>.instance.CreateAlertPanel("INVESTMENT_GAME_SERVER_FAILED");
					}
				});
		}
		else
		{
			if(nextMineTimeText)
			{
				// Shows only minutes and seconds, so the hours of a cooldown lasting an hour or
				// more are not shown.
				nextMineTimeText.text = LocalizationModel.GetLocalizedString("NEXT_FREE_PLAY") + " <color='#02B328'>" + string.Format("{0:D2} : {1:D2}", nextAllowedTime.Minutes, nextAllowedTime.Seconds) + "</color>";
			}
		}
	}

	private void StartNextChallengeTimer()
	{
		DateTime localTime = nextChallengeTime;

		// A contribution time that was never set is seeded with the current time before the
		// countdown check.
		if(Singleton<GameModel>.instance.lastTimeContributed <= DateTime.MinValue)
		{
			Singleton<GameModel>.instance.lastTimeContributed = GHTime.currentTimeUTC;
		}
		
		TimeSpan nextAllowedTime = localTime.Subtract(GHTime.currentTimeUTC);
		if (nextAllowedTime <= TimeSpan.Zero && !hasCompletedLastTime)
		{
			hasCompletedLastTime = true;
			CancelInvoke("StartNextChallengeTimer");
			Singleton<ClanController>.instance.GetFundraisingContributions((success) =>
				{
					if(success)
					{
						Initialize();
					}
					else
					{
						Singleton<PanelModel>.instance.CreateAlertPanel("INVESTMENT_GAME_SERVER_FAILED");
					}
				});
		}
		else
		{
			if(nextMineTimeText)
			{
				nextMineTimeText.text = LocalizationModel.GetLocalizedString("CLAN_FUNDRAISING_NEXT_CHALLENGE") + " <color='#02B328'>" + string.Format("{0:D2} : {1:D2} : {2:D2}", nextAllowedTime.Hours, nextAllowedTime.Minutes, nextAllowedTime.Seconds) + "</color>";
			}
		}
	}

	private void ChallengeRemainderTimer()
	{
		// Time until the next UTC midnight; it is at most one day, so the Hours, Minutes and
		// Seconds fields cover it.
		TimeSpan nextAllowedTime = (GHTime.currentTimeUTC.Date).AddDays(1) - GHTime.currentTimeUTC;
		challengeRemainingTimer.text = LocalizationModel.GetLocalizedString("CLAN_FUNDRAISING_REMAINING_TIME") + " <color='#02B328'>" + string.Format("{0:D2} : {1:D2} : {2:D2}", nextAllowedTime.Hours, nextAllowedTime.Minutes, nextAllowedTime.Seconds) + "</color>";
	}

	private void MineButtonClicked()
	{
		AudioController.instance.PlaySound(SoundEnum.ButtonClick);

		TimeSpan nextAllowedTime = ServerVarsModel.nextMinableInterval.Add(lastTime.Subtract(GHTime.currentTimeUTC));	
		// Inside the cooldown a play costs diamonds after confirmation; after it, the play is
		// free.
		if (nextAllowedTime > TimeSpan.Zero)
		{			
			PayToPlay();
		}
		else
		{
			PlayFundraisingGame(false);
		}
	}

	private void PayToPlay()
	{
		string confirmString = LocalizationModel.GetLocalizedString("CONFIRM_MINE");
		Singleton<PanelModel>.instance.CreateConfirmationPanel((a)=>
			{
				int diamondCost = Singleton<ClanModel>.instance.player.fundraisingCost;
				// The game starts only if the diamonds were spent; a failed submission in
				// ReturnToPanel refunds them.
				if(Singleton<IAPModel>.instance.CheckEnoughDiamondThenSpend(diamondCost, DiamondTransactionType.Server, "Diamonds To Fundraise", true))
				{
					PlayFundraisingGame(true);
				}
			},null, null, confirmString, LocalizationModel.GetLocalizedString("MINE"));
	}
	
	private void PlayFundraisingGame(bool usedDiamonds)
	{
		// Loads the game from Resources and places it at the position of fundraisingGamePrefab,
		// which this file reads only for that position.
		GameObject fundraisingGame = (GameObject)Instantiate(Resources.Load("Prefabs/FundraisingGamePanelNonHud"), fundraisingGamePrefab.transform.position, Quaternion.identity);
		FundraisingGamePanelScript script = fundraisingGame.GetComponent<FundraisingGamePanelScript>();
		// Hands the game this panel along with whether diamonds were paid.
		script.InitGame(usedDiamonds, this);
		Singleton<GameModel>.instance.showFundRaisingNotification = true;
	}

	public void ReturnToPanel(int goldBarsCollected, bool usedDiamonds, bool wasCompletedBefore)
	{
		// Nothing is submitted when the game reports that the challenge was already completed.
		if (!wasCompletedBefore)
		{
			// Blocks the screen while the submission is pending; the returned id removes this
			// blocker in the callback.
			int blockerID = ScreenBlocker.Add(15f);
			Singleton<ClanController>.instance.ContributionToClanFundraising(goldBarsCollected, usedDiamonds, (success) => 
				{
					ScreenBlocker.Remove(blockerID);
					if(success)
					{
						// Only free plays restart the cooldown, so a diamond play leaves the next
						// free play on schedule.
						if(!usedDiamonds)
						{
							Singleton<GameModel>.instance.lastTimeContributed = GHTime.currentTimeUTC;
						}
						int id = ScreenBlocker.Add(15f);
						Singleton<ClanController>.instance.GetFundraisingContributions((success2) => 
							{
								ScreenBlocker.Remove(id);
								// Rebuilds the panel whether or not the refetch succeeded.
								Initialize();
							});
					}
					else
					{
						// On a failed submission the diamond cost is refunded if diamonds were used.
						if(usedDiamonds)
						{
							Singleton<IAPModel>.instance.RefundDiamondSpentServer(Singleton<ClanModel>.instance.player.fundraisingCost);
						}
						Singleton<PanelModel>.instance.CreateAlertPanel("Failed to submit mine session. Please try again later.");
					}
				});
		}
	}

	private void HelpButtonClicked()
	{
		AudioController.instance.PlaySound(SoundEnum.ButtonClick);
		Singleton<PanelModel>.instance.CreateFundraisingHelpPanel("HELP_TITLE", "FUNDRAISING_GAME_DESC");
	}

	override protected void OnDestroy()
	{
		base.OnDestroy();
	}
}
