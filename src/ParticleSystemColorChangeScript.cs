/*
 * Keeps a particle system's start color in step with the money color from MoneyStateController. It
 * applies the current color in Awake and then each later change.
 */
using UnityEngine;

public class ParticleSystemColorChangeScript : MonoBehaviour
{
	ParticleSystem particleSystem;
	void Awake()
	{
		Singleton<MoneyStateController>.instance.allMoneyColorChangedDelegate += OnMoneyColorChangedHandler;

		// Must be fetched before the handler call below, which writes to it.
		particleSystem = this.GetComponent<ParticleSystem>();
		OnMoneyColorChangedHandler(Singleton<MoneyStateController>.instance.CurrentColor);
	}
	
	void OnDestroy()
	{
		Singleton<MoneyStateController>.instance.allMoneyColorChangedDelegate -= OnMoneyColorChangedHandler;
	}

	private void OnMoneyColorChangedHandler(MoneyColor newColor)
	{
		switch (newColor) 
		{
		case MoneyColor.None:
			particleSystem.startColor = Color.white;
			break;
		case MoneyColor.Normal:
			particleSystem.startColor = GHConst.MONEY_COLOR;
			break;
		case MoneyColor.Special:
			particleSystem.startColor = GHConst.GOLD_MONEY_COLOR;
			break;
		}
	}
}
