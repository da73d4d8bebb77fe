using System;

/// <summary>
/// The type, level and amount of an improvement
/// </summary>
public class ImprovementInfo
{
    public int level;
    public enum Type { None, Profit, Speed };
    public Type type;
    public float[] allAmounts;
    public Type combinedType;
    public float combinedAmount;

    /// <summary>
    /// Returns a string of the level, type, and amount of the improvement
    /// </summary>
    public override string ToString()
    {
        // allAmounts must not be null here.
        string stats = string.Format("Level:{0} Type:{1} ", level, type);
        for (int i=0;i< allAmounts.Length;i++)
        {
            stats += "Amount" + (i + 1) + ":" + allAmounts[i] + " ";
        }
        return stats;
    }


    public float GetSingleAmount(BusinessID businessID)
    { //even though BusinessID starts at 1, this array is indexed at 0 so we need to subtract 1
        // A BusinessID of 1 reads index 0. An ID outside 1 to Length throws
        // IndexOutOfRangeException.
        return allAmounts[(int)businessID-1]; 
    }

    public float GetCombinedAmount()
    {
        return combinedAmount;
    }

    public string GetSingleDescription(BusinessID businessID)
    {
        // The localized key is built from the type name, such as IMPROVEMENT_Profit, and its text
        // needs a {0} slot. P0 shows the fraction as a whole percentage, so 0.25 becomes roughly
        // 25%.
        return string.Format(LocalizationModel.GetLocalizedString("IMPROVEMENT_" + type.ToString()), GetSingleAmount(businessID).ToString("P0"));
    }

    public string GetCombinedDescription()
    {
        return string.Format(LocalizationModel.GetLocalizedString("IMPROVEMENT_" + type.ToString()), GetCombinedAmount().ToString("P0"));
    }
}
