/*
 * Collects an email and password, checks both locally and hands them to a caller-supplied
 * SubmitDelegate. InitPanel sets the title key and the delegate, and when the account already has
 * an email it prefills and locks that field. The Yes button runs the inherited yes delegate and
 * then Submit. Submit validates the email before the password and stops at the first failure, so
 * one click shows at most one error alert.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;


//This is the panel that pops up that asks players to type in their email and password
public class GHAccountLoginPanelScript : PanelScript {
	public InputField emailInputField = null;
	public Text emailLabel = null;

	public InputField passwordInputField = null;
	public Text passwordLabel = null;

	public GameObject emailPencil = null;

	private string titleKey = string.Empty;

	public SubmitDelegate submitDelegate = null;
	public delegate void SubmitDelegate(PanelScript panelScript, string email, string password);

	void Start () {
		UpdateLanguage (LocalizationModel.currentLanguage);
	}

	public override void UpdateLanguage(Language language){
		base.UpdateLanguage(language);
		// titleKey is read only here, so the title shows InitPanel's key only if InitPanel ran
		// before this call.
		title.text = LocalizationModel.GetLocalizedString(titleKey);

		emailLabel.text = LocalizationModel.GetLocalizedString("EMAIL");
		passwordLabel.text = LocalizationModel.GetLocalizedString("PASSWORD");

		yesButtonText.text = LocalizationModel.GetLocalizedString("SUBMIT");
		noButtonText.text = LocalizationModel.GetLocalizedString("CANCEL");
	}

	public void InitPanel(string titleKey, SubmitDelegate submitDelegate) {
		this.submitDelegate = submitDelegate;
		this.titleKey = titleKey;

		if (!string.IsNullOrEmpty(AccountModel.instance.email)) {
			emailInputField.text = AccountModel.instance.email;
			emailInputField.interactable = false;
			emailPencil.SetActive(false);
		}
	}

	protected override void YesButtonHandler() {
		if (playClickSound)
			AudioController.instance.PlaySound(SoundEnum.ButtonClick, null, 1f);

		// This delegate fires before validation, so it runs even when the input is then rejected.
		if (yesButtonDelegate != null) {
			yesButtonDelegate(this);
		}

		Submit();
	}

	private void Submit() {
		string email = emailInputField.text;
		string password = passwordInputField.text;

		if (!ValidateEmail(email)) {
			return;
		}

		if (!ValidatePassword(password)) {
			return;
		}

		if (submitDelegate != null) {
			submitDelegate(this, email, password);
		}
	}

	protected bool ValidatePassword(string checkString) {
		// The checks run in order, and a non-word character wins over length, so "ab!" reports
		// ALPHANUMERIC_ONLY rather than too short. Otherwise 5 characters is too short and 13 is
		// too long, leaving lengths 6 to 12.
		if (Regex.IsMatch(checkString, @"[\W]")) {
			Singleton<PanelModel>.instance.CreateAlertPanel("ALPHANUMERIC_ONLY", "ERROR");
			return false;
		}
		
		if (checkString.Length < 6) {
			Singleton<PanelModel>.instance.CreateAlertPanel("PASSWORD_TOO_SHORT", "ERROR");
			return false;
		}

		if (checkString.Length > 12) {
			Singleton<PanelModel>.instance.CreateAlertPanel("PASSWORD_TOO_LONG", "ERROR");
			return false;
		}

		return true;
	}

	protected bool ValidateEmail(string checkString) {
		//http://regexlib.com/REDetails.aspx?regexp_id=235
		bool validEmail = Regex.IsMatch(checkString, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");

		//Alert the user that is an invalid email
		if (!validEmail) {
			Singleton<PanelModel>.instance.CreateAlertPanel("INVALID_EMAIL", "ERROR");
		}

		return validEmail;
	}
}
