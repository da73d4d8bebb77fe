/*
 * Shows the account-creation choices and wires each of three buttons to an AccountModel request:
 * email sign-up, Facebook sign-up and progress import. Each request gets a success callback that
 * destroys this panel and a null failure callback, so on failure the panel stays open.
 * UpdateLanguage fills the labels, first from Start and again whenever the language changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class GHAccountCreatePanelScript : PanelScript {

	public Button createAccountEmailButton = null;
	public Text createAccountEmailDesc = null;
	public Text createAccountEmailReward = null;

	public Button createAccountFBButton = null;
	public Text createAccountFBDesc = null;
	public Text createAccountFBReward = null;

	public Button importProgressButton = null;
	public Text importProgressDesc = null;
	public Text importProgressDesc2 = null;

	protected override void Awake() {
		base.Awake();

		// Email button
		createAccountEmailButton.onClick.AddListener(() => {
			AccountModel.instance.CreateAccountWithEmail(() => {
				DestroyPanel();
			}, null);
		});

		// Facebook button
		createAccountFBButton.onClick.AddListener(() => {
			AccountModel.instance.CreateAccountWithFB(() => {
				DestroyPanel();
			}, null);
		});

		// Import button
		importProgressButton.onClick.AddListener(() => {
			AccountModel.instance.CreateImportProgressPanel(() => {
				DestroyPanel();
			}, null);
		});
	}

	// Use this for initialization
	void Start () {
		UpdateLanguage (LocalizationModel.currentLanguage);
	}

	public override void UpdateLanguage(Language language){
		base.UpdateLanguage(language);
		title.text = LocalizationModel.GetLocalizedString("ACCOUNT_CREATE_TITLE");
		description.text = LocalizationModel.GetLocalizedString("ACCOUNT_CREATE_DESC");

		createAccountEmailDesc.text = LocalizationModel.GetLocalizedString("ACCOUNT_CREATE_EMAIL");
		// The reward amount is a fixed number appended after the localized word, so a language
		// change updates only the word; for example, the email line reads the REWARD string
		// followed by ": 50".
		createAccountEmailReward.text = LocalizationModel.GetLocalizedString("REWARD") + ": 50";

		createAccountFBDesc.text = LocalizationModel.GetLocalizedString("ACCOUNT_CREATE_FB");
		createAccountFBReward.text = LocalizationModel.GetLocalizedString("REWARD") + ": 100";

		importProgressDesc.text = LocalizationModel.GetLocalizedString("ACCOUNT_IMPORT");
		importProgressDesc2.text = LocalizationModel.GetLocalizedString("ACCOUNT_IMPORT_DESC");
	}
}
