using UnityEngine;

/// <summary>
/// The HUD's menu bar: a button per tab opens its panel, and a second press closes it. The Techs tab
/// lays out the cards held at each opening, the Perks tab the diamond packs on sale.
/// </summary>
public class MenuBar : MonoBehaviour
{
	public MenuBarButton perksButton;
	public MenuBarButton techsButton;
	public GameObject perksPanel;
	public GameObject techsPanel;
	/// <summary>
	/// Under perksPanel, below the perks.
	/// </summary>
	public Transform iapList;

	Tab activeTab = Tab.Closed;

	void Start()
	{
		SwitchTab(Tab.Closed, false);
	}

	public Tab GetActiveTab()
	{
		return activeTab;
	}

	public void SwitchTab(Tab tab, bool useAnimation)
	{
		if (tab == Tab.Techs && activeTab != Tab.Techs) {
			GameObject cards = (GameObject)Instantiate(Resources.Load("Prefabs/TechCardPanelAll"));
			cards.transform.SetParent(techsPanel.transform, false);
			cards.GetComponent<TechCardPanelAllScript>().InitTechCardPanelAllScript();
		} else if (tab != Tab.Techs) {
			foreach (Transform cards in techsPanel.transform) Destroy(cards.gameObject);
		}
		if (tab == Tab.Perks && activeTab != Tab.Perks) {
			foreach (IAPItem iapItem in System.Enum.GetValues(typeof(IAPItem))) {
				GameObject item = (GameObject)Instantiate(Resources.Load("Prefabs/IAPListItem"));
				item.transform.SetParent(iapList, false);
				item.GetComponent<IAPListItem>().Initialize(iapItem);
			}
		} else if (tab != Tab.Perks) {
			foreach (Transform item in iapList) Destroy(item.gameObject);
		}
		activeTab = tab;
		perksPanel.SetActive(tab == Tab.Perks);
		techsPanel.SetActive(tab == Tab.Techs);
		perksButton.SetHighlight(tab == Tab.Perks, useAnimation);
		techsButton.SetHighlight(tab == Tab.Techs, useAnimation);
	}

	public void PerksButtonPressed()
	{
		SwitchTab(activeTab == Tab.Perks ? Tab.Closed : Tab.Perks, true);
	}

	public void TechsButtonPressed()
	{
		SwitchTab(activeTab == Tab.Techs ? Tab.Closed : Tab.Techs, true);
	}
}
