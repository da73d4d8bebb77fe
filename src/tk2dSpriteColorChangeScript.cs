/*
 * Tints this object's tk2dSprite to match the money color. The tint is white for None and the
 * normal or gold money color otherwise. It is applied at start and on each color-change event
 * until the object is destroyed.
 */
using UnityEngine;

public class tk2dSpriteColorChangeScript : MonoBehaviour 
{
    private tk2dSprite sprite;

	// Use this for initialization
	void Start () 
    {
        Singleton<MoneyStateController>.instance.allMoneyColorChangedDelegate += OnMoneyColorChangedHandler;

        sprite = GetComponent<tk2dSprite>();
        // The sprite is fetched first because the handler writes to it. This call syncs the tint
        // without waiting for a change.
        OnMoneyColorChangedHandler(Singleton<MoneyStateController>.instance.CurrentColor);
	}

    void OnDestroy()
    {
        Singleton<MoneyStateController>.instance.allMoneyColorChangedDelegate -= OnMoneyColorChangedHandler;
    }

	private void OnMoneyColorChangedHandler(MoneyColor newColor)
    {
        // A MoneyColor outside these three cases leaves the tint unchanged.
        switch(newColor)
        {
            case MoneyColor.None:
            {
                sprite.color = Color.white;
                break;
            }

            case MoneyColor.Normal:
            {
                sprite.color = GHConst.MONEY_COLOR;
                break;
            }

            case MoneyColor.Special:
            {
                sprite.color = GHConst.GOLD_MONEY_COLOR;
                break;
            }
        }
    }
}
