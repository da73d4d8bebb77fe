/*
 * Each click cycles the game's upgrade amount through 1, 10, 100 and max, stores the new value in
 * GameModel and shows it on the button label. After a game loads, the button shows whatever amount
 * GameModel holds.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeToggleButton : MonoBehaviour {

	public Button toggleButton;
	public Text toggleText;

	// Use this for initialization
	void Awake () {
		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
		toggleButton.onClick.AddListener(OnButtonClicked);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	private void GameLoadedHandler(bool iNewGame, bool iNewWorld)
	{
		SetUpgradeAmount(Singleton<GameModel>.instance.upgradeAmount);
	}
	
	private void OnButtonClicked()
	{
		SetUpgradeAmount(GetNextUpgradeAmount(Singleton<GameModel>.instance.upgradeAmount));
	}
	
	/// <summary>
	/// Max wraps back to 1, and any value outside the four cases also yields Upgrade1.
	/// </summary>
	private UpgradeAmount GetNextUpgradeAmount(UpgradeAmount iUpgradeAmount)
	{
		UpgradeAmount oUpgradeAmount = UpgradeAmount.Upgrade1;
		switch(iUpgradeAmount)
		{
		case UpgradeAmount.Upgrade1:
			oUpgradeAmount = UpgradeAmount.Upgrade10;
			break;
		case UpgradeAmount.Upgrade10:
			oUpgradeAmount = UpgradeAmount.Upgrade100;
			break;
		case UpgradeAmount.Upgrade100:
			oUpgradeAmount = UpgradeAmount.UpgradeMax;
			break;
		case UpgradeAmount.UpgradeMax:
			oUpgradeAmount = UpgradeAmount.Upgrade1;
			break;
		}
		
		return oUpgradeAmount;
	}
	
	private void SetUpgradeAmount(UpgradeAmount iUpgradeAmount)
	{
		// Any value other than the three fixed ones is labelled as max: the localized text
		// normally, and plain "xMAX" in test mode.
		if(iUpgradeAmount == UpgradeAmount.Upgrade1)
		{
			toggleText.text = "x1";
		}
		else if(iUpgradeAmount == UpgradeAmount.Upgrade10)
		{
			toggleText.text = "x10";
		}
		else if(iUpgradeAmount == UpgradeAmount.Upgrade100)
		{
			toggleText.text = "x100";
		}
		else
		{
			toggleText.text = LocalizationModel.GetLocalizedString("UpgradeMax");
			if(GameModel.isTestMode){
				toggleText.text = "xMAX";
			}
			
		}
		
		Singleton<GameModel>.instance.SetUpgradeAmount( iUpgradeAmount );
	}
}
