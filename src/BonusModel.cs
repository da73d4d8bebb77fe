/*
 * Stores one multiplier per BonusType and sets them all to 1 in Awake and on each GameController
 * game reset. ModifyBonus multiplies the stored value, and once the game is loaded it reports the
 * new total through bonusUpdatedDelegate. The reset handler is subscribed in Awake and removed in
 * OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BonusModel : Singleton<BonusModel> {

	public Action<BonusType, double> bonusUpdatedDelegate;

	private Dictionary<BonusType, double> allBonuses = new Dictionary<BonusType, double>();

	// Use this for initialization
	void Awake () {
		Singleton<GameController>.instance.GameResetDelegate += GameResetHandler;
		ResetAllBonuses();
	}

	void OnDestroy() {
		Singleton<GameController>.instance.GameResetDelegate -= GameResetHandler;
	}


	void GameResetHandler() {
		ResetAllBonuses();
	}

	public void ResetBonus(BonusType bonusType) {
		allBonuses[bonusType] = 1;
	}

	public void ResetAllBonuses() {
		// Filling in every enum value gives GetBonus and ModifyBonus a key for every BonusType.
		foreach (BonusType bonusType in Enum.GetValues(typeof(BonusType))) {
			ResetBonus(bonusType);
		}
	}

	public double GetBonus(BonusType bonusType) {
		return allBonuses[bonusType];
	}

	public void ModifyBonus(BonusType bonusType, double value) {

		// A zero factor is refused because it would wipe out the stacked value, and later
		// multiplications could not bring it back.
		if (value == 0) {
			Debug.LogError("Bonus value cannot be 0");
			return;
		}

		// Bonuses stack by multiplication: starting at 1, factors of 2 and then 1.5 give 3.
		double newValue = allBonuses[bonusType] * value;
		allBonuses[bonusType] = newValue;
		// Changes made before the game is loaded are stored without notifying anyone.
		if (bonusUpdatedDelegate != null && GameController.isGameLoaded) {
			bonusUpdatedDelegate(bonusType, newValue);
		}
	}

	public void TestPrintAllBonuses() {
		string textToTest = "Bonuses:";
		foreach (BonusType bonusType in allBonuses.Keys) {
			textToTest += "\n" + bonusType + ":" + allBonuses[bonusType];
		}
		Singleton<PanelModel>.instance.CreateAlertPanel(textToTest);
		Debug.LogError(textToTest);
	}

}
