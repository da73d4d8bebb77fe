/*
 * Tints this object's SpriteRenderer to match the money colour. Start subscribes to the
 * controller's change event and applies the current colour at once, and OnDestroy unsubscribes.
 * None gives white, and a value the switch does not list leaves the colour unchanged.
 */
using UnityEngine;

public class SpriteColorChangeScript : MonoBehaviour {

	private SpriteRenderer sprite;

	void Start () 
	{
		Singleton<MoneyStateController>.instance.allMoneyColorChangedDelegate += OnMoneyColorChangedHandler;

		sprite = GetComponent<SpriteRenderer>();
		OnMoneyColorChangedHandler(Singleton<MoneyStateController>.instance.CurrentColor);
	}

	void OnDestroy()
	{
		Singleton<MoneyStateController> .instance.allMoneyColorChangedDelegate -= OnMoneyColorChangedHandler;

	}

	void OnMoneyColorChangedHandler(MoneyColor newColor) 
	{
		switch (newColor) 
		{
		case MoneyColor.None:
			sprite.color = Color.white;
			break;
		
		case MoneyColor.Normal:
			sprite.color = GHConst.MONEY_COLOR;
			break;

		case MoneyColor.Special:
			sprite.color = GHConst.GOLD_MONEY_COLOR;
			break;
		}
	}
}
