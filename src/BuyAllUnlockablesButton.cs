/*
 * Shows a button that buys every unlockable the player can afford in one click, visible only while
 * the country's prestige bonus is at least 10. Start subscribes to money and prestige-bonus
 * changes so the sprite and visibility follow the models. A click buys only while the button is in
 * its enabled state.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyAllUnlockablesButton : MonoBehaviour
{
    public Button buyButton;
    public Image buttonImage;
    public Sprite enabledSprite;
    public Sprite disabledSprite;
    public readonly double prestigeBonusThreshold = 10;
    /// <summary>
    /// Starts true, so the first Refresh swaps the sprite only when nothing can be bought.
    /// </summary>
    private bool isEnabled = true;

    private void Awake()
    {
        buyButton.onClick.AddListener(OnBuyButtonClicked);
    }

    void Start()
    {
        Singleton<PlayerModel>.instance.SlowMoneyChangedDelegate += (money) => 
        {
            Refresh();
        };

        Singleton<CountryModel>.instance.PrestigeBonusChangedDelegate += (oldVal, newVal) => 
        {
            this.gameObject.SetActive(newVal >= prestigeBonusThreshold);
        };

        // Applies the threshold at start, because the subscription above only reacts to later
        // changes of the bonus.
        gameObject.SetActive(Singleton<CountryModel>.instance.prestigeBonus >= prestigeBonusThreshold);

        Refresh();
    }

    public void Refresh()
    {
        if (Singleton<UnlockablesModel>.instance.CanBuyAtLeastOneUnlockabe())
        {
            if (!isEnabled)
            {
                isEnabled = true;
                buttonImage.sprite = enabledSprite;
            }
            return;
        }

        if (isEnabled)
        {
            isEnabled = false;
            buttonImage.sprite = disabledSprite;
        }
    }

    private void OnBuyButtonClicked()
    {
        if (isEnabled)
        {
            AudioController.instance.PlaySound(SoundEnum.soundPurchase);
            Singleton<UnlockablesModel>.instance.BuyAllUnlockables();
        }

        Refresh();
    }
}
