/*
 * Keeps a text field showing the diamond count, refreshing it on enable and on each change while
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiamondUI : MonoBehaviour 
{
	public Text diamondCountText;

	void Start()
	{
		UpdateDiamond (IAPModel.instance.diamonds);
	}

	void OnEnable()
	{
		IAPModel.instance.diamondChangedDelegate += UpdateDiamond;
		UpdateDiamond (IAPModel.instance.diamonds);
	}

	void OnDisable()
	{
		IAPModel.instance.diamondChangedDelegate -= UpdateDiamond;
	}

	void UpdateDiamond(int diamond)
	{
		diamondCountText.text = diamond.ToString();
	}
}
