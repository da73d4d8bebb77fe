/*
 * Displays one in-app purchase in a shop list. Initialize stores the item and fills its icon, name
 * and description. It then sets the price at once, or when IAPModel reports prices are loaded. The
 * name and description are rebuilt on every language change. The buy button hands the stored item
 * to IAPModel's purchase call.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class IAPListItem : MonoBehaviour 
{
	private IAPItem iapItem;
	public Image iconImage;
	public Text nameText;
	public Text descriptionText;
	public Text priceText;
	public Button buyButton;

	private void Awake()
	{
		buyButton.onClick.AddListener(OnBuyButtonClicked);
		// Paired with the removal in OnDestroy. If the language changes before Initialize, this
		// runs with the default item.
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate += UpdateLanguage;
	}

	private void OnDestroy()
	{
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= UpdateLanguage;
	}

	private void UpdateLanguage(Language language)
	{
		nameText.text =IAPModel.GetIAPAmount(iapItem).ToString() + " " + LocalizationModel.GetLocalizedString("DIAMONDS");
		string description = string.Empty;
		// The enum's default (zero) value gets no diamond description. Any other item has the
		// [XXX] in its description replaced by its ads-off text.
		if(iapItem != default(IAPItem))
		{
			description = LocalizationModel.GetLocalizedString("IAP_DIAMOND_DESCRIPTION");
			description = TeltaRel.ReplaceStringInString(description,"[XXX]",IAPModel.GetAdsOffString(iapItem));
		}
		string moreInfoString = string.Empty;
		// Only diamonds5 and diamonds6 add a second line. For diamonds6, [XXX] becomes
		// ServerVarsModel.iap6GiveNumGoldCards, so a value of 3 shows 3 in the text.
		if(iapItem == IAPItem.diamonds5)
		{
			moreInfoString = "\n" + LocalizationModel.GetLocalizedString("GUARANTEED_GOLD_CARD_1");
		}
		else if(iapItem == IAPItem.diamonds6)
		{
			moreInfoString = "\n" + LocalizationModel.GetLocalizedString("GUARANTEED_GOLD_CARDS");
			moreInfoString = TeltaRel.ReplaceStringInString(moreInfoString,"[XXX]",ServerVarsModel.iap6GiveNumGoldCards.ToString());
		}
		descriptionText.text = description + moreInfoString;
	}

	public void Initialize(IAPItem iapItem)
	{
		this.iapItem = iapItem;
		// The sprite path is built from the enum name, so diamonds5 loads
		// "Images/Perks/perk_diamonds5".
		TeltaRel.ChangeSprite(iconImage, "Images/Perks/perk_"  +iapItem );
		nameText.text =IAPModel.GetIAPAmount(iapItem).ToString() + " " + LocalizationModel.GetLocalizedString("DIAMONDS");
		string description = string.Empty;
		if(iapItem != default(IAPItem))
		{
			description = LocalizationModel.GetLocalizedString("IAP_DIAMOND_DESCRIPTION");
			description = TeltaRel.ReplaceStringInString(description,"[XXX]",IAPModel.GetAdsOffString(iapItem));
		}
		string moreInfoString = string.Empty;
		if(iapItem == IAPItem.diamonds5)
		{
			moreInfoString = "\n" + LocalizationModel.GetLocalizedString("GUARANTEED_GOLD_CARD_1");
		}
		else if(iapItem == IAPItem.diamonds6)
		{
			moreInfoString = "\n" + LocalizationModel.GetLocalizedString("GUARANTEED_GOLD_CARDS");
			moreInfoString = TeltaRel.ReplaceStringInString(moreInfoString,"[XXX]",ServerVarsModel.iap6GiveNumGoldCards.ToString());
		}
		descriptionText.text = description + moreInfoString;

		// If prices are not loaded yet, priceText keeps its current text until iAPLoadedDelegate
		// fires UpdatePriceString.
		if(Singleton<IAPModel>.instance.iAPModelInitialized)
		{
			UpdatePriceString();
		}
		else
		{
			Singleton< IAPModel>.instance.iAPLoadedDelegate += UpdatePriceString;
		}
	}

	private void UpdatePriceString()
	{
		priceText.text = Singleton<IAPModel>.instance.GetFormattedPrice(iapItem);
	}

	private void OnBuyButtonClicked()
	{
		// Purchases are tagged with the Bank purchase type and the item's enum name.
		Singleton<IAPModel>.instance.PurchaseIAP(iapItem, PurchaseType.Bank, iapItem.ToString());
	}
}
