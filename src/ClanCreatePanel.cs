/*
 * Drives a panel that either creates a new clan or edits the settings of the clan held in
 * ClanModel. Awake wires the buttons and cost labels, and Init then picks the mode: settings mode
 * fills the fields from the current clan, locks the name and shows Save, while create mode shows
 * the normal or sale Create button. The required net worth is chosen by stepping through the
 * titles array, and its number is later parsed back out of the displayed text. Create and Save
 * both validate the fields, block the screen and call ClanController; on success they open the
 * clan forum panel and destroy this panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class ClanCreatePanel : PanelScript 
{
    [Header("Clan Name Stuff")]
    public InputField clanNameInputField;
    public GameObject clanNameEditButton;

    [Header("Description")]
    public InputField descriptionInputField;

    /// <summary>
    /// Each title must contain a number in parentheses. Splitting on '(' and ')' and taking element
    /// 1 reads it, so "Rich (6)" gives ["Rich ", "6", ""] and then 6. A title with no '(' throws.
    /// </summary>
    public string[] titles; // Array of titles to cycle through

    /// <summary>
    /// Localization keys indexed in step with titles, so this array needs at least as many entries
    /// as titles.
    /// </summary>
    public string[] locTitles;

    public Text requiredNetworthText;

    private int currTitleIndex;

    [Header("Visibility and Privacy")]
    public ToggleSelection privacyToggle;
    public ToggleSelection visibilityToggle;

    public Button createButton;
    public Button saveButton;
    public Button leaveButton;

    public Button createSaleButton;

    public Text createCostText;
    public Text createCostTextSale;
    public Text createCostTextNonSale;

    [Header("Buttons")]
    public Button leftButtonTitle;
    public Button rightButtonTitle;

    [Header("Code objects")]
    public GameObject codes;
    public Text joinCodeText;
    public Text clanCodeText;
    public Button refreshJoinCodeButton;

    public Text clanNameLabel;

    public InputField field1;
    private ClanForumPanelScript forumPanel;

    /// <summary>
    /// -1 means this panel holds no keyboard screen blocker.
    /// </summary>
    private int screenBlockedId = -1;
    /// <summary>
    /// Set only in settings mode, and PrivacyToggled reacts only when it is true.
    /// </summary>
    private bool isSetting;

    protected override void Awake () 
    {
        base.Awake();
        privacyToggle.onSelectionChanged += PrivacyToggled;

        createButton.onClick.AddListener(CreateButtonClicked);
        createSaleButton.onClick.AddListener(CreateButtonClicked);
        saveButton.onClick.AddListener(SaveButtonClicked);

        leftButtonTitle.onClick.AddListener(() => 
        {
            TitleButtonClicked(true);
        });

        rightButtonTitle.onClick.AddListener(() => 
        {
            TitleButtonClicked(false);
        });

        createCostText.text = ServerVarsModel.createClanCost.ToString();
        createCostTextNonSale.text = ServerVarsModel.createClanCost.ToString();
        createCostTextSale.text = ServerVarsModel.createClanSaleCost.ToString();
    }

    public void Init(bool isSettingsPanel, ClanForumPanelScript forumPanel = null)
    {
        this.forumPanel = forumPanel;

        // Shows the first title by default. In settings mode the loop below may replace it with
        // the title matching the clan.
        requiredNetworthText.text = LocalizationModel.GetLocalizedString(locTitles[0]) + " " + titles[0];

        if(isSettingsPanel && ClanModel.instance.clan != null)
        {
            clanNameInputField.text = ClanModel.instance.clan.Name;
            clanNameInputField.interactable = false;
            clanNameEditButton.SetActive(false);

            descriptionInputField.text = ClanModel.instance.clan.Description;
            for(int i = 0; i < titles.Length; i++)
            {
                string title = titles[i];
                string titleNumberString = title.Split('(', ')')[1];
                // If no title matches the clan's exponent, the text and index stay at the first
                // title. If several match, the last one wins.
                if(int.Parse(titleNumberString) == ClanModel.instance.clan.RequiredNetWorthExponents)
                {
                    currTitleIndex = i;
                    requiredNetworthText.text = LocalizationModel.GetLocalizedString(locTitles[i]) + " " + titles[i];
                }
            }

            // Privacy index 0 means private. Visibility index 1 means global, matching how
            // SaveButtonClicked clears CountryCode for index 1.
            privacyToggle.SetSelection(ClanModel.instance.clan.IsPrivateClan ? 0 : 1, false);
            visibilityToggle.SetSelection(ClanModel.instance.clan.IsGlobalClan ? 1 : 0, false);

            createButton.gameObject.SetActive(false);
            createSaleButton.gameObject.SetActive(false);
            saveButton.gameObject.SetActive(true);

            codes.SetActive(ClanModel.instance.clan.IsPrivateClan);
            joinCodeText.text = ClanModel.instance.clan.JoinCode;
            clanCodeText.text = "Clan Code: " + ClanModel.instance.clan.ClanID;

            refreshJoinCodeButton.onClick.AddListener(RefreshJoinCodeButtonPressed);

            isSetting = true;
        }
        else
        {
            // New clans default to index 1 on both toggles, which is public and global.
            privacyToggle.selectedIndex = 1;
            privacyToggle.SetSelection(1, false);
            visibilityToggle.selectedIndex = 1;

            if(ClanController.instance.clanSaleActive)
            {
                createButton.gameObject.SetActive(false);
                createSaleButton.gameObject.SetActive(true);
            }
            else
            {
                createButton.gameObject.SetActive(true);
                createSaleButton.gameObject.SetActive(false);
            }
            saveButton.gameObject.SetActive(false);

            codes.SetActive(false);
        }
    }

    void Update()
    {
        // Holds one blocker while the on-screen keyboard is visible. It is added once when the
        // keyboard appears and released when it hides.
        if(TouchScreenKeyboard.visible && screenBlockedId == -1)
        {
            screenBlockedId = ScreenBlocker.Add(999f, false);
        }
        else if(!TouchScreenKeyboard.visible && screenBlockedId != -1)
        {
            ScreenBlocker.Remove(screenBlockedId);
            screenBlockedId = -1;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Passes along whatever blocker id the keyboard logic still holds, so none is left behind
        // when the panel goes.
        ScreenBlocker.Remove(screenBlockedId);
    }

    private void CreateButtonClicked()
    {
        // CheckFields returns true when validation failed, and it has already shown the alerts.
        if(CheckFields ()) 
            return;

        // If the player is already in a clan, only the confirm callback goes on to create. The
        // other two callbacks just close the confirmation panel.
        if (ClanModel.instance.clan != null)
        {
            PanelModel.instance.CreateConfirmationPanel((PanelScript script) => {
                CreateClan();
            }, (PanelScript iPanelScript) => {
                iPanelScript.DestroyPanel();
            }, (PanelScript iPanelScript) => {
                iPanelScript.DestroyPanel();
            }, "CLAN_ALREADY_JOINED_DESCRIPTION", "CLAN_TITLE");
        }
        else
        {
            CreateClan();
        }
    }

    private void CreateClan()
    {
        // The sale cost replaces the normal cost while a clan sale is active, matching which
        // Create button Init showed.
        int clanCost = ServerVarsModel.createClanCost;
        if(ClanController.instance.clanSaleActive)  //if sale, pass in the sale cost instead
        { 
            clanCost = ServerVarsModel.createClanSaleCost;
        }

        if (IAPModel.instance.CheckEnoughDiamond(clanCost, true))
        {
            // The id is kept so the server callback can remove this exact blocker.
            int blockId = ScreenBlocker.Add(30, true);

            string requiredNetWorthNumberString = requiredNetworthText.text;
            // Reads the exponent from the displayed text rather than currTitleIndex. This relies
            // on the localized prefix containing no '(' of its own.
            string numberString = requiredNetWorthNumberString.Split('(', ')')[1];

            // Each toggle becomes a bool that is true when its index is 0.
            ClanController.instance.CreateClan(clanNameInputField.text, descriptionInputField.text, visibilityToggle.selectedIndex == 0, privacyToggle.selectedIndex == 0, int.Parse(numberString), (bool success) => {
                ScreenBlocker.Remove(blockId);

                // On failure the blocker is removed but the panel stays open, so the player can
                // retry.
                if (success)
                {
                    PanelModel.instance.CreateClanForumPanel();
                    DestroyPanel();
                }
            });
        }
    }

    private void SaveButtonClicked()
    {
        if(CheckFields ()) 
            return;

        // Same flow as create, except that the clan name is not sent.
        int blockId = ScreenBlocker.Add(30, true);

        string requiredNetWorthNumberString = requiredNetworthText.text;
        string numberString = requiredNetWorthNumberString.Split('(', ')')[1];

        ClanController.instance.UpdateClanSettings(descriptionInputField.text, visibilityToggle.selectedIndex == 0,  privacyToggle.selectedIndex == 0, int.Parse(numberString), (bool success) => {
            ScreenBlocker.Remove(blockId);
            if (success)
            {
                // The local clan is updated only after the server reports success, so a failed
                // save leaves the model unchanged.
                ClanModel.instance.clan.Description = descriptionInputField.text;
                if(visibilityToggle.selectedIndex == 1)
                {
                    ClanModel.instance.clan.CountryCode = null;
                }
                ClanModel.instance.clan.IsPrivateClan = privacyToggle.selectedIndex == 0;
                ClanModel.instance.clan.RequiredNetWorthExponents = int.Parse(numberString);

                // Any forum panel already open is closed before a fresh one is created, so it
                // shows the new settings.
                if(forumPanel != null)
                {
                    forumPanel.DestroyPanel();
                }
                PanelModel.instance.CreateClanForumPanel();
                DestroyPanel();
            }
        });
    }

    private bool CheckFields()
    {
       bool returnValue = false;

       // Accepts 4 to 16 ASCII letters or digits, so "ab12" passes while "ab" or "a b1" fail. This
       // check also runs in settings mode, where the name cannot be edited.
       Regex rgx = new Regex("^[a-zA-Z0-9]{4,16}$");    // Only lets through 4-16 alphabetical and numeric values.

        if(!rgx.IsMatch(clanNameInputField.text))
        {
            PanelModel.instance.CreateAlertPanel(LocalizationModel.GetLocalizedString("NAME_ERROR"), LocalizationModel.GetLocalizedString("ERROR"));
            returnValue = true;
        }

        // Both checks always run, so both alerts can appear together.
        if(string.IsNullOrEmpty(descriptionInputField.text))
        {
            PanelModel.instance.CreateAlertPanel(LocalizationModel.GetLocalizedString("REQ_DEC"), LocalizationModel.GetLocalizedString("ERROR"));

            returnValue = true;
        }

        return returnValue;
    }


    private void TitleButtonClicked(bool isLeft)
    {
        // Stepping clamps rather than wraps. Pressing left at index 0 gives -1, which clamps back
        // to 0.
        currTitleIndex += isLeft ? -1 : 1 ;
        currTitleIndex = Mathf.Clamp(currTitleIndex , 0 , titles.Length - 1);

        requiredNetworthText.text = LocalizationModel.GetLocalizedString(locTitles[currTitleIndex]) + " " + titles[currTitleIndex];
    }

    private void RefreshJoinCodeButtonPressed()
    {
        int blockerID = ScreenBlocker.Add(100f, true);
        ClanController.instance.RefreshJoinCode((string newJoinCode) => 
            {
                // An empty code from the controller signals failure. The old code stays on screen
                // and an alert is shown instead.
                if(newJoinCode != string.Empty)
                {
                    joinCodeText.text = newJoinCode;
                }
                else
                {
                    PanelModel.instance.CreateAlertPanel("Failed to refresh join code.", "Notifcation");
                }

                // The blocker is released on both success and failure.
                ScreenBlocker.Remove(blockerID);
            }
        );
    }

    private void PrivacyToggled(int index)
    {
        if(isSetting)
        {
            // The code area is toggled only while the stored clan is private. Index 0 (private)
            // shows it and any other index hides it.
            if(ClanModel.instance.clan.IsPrivateClan)
            {
                if (index == 0)
                {
                    codes.SetActive(true);
                }
                else
                {
                    codes.SetActive(false);
                }
            }
        }
    }
}
