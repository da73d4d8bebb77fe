/*
 * Shows a panel with money earned while away, if that amount exceeds two minutes of the current
 * total profit per second. When money is collected, the text is set and the panel slides in a
 * second later. Hide slides it out and is called by the close button or by a timed Invoke. A
 * static first-time flag, kept in the global save, holds the very first panel open until it is
 * closed by hand, then opens a tutorial. This first-time behaviour is skipped once the player has
 * prestiged.
 */
using UnityEngine;
using UnityEngine.UI;

public class InactiveMoneyDisplay : Singleton<InactiveMoneyDisplay>, ISavableGlobal {

	public Image icon;
	public Image iconBG;
	public Text label;
	public Text text;
	
	public Button closeButton;

	/// <summary>
	/// Shared by the static Show and Hide, and restored from the global save. It defaults to true
	/// when the key is absent.
	/// </summary>
	static bool isFirstTime = true;

	
	public SaveDict GetSaveDictGlobal() {
        SaveDict saveDict = new SaveDict();

        saveDict.Add("isFirstTime", isFirstTime);

        return saveDict;
    }

    public void LoadSaveDictGlobal(SaveDict saveDict){
        isFirstTime = saveDict.GetValueOrDefault("isFirstTime", true);
    }
	
	public static void Show(float duration) {
		TeltaRel.MoveIn(instance.gameObject);

		// The timed hide applies only after the first panel has been seen or the player has
		// prestiged; otherwise the panel stays until closed. CancelInvoke drops pending invokes,
		// such as an earlier DelayHide, so the new duration counts from now.
		if(!isFirstTime || Singleton<CountryModel>.instance.HasPrestigedAtLeastOnce()) {
			instance.CancelInvoke();
			instance.Invoke("DelayHide", duration);
		}
	}

	public static void Hide() {
		instance.CancelInvoke();
		TeltaRel.MoveOut(instance.gameObject, true);

		// Clearing the flag here means the tutorial opens at most once, and later Show calls use
		// the timed hide.
		if(isFirstTime && !Singleton<CountryModel>.instance.HasPrestigedAtLeastOnce()) {
			isFirstTime = false;
            Singleton<TutorialController>.instance.ShowInactiveProfitTutorialPanel();
		}
	}

	void Awake() {
		
		InstanceController.RegisterInstance(this);
		
		Singleton<BusinessModel>.instance.InactiveMoneyCollectedDelegate += InactiveMoneyCollectedHandler;
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate += LanguageChangedHandler;
		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;

        closeButton.onClick.AddListener(() =>{
	    	Hide();
	    });
	}
	
	void OnDestroy() {
		Singleton<BusinessModel>.instance.InactiveMoneyCollectedDelegate -= InactiveMoneyCollectedHandler;
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= LanguageChangedHandler;
		Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
	}
	
	void Start() {
		
		// Starts hidden through the same helper Hide uses, passing false where Hide passes true.
		TeltaRel.MoveOut(gameObject, false);



	}

	void Update(){
		iconBG.transform.Rotate(Vector3.back * 360f * Time.deltaTime);
	}
	
	void DelayHide() {
		Hide();
	}

	void InactiveMoneyCollectedHandler(double amount) {
		Singleton<BusinessModel>.instance.RunCurrentTotalBusinessPPSTimer();
		
		// Example: at 50 per second the limit is 6000, so a collection of 6000 or less shows
		// nothing.
		double limit = (Singleton<BusinessModel>.instance.currentTotalBusinessPPS * 120);
		if(amount > limit) {

			double maxAmount = amount;
			// The displayed amount is capped at the server maximum, but the limit test above uses
			// the uncapped amount.
			if(maxAmount > ServerVarsModel.maxMoney) {
				maxAmount = ServerVarsModel.maxMoney;
			}

			text.text = "$" + TeltaRel.ShowDoubleInShortString(maxAmount);

			// ShowSoon runs a second later and calls Show with a five-second duration.
			Invoke("ShowSoon", 1f);
		}
	}

	void ShowSoon(){
		Show(5f);
	}
	
	void GameLoadedHandler(bool isNewGame, bool isNewWorld) {
		RefreshUI();
	}
	
	void LanguageChangedHandler(Language newLanguage) {
		RefreshUI();
	}

	void RefreshUI() {
		label.text = LocalizationModel.GetLocalizedString("MONEY_GENERATED");
	}




}
