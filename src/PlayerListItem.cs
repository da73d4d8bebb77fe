/*
 * Shows the player's level, profit per tap, display name and upgrade button in a list row, and
 * routes the row's buttons to panels or models. Awake wires the button listeners and subscribes to
 * model change delegates. The first OnEnable fills the row, and later changes arrive through those
 * delegates. RefreshUpgradeButton chooses the transformed, transform-ready or upgrade layout, and
 * uses the component's enabled flag to record whether a purchase is possible. Clicks check that
 * flag before spending, and each purchase restarts the icon glow.
 */
using Grommet;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PlayerListItem : MonoBehaviour
{
	public Image iconImage;
    public Text nameText;
    public Button nameButton;
	public Text levelText;
	public Text profitText;
	public Button upgradeButton;
	public Text costText;
	public LocalizedText upgradeLocalizedText;
    public Button editButton;
    public Image upgradeButtonImage;
    public Sprite buttonSpriteEnabled;
	public Sprite buttonSpriteDisabled;
    public Sprite buttonSpriteGolden;
    public Image IconGlow;
	public Text transformedText;
    public Button accountButton;
    public Button skillsButton;
    public Button statsButton;
    public Button clothingButton;
    public Button prestigeButton;

	// flag for making sure we only load this data from the player model.. 
	// because other money items get enabled and disabled too...
	bool initialized = false;
    /// <summary>
    /// Progress of the icon glow, from 0 to just past 1 in steps of 0.1.
    /// </summary>
    float fadeTimer;
    /// <summary>
    /// Last layout shown, so the icon sprite and the button swap only when the transformed status
    /// changes.
    /// </summary>
    bool isTransformed = false;
    void Awake()
    {
        upgradeButton.onClick.AddListener(OnUpgradeButtonClicked);
        editButton.onClick.AddListener(OnEditButtonClicked);
        accountButton.onClick.AddListener(OnAccountButtonClicked);
        skillsButton.onClick.AddListener(OnSkillsButtonClicked);
        statsButton.onClick.AddListener(OnStatsButtonClicked);
        prestigeButton.onClick.AddListener(OnPrestigeButtonClicked);
        // The clothing button stays hidden until ActivateClothingButton shows it.
        clothingButton.gameObject.SetActive(false);

        // Each subscription here is removed in OnDestroy.
        Singleton<PlayerModel>.instance.levelChangedDelegate += levelChangedHandler;
        Singleton<PlayerModel>.instance.TapProfitChangedDelegate += TapProfitChangedHandler;
        Singleton<PlayerModel>.instance.SlowMoneyChangedDelegate += MoneyChangedHandler;
        Singleton<GameModel>.instance.UpgradeAmountChangedDelegate += UpgradeAmountChangedHandler;
        Singleton<AccountModel>.instance.DisplayNameChangedDelegate += DisplayNameChangedHandler;
        Singleton<LocalizationModel>.instance.LanguageChangedDelegate += UpdateLanguage;

        nameButton.onClick.AddListener(() =>
        {
            Singleton<PanelModel>.instance.CreateNameInputPanel();
        });
    }

    void OnEnable()
    {
        if (!this.initialized)
        {
            this.initialized = true;
            RefreshCurrentStats();
            RefreshUpgradeButton();
            RefreshName();
        }
        // Checked on every enable, not only the first.
        if (Singleton<GameModel>.instance.max_prestiged)
        {
            ActivateClothingButton();
        }
    }
    public void ActivateClothingButton()
    {
        clothingButton.gameObject.SetActive(true);
        // Removing the listener first keeps repeated activations from stacking it, so one click
        // switches the outfit once.
        clothingButton.onClick.RemoveListener(OnClothingButtonClicked);
        clothingButton.onClick.AddListener(OnClothingButtonClicked);
    }
	void OnDestroy()
	{
		Singleton<PlayerModel>.instance.levelChangedDelegate -= levelChangedHandler;
		Singleton<PlayerModel>.instance.TapProfitChangedDelegate -= TapProfitChangedHandler;
        Singleton<PlayerModel>.instance.SlowMoneyChangedDelegate -= MoneyChangedHandler;
        Singleton<GameModel>.instance.UpgradeAmountChangedDelegate -= UpgradeAmountChangedHandler;
        Singleton<AccountModel>.instance.DisplayNameChangedDelegate -= DisplayNameChangedHandler;
        Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= UpdateLanguage;
    }
	
	void UpdateLanguage(Language language)
	{
        
    }

    void OnUpgradeButtonClicked()
	{
		// Already transformed does nothing, ready to transform buys the transform, and otherwise
		// upgradeAmount levels are bought. In both buying cases, a disabled component only plays a
		// click sound.
		if (Singleton<PlayerModel>.instance.IsTransformed())
		{
            // we already transformed so we should do nothing...
		}
		else if (Singleton<PlayerModel>.instance.IsReadyToTransform())
		{
			if(this.enabled == true)
			{
                AudioController.instance.PlayUISound(SoundEnum.soundPurchase);
                Singleton<PlayerModel>.instance.TransformPlayer();
				// Refreshed at once so the row switches to the transformed layout.
				RefreshUpgradeButton();
                // Stopping by name first restarts the glow from full if it is still running.
                StopCoroutine("PlayerIconGlow");
                StartCoroutine("PlayerIconGlow");
            }
			else
			{
				// a disabled button still works just firing no button Sound
				AudioController.instance.PlayUISound(SoundEnum.ButtonClick);
			}
		}
		else
		{
			if(this.enabled == true)
			{
                AudioController.instance.PlayUISound(SoundEnum.soundPurchase);
                Singleton<PlayerModel>.instance.Upgrade(Singleton<GameModel>.instance.upgradeAmount);

                StopCoroutine("PlayerIconGlow");
                StartCoroutine("PlayerIconGlow");

            }
            else
			{
				// a disabled button still works just firing no button Sound
				AudioController.instance.PlayUISound(SoundEnum.ButtonClick);
			}
		}
	}

    IEnumerator PlayerIconGlow()
    {
        // Each 0.033 s step raises fadeTimer by 0.1, fading the glow's alpha from 1 to 0 and
        // lerping its z scale from 1 to 2. It ends after about ten steps, roughly a third of a
        // second.
        fadeTimer = 0f;
        
        while (true)
        {
            if(fadeTimer > 1.0f)
            {
                break;
            }
            fadeTimer += 0.1f;
            Color currColor = IconGlow.color;
            IconGlow.color = new Color(currColor.r, currColor.g, currColor.b, Mathf.Lerp(1, 0, fadeTimer));
            IconGlow.transform.localScale = new Vector3(1, 1, Mathf.Lerp(1, 2, fadeTimer));
            yield return new WaitForSeconds(0.033f);
        }
    }

    void OnPrestigeButtonClicked()
    {
        AudioController.instance.PlaySound(SoundEnum.ButtonClick);
        // Pending war results are shown before the prestige panel can open.
        if (Singleton<CountryModel>.instance.needToShowWarResults)
        {
            Singleton<CountryModel>.instance.GetWarResult();
        }
        else
        {
            Singleton<CountryModel>.instance.ShowPrestigePanel();
        }
    }

	void OnEditButtonClicked()
	{
        Debug.LogError("Someone implement edit button!!");
    }

    void OnAccountButtonClicked()
    {
        Singleton<AccountModel>.instance.ShowAccountPanel();
    }

    void OnSkillsButtonClicked()
    {
        Singleton<PanelModel>.instance.CreateSkillsInfoPanel();
    }

    void OnStatsButtonClicked()
    {
        Singleton<PanelModel>.instance.CreatStatsPanel();
    }

    void OnClothingButtonClicked()
    {
        Singleton<PlayerController>.instance.SwitchCustomization();
    }
    void RefreshCurrentStats()
	{
		// Profit is shortened by ShowDoubleInShortString and labelled per tap with the localized
		// TAP string.
		levelText.text = "Lv. " + Singleton<PlayerModel>.instance.level;
        profitText.text = "$" + TeltaRel.ShowDoubleInShortString(Singleton<PlayerModel>.instance.currentProfit) + " / " + LocalizationModel.GetLocalizedString("TAP");
    }

	void RefreshUpgradeButton()
	{
		if (Singleton<PlayerModel>.instance.IsTransformed())
		{
            if (!isTransformed)
            {
                upgradeButton.gameObject.SetActive(false);
                transformedText.gameObject.SetActive(true);
                isTransformed = true;
                TeltaRel.ChangeSprite(iconImage, "Images/UnlockableIcons/PlayerTransformed");
            }
		}
		else
		{
            if (isTransformed)
            {
                upgradeButton.gameObject.SetActive(true);
                transformedText.gameObject.SetActive(false);
                isTransformed = false;
                TeltaRel.ChangeSprite(iconImage, "Images/UnlockableIcons/Player");
            }
			// A transform-ready row shows TRANSFORM with the golden sprite and always stays
			// usable.
			if (Singleton<PlayerModel>.instance.IsReadyToTransform())
			{
				// colored as enabled and can always be used..
				this.enabled = true;
				upgradeLocalizedText.SetStringID("TRANSFORM");
				upgradeLocalizedText.SetPostfix(string.Empty);
                upgradeButtonImage.sprite = buttonSpriteGolden;
			}
			else
			{
				int upgradeAmount = GetUpgradeAmount();
				int costCalculateAmount = upgradeAmount;
				// An amount of 0 is priced as 1 so a cost still shows, but the upgradeAmount > 0
				// check below keeps the button disabled.
				if (costCalculateAmount == 0)
				{
					costCalculateAmount = 1;
				}
				double cost = Singleton<PlayerModel>.instance.GetUpgradeCost(costCalculateAmount);
				costText.text = "$" + TeltaRel.ShowDoubleInShortString(cost);
				
				// Example: an amount of 10 shows UPGRADE with the suffix " x10"; 0 or 1 shows
				// plain UPGRADE.
				if (upgradeAmount <= 1)
				{
					upgradeLocalizedText.SetStringID("UPGRADE");
					upgradeLocalizedText.SetPostfix(string.Empty);
				}
				else
				{
					upgradeLocalizedText.SetStringID("UPGRADE");
					upgradeLocalizedText.SetPostfix(" x" + upgradeAmount);
				}

				// Enabled only when money covers the cost and at least one level would be bought;
				// OnUpgradeButtonClicked reads this flag.
				if ((double)Singleton<PlayerModel>.instance.money>= cost && upgradeAmount > 0)
				{
					// colored as enabled and can always be used..
					this.enabled = true;
					upgradeButtonImage.sprite = buttonSpriteEnabled; 
				}
				else
				{
					// colored as disabled and can NOT be used..
					this.enabled = false;
					upgradeButtonImage.sprite = buttonSpriteDisabled; 
				}
			}
		}
	}
    
	/// <summary>
	/// Level, money and upgrade-amount changes redraw the upgrade button, while tap-profit changes
	/// redraw the stats.
	/// </summary>
	void levelChangedHandler()
	{
		RefreshUpgradeButton();
	}

	private void TapProfitChangedHandler (double newAmount)
	{
		RefreshCurrentStats();
	}

	void MoneyChangedHandler(double iMoney)
	{
		RefreshUpgradeButton();
    }

    void RefreshName()
    {
        this.nameText.text = Singleton<AccountModel>.instance.displayName;
    }

    void UpgradeAmountChangedHandler(UpgradeAmount iUpgradeAmount)
	{
		RefreshUpgradeButton();
	}
    
    void DisplayNameChangedHandler()
    {
        RefreshName();
    }
    
    /// <summary>
    /// The enum's numeric value is used as the level count, except for UpgradeMax, which uses
    /// PlayerModel.upgradeMaxLevel.
    /// </summary>
    int GetUpgradeAmount()
	{
		UpgradeAmount currentUpgradeAmount = Singleton<GameModel>.instance.upgradeAmount;
		
		int upgradeAmount = (int)currentUpgradeAmount;
		if (currentUpgradeAmount == UpgradeAmount.UpgradeMax)
		{
			upgradeAmount = Singleton<PlayerModel>.instance.upgradeMaxLevel;
		}
		
		return upgradeAmount;
	}
}
