/*
 * Fills the public static tuning fields once, in the static constructor, from the "ServerVarsInfo"
 * doc. The constructor first indexes the doc's rows by their Key cell, then calls one Read* helper
 * per field with that index and the field passed by ref. Each helper overwrites its field only
 * when the key has a row and the Value cell converts to the field's type. Field initializers run
 * before the constructor body, so every field holds its default until a row replaces it, and keeps
 * it otherwise.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Tuning values the server can change without a client update, read from the "ServerVarsInfo"
/// doc (a Key and a Value column, one row per variable) the first time any of them is used. A
/// variable without a readable row keeps the default written here. Lists are comma-separated
/// ints, dates ISO 8601 in UTC, intervals whole seconds.
/// </summary>
public static class ServerVarsModel
{
    // tapping and money
    public static float maxTapsPerSec = 20f;
    /// <summary>
    /// About 1e300, still below double.MaxValue (about 1.8e308).
    /// </summary>
    public static double maxMoney = 1e300;
    public static int maxPlayerTitleIndex = 20;
    public static double makeItRainDefaultAmount = 1000d;
    public static double makeItRainFairyDefaultAmount = 100d;
    public static double investmentGameCostInSeonds = 600d;
    public static float fairyInterval = 60f;

    // prestige and worlds
    public static double prestigeReq = 1e9;
    public static int prestigeDiamondCost = 100;
    public static double prestigeConstant1 = 1d;
    public static double prestigeConstant2 = 1e9;
    public static double prestigeConstant3 = 0.5d;
    public static double maxPrestigeBonus = 1e6;
    public static bool restartWrongPrestigeCount = false;
    public static double showWorldButtonReq = 1e9;
    public static double world1ExpandReq = 1e12;
    public static double world2ExpandReq = 1e18;

    // country war
    public static double armyConstant1 = 100d;
    public static double maxArmyPerWorld = 10000d;
    /// <summary>
    /// Stored as the int of DayOfWeek (Sunday 0 through Saturday 6), so Monday is 1 and the doc row
    /// must hold that number.
    /// </summary>
    public static int warEndDayOfWeek = (int)DayOfWeek.Monday;
    public static int warEndHour = 0;
    public static double leaderboardPanelRefreshTime = 5d;
    /// <summary>
    /// ReadIntList replaces each of these four lists on its own, so the doc can give them different
    /// lengths; nothing here keeps them the same length.
    /// </summary>
    public static List<int> countryRewardPercentiles = new List<int> { 1, 5, 10, 25, 50 };
    public static List<int> countryRewardDiamonds = new List<int> { 100, 50, 30, 20, 10 };
    public static List<int> countryRewardTechCards = new List<int> { 5, 4, 3, 2, 1 };
    public static List<int> countryRewardTechCardsGold = new List<int> { 2, 1, 1, 0, 0 };

    // clans
    public static int createClanCost = 200;
    public static int createClanSaleCost = 100;
    /// <summary>
    /// Stays DateTime.MinValue unless the doc gives a readable time; ReadDateTime stores it as UTC.
    /// </summary>
    public static DateTime clanSaleStartTime = DateTime.MinValue;
    public static DateTime clanSaleEndTime = DateTime.MinValue;
    public static int fundraisingTapCountCap = 300;
    /// <summary>
    /// The doc gives this in seconds through ReadSeconds, e.g. 1800 becomes 30 minutes in place of
    /// the default 3600 seconds.
    /// </summary>
    public static TimeSpan nextMinableInterval = TimeSpan.FromHours(1);

    // tech cards and store
    public static float regularTechCardLevelUpBonus = 0.1f;
    public static float goldTechCardLevelUpBonus = 0.2f;
    public static int techPackDiamondCost = 50;
    public static int iap6GiveNumGoldCards = 3;
    public static bool isNewCardPromoOn = false;
    public static int evtaZoAdsDiamondReward = 10;

    // services
    public static float swrvePercentage = 0.1f;
    public static bool zendeskSaveUploading = true;

    private const string KEY_COLUMN = "Key";
    private const string VALUE_COLUMN = "Value";

    /// <summary>
    /// Runs on the first read of any variable (e.g. PlayerController.Awake reading
    /// maxTapsPerSec), after the defaults above are set.
    /// </summary>
    static ServerVarsModel()
    {
        // If anything in this constructor throws, every later access to the class throws
        // TypeInitializationException.
        InfoDoc infoDoc = InfoDocs.GetInfoDoc("ServerVarsInfo");
        Dictionary<string, int> rowByKey = new Dictionary<string, int>();
        for (int row = 0; row < infoDoc.GetRowCount(); row++)
        {
            string key;
            // A row whose Key cell can't be read as a string is left out of the index, so none of
            // the Read* helpers can find it.
            if (infoDoc.TryGetCell<string>(row, KEY_COLUMN, out key, false))
            {
                // The indexer overwrites, so with duplicate keys the last row wins: if rows 3 and
                // 7 both say "prestigeReq", row 7's value is used.
                rowByKey[key] = row;
            }
        }

        // Each call touches only its own field, so their order doesn't matter.
        ReadFloat(infoDoc, rowByKey, "maxTapsPerSec", ref maxTapsPerSec);
        ReadDouble(infoDoc, rowByKey, "maxMoney", ref maxMoney);
        ReadInt(infoDoc, rowByKey, "maxPlayerTitleIndex", ref maxPlayerTitleIndex);
        ReadDouble(infoDoc, rowByKey, "makeItRainDefaultAmount", ref makeItRainDefaultAmount);
        ReadDouble(infoDoc, rowByKey, "makeItRainFairyDefaultAmount", ref makeItRainFairyDefaultAmount);
        ReadDouble(infoDoc, rowByKey, "investmentGameCostInSeonds", ref investmentGameCostInSeonds);
        ReadFloat(infoDoc, rowByKey, "fairyInterval", ref fairyInterval);

        ReadDouble(infoDoc, rowByKey, "prestigeReq", ref prestigeReq);
        ReadInt(infoDoc, rowByKey, "prestigeDiamondCost", ref prestigeDiamondCost);
        ReadDouble(infoDoc, rowByKey, "prestigeConstant1", ref prestigeConstant1);
        ReadDouble(infoDoc, rowByKey, "prestigeConstant2", ref prestigeConstant2);
        ReadDouble(infoDoc, rowByKey, "prestigeConstant3", ref prestigeConstant3);
        ReadDouble(infoDoc, rowByKey, "maxPrestigeBonus", ref maxPrestigeBonus);
        ReadBool(infoDoc, rowByKey, "restartWrongPrestigeCount", ref restartWrongPrestigeCount);
        ReadDouble(infoDoc, rowByKey, "showWorldButtonReq", ref showWorldButtonReq);
        ReadDouble(infoDoc, rowByKey, "world1ExpandReq", ref world1ExpandReq);
        ReadDouble(infoDoc, rowByKey, "world2ExpandReq", ref world2ExpandReq);

        ReadDouble(infoDoc, rowByKey, "armyConstant1", ref armyConstant1);
        ReadDouble(infoDoc, rowByKey, "maxArmyPerWorld", ref maxArmyPerWorld);
        ReadInt(infoDoc, rowByKey, "warEndDayOfWeek", ref warEndDayOfWeek);
        ReadInt(infoDoc, rowByKey, "warEndHour", ref warEndHour);
        ReadDouble(infoDoc, rowByKey, "leaderboardPanelRefreshTime", ref leaderboardPanelRefreshTime);
        ReadIntList(infoDoc, rowByKey, "countryRewardPercentiles", ref countryRewardPercentiles);
        ReadIntList(infoDoc, rowByKey, "countryRewardDiamonds", ref countryRewardDiamonds);
        ReadIntList(infoDoc, rowByKey, "countryRewardTechCards", ref countryRewardTechCards);
        ReadIntList(infoDoc, rowByKey, "countryRewardTechCardsGold", ref countryRewardTechCardsGold);

        ReadInt(infoDoc, rowByKey, "createClanCost", ref createClanCost);
        ReadInt(infoDoc, rowByKey, "createClanSaleCost", ref createClanSaleCost);
        ReadDateTime(infoDoc, rowByKey, "clanSaleStartTime", ref clanSaleStartTime);
        ReadDateTime(infoDoc, rowByKey, "clanSaleEndTime", ref clanSaleEndTime);
        ReadInt(infoDoc, rowByKey, "fundraisingTapCountCap", ref fundraisingTapCountCap);
        ReadSeconds(infoDoc, rowByKey, "nextMinableInterval", ref nextMinableInterval);

        ReadFloat(infoDoc, rowByKey, "regularTechCardLevelUpBonus", ref regularTechCardLevelUpBonus);
        ReadFloat(infoDoc, rowByKey, "goldTechCardLevelUpBonus", ref goldTechCardLevelUpBonus);
        ReadInt(infoDoc, rowByKey, "techPackDiamondCost", ref techPackDiamondCost);
        ReadInt(infoDoc, rowByKey, "iap6GiveNumGoldCards", ref iap6GiveNumGoldCards);
        ReadBool(infoDoc, rowByKey, "isNewCardPromoOn", ref isNewCardPromoOn);
        ReadInt(infoDoc, rowByKey, "evtaZoAdsDiamondReward", ref evtaZoAdsDiamondReward);

        ReadFloat(infoDoc, rowByKey, "swrvePercentage", ref swrvePercentage);
        ReadBool(infoDoc, rowByKey, "zendeskSaveUploading", ref zendeskSaveUploading);
    }

    // Each Read* leaves the default in place when the key has no row or its value can't be read.

    private static void ReadInt(InfoDoc infoDoc, Dictionary<string, int> rowByKey, string key, ref int target)
    {
        int value;
        // ContainsKey is checked first so the indexer never throws KeyNotFoundException for a key
        // the doc lacks.
        if (rowByKey.ContainsKey(key) && infoDoc.TryGetCell<int>(rowByKey[key], VALUE_COLUMN, out value))
        {
            target = value;
        }
    }

    private static void ReadFloat(InfoDoc infoDoc, Dictionary<string, int> rowByKey, string key, ref float target)
    {
        float value;
        if (rowByKey.ContainsKey(key) && infoDoc.TryGetCell<float>(rowByKey[key], VALUE_COLUMN, out value))
        {
            target = value;
        }
    }

    private static void ReadDouble(InfoDoc infoDoc, Dictionary<string, int> rowByKey, string key, ref double target)
    {
        double value;
        if (rowByKey.ContainsKey(key) && infoDoc.TryGetCell<double>(rowByKey[key], VALUE_COLUMN, out value))
        {
            target = value;
        }
    }

    private static void ReadBool(InfoDoc infoDoc, Dictionary<string, int> rowByKey, string key, ref bool target)
    {
        bool value;
        if (rowByKey.ContainsKey(key) && infoDoc.TryGetCell<bool>(rowByKey[key], VALUE_COLUMN, out value))
        {
            target = value;
        }
    }

    /// <summary>
    /// "1,5,10" gives [1, 5, 10]. One unreadable part keeps the whole default list.
    /// </summary>
    private static void ReadIntList(InfoDoc infoDoc, Dictionary<string, int> rowByKey, string key, ref List<int> target)
    {
        string text;
        if (!rowByKey.ContainsKey(key) || !infoDoc.TryGetCell<string>(rowByKey[key], VALUE_COLUMN, out text))
        {
            return;
        }
        // Empty parts are not dropped: "1,,5" gives "1", "" and "5", the empty one fails to parse,
        // and the default list stays.
        string[] parts = text.Split(',');
        // Sized to the part count, which is the final length when every part parses.
        List<int> values = new List<int>(parts.Length);
        for (int i = 0; i < parts.Length; i++)
        {
            int value;
            // Trim lets the doc write "1, 5, 10"; InvariantCulture parses the same on every device
            // whatever its locale, and NumberStyles.Integer allows a leading sign, e.g. "-3".
            if (!int.TryParse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                Debug.LogWarning("ServerVarsInfo: can't read " + key + " as a list of numbers: " + text);
                return;
            }
            values.Add(value);
        }
        // Assigns a new list rather than filling the old one, so a failed parse partway through
        // never leaves a half-changed list.
        target = values;
    }

    /// <summary>
    /// An ISO 8601 time such as 2024-01-01T00:00:00Z, taken as UTC when it names no zone.
    /// </summary>
    private static void ReadDateTime(InfoDoc infoDoc, Dictionary<string, int> rowByKey, string key, ref DateTime target)
    {
        string text;
        if (!rowByKey.ContainsKey(key) || !infoDoc.TryGetCell<string>(rowByKey[key], VALUE_COLUMN, out text))
        {
            return;
        }
        DateTime value;
        // AssumeUniversal treats a time with no zone as UTC; AdjustToUniversal converts a time
        // with an offset, so "...T02:00:00+02:00" is stored as 00:00 with Kind Utc.
        if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out value))
        {
            target = value;
        }
        else
        {
            // The field keeps its default.
            Debug.LogWarning("ServerVarsInfo: can't read " + key + " as a time: " + text);
        }
    }

    private static void ReadSeconds(InfoDoc infoDoc, Dictionary<string, int> rowByKey, string key, ref TimeSpan target)
    {
        double seconds;
        // Read as a double, so fractions are allowed: 90.5 becomes 1 minute 30.5 seconds.
        if (rowByKey.ContainsKey(key) && infoDoc.TryGetCell<double>(rowByKey[key], VALUE_COLUMN, out seconds))
        {
            target = TimeSpan.FromSeconds(seconds);
        }
    }
}
