using System;
using UnityEngine;

/// <summary>
/// The player's account: the device's advertising id that names the player to the server, the token
/// the server gave, the public name and country, the support code (the server's player code), the
/// anti-cheat state the server decided, and the e-mail account. SyncPlayer sends the progress to the
/// server and takes back what the server holds.
/// </summary>
public class AccountModel : Singleton<AccountModel>, ISavableGlobal
{
	const string FACEBOOK_NOT_SIGNED_IN = "FACEBOOK_LOGIN_FAILED";

	public Action DisplayNameChangedDelegate;

	public string adID = string.Empty;
	public string authToken = string.Empty;
	public string displayName = string.Empty;
	public string email = string.Empty;
	public string countryCode = string.Empty;
	public string supportCode = string.Empty;
	public CheaterState cheaterState = CheaterState.Clean;
	public AccountStatus accountStatus = AccountStatus.None;

	bool syncedToServer;

	void Awake()
	{
		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
		ServerRequest.OnNeedToLogin += NeedToLoginHandler;
	}

	void OnDestroy()
	{
		Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
		ServerRequest.OnNeedToLogin -= NeedToLoginHandler;
	}

	/// <summary>
	/// The server refused the token: it is dropped and the player registers again. Without a token
	/// the registration is already on its way.
	/// </summary>
	void NeedToLoginHandler()
	{
		if (string.IsNullOrEmpty(authToken)) return;
		authToken = string.Empty;
		SyncPlayer();
	}

	void GameLoadedHandler(bool isNewGame, bool isNewWorld)
	{
		SyncPlayer();
	}

	public void SetCheaterState(CheaterState state)
	{
		cheaterState = state;
	}

	public void SetAccountStatus(AccountStatus status)
	{
		accountStatus = status;
		Singleton<SaveModel>.instance.Save();
	}

	/// <summary>
	/// True once the server has answered a sync in this session.
	/// </summary>
	public bool IsSyncedToServer()
	{
		return syncedToServer;
	}

	#region Server sync

	/// <summary>
	/// A player the server does not know yet registers first. needToForceReset makes the worlds
	/// take the server's prestige state (after a prestige the server refused, or an import).
	/// </summary>
	public void SyncPlayer(bool needToForceReset = false)
	{
		if (string.IsNullOrEmpty(authToken)) {
			ServerAPI.RegisterPlayer(adID, (ServerResponse response) => {
				if (!response.IsSuccess) {
					syncedToServer = false;
					return;
				}
				SetIdentity(response);
				SyncPlayer(needToForceReset);
			});
			return;
		}
		ServerAPI.SyncPlayer(displayName,
		                     Singleton<PlayerModel>.instance.netWorth,
		                     Singleton<AchievementModel>.instance.statsMaxNetworth,
		                     (int)Singleton<GameModel>.instance.currentWorld,
		                     Singleton<IAPModel>.instance.GetDiamondsReceived(),
		                     Singleton<IAPModel>.instance.GetDiamondsSpent(),
		                     SyncPlayerHandler, needToForceReset);
	}

	void SyncPlayerHandler(ServerResponse response)
	{
		syncedToServer = response.IsSuccess;
		if (!response.IsSuccess) {
			return;
		}
		countryCode = response.GetString("country_code");
		supportCode = response.GetString("player_code");
		Singleton<CountryModel>.instance.SyncCountryModelToServer(response, (bool)response.Sender);
		Singleton<IAPModel>.instance.SyncDiamondToServer(response, true);
		Singleton<SaveModel>.instance.Save();
	}

	void SetIdentity(ServerResponse response)
	{
		authToken = response.GetString("auth_token");
		supportCode = response.GetString("player_code");
		Singleton<SaveModel>.instance.Save();
	}

	#endregion

	#region Account panels

	/// <summary>
	/// With no account: the create panel; waiting for the e-mail's link: the verify panel; verified:
	/// the account's e-mail.
	/// </summary>
	public void ShowAccountPanel()
	{
		switch (accountStatus) {
		case AccountStatus.None:
			Singleton<PanelModel>.instance.CreatePanel<GHAccountCreatePanelScript>("GHAccountCreatePanel");
			break;
		case AccountStatus.Unverified:
			Singleton<PanelModel>.instance.CreatePanel<GHAccountVerifyPanelScript>("GHAccountVerifyPanel");
			break;
		default:
			Singleton<PanelModel>.instance.CreateAlertPanel(email, "ACCOUNT");
			break;
		}
	}

	void ShowLoginPanel(string titleKey, GHAccountLoginPanelScript.SubmitDelegate submit)
	{
		Singleton<PanelModel>.instance.CreatePanel<GHAccountLoginPanelScript>("GHAccountLoginPanel").InitPanel(titleKey, submit);
	}

	public void CreateAccountWithEmail(Action success, Action fail)
	{
		ShowLoginPanel("ACCOUNT_CREATE_EMAIL", (PanelScript loginPanel, string newEmail, string password) => {
			ServerAPI.AccountCreateEmail(newEmail, password, (ServerResponse response) => {
				if (!response.IsSuccess) {
					Singleton<PanelModel>.instance.CreateAlertPanel(response.ErrorMessage, "ERROR");
					if (fail != null) fail();
					return;
				}
				email = newEmail;
				SetAccountStatus(AccountStatus.Unverified);
				loginPanel.DestroyPanel();
				if (success != null) success();
				ShowAccountPanel();
			});
		});
	}

	/// <summary>
	/// Facebook sign-in is a service that is not here: it never signs in.
	/// </summary>
	public void CreateAccountWithFB(Action success, Action fail)
	{
		Singleton<PanelModel>.instance.CreateAlertPanel(FACEBOOK_NOT_SIGNED_IN, "ERROR");
		if (fail != null) fail();
	}

	public void ImportProgressUsingFacebook(Action success, Action fail)
	{
		CreateAccountWithFB(success, fail);
	}

	/// <summary>
	/// Asks the server whether the e-mail's link was followed; a verified account gets the server's
	/// reward with the next sync.
	/// </summary>
	public void CheckValidationStatus(Action success, Action fail)
	{
		ServerAPI.AccountVerificationStatus((ServerResponse response) => {
			if (response.IsSuccess && response.GetBool("verified")) {
				SetAccountStatus(AccountStatus.Verified);
				SyncPlayer();
				if (success != null) success();
			} else if (fail != null) {
				fail();
			}
		});
	}

	public void CreateImportProgressPanel(Action success, Action fail)
	{
		Singleton<PanelModel>.instance.CreatePanel<GHAccountImportPanelScript>("GHAccountImportPanel").InitPanel(success, fail);
	}

	/// <summary>
	/// Logs in to an e-mail account made on another device: this device becomes that player and
	/// takes the server's progress and name. With no reply from the server, a connection is needed.
	/// </summary>
	public void ImportProgressUsingEmail(Action success, Action fail)
	{
		ShowLoginPanel("IMPORT_EMAIL", (PanelScript loginPanel, string loginEmail, string password) => {
			ServerAPI.AccountLogin(loginEmail, password, (ServerResponse response) => {
				if (!response.IsSuccess) {
					Singleton<PanelModel>.instance.CreateAlertPanel(response.ErrorCode == "Unknown" ? "INTERNET_REQUIRED" : "LOGIN_FAILED", "ERROR");
					if (fail != null) fail();
					return;
				}
				SetIdentity(response);
				email = loginEmail;
				displayName = response.GetString("name");
				if (DisplayNameChangedDelegate != null) DisplayNameChangedDelegate();
				SetAccountStatus(AccountStatus.Verified);
				loginPanel.DestroyPanel();
				SyncPlayer(true);
				if (success != null) success();
			});
		});
	}

	#endregion

	public SaveDict GetSaveDictGlobal()
	{
		SaveDict saveDict = new SaveDict();
		saveDict.Add("adID", adID);
		saveDict.Add("authToken", authToken);
		saveDict.Add("displayName", displayName);
		saveDict.Add("email", email);
		saveDict.Add("countryCode", countryCode);
		saveDict.Add("supportCode", supportCode);
		saveDict.Add("cheaterState", (int)cheaterState);
		saveDict.Add("accountStatus", (int)accountStatus);
		return saveDict;
	}

	public void LoadSaveDictGlobal(SaveDict saveDict)
	{
		// A new player gets a new id of its own.
		adID = saveDict.GetValueOrDefault("adID", Guid.NewGuid().ToString("N"));
		authToken = saveDict.GetValueOrDefault("authToken", string.Empty);
		displayName = saveDict.GetValueOrDefault("displayName", string.Empty);
		if (DisplayNameChangedDelegate != null) DisplayNameChangedDelegate();
		email = saveDict.GetValueOrDefault("email", string.Empty);
		countryCode = saveDict.GetValueOrDefault("countryCode", string.Empty);
		supportCode = saveDict.GetValueOrDefault("supportCode", string.Empty);
		cheaterState = (CheaterState)saveDict.GetValueOrDefault("cheaterState", (int)CheaterState.Clean);
		accountStatus = (AccountStatus)saveDict.GetValueOrDefault("accountStatus", (int)AccountStatus.None);
	}
}
