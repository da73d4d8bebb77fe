/*
 * Shows a one-time perk that opens a link and grants diamonds in return. Init reads this item's
 * flag in the shared GameModel.socialMediaBonuses list, filling the list first if it is empty.
 * When the flag is 0 it shows the buy button, and otherwise it destroys the item. A click opens
 * the url and hides the button. Two seconds later RewardSoon grants the diamonds, sets the flag to
 * 1 and destroys the item, so later Inits skip it.
 */
using UnityEngine;
using System;

public class SocialMediaPerkListItem : PerkListItem {

    public GameObject activatedText;
    public string url;
    private bool urlOpened = false;
    DateTime firstTimeStamp;
    public SocialMediaBonusType currBonusType;

    protected override void Init()
    {
        base.Init();
        if(Singleton<GameModel>.instance.socialMediaBonuses.Count == 0)
        {
            InitSocialMediaBonuses();
        }
        // The list is indexed by the enum's integer value, so it needs an entry at that index.
        if(Singleton<GameModel>.instance.socialMediaBonuses[(int)currBonusType] == 0)
        {
            activatedText.SetActive(false);
            buyButton.gameObject.SetActive(true);
            costText.text = ServerVarsModel.evtaZoAdsDiamondReward.ToString();
            
               
        }
        else
        {
            RemoveFromList();
        }
    }

    private void RemoveFromList()
    {
        Destroy(gameObject);
    }

    protected override void Start()
    {
        buyButton.onClick.RemoveAllListeners();
        // Clearing first means a click runs only SocialMediaClicked and not any handler the base
        // class added.
        buyButton.onClick.AddListener(SocialMediaClicked);
        base.Start();
    }

    private void SocialMediaClicked()
    {
        buyButton.gameObject.SetActive(false);
        urlOpened = true;
        Application.OpenURL(url);
        AudioController.instance.PlaySound(SoundEnum.ButtonClick);
        Invoke("RewardSoon", 2.0f);
      
    }

    void RewardSoon()
    {
        AudioController.instance.PlaySound(SoundEnum.DiamondSound);
        Singleton<IAPModel>.instance.AddDiamondsWithAnimation(ServerVarsModel.evtaZoAdsDiamondReward, DiamondTransactionType.Achievement);
        Singleton<GameModel>.instance.socialMediaBonuses[(int)currBonusType] = 1;
        String diamonsGivenPoppup = LocalizationModel.GetLocalizedString("DIAMOND_REWARD");
        diamonsGivenPoppup = string.Format(diamonsGivenPoppup, ServerVarsModel.evtaZoAdsDiamondReward);
        Singleton<NotificationModel>.instance.ShowNotification(diamonsGivenPoppup, 5.0f);
        RemoveFromList();
    }

    private void InitSocialMediaBonuses()
    {
        // Insert puts a 0 at each type's index, and it throws if that index is past the list's
        // current Count. So these calls must stay in ascending index order, starting from an empty
        // list.
        Singleton<GameModel>.instance.socialMediaBonuses.Insert((int)SocialMediaBonusType.Facebook, 0);
        Singleton<GameModel>.instance.socialMediaBonuses.Insert((int)SocialMediaBonusType.Twitter, 0);        
    }
}
