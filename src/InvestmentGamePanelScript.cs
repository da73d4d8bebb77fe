/*
 * Runs a once-a-day pick-a-business game. Start sums the stake, wires the buttons and asks the
 * server for the day's rumour. The panel content stays hidden until that reply arrives. Choosing a
 * business swings the arm and shows the building. Investing spends the stake, and CheckAnswer
 * plays the server's result through the slice, arm and head animations. The filled prizesWon list
 * then goes to a reward panel on the next invest press. isPlaying, selectedButtonIndex and
 * gameFinished are the shared state that gates each button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// One reward line handed to the reward screen; card prizes carry an amount of 0.
/// </summary>
public struct Prize {
	public PrizeType prizeType;
	public int amount;

	public Prize(PrizeType prizeType, int amount) {
		this.prizeType = prizeType;
		this.amount = amount;
	}
}

public class InvestmentGamePanelScript : PanelScript {

	[Header("Buttons")] public UnityEngine.UI.Button[] investmentButtons;
	public UnityEngine.UI.Button questionMarkButton;
	public UnityEngine.UI.Button investButton;

	[Header("Text")] public Text headerText;
	public Text investButtonText;
	public Text rumorHeaderText;
	public Text rumorContentText;
	public Text investmentCostText;
	public Text resultText;
	public Text preSelectText;

	[Header("Images")] public Sprite[] businessImages;
	public Sprite[] businessBuildingIcons;
	public Image businessBuildingIcon;
	public GameObject[] armGOs;
	public Sprite[] headImages;
	public GameObject armGO;
	public Image headImage;
	public Image[] sliceImages;
	public Image victorySlice;
	public Image cashPile;

	[Header("Variables")] public GameObject investmentRewardPanel;
	public GameObject panelContainer;
	double investmentGameCost;
	bool isPlaying;
	bool gameFinished;
	/// <summary>
	/// -1 means no business chosen yet; InvestButtonPressed refuses to start and the arm logic
	/// treats the first pick specially.
	/// </summary>
	int selectedButtonIndex = -1;
	/// <summary>
	/// Filled only by ProcessWinnings or ProcessLosses, so it is non-empty after any played game.
	/// </summary>
	List<Prize> prizesWon = new List<Prize>();
	/// <summary>
	/// Number of growth steps in AnimateSlices; each step and the final reveal last
	/// answerTimeOutTime divided by this (3 / 2 = 1.5 s with defaults).
	/// </summary>
	float animateSliceTimes = 2;

	public float rumorTimeOutTime = 3.0f;
	public float answerTimeOutTime = 3.0f;

	void Start() {
		// Hidden until GetRumorFromServer succeeds.
		panelContainer.SetActive(false);
		Singleton<HUD>.instance.InvestmentGameIsTheNextDay();
		if (Singleton<GameModel>.instance.investmentGamePlayed) {
			Singleton<PanelModel>.instance.CreateAlertPanel(LocalizationModel.GetLocalizedString("INVESTMENT_GAME_PLAYED"), LocalizationModel.GetLocalizedString("NOTIFICATION"));
			return;
		} else {
			StartCoroutine("GetRumorFromServer");
		}

		for (int i = 0; i < sliceImages.Length; i++) {
			sliceImages[i].rectTransform.localScale = Vector3.zero;
		}

		// Business IDs 1 to 10; only owned ones (level above 0) add speed × server seconds ×
		// current profit, e.g. speed 2, 30 s, profit 5 adds 300.
		for(int i = 1; i <= 10; i++) {
			BusinessInfo businessInfo = Singleton<BusinessModel>.instance.GetBusinessInfo((BusinessID)i);
			if(businessInfo.level > 0) {
				investmentGameCost += (businessInfo.currentSpeed * ServerVarsModel.investmentGameCostInSeonds) * businessInfo.GetCurrentProfit();
			}
		}

		// Runs before the money check so the not-enough text below is not overwritten by the
		// deselected text.
		UpdateLanguage(LocalizationModel.currentLanguage);

		// The stake is never below 10, even with no owned business.
		if (investmentGameCost < 10) {
			investmentGameCost = 10;
		}

		investmentCostText.text = "$" + TeltaRel.ShowDoubleInShortString(investmentGameCost);

		if (Singleton<PlayerModel>.instance.money < investmentGameCost) {
			description.text = LocalizationModel.GetLocalizedString("INVESTMENT_GAME_NOT_ENOUGH_DOUGH");
			investButton.interactable = false;
		}

		questionMarkButton.onClick.AddListener(QuestionMarkButtonPressed);

		for (int i = 0; i < investmentButtons.Length; i++) {
			Button investmentButton= investmentButtons[i];
			// The local copy gives each lambda its own button rather than the shared loop
			// variable.
			investmentButton.onClick.AddListener(() => { InvestmentButtonPressed(investmentButton); });
			// Endless pulse until a selection calls StopAllCoroutines.
			StartCoroutine(AnimateIconPulsation(investmentButton));
		}

		investButton.onClick.AddListener(InvestButtonPressed);

		resultText.gameObject.SetActive(false);
		investButton.gameObject.SetActive(false);
		description.gameObject.SetActive(false);

	}

	/// <summary>
	/// Shows a screen blocker for up to rumorTimeOutTime. On success it stores the rumour ID,
	/// early-set flag and pull time, sets icons and text, reveals the panel and saves. The blocker
	/// is removed on every callback path.
	/// </summary>
	IEnumerator GetRumorFromServer() {
		int screenBlockedID = ScreenBlocker.Add(rumorTimeOutTime);

		ServerAPI.GetInvestmentGameRumor((ServerResponse response) => {
			if(response != null) {
				if(response.IsSuccess) {
					Singleton<GameModel>.instance.investmentGameRumorDailyID = response.GetInt("rumour");
					Singleton<GameModel>.instance.investmentGameIsEarlySet = response.GetBool("early_buildings", false);
					Singleton<GameModel>.instance.investmentGameRumorLastPulled = GHTime.currentTimeUTC;
					SetBusinessIconImages(Singleton<GameModel>.instance.investmentGameIsEarlySet);
					SetRumorText();

					panelContainer.SetActive(true);
					Singleton<SaveModel>.instance.Save(true);
				} else {
					Singleton<PanelModel>.instance.CreateAlertPanel("INVESTMENT_GAME_SERVER_FAILED");
				}
			} else {
				Singleton<PanelModel>.instance.CreateAlertPanel("INVESTMENT_GAME_SERVER_FAILED");
			}

			ScreenBlocker.Remove(screenBlockedID);
		});

		return null;
	}

	/// <summary>
	/// Five-button layout: the early set uses sprites 0 to 4, the other set sprites 5 to 9.
	/// </summary>
	void SetBusinessIconImages(bool earlyBuildings) {
		if (earlyBuildings) {
			for (int a = 0; a < investmentButtons.Length; a++) {
				investmentButtons[a].image.sprite = businessImages[a];
			}
		} else {
			for (int a = 0; a < investmentButtons.Length; a++) {
				investmentButtons[a].image.sprite = businessImages[a + 5];
			}
		}
	}

	void SetRumorText() {
		// Key is built from the stored ID, e.g. 4 gives "RUMOR4".
		rumorContentText.text = LocalizationModel.GetLocalizedString("RUMOR" + Singleton<GameModel>.instance.investmentGameRumorDailyID);
	}

	public override void UpdateLanguage(Language language) {
		// Resets description to the deselected prompt, so calling this after a selection replaces
		// the chosen-business text.
		description.text = LocalizationModel.GetLocalizedString("INVESTMENT_GAME_DESELECTED");
		title.text = LocalizationModel.GetLocalizedString("INVESTMENT_GAME_TITLE");
		headerText.text = LocalizationModel.GetLocalizedString("INVESTMENT_GAME_HEADER");
		preSelectText.text = LocalizationModel.GetLocalizedString("INVESTMENT_GAME_DESELECTED");
	}

	/// <summary>
	/// Ignored once a game has started. Each call restarts the icon pulses and reveals the invest
	/// button on the first pick. It rotates the arm, shows the building and moves the cash pile
	/// onto the chosen button.
	/// </summary>
	void InvestmentButtonPressed(Button button) {
		if (isPlaying) {
			return;
		}

		// Stops the idle pulsation loops started in Start along with any other coroutine on this
		// panel.
		StopAllCoroutines();

		for (int i = 0; i < investmentButtons.Length; i++) {
			investmentButtons[i].transform.localScale = Vector3.one;
			StartCoroutine(QuickPulseIcon(investmentButtons[i], 0.1f, 1, 0.5f));
		}

		if (!investButton.gameObject.activeInHierarchy) {
			investButton.gameObject.SetActive(true);
			StartCoroutine(QuickPulseIcon(investButton, 0.25f));
		}

		description.gameObject.SetActive(true);
		preSelectText.gameObject.SetActive(false);

		int previousBtnIndex = selectedButtonIndex;

		bool resetRotation = false;
		// On the first pick the arm is set to 352 degrees and previous is treated as 4, so the
		// rotation always runs.
		if (previousBtnIndex < 0) {
			previousBtnIndex = 4;
			armGO.GetComponent<RectTransform>().rotation = Quaternion.Euler(Vector3.forward * 352);
			resetRotation = true;
		}
		// The index is the last character of the button's name, e.g. "Button3" gives 3; names must
		// end in one digit.
		selectedButtonIndex = int.Parse(button.name[button.name.Length - 1].ToString());
		if (previousBtnIndex != selectedButtonIndex || resetRotation) {
			Vector3 targetRot;
			// Buttons are 72 degrees apart. Moving to a lower index adds five steps, e.g. from 3
			// to 1 the target is (5 + 1) × -72 - 80 = -512 instead of -152.
			if (selectedButtonIndex - previousBtnIndex < 0 && previousBtnIndex != 4) {
				targetRot = (5 + selectedButtonIndex) * Vector3.forward * -72;
			} else {
				targetRot = selectedButtonIndex * Vector3.forward * -72;
			}
			targetRot += Vector3.forward * -80;
			LeanTween.rotate(armGO, targetRot, 0.5f);
		}


		// Offset 5 picks the second set of five businesses, matching SetBusinessIconImages.
		int offsetIndex = 5;
		if (Singleton<GameModel>.instance.investmentGameIsEarlySet) {
			offsetIndex = 0;
		}

		businessBuildingIcon.sprite = businessBuildingIcons[offsetIndex + selectedButtonIndex];
		// The key number is 1-based, e.g. later set, index 2 gives "BUSINESS_NAME_Business8".
		description.text = LocalizationModel.GetLocalizedString("INVESTMENT_GAME_SELECTED") + " " + LocalizationModel.GetLocalizedString("BUSINESS_NAME_Business" + (offsetIndex + selectedButtonIndex + 1));

		AudioController.instance.PlaySound(SoundEnum.ButtonClick);
		cashPile.rectTransform.position = button.transform.position;
	}

	/// <summary>
	/// Serves three phases. It starts a game when a business is chosen and the stake can be spent.
	/// After the game it opens the reward panel if prizes exist, otherwise it closes.
	/// </summary>
	void InvestButtonPressed() {
		if (selectedButtonIndex != -1 && !isPlaying && Singleton<PlayerModel>.instance.CheckEnoughMoneyThenSpend(investmentGameCost)) {


			armGO.SetActive(false);
			armGOs[0].SetActive(true);
			armGOs[0].transform.rotation = armGO.transform.rotation;

			cashPile.gameObject.SetActive(true);
			cashPile.rectTransform.localScale = Vector3.zero;
			LeanTween.scale(cashPile.rectTransform, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutCubic);

			// Set before CheckAnswer starts so selection, help and close are blocked from here on.
			isPlaying = true;
			StartCoroutine("CheckAnswer");
		} else if (prizesWon.Count > 0 && gameFinished) {
			GameObject instance = Instantiate(investmentRewardPanel.gameObject) as GameObject;
			instance.transform.parent = transform;
			instance.transform.localPosition = Vector3.zero;
			InvestmentGameRewardScreenScript script = instance.GetComponent<InvestmentGameRewardScreenScript>();
			script.SetParentPanel(this);
			script.SetPrizes(prizesWon);

		} else if (gameFinished) {
			DestroyPanel();
		}
	}

	/// <summary>
	/// Sends the pick as a server business ID, e.g. index 2 in the later set gives 8. Slices
	/// animate in parallel. The result is shown no sooner than answerTimeOutTime.
	/// </summary>
	IEnumerator CheckAnswer() {
		ServerResponse serverResponse = null;
		ServerAPI.PlayInvestmentGame(selectedButtonIndex + 1 + (Singleton<GameModel>.instance.investmentGameIsEarlySet ? 0 : 5), (ServerResponse response) => {
			serverResponse = response;
		});

		StartCoroutine("AnimateSlices");

		yield return new WaitForSeconds(answerTimeOutTime);
		// A slower reply is waited for, so a game the server played is not lost.
		while (serverResponse == null) {
			yield return null;
		}

		// Not played: the stake comes back and the panel closes.
		if (!serverResponse.IsSuccess) {
			Singleton<PanelModel>.instance.CreateAlertPanel("INVESTMENT_GAME_SERVER_FAILED");
			Singleton<PlayerModel>.instance.AddMoney(investmentGameCost);
			DestroyPanel();
			StopCoroutine("CheckAnswer");
			yield return null;
		}

		Singleton<GameModel>.instance.investmentGamePlayed = true;
		Singleton<HUD>.instance.InvestmentGameButtonSetActive(false);
		Singleton<SaveModel>.instance.Save(true);

		bool isCorrect = serverResponse.GetBool("did_win", false);
		bool didPlayed = serverResponse.GetBool("did_play", false);
		// Converts the server ID back to a button index, e.g. 8 - 1 - 5 = 2 in the later set.
		int victoryIndex = serverResponse.GetInt("winner");
		victoryIndex -= 1;
		if (!Singleton<GameModel>.instance.investmentGameIsEarlySet) {
			victoryIndex -= 5;
		}

		// did_play false means the server did not run the game; an alert is shown and the panel
		// closes instead.
		if (didPlayed) {
			for (int i = 0; i < sliceImages.Length; i++) {
				if (i != victoryIndex) {
					// Losing slices settle at random scales 0.75 to 0.95 while the winner grows to
					// full size.
					LeanTween.scale(sliceImages[i].rectTransform, Vector3.one * UnityEngine.Random.Range(0.75f, 0.95f), answerTimeOutTime / animateSliceTimes).setEase(LeanTweenType.easeInCubic);
				}
			}
			LeanTween.scale(sliceImages[victoryIndex].rectTransform, Vector3.one, answerTimeOutTime / animateSliceTimes).setEase(LeanTweenType.easeInCubic);

			yield return new WaitForSeconds(answerTimeOutTime / animateSliceTimes);

			sliceImages[victoryIndex].color = Color.white;
			victorySlice.rectTransform.parent.gameObject.SetActive(true);
			victorySlice.rectTransform.parent.rotation = sliceImages[victoryIndex].rectTransform.rotation;
			LeanTween.scale(victorySlice.rectTransform.parent.gameObject, Vector3.one * 1.5f, 0.5f);
			LeanTween.alpha(victorySlice.rectTransform, 0, 0.5f);

			resultText.gameObject.SetActive(true);

			investButtonText.gameObject.SetActive(false);
			investmentCostText.gameObject.SetActive(false);
			// From here InvestButtonPressed collects or closes instead of starting a game.
			gameFinished = true;

			if (isCorrect) {
				ProcessWinnings(serverResponse, victoryIndex);
			} else {
				ProcessLosses();
			}

		} else {
			Singleton<PanelModel>.instance.CreateAlertPanel(LocalizationModel.GetLocalizedString("INVESTMENT_GAME_SERVER_FAILED"), LocalizationModel.GetLocalizedString("NOTIFICATION"));
			DestroyPanel();
		}
	}

	/// <summary>
	/// Shows the win pose, sound and text and pulses the winning icon. It converts the server's
	/// rewards into prizes.
	/// </summary>
	void ProcessWinnings(ServerResponse serverResponse, int victoryIndex) {
		armGOs[2].SetActive(false);
		armGOs[4].SetActive(true);
		armGOs[4].transform.rotation = armGO.transform.rotation;

		resultText.text = LocalizationModel.GetLocalizedString("COLLECT") + "!";
		description.text = LocalizationModel.GetLocalizedString("INVESTMENT_GAME_WON");
		AudioController.instance.PlaySound(SoundEnum.InvestmentGameCheer);
		headImage.sprite = headImages[3];
		StartCoroutine(AnimateIconPulsation(investmentButtons[victoryIndex]));

		ServerResponse rewards = serverResponse.GetServerResponse("rewards");
		List<int> techCards = rewards.GetIntList("tech_card_rewards");
		
		if (techCards.Count > 0) {
			int techCardsCountNeededToPass = techCards.Count;
			int previousGoldenTechCardCount = Singleton<TechModel>.instance.goldenTechCardReceivedCount;

			Singleton<TechModel>.instance.GetNewTechCard(techCards);

			// If the golden card count rose, one of the received cards counts as gold, e.g. 3
			// cards become 1 gold and 2 normal prizes.
			if (previousGoldenTechCardCount < Singleton<TechModel>.instance.goldenTechCardReceivedCount) {
				prizesWon.Add(new Prize(PrizeType.GOLD_CARD, 0));
				techCardsCountNeededToPass--;
			}

			for (int i = 0; i < techCardsCountNeededToPass; i++) {
				prizesWon.Add(new Prize(PrizeType.NORMAL_CARD, 0));
			}
		}

		int diamondsReceived = rewards.GetInt("diamonds_reward");

		// Diamond, money and double-profit prizes are added even when their amount is 0.
		prizesWon.Add(new Prize(PrizeType.DIAMOND, diamondsReceived));

		
		int moneyReceived = rewards.GetInt("make_it_rain_reward");

		prizesWon.Add(new Prize(PrizeType.MONEY, moneyReceived));

		int doubleProfitReceived = rewards.GetInt("profit_boost_reward");

		prizesWon.Add(new Prize(PrizeType.DOUBLE_PROFIT, doubleProfitReceived));

	}

	/// <summary>
	/// Shows the loss pose and sound, shrinks the stake pile and adds a one-diamond prize, so a
	/// loss still leads to the reward panel.
	/// </summary>
	void ProcessLosses() {
		AudioController.instance.PlaySound(SoundEnum.InvestmentGameDissapointed);
		headImage.sprite = headImages[2];
		armGOs[2].SetActive(false);
		armGOs[3].SetActive(true);
		armGOs[3].transform.rotation = armGO.transform.rotation;
		LeanTween.scale(cashPile.rectTransform, Vector3.zero, 0.5f).setEase(LeanTweenType.easeOutCubic);
		resultText.text = LocalizationModel.GetLocalizedString("COLLECT") + "...";
		description.text = LocalizationModel.GetLocalizedString("INVESTMENT_GAME_LOST");
		prizesWon.Add(new Prize(PrizeType.DIAMOND, 1));
	}

	/// <summary>
	/// Closing is ignored once a game has started.
	/// </summary>
	protected override void SmallCloseButtonHandler() {
		if (!isPlaying) {
			base.SmallCloseButtonHandler();
		}
	}

	protected override void BigCloseButtonHandler() {
		if (!isPlaying) {
			base.BigCloseButtonHandler();
		}
	}

	void QuestionMarkButtonPressed() {
		if (!isPlaying) {
			Singleton<PanelModel>.instance.CreateInvestmentHelpPanel("INVESTMENT_GAME_TITLE", "INVESTMENT_GAME_HELP");
			AudioController.instance.PlaySound(SoundEnum.ButtonClick);
		}
	}

	/// <summary>
	/// Two growth steps by default. Step j scales each slice to (j / 2) × (0.35 + random -0.1 to
	/// 0.2), e.g. 0.125 to 0.275 after step 1. After each step the head and arm move one pose
	/// further (armGOs 0 to 1, then 1 to 2).
	/// </summary>
	IEnumerator AnimateSlices() {
		for (int j = 1; j <= animateSliceTimes; j++) {
			Vector3 growSlice = Vector3.one * (1f / animateSliceTimes * j);
			for (int i = 0; i < sliceImages.Length; i++) {
				LeanTween.scale(sliceImages[i].rectTransform, growSlice * 0.35f + growSlice * UnityEngine.Random.Range(-0.1f, 0.2f), answerTimeOutTime / animateSliceTimes).setEase(LeanTweenType.easeInOutCubic);
			}
			yield return new WaitForSeconds(answerTimeOutTime / animateSliceTimes);

			if (j == 1) {
				AudioController.instance.PlaySound(SoundEnum.InvestmentGameFirstGasp);
				headImage.sprite = headImages[0];
				armGOs[0].SetActive(false);
				armGOs[1].SetActive(true);
				armGOs[1].transform.rotation = armGO.transform.rotation;
			}
			if (j == 2) {
				AudioController.instance.PlaySound(SoundEnum.InvestmentGameSecondGasp);
				headImage.sprite = headImages[1];
				armGOs[1].SetActive(false);
				armGOs[2].SetActive(true);
				armGOs[2].transform.rotation = armGO.transform.rotation;
			}

		}
	}

	/// <summary>
	/// Loops 1 → 1.35 → 1 every second until stopped; duration is not read.
	/// </summary>
	IEnumerator AnimateIconPulsation(Button button, float duration = 0) {
		while (true) {
			LeanTween.scale(button.gameObject, Vector3.one * 1.35f, 0.5f).setEase(LeanTweenType.easeInOutQuad);
			yield return new WaitForSeconds(0.5f);
			LeanTween.scale(button.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeInOutQuad);
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// Waits waitTime, then scales to scale and back, each half taking duration / 2; a scale of 1
	/// leaves the size unchanged.
	/// </summary>
	IEnumerator QuickPulseIcon(Button button, float duration, float scale = 1.15f, float waitTime = 0) {
		yield return new WaitForSeconds(waitTime);
		LeanTween.scale(button.gameObject, Vector3.one * scale, duration / 2).setEase(LeanTweenType.easeInOutQuad);
		yield return new WaitForSeconds(duration / 2);
		LeanTween.scale(button.gameObject, Vector3.one, duration / 2).setEase(LeanTweenType.easeInOutQuad);
		yield return new WaitForSeconds(duration / 2);
	}


	public override void DestroyPanel() {
		base.DestroyPanel();
	}
}
