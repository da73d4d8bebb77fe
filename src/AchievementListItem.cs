/*
 * Shows one achievement as a list row and keeps it in step with its AchievementInfo. Init stores
 * the info, subscribes OnAchievementUpdated to its update event, sets the icon and draws the row
 * once. Later updates redraw through the same handler, and OnDestroy removes the subscription. The
 * collect button passes the reward claim back to the info.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementListItem : MonoBehaviour {

    public Image icon;
    public Text achievementText;
    public Image[] stars;

    public Sprite starFilledSprite;

    public Button collectButton;
    public Text diamondCountText;
    public Image collectButtonImage;

    public Sprite buttonDisabledSprite;
    public GameObject completeText;

    private AchievementInfo achievementInfo;

    void Awake () {
        collectButton.onClick.AddListener (OnCollectButtonClicked);
    }

    public void Init (AchievementInfo achievementInfo) {
        this.achievementInfo = achievementInfo;
        achievementInfo.AchievementUpdatedAction += OnAchievementUpdated;
        icon.sprite = achievementInfo.GetAchievementIcon ();
        OnAchievementUpdated ();
    }

    public void OnAchievementUpdated () {
        if (achievementInfo.status == AchievementStatus.Completed) {
            collectButton.gameObject.SetActive (false);
            completeText.SetActive (true);

            //Fill stars
            for (int i = 0; i <= (int)achievementInfo.tier - 1; i++) {
                stars[i].overrideSprite = starFilledSprite;
            }
        }
        else {
            achievementText.text = achievementInfo.GetAchievementStringWithProgress ();

            //Fill stars
            for (int i = 0; i <= (int)achievementInfo.tier - 1; i++) {
                stars[i].overrideSprite = starFilledSprite;
            }
            if (achievementInfo.status == AchievementStatus.ToBeCollected) {
                // A reward waiting to be collected also lights the star at index tier, so tier 2
                // in this state shows three filled stars.
                stars[(int)achievementInfo.tier].overrideSprite = starFilledSprite;
            }

            // Set diamond count text
            diamondCountText.text = achievementInfo.GetCurrentReward ().ToString ();

            // Set button image
            collectButtonImage.overrideSprite = (achievementInfo.status == AchievementStatus.ToBeCollected) ? null : buttonDisabledSprite;
        }
    }

    void OnDestroy () {
        achievementInfo.AchievementUpdatedAction -= OnAchievementUpdated;
    }

    private void OnCollectButtonClicked () {
        // Clicks in any other status do nothing.
        if (achievementInfo.status == AchievementStatus.ToBeCollected) {
            achievementInfo.CollectReward (collectButton.transform.position, false);
        }
    }
}
