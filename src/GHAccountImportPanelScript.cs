/*
 * Offers to import saved progress by email or Facebook, each behind a confirmation alert built
 * from the LOGIN_WARNING and IMPORT_PROGRESS keys. InitPanel stores caller handlers that the
 * button lambdas read at click time, so it may be called any time before a click. On success the
 * panel destroys itself and then calls the stored success handler. The failure handler goes to
 * AccountModel unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class GHAccountImportPanelScript : PanelScript {
	public Button emailButton = null;
	public Text emailButtonText = null;

	public Button facebookButton = null;
	public Text facebookButtonText = null;


	protected System.Action successHandler = null;
	protected System.Action failHandler = null;

	protected override void Awake() {
		base.Awake();

		emailButton.onClick.AddListener(() => {
			Singleton<PanelModel>.instance.CreateAlertPanel((panelScript) => {
				// The import starts only when the alert invokes this callback; the close delegate
				// is null, so dismissing the alert runs nothing here.
				AccountModel.instance.ImportProgressUsingEmail(() => {
					DestroyPanel();
					if (successHandler != null) {
						successHandler();
					}
				}, failHandler);
			}, (PanelScript.CloseButtonDelegate)null, "LOGIN_WARNING", "IMPORT_PROGRESS");
		});

		facebookButton.onClick.AddListener(() => {
			Singleton<PanelModel>.instance.CreateAlertPanel((panelScript) => {
				AccountModel.instance.ImportProgressUsingFacebook(() => {
					DestroyPanel();
					if (successHandler != null) {
						successHandler();
					}
				}, failHandler);
			}, (PanelScript.CloseButtonDelegate)null, "LOGIN_WARNING", "IMPORT_PROGRESS");
		});
	}

	// Use this for initialization
	void Start () {
		UpdateLanguage (LocalizationModel.currentLanguage);
	}
		
	public override void UpdateLanguage(Language language){
		base.UpdateLanguage(language);
		title.text = LocalizationModel.GetLocalizedString("IMPORT_PROGRESS");
		description.text = LocalizationModel.GetLocalizedString("IMPORT_PROGRESS_DESC");

		emailButtonText.text = LocalizationModel.GetLocalizedString("IMPORT_EMAIL");
		facebookButtonText.text = LocalizationModel.GetLocalizedString("IMPORT_FACEBOOK");
	}

	public void InitPanel(System.Action successHandler, System.Action failHandler) {
		this.successHandler = successHandler;
		this.failHandler = failHandler;
	}
}
