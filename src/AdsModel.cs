using UnityEngine;

/// <summary>
/// The game's links to its stores. ShowRateGamePage opens the game's page in the store it was
/// installed from, where the player can rate it; the page is found by the bundle identifier.
/// </summary>
public class AdsModel : Singleton<AdsModel>
{
	private const string GOOGLE_PLAY_PAGE = "https://play.google.com/store/apps/details?id=";
	private const string AMAZON_APPSTORE_PAGE = "amzn://apps/android?p=";

	public void ShowRateGamePage()
	{
		string storePage = GameModel.isAmazonAppStore ? AMAZON_APPSTORE_PAGE : GOOGLE_PLAY_PAGE;
		Application.OpenURL(storePage + GameModel.bundleIdentifier);
	}
}
