/*
 * Holds the selected money colour, starting at None, and tells the subscribed delegate whenever
 * ChangeColor sets one, even when it is the same colour.
 */
using System;

public class MoneyStateController: Singleton<MoneyStateController>{

	private MoneyColor selectedColor = MoneyColor.None;
	public Action<MoneyColor> allMoneyColorChangedDelegate;

	public MoneyColor CurrentColor{
		get{
			return selectedColor;
		}
	}

	public void ChangeColor(MoneyColor newColor){
		selectedColor = newColor;
		if (allMoneyColorChangedDelegate!= null){
			allMoneyColorChangedDelegate(newColor);
		}
	}
}
