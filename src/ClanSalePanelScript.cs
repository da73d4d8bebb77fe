/*
 * Shows the clan-creation sale panel with the normal and sale prices from ServerVarsModel and a
 * countdown to the sale end that updates every second. Opening the panel marks the sale panel as
 * shown and stops the clan button's pulsing. Its OK button stays hidden for showButtonTime
 * seconds.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ClanSalePanelScript : PanelScript
{
    public Text groupCreateText;
    public Text oldPriceText;
    public Text salePriceText;

    private string timeRemainingTitleString;
    /// <summary>
    /// Delay in seconds before the yes button appears.
    /// </summary>
    public float showButtonTime = 3f;

    protected override void Awake()
    {
        base.Awake();

        UpdateLanguage(LocalizationModel.currentLanguage);
        SetButtonsActive(false);

        // Set as soon as the panel exists, so ClanOpenButton neither pulses nor queues this panel
        // again.
        Singleton<ClanModel>.instance.hasShownSalePanel = true;

        // Needs a ClanOpenButton to have run its Awake, since instance is only set there.
        ClanOpenButton.instance.buttonPulsator.StopPulsator();

        StartCoroutine(ShowButtons());
        StartCoroutine(UpdateTimeRemaining());

        oldPriceText.text = ServerVarsModel.createClanCost.ToString();
        salePriceText.text = ServerVarsModel.createClanSaleCost.ToString();
    }

    IEnumerator ShowButtons()
    {
        yield return new WaitForSeconds(showButtonTime);
        SetButtonsActive(true);
    }

    void SetButtonsActive(bool active)
    {
        if (yesButton != null)
        {
            yesButton.gameObject.SetActive(active);
        }
    }

    public override void UpdateLanguage(Language language)
    {
        base.UpdateLanguage(language);
        yesButtonText.text = LocalizationModel.GetLocalizedString("OKAY");
        title.text = LocalizationModel.GetLocalizedString("SALE").ToUpper();
        groupCreateText.text = LocalizationModel.GetLocalizedString("CREATE_CLAN");
        // Used as a format string whose single placeholder receives the countdown text.
        timeRemainingTitleString = LocalizationModel.GetLocalizedString("ENDS_IN");
    }

    IEnumerator UpdateTimeRemaining()
    {
        // After the sale ends the countdown stays at zero.
        TimeSpan timeRemaining = ServerVarsModel.clanSaleEndTime - GHTime.currentTimeUTC;
        if (timeRemaining < TimeSpan.Zero)
        {
            timeRemaining = TimeSpan.Zero;
        }

        string timeLeftString = String.Empty;

        // Days appear only when at least one is left, e.g. 1 day 2 h 3 min 4 s gives "1d : 02 : 03
        // : 04", while 2 h 3 min 4 s gives "2 : 03 : 04".
        if (timeRemaining.Days > 0)
        {
            timeLeftString = string.Format("{0}d : {1:D2} : {2:D2} : {3:D2}", timeRemaining.Days, timeRemaining.Hours, timeRemaining.Minutes, timeRemaining.Seconds);
        }
        else
        {
            timeLeftString = string.Format("{0} : {1:D2} : {2:D2}", timeRemaining.Hours, timeRemaining.Minutes, timeRemaining.Seconds);
        }

        description.text = string.Format(timeRemainingTitleString, timeLeftString);

        yield return new WaitForSeconds(1f);
        // Each pass waits a second and then starts a fresh copy, so the countdown keeps running
        // for as long as the panel exists.
        StartCoroutine(UpdateTimeRemaining());
    }
}
