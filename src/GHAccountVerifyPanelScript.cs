/*
 * Checks with the account model whether the player's e-mail has been verified, starting as soon as
 * the panel wakes. A loading icon shows while the check runs; when it ends, the retry button and
 * failure text appear instead. A successful check closes this panel and reopens the account panel,
 * while choosing a new e-mail clears the stored status and address before doing the same.
 */
using UnityEngine;
using UnityEngine.UI;

public class GHAccountVerifyPanelScript : PanelScript
{
    public Text emailText;

    public Button retryButton;
    public Text retryButtonText;
    public Button newEmailButton;
    public Text newEmailButtonText;

    public Image loadingIcon;
    public Text failText;

    // Set once the player leaves for a new e-mail; a check answered after that is ignored.
    bool newEmailChosen;

    protected override void Awake()
    {
        base.Awake();

        // Retrying reruns the same check, and Validate hides the button again so it cannot be
        // pressed while waiting.
        retryButton.onClick.AddListener(() => Validate());
        newEmailButton.onClick.AddListener(() =>
        {
            newEmailChosen = true;
            AccountModel.instance.SetAccountStatus(AccountStatus.None);
            AccountModel.instance.email = string.Empty;

            AccountModel.instance.ShowAccountPanel();
            DestroyPanel();
        });

        // The check starts in Awake, before Start fills in the texts, so the loading state shows
        // at once.
        Validate();
    }

	private void Start()
	{
        UpdateLanguage(LocalizationModel.currentLanguage);
	}

    public override void UpdateLanguage(Language language)
    {
        base.UpdateLanguage(language);

        title.text = LocalizationModel.GetLocalizedString("VERIFY_EMAIL");
        description.text = LocalizationModel.GetLocalizedString("VERIFYING") + ":";
        // The address is read from the model again on each language change.
        emailText.text = AccountModel.instance.email;
        failText.text = LocalizationModel.GetLocalizedString("VERIFY_EMAIL_FAILED");
        retryButtonText.text = LocalizationModel.GetLocalizedString("RETRY_VALIDATION");
        newEmailButtonText.text = LocalizationModel.GetLocalizedString("NEW_EMAIL");
    }

    void Validate()
    {
        EnableRetry(false);

        AccountModel.instance.CheckValidationStatus(() =>
        {
            if (newEmailChosen) return;
            EnableRetry(true);

            DestroyPanel();
            AccountModel.instance.ShowAccountPanel();
        },
        () =>
        {
            if (newEmailChosen) return;
            EnableRetry(true);
        });
    }

    /// <summary>
    /// True means idle, with retry and failure text shown and the loading icon hidden; false is the
    /// reverse.
    /// </summary>
    void EnableRetry(bool isEnabled)
    {
        retryButton.gameObject.SetActive(isEnabled);
        failText.gameObject.SetActive(isEnabled);

        loadingIcon.gameObject.SetActive(!isEnabled);
    }
}
