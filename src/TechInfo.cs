/*
 * Holds one tech card's definition and level and turns them into per-bonus amounts that are pushed
 * into the bonus model. InitTechInfo stores the definition, sets every amount to 1 and subscribes
 * to tech-card and save-load events, and CleanUp unsubscribes. Level changes recompute the amounts
 * and send each change to the bonus model as a ratio of new to old amount. Leader cards also
 * recompute when another card in their set changes or a save loads, because their amounts scale
 * with the set count.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class TechInfo {
	public int techID {
		get; private set;
	}

	public int level {
		get; private set;
	}

	public BonusType[] bonusType {
		get; private set;
	}
	/// <summary>
	/// Current effective value per bonus type; it starts at 1, so the first refresh passes the full
	/// amount as its ratio.
	/// </summary>
	public ObscuredFloat[] amount {
		get; private set;
	}
	public ObscuredFloat[] baseAmount {
		get; private set;
	}

	public bool isLeader {
		get; private set;
	}
	public bool isGolden {
		get; private set;
	}

	public int setID {
		get; private set;
	}

	public int numBonusTypes {
		get; private set;
	}



	/// <summary>
	/// The first line holds the ID, level, set and flags, then each bonus with its current amount;
	/// leaders also show the base amount per set card.
	/// </summary>
	public override string ToString () {
		string retval = string.Empty;

		retval = "techID:" + techID + ", level:" + level + ", set:" + setID;
		if (isLeader) {
			retval += ", Leader";
		}
		if (isGolden) {
			retval += ", Golden";
		}
		retval += "\n";

		for (int i = 0; i < numBonusTypes; i ++) {
			if(i > 0) {
				retval += ", ";
			}
			retval += "[" + i + "]" + bonusType[i] + " x " + amount[i];
			if(isLeader) {
				retval += "(" + baseAmount[i] + " per set" + setID + " card)";
			}
		}

		return retval;
	}

	public string GetDescription() {
		return LocalizationModel.GetLocalizedString("TECH_CARD_DESCRIPTION_"+techID);
	}

	public string GetDescriptionName() {
		return LocalizationModel.GetLocalizedString("TECH_CARD_DESCRIPTION_NAME_"+techID);
	}

	public string GetSetName() {
		return setID > 0 ? LocalizationModel.GetLocalizedString("TECH_CARD_SET_NAME_"+setID) : string.Empty;
	}

	public string GetCardName() {
		return LocalizationModel.GetLocalizedString("TECH_CARD_NAME_"+techID);
	}

	public void InitTechInfo(int iTechID, BonusType[] iBonusType, ObscuredFloat[] iBaseAmount, bool iIsLeader, bool iIsGolden, int iSetID, int iNumBonusTypes) {
		techID = iTechID;
		bonusType = iBonusType;
		baseAmount = iBaseAmount;
		isLeader = iIsLeader;
		isGolden = iIsGolden;
		setID = iSetID;
		numBonusTypes = iNumBonusTypes;

		numBonusTypes = iNumBonusTypes;
		// A starting value of 1 means a card at level 0 adds no change to any bonus.
		amount = new ObscuredFloat[numBonusTypes];
		for(int i=0; i<numBonusTypes; i++) {
			amount[i] = 1;
		}

		Singleton<TechModel>.instance.TechCardChangedDelegate += TechCardChangedHandler;
		Singleton<GameController>.instance.SaveFileLoadedDelegate += SaveFileLoadedHandler;
	}

	/// <summary>
	/// The amount array is new, but the bonusType and baseAmount arrays are shared with the
	/// original; the clone is not subscribed to any events.
	/// </summary>
	public TechInfo Clone() {
		TechInfo newTechInfo = new TechInfo();

		newTechInfo.techID = techID;
		newTechInfo.bonusType = bonusType;
		newTechInfo.baseAmount = baseAmount;
		newTechInfo.isLeader = isLeader;
		newTechInfo.isGolden = isGolden;
		newTechInfo.setID = setID;
		newTechInfo.level = level;
		newTechInfo.numBonusTypes = numBonusTypes;
		newTechInfo.amount = new ObscuredFloat[numBonusTypes];
		for(int i=0; i<numBonusTypes; i++) {
			newTechInfo.amount[i] = amount[i];
		}

		return newTechInfo;
	}

	public void CleanUp() {
		Singleton<TechModel>.instance.TechCardChangedDelegate -= TechCardChangedHandler;
		Singleton<GameController>.instance.SaveFileLoadedDelegate -= SaveFileLoadedHandler;
	}

	void TechCardChangedHandler(TechInfo newTechInfo) {
		// Only leaders depend on other cards, and only on changes to a different card of the same
		// set.
		if(isLeader && newTechInfo.techID != techID && newTechInfo.setID == setID) {
			RefreshAmounts();
		}
	}

	void SaveFileLoadedHandler(bool newGame, bool newWorld) {
		if(isLeader) {
			RefreshAmounts();
		}
	}

	#region Saving

	/// <summary>
	/// Only ID and level are read back; amounts are not restored here, and SetLevelFromSave
	/// recomputes and applies them.
	/// </summary>
	public void LoadSaveDict(Dictionary<string,object> saveDict) {
		techID = (int)saveDict["techID"];
		level = (int)saveDict ["level"];
	}

	public Dictionary<string,object> GetSaveDict() {
		Dictionary<string,object> saveDict = new Dictionary<string, object>();

		saveDict ["techID"] = techID;
		saveDict ["level"] = level;

		return saveDict;
	}

	#endregion

	public void SetLevelFromSave(int newValue) {
		UpdateLevel (newValue);
	}

	public void Upgrade() {
		UpdateLevel (level+1);
	}

	public void Remove() {
		UpdateLevel (0);
	}

	void UpdateLevel(int newValue) {
		level = newValue;

		RefreshAmounts ();
	}

	void RefreshAmounts() {
		for(int i = 0; i < numBonusTypes; i ++) {
			// Kept so the bonus model gets only the change: going from 1.21 to 1.331 sends a ratio
			// of 1.1.
			float oldAmount = amount[i];

			float tempSetCount = 1f;
			if(isLeader) {
				// Leaders multiply their amount by the set count that the tech model reports.
				tempSetCount = Singleton<TechModel>.instance.GetSetCount(setID);
			}
			
			float multiplierAmount = 1f;
			float bonusAmount = ServerVarsModel.regularTechCardLevelUpBonus;
			if(isLeader || isGolden) {
				bonusAmount = ServerVarsModel.goldTechCardLevelUpBonus;
			}
			// Each level above 1 compounds the bonus: with a bonus of 0.1 and a base of 2, level 3
			// gives 2 × 1.1² = 2.42. Upgrade-cost bonuses divide instead, so a base of 0.9 at
			// level 3 gives 0.9 / 1.21 ≈ 0.744.
			if(level > 1) {
				multiplierAmount = UnityEngine.Mathf.Pow(bonusAmount + 1f, level - 1);
				if(bonusType[i] == BonusType.AllUpgradeCost) {
					multiplierAmount = 1f/multiplierAmount;
				}
			}
			
			float levelAdjustedAmount = (float)baseAmount[i] * multiplierAmount * tempSetCount;
			// Level 0 resets the amount to 1, so the ratio sent below cancels what the card had
			// applied.
			if(level == 0) {
				levelAdjustedAmount = 1f;
			}
			amount[i] = levelAdjustedAmount;
			
			// Applying new over old replaces this card's earlier contribution instead of stacking
			// on top of it.
			float diffAmount = ((float)amount[i] / oldAmount);
			Singleton<BonusModel>.instance.ModifyBonus(bonusType[i], diffAmount);
		}
	}

	/// <summary>
	/// Runs the same calculation as RefreshAmounts but leaves the bonus model untouched, so the
	/// next applied refresh takes its ratio from the amount set here.
	/// </summary>
	public void UpgradeWithoutApplyingBonus() {
		UpdateLevelWithoutApplyingBonus (level+1);
	}

	void UpdateLevelWithoutApplyingBonus(int newValue) {
		level = newValue;

		RefreshAmountsWithoutApplyingBonus ();
	}

	void RefreshAmountsWithoutApplyingBonus() {
		for(int i = 0; i < numBonusTypes; i ++) {
			float tempSetCount = 1f;
			if(isLeader) {
				tempSetCount = Singleton<TechModel>.instance.GetSetCount(setID);
			}
			
			float multiplierAmount = 1f;
			float bonusAmount = ServerVarsModel.regularTechCardLevelUpBonus;
			if(isLeader || isGolden) {
				bonusAmount = ServerVarsModel.goldTechCardLevelUpBonus;
			}
			if(level > 1) {
				multiplierAmount = UnityEngine.Mathf.Pow(bonusAmount + 1f, level - 1);
				if(bonusType[i] == BonusType.AllUpgradeCost) {
					multiplierAmount = 1f/multiplierAmount;
				}
			}
			
			float levelAdjustedAmount = (float)baseAmount[i] * multiplierAmount * tempSetCount;
			if(level == 0) {
				levelAdjustedAmount = 1f;
			}
			amount[i] = levelAdjustedAmount;
		}
	}
}
