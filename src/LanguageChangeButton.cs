/*
 * Sets the assigned language when the button is clicked, then closes the enclosing selection
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 语言选择按钮组件。
/// </summary>
/// <remarks>
/// 该类需要一个指针（向下）指向带 Button 组件的游戏物件，另一个指针（向上）指向选择面板。
/// </remarks>
public class LanguageChangeButton : MonoBehaviour {

	public Button	button;
	public Language	language;

	private void Awake()
	{
		button.onClick.AddListener(ButtonClicked);
	}
	
	private void ButtonClicked()
	{
		LocalizationModel.instance.SetLanguage(language);
		// Requires a PanelScript on the grandparent; otherwise GetComponent returns null and this
		// call throws.
		transform.parent.parent.GetComponent<PanelScript>().DestroyPanel();
	}
}
