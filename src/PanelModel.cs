using UnityEngine;

/// <summary>
/// Creates the panels from their prefabs, on top of the HUD.
/// </summary>
public class PanelModel : Singleton<PanelModel>
{
	const string PREFAB_FOLDER = "Prefabs/";

	/// <summary>
	/// Loads a panel prefab and puts a copy of it on the HUD, above every other panel.
	/// </summary>
	T CreatePanel<T>(string prefabName) where T : PanelScript
	{
		GameObject panel = (GameObject)Instantiate(Resources.Load(PREFAB_FOLDER + prefabName));
		panel.transform.SetParent(Singleton<HUD>.instance.transform, false);
		panel.transform.SetAsLastSibling();
		return panel.GetComponent<T>();
	}

	/// <summary>
	/// message and title are string keys, or texts shown as they are.
	/// </summary>
	public PanelScript CreateAlertPanel(string message, string title = "ALERT_TITLE")
	{
		PanelScript panel = CreatePanel<PanelScript>("AlertPanel");
		panel.SetTitle(title);
		panel.SetDescription(message);
		return panel;
	}
}
