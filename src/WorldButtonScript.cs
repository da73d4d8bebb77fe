/*
 * Drives the world switch button, which slides the world switch panel in when clicked. On each
 * game load it hides the NEW marker, listens to slow money changes and shows the current world's
 * name and sprite. It then moves in or out depending on whether max networth exceeds
 * ServerVarsModel.showWorldButtonReq or world 2 is unlocked. Later money changes move it in once
 * the networth threshold is met and prestigeCount is positive.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class WorldButtonScript : MonoBehaviour {
    
    public WorldSwitchButtonsScript worldSwitchPanel;
    
    public UILocationInfo locationInfo;
    public Button button;
    public Text worldName;
    public Image worldSprite;
    
    public Sprite world1Sprite;
    public Sprite world2Sprite;
    public Sprite world3Sprite;
    
    public GameObject newIndicator;
    
    //Business logic
    void Awake() {
        // Attached in Awake and removed in OnDestroy, so loads and resets are heard for the
        // button's whole lifetime.
        Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
        Singleton<GameController>.instance.GameResetDelegate += GameResetHandler;
    }

	// Use this for initialization
	void Start () {
        button.onClick.AddListener(ButtonClickedHandler);
	}
    
    void OnDestroy() {
        Singleton<PlayerModel>.instance.SlowMoneyChangedDelegate -= MoneyUpdateHandler;
        Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
        Singleton<GameController>.instance.GameResetDelegate -= GameResetHandler;
    }
    
    void ButtonClickedHandler() {
        worldSwitchPanel.MovePanelIn();
    }
    
    void GameLoadedHandler(bool newGame, bool newWorld) {
        newIndicator.SetActive(false);

        // The money listener is added on each load and removed on reset or destroy.
        Singleton<PlayerModel>.instance.SlowMoneyChangedDelegate += MoneyUpdateHandler;
        
        worldName.text = GameModel.GetWorldName(Singleton<GameModel>.instance.currentWorld);
        
        // A world other than these three leaves the previous sprite in place.
        if (Singleton<GameModel>.instance.currentWorld == WorldID.World1)
            worldSprite.sprite = world1Sprite;
            
        else if (Singleton<GameModel>.instance.currentWorld == WorldID.World2)
            worldSprite.sprite = world2Sprite;
        
        else if (Singleton<GameModel>.instance.currentWorld == WorldID.World3)
            worldSprite.sprite = world3Sprite;
        
        if (Singleton<AchievementModel>.instance.statsMaxNetworth > ServerVarsModel.showWorldButtonReq || Singleton<CountryModel>.instance.world2Unlocked) {
            TeltaRel.MoveIn(gameObject, false);
            MoneyUpdateHandler(Singleton<PlayerModel>.instance.money);
        }
        
        else {            
            TeltaRel.MoveOut(gameObject, false);
        }
    }
    
    void MoneyUpdateHandler(double newAmount) {
        // locationInfo.isIn keeps the button from moving in again while it is already in.
        if (Singleton<AchievementModel>.instance.statsMaxNetworth >= ServerVarsModel.showWorldButtonReq && Singleton<CountryModel>.instance.prestigeCount > 0 && !locationInfo.isIn) {
            TeltaRel.MoveIn(gameObject, true);
        }
    }
    
    void GameResetHandler() {
        newIndicator.SetActive(false);
        Singleton<PlayerModel>.instance.SlowMoneyChangedDelegate -= MoneyUpdateHandler;
    }
    
    //Call to show the NEW indicator on the button when unlocked
    public void ShowNewIndicator() {
        newIndicator.SetActive(true);
    }
}
