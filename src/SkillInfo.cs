/*
 * Holds one skill's runtime state (level, status and its active and cooldown timers) and reads its
 * level-dependent values from the SkillModel singleton by ID, so ID must be set before any derived
 * property is read. The state goes to and from a string-keyed dictionary for saving, and loading
 * rebuilds the status from what was stored.
 */
using System.Collections.Generic;

public class SkillInfo
{
    public SkillID ID;
    public SkillStatus status;
    public int level;
    public float activeTimer;
    public float cooldownTimer;

    /// <summary>
    /// Reads the value for the current level, and for level 0 the level-1 value, so a locked skill
    /// still shows a number.
    /// </summary>
    public float amount
    {
        get { return Singleton<SkillModel>.instance.GetCurrentSkillAmount(ID); }
    }

    public float cooldown
    {
        get { return Singleton<SkillModel>.instance.GetCurrentSkillCooldown(ID); }
    }

    public float duration
    {
        get { return Singleton<SkillModel>.instance.GetSkillDuration(ID); }
    }

    public bool isGlobal
    {
        get { return Singleton<SkillModel>.instance.CheckIfGlobal(ID); }
    }

    /// <summary>
    /// Only ID, level and the remaining cooldown timer are stored; activeTimer is not saved and
    /// status is rebuilt on load. The "cooldown" key holds cooldownTimer, not the cooldown
    /// property.
    /// </summary>
    public Dictionary<string, object> GetSaveDict()
    {
        Dictionary<string, object> saveDict = new Dictionary<string, object>();
        saveDict["ID"] = ID;
        saveDict["level"] = level;
        saveDict["cooldown"] = cooldownTimer;
        return saveDict;
    }

    public void LoadSaveDict(Dictionary<string, object> saveDict)
    {
        if (saveDict.ContainsKey("ID"))
        {
            ID = (SkillID)(int)saveDict["ID"];
        }
        if (saveDict.ContainsKey("level"))
        {
            level = (int)saveDict["level"];
            // Level alone decides Ready or Locked here, so a save with level 0 loads as Locked.
            if (level > 0)
            {
                status = SkillStatus.Ready;
            }
            else
            {
                status = SkillStatus.Locked;
            }
        }
        // Checked after level so that a remaining cooldown overrides the status set above. For
        // example, level 2 with 30 seconds left loads as OnCooldown, not Ready.
        if (saveDict.ContainsKey("cooldown"))
        {
            cooldownTimer = (float)saveDict["cooldown"];
            if (cooldownTimer > 0f)
            {
                status = SkillStatus.OnCooldown;
            }
        }
    }

    public override string ToString()
    {
        return string.Format("ID: {0} Status: {1} Level {2} activeTimer: {3} cooldownTimer: {4}", ID, status, level, activeTimer, cooldownTimer);
    }
}
