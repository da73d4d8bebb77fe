using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD canvas of PlayScene: it shows the player's money, panels are sized against it,
/// notifications stack in its list, the menu bar switches its tabs, its unlockable slots show the
/// offered unlockables, and its buttons open the screens that have no other opener.
/// </summary>
public class HUD : Singleton<HUD>
{
	public Camera camera;
	public Text moneyText;
	public Transform notificationScrollList;
	public MenuBar menuBar;
	public GameObject hudScreenBlocker;
	public UnlockableListItem[] unlockableListItems;

	public Button dailyRewardsButton;
	public GameObject investmentGameButton;
	public Button achievementsButton;
	public Button marketplaceButton;
	public Button countryButton;
	public Button supportButton;
	public Button helpButton;
	public Button rateGameButton;
	public Button privacyButton;

	void Awake()
	{
		Singleton<PlayerModel>.instance.SlowMoneyChangedDelegate += MoneyChangedHandler;
		dailyRewardsButton.onClick.AddListener(() => OpenPanel("DailyRewardPanel"));
		investmentGameButton.GetComponent<Button>().onClick.AddListener(Singleton<PanelModel>.instance.CreateInvestmentGamePanel);
		achievementsButton.onClick.AddListener(() => OpenPanel("AchievementPanel"));
		marketplaceButton.onClick.AddListener(() => OpenPanel("MarketplacePanel"));
		countryButton.onClick.AddListener(OpenCountryPanel);
		supportButton.onClick.AddListener(() => OpenPanel("SupportPanel"));
		helpButton.onClick.AddListener(() => OpenPanel("HelpPanel"));
		rateGameButton.onClick.AddListener(() => Singleton<PanelModel>.instance.CreatePanel<RateGamePanelScript>("RateGamePanel").InitRateGamePanel());
		privacyButton.onClick.AddListener(() => OpenPanel("PrivacyPanel"));
	}

	void OnDestroy()
	{
		Singleton<PlayerModel>.instance.SlowMoneyChangedDelegate -= MoneyChangedHandler;
	}

	void MoneyChangedHandler(double money)
	{
		moneyText.text = "$" + TeltaRel.ShowDoubleInShortString(money);
	}

	void OpenPanel(string prefabName)
	{
		Singleton<PanelModel>.instance.CreatePanel<PanelScript>(prefabName);
	}

	/// <summary>
	/// The country's standing comes from the server's country leaderboard.
	/// </summary>
	void OpenCountryPanel()
	{
		ServerAPI.CountryLeaderboard((ServerResponse response) => {
			if (!response.IsSuccess) {
				Singleton<PanelModel>.instance.CreateAlertPanel("INTERNET_REQUIRED");
				return;
			}
			Singleton<PanelModel>.instance.CreatePanel<CountryPanelScript>("CountryPanel").InitPanelData(response.GetData(), GHTime.currentTimeUTC);
		}, true);
	}

	public void RefreshAllUnlockables()
	{
		for (int i = 0; i < unlockableListItems.Length; i++) {
			unlockableListItems[i].Init(i);
		}
	}

	public void InvestmentGameButtonSetActive(bool active)
	{
		investmentGameButton.SetActive(active);
	}

	/// <summary>
	/// From the day after the last rumour was pulled, the investment game can be played again.
	/// </summary>
	public void InvestmentGameIsTheNextDay()
	{
		GameModel gameModel = Singleton<GameModel>.instance;
		if (GHTime.currentTimeUTC >= gameModel.investmentGameRumorLastPulled.AddDays(1).Date) {
			gameModel.investmentGamePlayed = false;
			InvestmentGameButtonSetActive(true);
		}
	}
}
