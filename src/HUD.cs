using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD canvas of PlayScene: panels are sized against it, notifications stack in its list, the
/// menu bar switches its tabs, and its unlockable slots show the offered unlockables.
/// </summary>
public class HUD : Singleton<HUD>
{
	public Camera camera;
	public Transform notificationScrollList;
	public MenuBar menuBar;
	public Button dailyRewardsButton;
	public GameObject hudScreenBlocker;
	public GameObject investmentGameButton;
	public UnlockableListItem[] unlockableListItems;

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
