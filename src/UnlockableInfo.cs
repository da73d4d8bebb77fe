/*
 * Describes one purchasable unlockable: its kind, cost, target item and amount, all filled through
 * InitInfo. From those fields it builds a localized name, description and icon. The kind decides
 * how itemID is read: as a skill ID for skill unlocks and upgrades, or as a business ID for
 * building effects. It also decides which values fill the localized templates.
 */
using UnityEngine;


public class UnlockableInfo {

    public int ID {
        get;
        private set;
    }

    public UnlockableType unlockableType {
        get;
        private set;
    }

    public double cost {
        get;
        private set;
    }

    public int itemID {
        get;
        private set;
    }

    public float amount {
        get;
        private set;
    }

    public string nameKey {
        get;
        private set;
    }

    public override string ToString() {
        string output = string.Empty;
        // Cost goes through the short-number formatter rather than being printed raw.
        output = "UnlockableID:" + ID + ", unlockableType:" + unlockableType + ", cost:" + TeltaRel.ShowDoubleInShortString(cost)  + ", itemID:" + itemID + ", amount:" + amount + ", nameKey:" + nameKey;
        return output;
    }



    /// <summary>
    /// The setters are private, so this is the only way to fill an instance. Until it is called,
    /// the fields keep their defaults and nameKey is null.
    /// </summary>
    public void InitInfo(int iID, UnlockableType iUnlockableType, double iCost, int iItemID, float iAmount, string iNameKey) {
        ID = iID;
        unlockableType = iUnlockableType;
        cost = iCost;
        itemID = iItemID;
        amount = iAmount;
        nameKey = iNameKey;
    }

    public string GetName() {
        string name = string.Empty;
        if(unlockableType == UnlockableType.UnlockSkill || unlockableType == UnlockableType.UpgradeSkill) {
            // The template for the skill types takes the skill name as {0}.
            name = string.Format(LocalizationModel.GetLocalizedString("UNLOCKABLE_NAME_" + unlockableType.ToString()), Singleton<SkillModel>.instance.GetSkillName((SkillID)itemID));
        } else if(unlockableType == UnlockableType.ThisBuildingCost || unlockableType == UnlockableType.ThisBuildingEarning || unlockableType == UnlockableType.AllProfit) {
            // Only English reads nameKey directly. Other languages look up a key built from
            // itemID, so itemID 3 gives BuildingEarning3.
            if (LocalizationModel.currentLanguage == Language.English) {
                name = LocalizationModel.GetLocalizedString(nameKey); ;
            }
            else {
                name = LocalizationModel.GetLocalizedString("BuildingEarning" + itemID.ToString());
            }
        } else {
            // Other types use their template with no format arguments.
            name = LocalizationModel.GetLocalizedString("UNLOCKABLE_NAME_" + unlockableType.ToString());
        }
        return name;
    }

    public Sprite GetIcon() {
        // The path is the type name, plus the item's enum name for building and skill types, as in
        // Images/UnlockableIcons/UnlockSkill_<skill enum name>.
        string path = "Images/UnlockableIcons/" + unlockableType.ToString();
        switch (unlockableType) {
            case UnlockableType.ThisBuildingEarning:
            case UnlockableType.ThisBuildingCost:
            case UnlockableType.BuildingAutoCollect:
                path += "_" + ( (BusinessID)itemID ).ToString();
                break;
            case UnlockableType.UnlockSkill:
            case UnlockableType.UpgradeSkill:
                path += "_" + ((SkillID)itemID).ToString();
                break;
        }
        // Resources.Load returns null when no sprite exists at the path.
        return Resources.Load<Sprite>(path);
    }

    public string GetDescription() {
        // The localized template is fetched first, and each case then fills its placeholders.
        string desc = LocalizationModel.GetLocalizedString("UNLOCKABLE_DESCRIPTION_" + unlockableType.ToString());

        switch (unlockableType) {
            case UnlockableType.BuildingAutoCollect:
                desc = string.Format(desc, BusinessModel.GetBusinessName((BusinessID)itemID));
                break;

            case UnlockableType.ThisBuildingCost:
                // The building cost and earning templates take the business name as {0} and amount
                // as {1}.
                desc = string.Format(desc, BusinessModel.GetBusinessName((BusinessID)itemID), amount);
                break;
            case UnlockableType.ThisBuildingEarning:
                desc = string.Format(desc, BusinessModel.GetBusinessName((BusinessID)itemID), amount);
                break;

            case UnlockableType.TapProfit:
                desc = string.Format(desc, amount);
                break;
            case UnlockableType.TapCost:
                desc = string.Format(desc, amount);
                break;

            case UnlockableType.AllProfit:
                desc = string.Format(desc, amount);
                break;
            case UnlockableType.UnlockSkill:
                desc = string.Format(desc, Singleton<SkillModel>.instance.GetSkillName((SkillID)itemID));
                break;
            case UnlockableType.UpgradeSkill:
                desc = string.Format(desc, Singleton<SkillModel>.instance.GetSkillName((SkillID)itemID));
                break;
            // Types without their own case get amount as {0}. string.Format ignores it if the
            // template has no placeholder.
            default:
                desc = string.Format(desc, amount);
                break;
        }

       

        return desc;
    }
}
