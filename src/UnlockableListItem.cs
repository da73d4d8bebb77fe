/*
 * Shows one row of the unlockables list: the entry at position index in
 * UnlockablesModel.currentUnlockables, with its icon, name, description and price. The buy
 * button's sprite shows whether the player can afford the entry. Init sets the slot and refreshes
 * it, and after that every slow money change refreshes the row again. Language changes rewrite
 * only the text. The row hides itself when its index is past the end of the list.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockableListItem : MonoBehaviour {
    public Image icon;

    public Text nameText;
    public Text descriptionText;
    public Text costText;

    public Button buyButton;
    public Image upgradeButtonImage;

    public Sprite buttonSpriteEnabled;
    public Sprite buttonSpriteDisabled;
    public Sprite buttonSpriteEnabledGold;

    private int index;
    private bool isEnabled;
    // Use this for initialization
    void Awake() {

        buyButton.onClick.AddListener(OnBuyButtonClicked);
        // This is subscribed in Awake rather than on enable, so a row hidden by Refresh still
        // receives money changes and can show itself again.
        Singleton<PlayerModel>.instance.SlowMoneyChangedDelegate += MoneyChangedHandler;
    }

    void Start() {
        Singleton<LocalizationModel>.instance.LanguageChangedDelegate += UpdateLanguage;
    }

    void OnDestroy() {
        Singleton<PlayerModel>.instance.SlowMoneyChangedDelegate -= MoneyChangedHandler;
        Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= UpdateLanguage;
    }

    void OnBuyButtonClicked() {

        // The purchase sound plays only when BuyUnlockable reports success, otherwise a plain
        // click.
        if (Singleton<UnlockablesModel>.instance.BuyUnlockable(index, true)) {
            AudioController.instance.PlayUISound(SoundEnum.soundPurchase, 1f);
        }
        else {
            AudioController.instance.PlayUISound(SoundEnum.ButtonClick, 1f);
        }
    }

    public void Init(int iIndex) {
        index = iIndex;
        Refresh();
    }

    Sprite GetIcon2() {
        // This looks up the same entry as Refresh and builds the icon key the way
        // UnlockableInfo.GetIcon builds its path. It reads from the model's preloaded dictionary
        // instead of Resources.
        UnlockableInfo info = Singleton<UnlockablesModel>.instance.GetUnlockablesInfo(Singleton<UnlockablesModel>.instance.currentUnlockables[index]);

        string s = info.unlockableType.ToString();
        switch (info.unlockableType) {
            case UnlockableType.ThisBuildingEarning:
            case UnlockableType.ThisBuildingCost:
            case UnlockableType.BuildingAutoCollect:
                s += "_" + ( (BusinessID)info.itemID ).ToString();
                break;
            case UnlockableType.UnlockSkill:
            case UnlockableType.UpgradeSkill:
                s += "_" + ((SkillID)info.itemID).ToString();
                break;
        }

        // Indexing the dictionary throws if the key is missing.
        return Singleton<UnlockablesModel>.instance.unlockableIconDict[s];
    }

    void UpdateLanguage(Language language) {
        // A slot past the end of the list is hidden and has no entry; Refresh names it when it shows.
        if (index >= Singleton<UnlockablesModel>.instance.currentUnlockables.Count) {
            return;
        }
        UnlockableInfo info = Singleton<UnlockablesModel>.instance.GetUnlockablesInfo(Singleton<UnlockablesModel>.instance.currentUnlockables[index]);
        nameText.text = info.GetName();
        descriptionText.text = info.GetDescription();
    }

    public  void Refresh() {
        if (index >= Singleton<UnlockablesModel>.instance.currentUnlockables.Count) {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        UnlockableInfo info = Singleton<UnlockablesModel>.instance.GetUnlockablesInfo(Singleton<UnlockablesModel>.instance.currentUnlockables[index]);
        icon.sprite = GetIcon2();
        nameText.text = info.GetName();
        descriptionText.text = info.GetDescription();
        double cost = info.cost;
        costText.text = "$" + TeltaRel.ShowDoubleInShortString(cost);
        // Affordability is rechecked on every refresh, and skill unlocks get the gold enabled
        // sprite.
        if ((double)Singleton<PlayerModel>.instance.money >= cost) {
            if (info.unlockableType == UnlockableType.UnlockSkill) {
                upgradeButtonImage.sprite = buttonSpriteEnabledGold;
            }
            else {
                upgradeButtonImage.sprite = buttonSpriteEnabled;
            }
            // isEnabled is read only by IsUnlockable. The button stays clickable either way, and
            // BuyUnlockable's result decides the sound.
            isEnabled = true;
            }
            else {
                upgradeButtonImage.sprite = buttonSpriteDisabled;
                isEnabled = false;
            }
        
    }

    public bool IsUnlockable() {
        return isEnabled;
    }

    void MoneyChangedHandler(double iMoney) {
        // The passed amount is ignored, since Refresh reads money from PlayerModel itself.
        Refresh();
    }
}
