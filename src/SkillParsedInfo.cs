/*
 * Holds the static data parsed from one sheet row: default level, per-level amounts and cooldowns,
 * duration, diamond cost and the global flag. SkillModel indexes the lists by level minus one and
 * has already turned cooldowns into seconds.
 */
using System.Collections.Generic;

public class SkillParsedInfo
{
    public SkillID ID;
    public int defaultLevel;
    public List<float> amounts;
    public List<float> cooldowns;
    public float duration;
    public int diamondCost;
    public bool isGlobal;

    /// <summary>
    /// Lists each amount and cooldown followed by '/', so every list ends with a trailing
    /// separator.
    /// </summary>
    public override string ToString()
    {
        string text = string.Empty;
        text = text + " ID: " + ID;
        text = text + " DefaultLevel: " + defaultLevel;
        text += " Amounts: ";
        foreach (float amount in amounts)
        {
            text = text + amount + "/";
        }
        text += " Cooldowns: ";
        foreach (float cooldown in cooldowns)
        {
            text = text + cooldown + "/";
        }
        text = text + " Duration: " + duration;
        text = text + " DiamondCost: " + diamondCost;
        text = text + " Global: " + isGlobal;
        return text;
    }
}
