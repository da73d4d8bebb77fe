/*
 * Holds the UI pieces of one marketplace card slot, which the marketplace panel fills in.
 */
using UnityEngine;
using UnityEngine.UI;

public class MarketplaceDailyCardContainer : MonoBehaviour {
	
	public Button cardButton;
	public Image cardImage;
	public Text costText;
	public Button buyButton;
	public Text buyText;
	public GameObject newIcon;
	public Text newIconText;
}
