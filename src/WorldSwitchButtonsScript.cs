/*
 * Drives the world-selection panel. Three buttons switch the current world, request an expand to
 * unlock the next world, or show a timed error when a requirement is unmet. A game-loaded event
 * refreshes the lock sprites, the "new" badges and the current-world indicator, and subscribes the
 * money and expand-response handlers. A game-reset event unsubscribes those two handlers again,
 * and OnDestroy removes every subscription. A single Text element shows the errors, and its hide
 * timer restarts with each new message.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class WorldSwitchButtonsScript : MonoBehaviour 
{
    public Button world1Button;
    public Button world2Button;
    public Button world3Button;
    public Button hideButton;

    public Image world1Indicator;
    public Image world2Indicator;
    public Image world3Indicator;

    public Text world1Text;
    public Text world2Text;
    public Text world3Text;

    public Image lockSprite1;
    public Image lockSprite2;

    public GameObject newIndicator1;
    public GameObject newIndicator2;

    public Text errorMessage;

    public UILocationInfo locationInfo;
    public WorldButtonScript worldButtonScript;

    private float indicatorOffset = 300;
    private Color selectedWorldColor = new Color(0.459f, 0.463f, 0.463f);
    private Color unselectedWorldColor = new Color(0.24f, 0.24f, 0.24f);

	void Awake () 
    {
        // Game-level events are held for the object's whole lifetime and removed in OnDestroy. The
        // money and expand events are attached only while a game is loaded.
        Singleton<GameController>.instance.GameLoadedDelegate 	+= GameLoadedHandler;
		Singleton<GameController>.instance.GameResetDelegate 	+= GameResetHandler;

        // Link worldButtonScript
        if (GameModel.isTestMode && worldButtonScript == null){
            Singleton<PanelModel>.instance.CreateAlertPanel("Tell DANA TO FIX THIS LINK!!!");
        }
	}

    void Start()
    {
        world1Button.onClick.AddListener(World1ButtonHandler);
        world2Button.onClick.AddListener(World2ButtonHandler);
        world3Button.onClick.AddListener(World3ButtonHandler);
        hideButton.onClick.AddListener(HideButtonHandler);

        hideButton.gameObject.SetActive(false);

        newIndicator1.SetActive(false);
        newIndicator2.SetActive(false);

        errorMessage.gameObject.SetActive(false);

        // Runs the hide path once, so the panel starts moved out and any error text is cleared.
        HideButtonHandler();
    }

    /// <summary>
    /// Removes all four subscriptions. Removing a C# delegate handler that was never added, for
    /// example when no game loaded, has no effect.
    /// </summary>
    void OnDestroy ()
    {
        Singleton<PlayerModel>.instance.SlowMoneyChangedDelegate    -= MoneyUpdateHandler;
        Singleton<CountryModel>.instance.ExpandResponseDelegate     -= ExpandSuccessHandler;
        Singleton<GameController>.instance.GameLoadedDelegate 		-= GameLoadedHandler;
		Singleton<GameController>.instance.GameResetDelegate 		-= GameResetHandler;
    }

    /// <summary>
    /// Shows the panel and enables the hide button that reverses it.
    /// </summary>
    public void MovePanelIn()
    {
        TeltaRel.MoveIn(this.gameObject, true);
        hideButton.gameObject.SetActive(true);
    }

    private void HideButtonHandler()
    {
        TeltaRel.MoveOut(this.gameObject, true, true, null);
        hideButton.gameObject.SetActive(false);

        // Stopping by name affects only coroutines started with the string overload, which is how
        // ShowErrorMessage starts this one.
        StopCoroutine("HideErrorTextSoon");
        errorMessage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clicking the current world does nothing. Otherwise a ScreenBlocker entry is added before the
    /// switch animation starts.
    /// </summary>
    private void World1ButtonHandler()
    {
        if(Singleton<GameModel>.instance.currentWorld == WorldID.World1)
            return;

        ShowWorldSwitchingScreenBlock();

        Singleton<PlayerController>.instance.PlaySwitchWorldAnimation(WorldID.World1);
    }

    private void World2ButtonHandler()
    {
        if(Singleton<GameModel>.instance.currentWorld == WorldID.World2)
            return;

        // Shortfall example: with world1ExpandReq 1,000,000 and statsMaxNetworth 250,000, the
        // message is formatted with the short string for 750,000. Equal values pass this check.
        if(Singleton<AchievementModel>.instance.statsMaxNetworth < ServerVarsModel.world1ExpandReq)
        {
            ShowErrorMessage(string.Format(
                LocalizationModel.GetLocalizedString("WORLD_EXPAND_ERROR_HIGHER_NET_WORTH"), 
                (TeltaRel.ShowDoubleInShortString(ServerVarsModel.world1ExpandReq - Singleton<AchievementModel>.instance.statsMaxNetworth))
            ));
            return;
        }

        ShowWorldSwitchingScreenBlock();

        // The screen blocker is already added in both branches. An unlocked world is switched to
        // directly. Otherwise Expand is called with World1, and the result reaches
        // ExpandSuccessHandler through ExpandResponseDelegate.
        if(Singleton<CountryModel>.instance.world2Unlocked)
        {
            Singleton<PlayerController>.instance.PlaySwitchWorldAnimation(WorldID.World2);
        }
        else
        {
            Singleton<CountryModel>.instance.Expand(WorldID.World1);
        }
    }

    private void World3ButtonHandler()
    {
        if(Singleton<GameModel>.instance.currentWorld == WorldID.World3)
            return;

        // World 2 must be unlocked before the net-worth shortfall is checked. A player lacking
        // both therefore sees only the unlock message.
        if(Singleton<CountryModel>.instance.world2Unlocked == false)
        {
            ShowErrorMessage(LocalizationModel.GetLocalizedString("WORLD_EXPAND_ERROR_WORLD_2_UNLOCK"));
            return;
        }

        if(Singleton<AchievementModel>.instance.statsMaxNetworth < ServerVarsModel.world2ExpandReq)
        {
            ShowErrorMessage(string.Format(
                LocalizationModel.GetLocalizedString("WORLD_EXPAND_ERROR_HIGHER_NET_WORTH"), 
                (TeltaRel.ShowDoubleInShortString(ServerVarsModel.world2ExpandReq - Singleton<AchievementModel>.instance.statsMaxNetworth))
            ));
            return;
        }

        ShowWorldSwitchingScreenBlock();

        if(Singleton<CountryModel>.instance.world3Unlocked)
        {
            Singleton<PlayerController>.instance.PlaySwitchWorldAnimation(WorldID.World3);
        }
        else
        {
            Singleton<CountryModel>.instance.Expand(WorldID.World2);
        }
    }

    /// <summary>
    /// Only failures are reported here. A successful expand shows nothing from this script.
    /// </summary>
    private void ExpandSuccessHandler(bool success)
    {
        if(!success)
        {
            string message = LocalizationModel.GetLocalizedString("EXPAND_FAILED");
            ShowErrorMessage(message);
        }
    }

    private void ShowWorldSwitchingScreenBlock()
    {
        ScreenBlocker.Add(2f, false);
    }

    #region GAME EVENT HANDLERS
    /// <summary>
    /// Detaches the subscriptions made in GameLoadedHandler. A reset game stops updating locks and
    /// errors here until the next load.
    /// </summary>
    private void GameResetHandler()
    {
        Singleton<PlayerModel>.instance.SlowMoneyChangedDelegate    -= MoneyUpdateHandler;
        Singleton<CountryModel>.instance.ExpandResponseDelegate     -= ExpandSuccessHandler;
    }

    private void GameLoadedHandler(bool newGame, bool newWorld)
    {
        newIndicator1.SetActive(false);
        newIndicator2.SetActive(false);

        Singleton<PlayerModel>.instance.SlowMoneyChangedDelegate    += MoneyUpdateHandler;
        Singleton<CountryModel>.instance.ExpandResponseDelegate     += ExpandSuccessHandler;

        // The World 2 lock clears when that world is unlocked. It also clears when net worth
        // exceeds world1ExpandReq after at least one prestige, and in that case the "new" badge
        // marks the world as ready.
        if(Singleton<CountryModel>.instance.world2Unlocked || 
          (Singleton<AchievementModel>.instance.statsMaxNetworth > ServerVarsModel.world1ExpandReq &&
           Singleton<CountryModel>.instance.prestigeCount > 0))
        {
            lockSprite1.gameObject.SetActive(false);

            if(!Singleton<CountryModel>.instance.world2Unlocked)
                ShowNewIndicator(WorldID.World2);
        }
        else
        {
            lockSprite1.gameObject.SetActive(true);
        }

        // World 3 follows the same rule against world2ExpandReq. An unlocked World 2 takes the
        // place of the prestige condition.
        if(Singleton<CountryModel>.instance.world3Unlocked || 
          (Singleton<AchievementModel>.instance.statsMaxNetworth > ServerVarsModel.world2ExpandReq &&
           Singleton<CountryModel>.instance.world2Unlocked))
        {
            lockSprite2.gameObject.SetActive(false);

            if(!Singleton<CountryModel>.instance.world3Unlocked)
                ShowNewIndicator(WorldID.World3);
        }
        else
        {
            lockSprite2.gameObject.SetActive(true);
        }

        // Move the panel to hide position no matter what
        TeltaRel.MoveOut(this.gameObject, false, false, null);
        hideButton.gameObject.SetActive(false);

        // Exactly one indicator is active whenever currentWorld is one of the three worlds.
        world1Indicator.gameObject.SetActive(Singleton<GameModel>.instance.currentWorld == WorldID.World1);
        world2Indicator.gameObject.SetActive(Singleton<GameModel>.instance.currentWorld == WorldID.World2);
        world3Indicator.gameObject.SetActive(Singleton<GameModel>.instance.currentWorld == WorldID.World3);
    }

    /// <summary>
    /// Re-checks unlock readiness on each money change, using the same conditions as
    /// GameLoadedHandler. It only clears locks and shows badges; locks are set again only on the
    /// next game load.
    /// </summary>
    private void MoneyUpdateHandler(double newAmount)
    {
        if((Singleton<AchievementModel>.instance.statsMaxNetworth > ServerVarsModel.world1ExpandReq &&
            Singleton<CountryModel>.instance.world2Unlocked == false &&
            Singleton<CountryModel>.instance.prestigeCount > 0))
        {
            lockSprite1.gameObject.SetActive(false);
            ShowNewIndicator(WorldID.World2);
        }

        if((Singleton<AchievementModel>.instance.statsMaxNetworth > ServerVarsModel.world2ExpandReq &&
            Singleton<CountryModel>.instance.world2Unlocked &&
            Singleton<CountryModel>.instance.world3Unlocked == false))
        {
            lockSprite2.gameObject.SetActive(false);
            ShowNewIndicator(WorldID.World3);
        }
    }
    #endregion

    /// <summary>
    /// Always notifies worldButtonScript, then shows the badge for World2 or World3. Any other
    /// world leaves both badges unchanged.
    /// </summary>
    private void ShowNewIndicator(WorldID world)
    {
        worldButtonScript.ShowNewIndicator();

        if(world == WorldID.World2)
        {
            newIndicator1.SetActive(true);
        }
        else if (world == WorldID.World3)
        {
            newIndicator2.SetActive(true);
        }
    }

    /// <summary>
    /// Restarting the coroutine resets the three-second timer. A message at 0 s followed by another
    /// at 2 s stays visible until 5 s.
    /// </summary>
    private void ShowErrorMessage(string error)
    {
        errorMessage.text = error;

        StopCoroutine("HideErrorTextSoon");
        StartCoroutine("HideErrorTextSoon");
    }

    /// <summary>
    /// Shows the error text, waits three seconds of scaled time, then hides it.
    /// </summary>
    IEnumerator HideErrorTextSoon()
    {
        errorMessage.gameObject.SetActive(true);

        yield return new WaitForSeconds(3f);

        errorMessage.gameObject.SetActive(false);
    }
}
