/*
 * Runs a five-star rating panel. InitRateGamePanel must be called first: it clears the selection,
 * dims every star to half alpha and hooks up the star and rate buttons. Each star handler stores
 * its 1-based number in currentStar, makes the stars up to it opaque and dims the rest. The rate
 * button does one of three things. With no star picked, it reveals the pick-a-star hint. With five
 * stars, it opens the store rating page. With fewer, it shows an alert. The last two cases destroy
 * the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateGamePanelScript : PanelScript
{
    /// <summary>
    /// At least five buttons are required, because indices 0 through 4 are wired directly, and
    /// fewer would throw when the panel is set up.
    /// </summary>
    public Button[] starButtons;
    public Button rateButton;
    public Text tapStartText;
    public Text rateText;
    public Image highlighterImage;

    private int currentStar;
    private float offset = 75;
    private float semiTrans = 0.5f;

    public void InitRateGamePanel()
    {
        // -1 marks that no star has been chosen yet, and RateButtonHandler tests for it.
        currentStar = -1;
        tapStartText.text = LocalizationModel.GetLocalizedString("RATE_GAME_SELECT_STAR");
        rateText.text = LocalizationModel.GetLocalizedString("RATE");

        tapStartText.gameObject.SetActive(false);

        for (int i = 0; i < starButtons.Length; i++)
        {
            starButtons[i].GetComponent<Image>().color = new Color(1, 1, 1, semiTrans);
        }

        starButtons[0].onClick.AddListener(Star1Handler);
        starButtons[1].onClick.AddListener(Star2Handler);
        starButtons[2].onClick.AddListener(Star3Handler);
        starButtons[3].onClick.AddListener(Star4Handler);
        starButtons[4].onClick.AddListener(Star5Handler);
        rateButton.onClick.AddListener(RateButtonHandler);
    }

    void Star1Handler()
    {
        currentStar = 1;
        starButtons[0].GetComponent<Image>().color = new Color(1, 1, 1, 1f);
        // Starting at currentStar (1) dims indices 1 to 4, which are stars 2 to 5.
        for (int i = currentStar; i < starButtons.Length; i++)
        {
            starButtons[i].GetComponent<Image>().color = new Color(1, 1, 1, semiTrans);
        }
    }

    void Star2Handler()
    {
        currentStar = 2;

        // For three stars, indices 0 to 2 become opaque and indices 3 to 4 are dimmed, since the
        // 1-based star number doubles as the exclusive end index.
        for (int i = 0; i < currentStar; i++)
        {
            starButtons[i].GetComponent<Image>().color = new Color(1, 1, 1, 1f);
        }

        for (int i = currentStar; i < starButtons.Length; i++)
        {
            starButtons[i].GetComponent<Image>().color = new Color(1, 1, 1, semiTrans);
        }
    }

    void Star3Handler()
    {
        currentStar = 3;

        for (int i = 0; i < currentStar; i++)
        {
            starButtons[i].GetComponent<Image>().color = new Color(1, 1, 1, 1f);
        }

        for (int i = currentStar; i < starButtons.Length; i++)
        {
            starButtons[i].GetComponent<Image>().color = new Color(1, 1, 1, semiTrans);
        }
    }

    void Star4Handler()
    {
        currentStar = 4;

        for (int i = 0; i < currentStar; i++)
        {
            starButtons[i].GetComponent<Image>().color = new Color(1, 1, 1, 1f);
        }

        for (int i = currentStar; i < starButtons.Length; i++)
        {
            starButtons[i].GetComponent<Image>().color = new Color(1, 1, 1, semiTrans);
        }
    }

    void Star5Handler()
    {
        currentStar = 5;

        // No dimming loop is needed here, because all five stars end up opaque.
        for (int i = 0; i < currentStar; i++)
        {
            starButtons[i].GetComponent<Image>().color = new Color(1, 1, 1, 1f);
        }
    }

    void RateButtonHandler()
    {
        // Pressing rate with no star picked only shows the hint, and the panel stays open.
        if(currentStar == -1)
        {
            tapStartText.gameObject.SetActive(true);
        }
        else if(currentStar == 5)
        {
            Debug.LogError("Bring them to AppStore");
            AdsModel.instance.ShowRateGamePage();
            GameObject.Destroy(gameObject);

        }
        else
        {
            Debug.LogError("Show Feedback panel");
            PanelModel.instance.CreateAlertPanel("RATE_NOT_FIVE_STAR", "RATE_GAME_TITLE");
            // The panel destroys its own GameObject directly instead of going through the base
            // panel handlers.
            GameObject.Destroy(gameObject);
        }

    }

}
