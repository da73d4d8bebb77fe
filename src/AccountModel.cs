using System;
using UnityEngine;

/// <summary>
/// The player's account: the device's advertising id that names the player to the server, the token
/// the server gave, the public name and country, the support code, and the anti-cheat state the
/// server decided.
/// </summary>
public class AccountModel : Singleton<AccountModel>, ISavableGlobal
{
	public Action DisplayNameChangedDelegate;

	public string adID = string.Empty;
	public string authToken = string.Empty;
	public string displayName = string.Empty;
	public string email = string.Empty;
	public string countryCode = string.Empty;
	public string supportCode = string.Empty;
	public CheaterState cheaterState = CheaterState.Clean;

	public void SetCheaterState(CheaterState state)
	{
		cheaterState = state;
	}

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
		return saveDict;
	}

	public void LoadSaveDictGlobal(SaveDict saveDict)
	{
		// A new player gets a new id of its own.
		adID = saveDict.GetValueOrDefault("adID", Guid.NewGuid().ToString("N"));
		authToken = saveDict.GetValueOrDefault("authToken", string.Empty);
		displayName = saveDict.GetValueOrDefault("displayName", string.Empty);
		email = saveDict.GetValueOrDefault("email", string.Empty);
		countryCode = saveDict.GetValueOrDefault("countryCode", string.Empty);
		supportCode = saveDict.GetValueOrDefault("supportCode", string.Empty);
		cheaterState = (CheaterState)saveDict.GetValueOrDefault("cheaterState", (int)CheaterState.Clean);
	}
}
