/*
 * Opens and closes a sliding panel of x1, x10, x100 and MAX toggles, and keeps the button's "BUY"
 * label and the game model's upgrade amount in step with the chosen toggle. Each toggle handler
 * acts only when its toggle turns on, and it calls SetUpgradeAmount to store the choice and
 * collapse the panel. UpdateToggleState pushes the stored amount back onto the toggles after a
 * game load and whenever the object is enabled. The amount suffix is kept in a field so a language
 * change can rebuild the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyMultiplierButton : MonoBehaviour
{
    public Button buyMultiplierButton;
    public GameObject multipliersFrame;
    public Toggle x1Toggle;
    public Toggle x10Toggle;
    public Toggle x100Toggle;
    public Toggle maxToggle;
    public Text buttonText;
    private bool frameOpen;
    private string stringUpgradeAmount = string.Empty;

    private void Awake()
    {
        buyMultiplierButton.onClick.AddListener(OnBuyMultiplierButtonClicked);
        x1Toggle.onValueChanged.AddListener((on) =>
        {
            if (on)
            {
                SetUpgradeAmount(UpgradeAmount.Upgrade1);
            }
        });
        x10Toggle.onValueChanged.AddListener((on) =>
        {
            if (on)
            {
                SetUpgradeAmount(UpgradeAmount.Upgrade10);
            }
        });
        x100Toggle.onValueChanged.AddListener((on) =>
        {
            if (on)
            {
                SetUpgradeAmount(UpgradeAmount.Upgrade100);
            }
        });
        maxToggle.onValueChanged.AddListener((on) =>
        {
            if (on)
            {
                SetUpgradeAmount(UpgradeAmount.UpgradeMax);
            }
        });

        Singleton<GameController>.instance.GameLoadedDelegate += (isNewGame, isNewLocalWorld) =>
        {
            UpdateToggleState(Singleton<GameModel>.instance.upgradeAmount);
        };

        frameOpen = false;

        Singleton<LocalizationModel>.instance.LanguageChangedDelegate += UpdateLanguage;
    }

    private void OnDestroy()
    {
        Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= UpdateLanguage;

    }

    private void OnEnable()
    {
        UpdateToggleState(Singleton<GameModel>.instance.upgradeAmount);
    }

    private void OnBuyMultiplierButtonClicked()
    {
        AudioController.instance.PlaySound(SoundEnum.ButtonClick);
        frameOpen = !frameOpen;
        // Cancelling any running tween first stops a quick second click from fighting the previous
        // open or close animation.
        LeanTween.cancel(multipliersFrame);
        LeanTween.scaleX(multipliersFrame, frameOpen ? 1 : 0, 0.2f).setEase(LeanTweenType.easeInOutBounce);

    }

    private void UpdateToggleState(UpgradeAmount upgradeAmount)
    {
        // Clearing all four first leaves only the matching toggle on. Setting it true fires its
        // listener, which also stores the amount and closes the panel. The false changes hit the
        // guards in the handlers and do nothing.
        x1Toggle.isOn = x10Toggle.isOn = x100Toggle.isOn = maxToggle.isOn = false;

        switch (upgradeAmount)
        {
            case UpgradeAmount.Upgrade1:
                x1Toggle.isOn = true;
                break;
            case UpgradeAmount.Upgrade10:
                x10Toggle.isOn = true;
                break;
            case UpgradeAmount.Upgrade100:
                x100Toggle.isOn = true;
                break;
            case UpgradeAmount.UpgradeMax:
                maxToggle.isOn = true;
                break;
        }
        UpdateButtonText(upgradeAmount);
    }

    private void UpdateButtonText(UpgradeAmount upgradeAmount)
    {
        stringUpgradeAmount = GetUpgradeAmountString(upgradeAmount);
        // UpdateLanguage never reads its argument, so the value passed here has no effect on the
        // label text.
        UpdateLanguage(Language.English);
    }

    private void UpdateLanguage(Language language)
    {
        buttonText.text = LocalizationModel.GetLocalizedString("BUY") + " " + stringUpgradeAmount;
    }

    public static string GetUpgradeAmountString(UpgradeAmount upgradeAmount)
    {

        // The suffix is the enum's underlying integer after an "x", so each member's numeric value
        // must be the amount to display; UpgradeMax is then replaced with "MAX".
        string stringUpgradeAmount = "x" + ((int)upgradeAmount).ToString();

        if (upgradeAmount == UpgradeAmount.UpgradeMax)
        {
            stringUpgradeAmount = "MAX";
        }
        return stringUpgradeAmount;
    }

    private void SetUpgradeAmount(UpgradeAmount upgradeAmount)
    {
        UpdateButtonText(upgradeAmount);
        Singleton<GameModel>.instance.SetUpgradeAmount(upgradeAmount);
        // Forces the panel shut whatever its previous state, so the next button click reopens it.
        frameOpen = false;
        LeanTween.scaleX(multipliersFrame, 0, 0.2f).setEase(LeanTweenType.easeInOutBounce);
    }

}
