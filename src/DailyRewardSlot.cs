/*
 * Shows one day of the daily reward calendar. On Start it looks up its reward by dayNumber in the
 * DailyRewardModel and styles itself. The slot compares its day with the model's last collected
 * day to look upcoming, current or already passed, and the current slot registers itself with the
 * panel as the selected one. Clicking the button selects it through the same panel call, so
 * setDailyRewardsPanel has to run before either happens.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardSlot : MonoBehaviour
{
    protected DailyRewardPanelScript panelScript;
    public Image checkmarkImage;
    public int dayNumber;
    public Text dayNumberText;
    public Sprite diamondSprite;
    public Sprite doubleProfitSprite;
    [HideInInspector]
    public DailyRewardInfo info;
    public Text amountText;
    public Sprite goldTechCardSprite;
    public Sprite makeItRainSprite;
    public Sprite normalTechCardSprite;
    public Image rewardImage;
    public Button rewardSlotPanelButton;

    private void Start()
    {
        // If no reward entry exists for this day, the slot is never styled and only an error is
        // logged.
        if (Singleton<DailyRewardModel>.instance.allDailyRewardInfo.TryGetValue(this.dayNumber, out this.info))
        {
            this.SetPanelStatus();
        }
        else
        {
            Debug.LogError("Daily Reward with day number " + this.dayNumber + " Could not be retrieved from info doc");
        }
    }

    public void onButtonClick()
    {
        this.panelScript.setSelectedSlot(this);
    }

    public void setDailyRewardsPanel(DailyRewardPanelScript scr)
    {
        this.panelScript = scr;
    }

    public void SetPanelStatus()
    {
        this.dayNumberText.text = this.dayNumber.ToString();
        // Reset the checkmark and amount first, so only the matching day branch and prize type
        // turn them back on.
        this.checkmarkImage.enabled = false;
        this.amountText.text = string.Empty;
        this.amountText.enabled = false;
        ColorBlock colors = this.rewardSlotPanelButton.colors;
        // The last collected day wraps every 14 days, and the current day is its remainder plus
        // one. With 3 collected, day 4 is current, days 1 to 3 get checkmarks and days 5 and up
        // are greyed. With 14 collected, day 1 becomes current again.
        if (this.dayNumber > ((Singleton<DailyRewardModel>.instance.dailyRewardDayNumberLastCollected % 0xe) + 1))
        {
            colors.normalColor = new Color(0.7058824f, 0.7058824f, 0.7058824f, 1f);
            colors.highlightedColor = new Color(0.7058824f, 0.7058824f, 0.7058824f, 1f);
            this.rewardSlotPanelButton.colors = colors;
            this.dayNumberText.enabled = true;
        }
        else if (this.dayNumber == ((Singleton<DailyRewardModel>.instance.dailyRewardDayNumberLastCollected % 0xe) + 1))
        {
            colors.normalColor = new Color(1f, 0.6627451f, 0.6627451f, 1f);
            colors.highlightedColor = new Color(1f, 0.6627451f, 0.6627451f, 1f);
            this.rewardSlotPanelButton.colors = colors;
            // The current slot preselects itself, which needs panelScript to be set already.
            this.panelScript.setSelectedSlot(this);
            this.dayNumberText.enabled = true;
        }
        else
        {
            colors.normalColor = new Color(1f, 1f, 1f, 1f);
            colors.highlightedColor = new Color(1f, 1f, 1f, 1f);
            this.rewardSlotPanelButton.colors = colors;
            this.dayNumberText.enabled = false;
            this.checkmarkImage.enabled = true;
        }
        // Each prize type gets its own sprite, size and vertical offset. Only DIAMOND shows an
        // amount, and any other type leaves the image as it was.
        switch (this.info.type)
        {
            case PrizeType.GOLD_CARD:
                this.rewardImage.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(190f, 210f);
                this.rewardImage.transform.localPosition = new Vector3(0f, -22f, 0f);
                this.rewardImage.sprite = this.goldTechCardSprite;
                break;

            case PrizeType.DIAMOND:
                this.rewardImage.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 164f);
                this.rewardImage.transform.localPosition = new Vector3(0f, -13f, 0f);
                this.rewardImage.sprite = this.diamondSprite;
                this.amountText.enabled = true;
                this.amountText.text = this.info.amount.ToString();
                break;

            case PrizeType.DOUBLE_PROFIT:
                this.rewardImage.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(94f, 164f);
                this.rewardImage.transform.localPosition = new Vector3(0f, -22f, 0f);
                this.rewardImage.sprite = this.doubleProfitSprite;
                break;

            case PrizeType.NORMAL_CARD:
                this.rewardImage.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(164f, 164f);
                this.rewardImage.transform.localPosition = new Vector3(0f, -22f, 0f);
                this.rewardImage.sprite = this.normalTechCardSprite;
                break;

            case PrizeType.MONEY:
                this.rewardImage.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(94f, 164f);
                this.rewardImage.transform.localPosition = new Vector3(0f, -22f, 0f);
                this.rewardImage.sprite = this.makeItRainSprite;
                break;
        }
    }
}
