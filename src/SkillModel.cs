/*
 * Parses the SkillInfo sheet once into static per-skill data, keeps a SkillInfo per skill, and
 * moves skills through Ready, Active, OnCooldown and back to Ready on a 0.2 second repeating timer
 * that starts when the game loads. Status changes are raised through skillStatusChangedDelegate,
 * and the model's own handler applies each skill's effect on BonusModel and other controllers. A
 * bonus applied with a skill's amount is undone by passing 1/amount. Level changes are copied onto
 * the paired Fairy skills. Skills are saved to a global or a local dictionary by their isGlobal
 * flag, and after a save file loads the timer list and double-profit bonuses are rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class SkillModel : Singleton<SkillModel>, ISavableGlobal, ISavableLocal
{
    /// <summary>
    /// Raised on every status change made here; the model subscribes its own handler in Awake, so
    /// each invoke also applies the effect.
    /// </summary>
    public Action<SkillID, SkillStatus> skillStatusChangedDelegate;
    public Action<SkillID, int> skillLevelChangedDelegate;

    /// <summary>
    /// Static sheet data keyed by skill; it is rebuilt each time Awake runs.
    /// </summary>
    private static Dictionary<SkillID, SkillParsedInfo> allSkillParsedInfos;
    private Dictionary<SkillID, SkillInfo> allSkillInfos;
    /// <summary>
    /// Skills that the timer advances. ActivateSkill does not add DoubleProfitDiamond or
    /// DoubleProfitVideo, so their timers are not ticked here.
    /// </summary>
    private List<SkillInfo> activatedSkills;
    /// <summary>
    /// Tick interval in seconds for InvokeRepeating and also the time subtracted from the timers on
    /// each tick.
    /// </summary>
    private float deltaTime = 0.2f;

    private void Awake()
    {
        Singleton<GHTime>.instance.InactiveElapsedTime += InactiveElapsedTimeHandler;
        Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
        Singleton<GameController>.instance.SaveFileLoadedDelegate += SaveFileLoadedHandler;
        Singleton<GameController>.instance.GameResetDelegate += GameResetHandler;
        skillStatusChangedDelegate += SkillStatusChangedHandler;
        skillLevelChangedDelegate += SkillLevelChangedHandler;
        // Parsing must come first because InitAllSkills creates one SkillInfo per parsed key.
        ParseAllSkillInfos();
        InitAllSkills();
    }

    /// <summary>
    /// Removes exactly the handlers that Awake added.
    /// </summary>
    private void OnDestroy()
    {
        Singleton<GHTime>.instance.InactiveElapsedTime -= InactiveElapsedTimeHandler;
        Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
        Singleton<GameController>.instance.SaveFileLoadedDelegate -= SaveFileLoadedHandler;
        Singleton<GameController>.instance.GameResetDelegate -= GameResetHandler;
        skillStatusChangedDelegate -= SkillStatusChangedHandler;
        skillLevelChangedDelegate -= SkillLevelChangedHandler;
    }

    /// <summary>
    /// Builds one SkillParsedInfo per sheet row. A row whose SkillID cell can't be read is skipped,
    /// and the other cells are read only when present.
    /// </summary>
    private void ParseAllSkillInfos()
    {
        allSkillParsedInfos = new Dictionary<SkillID, SkillParsedInfo>();
        InfoDoc infoDoc = InfoDocs.GetInfoDoc("SkillInfo");
        for (int row = 0; row < infoDoc.GetRowCount(); row++)
        {
            SkillID skillID = SkillID.None;
            if (!infoDoc.TryGetCell<SkillID>(row, "SkillID", out skillID, false))
            {
                continue;
            }

            SkillParsedInfo parsedInfo = new SkillParsedInfo();
            parsedInfo.ID = skillID;
            infoDoc.TryGetCell<int>(row, "DefaultLevel", out parsedInfo.defaultLevel, false);
            infoDoc.TryGetCell<float>(row, "Duration", out parsedInfo.duration, false);
            infoDoc.TryGetCell<int>(row, "DiamondCost", out parsedInfo.diamondCost, false);

            string amountText;
            if (infoDoc.TryGetCell<string>(row, "Amount", out amountText, false))
            {
                // Per-level values separated by '/', index 0 is level 1, with a dot decimal
                // separator whatever the device's locale. float.Parse throws on a malformed part,
                // aborting the whole parse.
                string[] amountParts = amountText.Split('/');
                parsedInfo.amounts = new List<float>(amountParts.Length);
                for (int i = 0; i < amountParts.Length; i++)
                {
                    parsedInfo.amounts.Add(float.Parse(amountParts[i], CultureInfo.InvariantCulture));
                }
            }

            string cooldownText;
            if (infoDoc.TryGetCell<string>(row, "Cooldown", out cooldownText, false))
            {
                string[] cooldownParts = cooldownText.Split('/');
                parsedInfo.cooldowns = new List<float>(cooldownParts.Length);
                for (int i = 0; i < cooldownParts.Length; i++)
                {
                    // Each cooldown value is multiplied by 60 to give the seconds that the timers
                    // count down. For example, "5/4.5" becomes 300 and 270.
                    parsedInfo.cooldowns.Add(float.Parse(cooldownParts[i], CultureInfo.InvariantCulture) * 60f);
                }
            }

            int global = 0;
            infoDoc.TryGetCell<int>(row, "Global", out global, false);
            // Any positive Global cell marks the skill global; otherwise it is saved with the
            // local data.
            parsedInfo.isGlobal = global > 0;
            // A later row with the same SkillID replaces an earlier one.
            allSkillParsedInfos[skillID] = parsedInfo;
        }
    }

    /// <summary>
    /// Creates fresh state for every parsed skill and empties the timer list: level comes from
    /// DefaultLevel and status is Ready when that is above 0, else Locked. No status delegate
    /// fires, so no effect is applied or removed.
    /// </summary>
    private void InitAllSkills()
    {
        activatedSkills = new List<SkillInfo>();
        allSkillInfos = new Dictionary<SkillID, SkillInfo>(GHComparers.SkillIDComparer);
        foreach (SkillID skillID in allSkillParsedInfos.Keys)
        {
            SkillInfo skillInfo = new SkillInfo();
            skillInfo.ID = skillID;
            skillInfo.level = allSkillParsedInfos.ContainsKey(skillID) ? allSkillParsedInfos[skillID].defaultLevel : 0;
            skillInfo.status = skillInfo.level > 0 ? SkillStatus.Ready : SkillStatus.Locked;
            allSkillInfos[skillID] = skillInfo;
        }
    }

    /// <summary>
    /// LoadSaveDict restores only timers and status and never calls the status delegate. This
    /// handler puts skills with cooldown left back on the timer list and reapplies the profit
    /// bonuses that the skipped delegate would have added.
    /// </summary>
    private void SaveFileLoadedHandler(bool isNewGame, bool isNewWorld)
    {
        foreach (SkillInfo skillInfo in allSkillInfos.Values)
        {
            if (skillInfo.ID == SkillID.DoubleProfitDiamond || skillInfo.ID == SkillID.DoubleProfitVideo)
            {
                continue;
            }
            if (skillInfo.cooldownTimer > 0f)
            {
                activatedSkills.Add(skillInfo);
            }
        }
        if (IsDoubleProfitDiamondOn())
        {
            Singleton<BonusModel>.instance.ModifyBonus(BonusType.AllProfit, allSkillInfos[SkillID.DoubleProfitDiamond].amount);
        }
        // The video and the manual double profit share one bonus, so it is applied once when
        // either is on.
        if (IsFatCatOn() || IsIGDoubleProfitOn())
        {
            Singleton<BonusModel>.instance.ModifyBonus(BonusType.AllProfit, allSkillInfos[SkillID.DoubleProfitVideo].amount);
        }
    }

    /// <summary>
    /// "On" means OnCooldown, because the double-profit skills hold their bonus for the whole
    /// cooldown. Returns false when the skill is missing from the sheet.
    /// </summary>
    public bool IsFatCatOn()
    {
        return allSkillInfos.ContainsKey(SkillID.DoubleProfitVideo) && allSkillInfos[SkillID.DoubleProfitVideo].status == SkillStatus.OnCooldown;
    }

    public bool IsDoubleProfitDiamondOn()
    {
        return allSkillInfos.ContainsKey(SkillID.DoubleProfitDiamond) && allSkillInfos[SkillID.DoubleProfitDiamond].status == SkillStatus.OnCooldown;
    }

    public bool IsIGDoubleProfitOn()
    {
        return allSkillInfos.ContainsKey(SkillID.DoubleProfitIG) && allSkillInfos[SkillID.DoubleProfitIG].status == SkillStatus.OnCooldown;
    }

    /// <summary>
    /// Starts the parameterless RunSkillTimer with no delay, repeating every deltaTime seconds.
    /// </summary>
    private void GameLoadedHandler(bool isNewGame, bool isNewWorld)
    {
        InvokeRepeating("RunSkillTimer", 0f, deltaTime);
    }

    private void GameResetHandler()
    {
        // Ticking stops before the state is replaced. InitAllSkills fires no delegates, so the
        // supercharged display is hidden directly.
        CancelInvoke("RunSkillTimer");
        InitAllSkills();
        Singleton<BusinessModel>.instance.HideSupercharged();
    }

    /// <summary>
    /// Applies the time the app spent inactive in one call; in that mode only cooldowns count down.
    /// </summary>
    private void InactiveElapsedTimeHandler(float timeElapsed)
    {
        RunSkillTimer(timeElapsed, true);
    }

    /// <summary>
    /// Dispatches on skill ID, and each base skill and its Fairy variant share one branch. Timed
    /// effects apply on Active and reverse on OnCooldown with 1/amount, so the amount must be
    /// nonzero and equal at both ends; SkillLevelChangedHandler rescales the bonus when the level
    /// changes in between.
    /// </summary>
    private void SkillStatusChangedHandler(SkillID skillID, SkillStatus skillStatus)
    {
        SkillInfo skillInfo = allSkillInfos[skillID];
        if (skillID == SkillID.BusinessDuration || skillID == SkillID.BusinessDurationFairy)
        {
            if (skillStatus == SkillStatus.Active)
            {
                Singleton<BonusModel>.instance.ModifyBonus(BonusType.AllBusinessSpeed, skillInfo.amount);
                Singleton<BusinessModel>.instance.ShowSupercharged();
            }
            else if (skillStatus == SkillStatus.OnCooldown)
            {
                Singleton<BonusModel>.instance.ModifyBonus(BonusType.AllBusinessSpeed, 1f / skillInfo.amount);
                Singleton<BusinessModel>.instance.HideSupercharged();
            }
        }
        else if (skillID == SkillID.AutoTap || skillID == SkillID.AutoTapFairy)
        {
            if (skillStatus == SkillStatus.Active)
            {
                // The controller gets the amount and duration, and nothing is undone when the
                // skill goes on cooldown.
                Singleton<PlayerController>.instance.DoAutoTap(skillInfo.amount, skillInfo.duration);
            }
        }
        else if (skillID == SkillID.BurstCash || skillID == SkillID.BurstCashFairy)
        {
            if (skillStatus == SkillStatus.Active)
            {
                // Pays amount minutes of total business income at once. For example, amount 5 and
                // 10 per second gives 5 × 10 × 60 = 3000.
                double money = skillInfo.amount * Singleton<BusinessModel>.instance.currentTotalBusinessPPS * 60d;
                Singleton<PlayerModel>.instance.AddMoney(money);
            }
        }
        else if (skillID == SkillID.CritChance || skillID == SkillID.CritChanceFairy)
        {
            if (skillStatus == SkillStatus.Active)
            {
                Singleton<BonusModel>.instance.ModifyBonus(BonusType.CritChance, skillInfo.amount);
            }
            else if (skillStatus == SkillStatus.OnCooldown)
            {
                Singleton<BonusModel>.instance.ModifyBonus(BonusType.CritChance, 1f / skillInfo.amount);
            }
        }
        else if (skillID == SkillID.SuperTap || skillID == SkillID.SuperTapFairy)
        {
            if (skillStatus == SkillStatus.Active)
            {
                Singleton<MoneyStateController>.instance.ChangeColor(MoneyColor.Special);
                Singleton<BonusModel>.instance.ModifyBonus(BonusType.TapProfit, skillInfo.amount);
            }
            else if (skillStatus == SkillStatus.OnCooldown)
            {
                Singleton<MoneyStateController>.instance.ChangeColor(MoneyColor.Normal);
                Singleton<BonusModel>.instance.ModifyBonus(BonusType.TapProfit, 1f / skillInfo.amount);
            }
        }
        else if (skillID == SkillID.DoubleProfitDiamond || skillID == SkillID.DoubleProfitVideo || skillID == SkillID.DoubleProfitIG)
        {
            // These skip Active: the profit bonus holds for the whole cooldown and is removed when
            // it returns to Ready. The video and the manual double profit share one bonus, removed
            // once neither is on.
            if (skillStatus == SkillStatus.OnCooldown)
            {
                if (skillID == SkillID.DoubleProfitDiamond)
                {
                    Singleton<BusinessModel>.instance.AddDoubleProfitDiamondTime(skillInfo.cooldown);
                    Singleton<BonusModel>.instance.ModifyBonus(BonusType.AllProfit, skillInfo.amount);
                }
                else if (skillID == SkillID.DoubleProfitVideo)
                {
                    Singleton<BusinessModel>.instance.AddDoubleProfitVideoTime(skillInfo.cooldown);
                    Singleton<BonusModel>.instance.ModifyBonus(BonusType.AllProfit, skillInfo.amount);
                }
            }
            else if (skillStatus == SkillStatus.Ready && (skillID == SkillID.DoubleProfitDiamond || !IsFatCatOn() && !IsIGDoubleProfitOn()))
            {
                Singleton<BonusModel>.instance.ModifyBonus(BonusType.AllProfit, 1f / skillInfo.amount);
            }
        }
        else if (skillID == SkillID.MakeItRain || skillID == SkillID.MakeItRainFairy)
        {
            if (skillStatus == SkillStatus.Active)
            {
                // The total is split evenly over the drops: 20 for the base skill and 3 for the
                // Fairy one. For example, 600 over 20 drops gives 30 each.
                double totalAmount = 0d;
                int dropCount = 0;
                if (skillID == SkillID.MakeItRain)
                {
                    dropCount = 20;
                    totalAmount = GetMakeItRainAmount(false);
                }
                else if (skillID == SkillID.MakeItRainFairy)
                {
                    dropCount = 3;
                    totalAmount = GetMakeItRainAmount(true);
                }
                Singleton<PlayerController>.instance.DoMakeItRain(totalAmount / dropCount, dropCount);
            }
        }
        else if (skillID == SkillID.ResetSkillCooldown)
        {
            if (skillStatus == SkillStatus.Active)
            {
                // Clears the cooldowns of the five base timed skills only.
                ResetAllActiveSkillCooldowns();
            }
        }
        else if (skillID == SkillID.FacebookLike)
        {
            skillStatus = SkillStatus.Locked;
        }
        else if (skillID == SkillID.TwitterLike)
        {
            skillStatus = SkillStatus.Locked;
        }
    }

    /// <summary>
    /// Adds amount minutes of total business income to the server default for the variant. For
    /// example, default 100, income 50 per second and amount 2 gives 100 + 50 × 2 × 60 = 6100.
    /// </summary>
    public double GetMakeItRainAmount(bool isFairy)
    {
        SkillInfo skillInfo;
        double defaultAmount = 0d;
        if (isFairy)
        {
            skillInfo = allSkillInfos[SkillID.MakeItRainFairy];
            defaultAmount = ServerVarsModel.makeItRainFairyDefaultAmount;
        }
        else
        {
            skillInfo = allSkillInfos[SkillID.MakeItRain];
            defaultAmount = ServerVarsModel.makeItRainDefaultAmount;
        }
        return defaultAmount + Singleton<BusinessModel>.instance.currentTotalBusinessPPS * skillInfo.amount * 60d;
    }

    /// <summary>
    /// Uses the given seconds instead of the skill's amount. For example, 30 seconds at 50 per
    /// second with default 100 gives 1600.
    /// </summary>
    public double GetMakeItRainAmount(bool isFairy, int seconds)
    {
        double defaultAmount = 0d;
        if (isFairy)
        {
            defaultAmount = ServerVarsModel.makeItRainFairyDefaultAmount;
        }
        else
        {
            defaultAmount = ServerVarsModel.makeItRainDefaultAmount;
        }
        return defaultAmount + Singleton<BusinessModel>.instance.currentTotalBusinessPPS * seconds;
    }

    /// <summary>
    /// Copies the base skill's new level onto its Fairy pair and unlocks the Fairy if it was
    /// Locked, without firing delegates for it. Skills outside the six pairs get no Fairy update.
    /// </summary>
    private void SkillLevelChangedHandler(SkillID skillID, int newLevel)
    {
        SkillID fairySkillID = SkillID.None;
        switch (skillID)
        {
            case SkillID.AutoTap:
                fairySkillID = SkillID.AutoTapFairy;
                break;
            case SkillID.BurstCash:
                fairySkillID = SkillID.BurstCashFairy;
                break;
            case SkillID.BusinessDuration:
                fairySkillID = SkillID.BusinessDurationFairy;
                break;
            case SkillID.CritChance:
                fairySkillID = SkillID.CritChanceFairy;
                break;
            case SkillID.SuperTap:
                fairySkillID = SkillID.SuperTapFairy;
                break;
            case SkillID.MakeItRain:
                fairySkillID = SkillID.MakeItRainFairy;
                break;
        }
        if (fairySkillID != SkillID.None)
        {
            SkillInfo fairySkill = allSkillInfos[fairySkillID];
            fairySkill.level = newLevel;
            if (fairySkill.status == SkillStatus.Locked)
            {
                fairySkill.status = SkillStatus.Ready;
            }
        }
        if (skillID == SkillID.BusinessDuration || skillID == SkillID.CritChance)
        {
            // An upgrade adds one level. Rescales the live bonus when the level changes while it is
            // applied; otherwise factor 1, a no-op.
            int levelDifference = allSkillInfos[skillID].status == SkillStatus.Active ? 1 : 0;
            // For example, with amounts "2/3" and level 1 raised to 2 while Active, the factor is
            // 3/2 = 1.5. The live bonus moves from ×2 to ×3, and the later 1/3 reversal cancels
            // it.
            float bonusFactor = levelDifference > 0 ? GetSkillAmount(skillID, newLevel) / GetSkillAmount(skillID, newLevel - levelDifference) : 1f;
            BonusType bonusType = BonusType.None;
            switch (skillID)
            {
                case SkillID.BusinessDuration:
                    bonusType = BonusType.AllBusinessSpeed;
                    break;
                case SkillID.CritChance:
                    bonusType = BonusType.CritChance;
                    break;
            }
            Singleton<BonusModel>.instance.ModifyBonus(bonusType, bonusFactor);
        }
    }

    /// <summary>
    /// The parameterless overload lets InvokeRepeating find the tick by name.
    /// </summary>
    private void RunSkillTimer()
    {
        RunSkillTimer(deltaTime, false);
    }

    private void RunSkillTimer(float timeElapsed, bool isInactiveTime)
    {
        // Iterates backwards so that RemoveAt(i) below doesn't shift entries that have not been
        // visited yet.
        for (int i = activatedSkills.Count - 1; i >= 0; i--)
        {
            SkillInfo skillInfo = activatedSkills[i];
            if (skillInfo.status == SkillStatus.Active)
            {
                if (!isInactiveTime)
                {
                    // Inactive time doesn't shorten an Active skill; one already at zero still
                    // moves to cooldown in this call.
                    skillInfo.activeTimer -= timeElapsed;
                }
                if (skillInfo.activeTimer <= 0f)
                {
                    skillInfo.activeTimer = 0f;
                    skillInfo.status = SkillStatus.OnCooldown;
                    if (skillStatusChangedDelegate != null)
                    {
                        skillStatusChangedDelegate(skillInfo.ID, skillInfo.status);
                    }
                }
            }
            else if (skillInfo.status == SkillStatus.OnCooldown)
            {
                // The cooldown only counts after the active phase ends. An overshoot is clamped to
                // 0, so a long inactive interval finishes any cooldown in one call.
                skillInfo.cooldownTimer -= timeElapsed;
                if (skillInfo.cooldownTimer <= 0f)
                {
                    skillInfo.cooldownTimer = 0f;
                    skillInfo.status = SkillStatus.Ready;
                    // Removed before the delegate fires, so handlers see the list without this
                    // skill.
                    activatedSkills.RemoveAt(i);
                    if (skillStatusChangedDelegate != null)
                    {
                        skillStatusChangedDelegate(skillInfo.ID, skillInfo.status);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns null for an ID missing from the sheet; the other lookups here throw instead.
    /// </summary>
    public SkillInfo GetSkillInfo(SkillID skillID)
    {
        if (allSkillInfos.ContainsKey(skillID))
        {
            return allSkillInfos[skillID];
        }
        return null;
    }

    public bool IsSkillActive(SkillID skillID)
    {
        return allSkillInfos[skillID].status == SkillStatus.Active;
    }

    public float GetCurrentSkillAmount(SkillID skillID)
    {
        int level = allSkillInfos[skillID].level;
        if (level < 1)
        {
            level = 1;
        }
        return GetSkillAmount(skillID, level);
    }

    /// <summary>
    /// The level is clamped to between 1 and the number of parsed amounts. For example, "1.5/2/3"
    /// at level 5 gives 3. Only BurstCash, not its Fairy, is scaled by the SkillAmount bonus.
    /// </summary>
    public float GetSkillAmount(SkillID skillID, int iLevel)
    {
        float multiplier = 1f;
        if (skillID == SkillID.BurstCash)
        {
            multiplier = (float)Singleton<BonusModel>.instance.GetBonus(BonusType.SkillAmount);
        }
        int level = iLevel;
        if (level < 1)
        {
            level = 1;
        }
        List<float> amounts = allSkillParsedInfos[skillID].amounts;
        if (amounts.Count >= level)
        {
            return amounts[level - 1] * multiplier;
        }
        return amounts[amounts.Count - 1] * multiplier;
    }

    public float GetCurrentSkillCooldown(SkillID skillID)
    {
        int level = allSkillInfos[skillID].level;
        if (level < 1)
        {
            level = 1;
        }
        return GetSkillCooldown(skillID, level);
    }

    /// <summary>
    /// Gives 0 for level 0 or below; higher levels past the list use the last value, as in
    /// GetSkillAmount.
    /// </summary>
    public float GetSkillCooldown(SkillID skillID, int level)
    {
        if (level > 0)
        {
            List<float> cooldowns = allSkillParsedInfos[skillID].cooldowns;
            if (cooldowns.Count >= level)
            {
                return cooldowns[level - 1];
            }
            return cooldowns[cooldowns.Count - 1];
        }
        return 0f;
    }

    public float GetSkillDuration(SkillID skillID)
    {
        return allSkillParsedInfos[skillID].duration;
    }

    public int GetSkillDiamondCost(SkillID skillID)
    {
        return allSkillParsedInfos[skillID].diamondCost;
    }

    public bool CheckIfGlobal(SkillID skillID)
    {
        return allSkillParsedInfos[skillID].isGlobal;
    }

    /// <summary>
    /// The Ready status is raised only when the skill leaves level 0; the level delegate always
    /// fires with the new total.
    /// </summary>
    public void UpgradeSkill(SkillID skillID, int numOfLevels = 1)
    {
        SkillInfo skillInfo = allSkillInfos[skillID];
        int previousLevel = skillInfo.level;
        skillInfo.level += numOfLevels;
        if (previousLevel == 0)
        {
            skillInfo.status = SkillStatus.Ready;
            if (skillStatusChangedDelegate != null)
            {
                skillStatusChangedDelegate(skillID, skillInfo.status);
            }
        }
        if (skillLevelChangedDelegate != null)
        {
            skillLevelChangedDelegate(skillID, skillInfo.level);
        }
    }

    /// <summary>
    /// Adds the duration to both timers, so a call while the skill is already on extends it. The
    /// skill goes straight to OnCooldown, which the status handler's double-profit branch doesn't
    /// act on for this ID, so the bonus is added here using the video skill's amount. The skill is
    /// listed only if it wasn't on, so it isn't ticked twice.
    /// </summary>
    public bool ActivateDoubleProfitManually(float duration)
    {
        bool result = false;
        SkillInfo skillInfo = allSkillInfos[SkillID.DoubleProfitIG];
        bool alreadyOn = IsIGDoubleProfitOn();
        skillInfo.cooldownTimer += duration;
        skillInfo.activeTimer += duration;
        skillInfo.status = SkillStatus.OnCooldown;
        if (!alreadyOn)
        {
            activatedSkills.Add(skillInfo);
        }
        if (skillStatusChangedDelegate != null)
        {
            skillStatusChangedDelegate(skillInfo.ID, skillInfo.status);
        }
        Singleton<BusinessModel>.instance.AddDoubleProfitVideoTime(duration);
        // Adds the profit bonus only when neither was on; an extension or the video's bonus is
        // not stacked again.
        if (!IsFatCatOn() && !alreadyOn)
        {
            Singleton<BonusModel>.instance.ModifyBonus(BonusType.AllProfit, allSkillInfos[SkillID.DoubleProfitVideo].amount);
        }
        Singleton<FatCatController>.instance.FatCatBonusInEffectDelegate(true);
        return result;
    }

    /// <summary>
    /// Works only from Ready and returns false otherwise. Timers are set from the current level's
    /// values. DoubleProfitDiamond and DoubleProfitVideo skip Active and the timer list; the rest
    /// become Active and are ticked.
    /// </summary>
    public bool ActivateSkill(SkillID skillID)
    {
        SkillInfo skillInfo = allSkillInfos[skillID];
        if (skillInfo.status == SkillStatus.Ready)
        {
            if (skillID == SkillID.AutoTap || skillID == SkillID.BusinessDuration || skillID == SkillID.CritChance || skillID == SkillID.SuperTap)
            {
                AudioController.instance.PlaySound(SoundEnum.soundBusinessManUpgrade, null, 1f);
            }
            skillInfo.cooldownTimer = skillInfo.cooldown;
            skillInfo.activeTimer = skillInfo.duration;
            if (skillInfo.ID == SkillID.DoubleProfitDiamond || skillInfo.ID == SkillID.DoubleProfitVideo)
            {
                skillInfo.status = SkillStatus.OnCooldown;
            }
            else
            {
                skillInfo.status = SkillStatus.Active;
                activatedSkills.Add(skillInfo);
            }
            if (skillStatusChangedDelegate != null)
            {
                skillStatusChangedDelegate(skillInfo.ID, skillInfo.status);
            }
            if (skillID == SkillID.AutoTap || skillID == SkillID.BusinessDuration || skillID == SkillID.CritChance || skillID == SkillID.SuperTap || skillID == SkillID.BurstCash)
            {
                Singleton<FairyController>.instance.CreateActiveSkillNotification(skillID);
            }
            Singleton<AchievementModel>.instance.IncrementSkillCount(skillID);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the remaining cooldown rounded down to whole minutes, at least 60 seconds, or 0 when
    /// the skill is not cooling down. For example, 150 seconds gives 120 and 45 seconds gives 60.
    /// </summary>
    public float GetSkillSecondsLeft(SkillID skillID)
    {
        SkillInfo skillInfo = GetSkillInfo(skillID);
        if (skillInfo.cooldownTimer > 0f && skillInfo.status == SkillStatus.OnCooldown)
        {
            float secondsLeft = skillInfo.cooldownTimer;
            int secondsPerMinute = 60;
            secondsLeft = (int)(secondsLeft / secondsPerMinute) * secondsPerMinute;
            if (secondsLeft < secondsPerMinute)
            {
                secondsLeft = secondsPerMinute;
            }
            return secondsLeft;
        }
        return 0f;
    }

    public int GetResetCooldownCost()
    {
        float autoTapSeconds = GetSkillSecondsLeft(SkillID.AutoTap);
        float burstCashSeconds = GetSkillSecondsLeft(SkillID.BurstCash);
        float businessDurationSeconds = GetSkillSecondsLeft(SkillID.BusinessDuration);
        float critChanceSeconds = GetSkillSecondsLeft(SkillID.CritChance);
        float superTapSeconds = GetSkillSecondsLeft(SkillID.SuperTap);
        float totalSeconds = autoTapSeconds + burstCashSeconds + businessDurationSeconds + critChanceSeconds + superTapSeconds;
        if (totalSeconds <= 0f)
        {
            return 0;
        }
        // The cost is ceil(3 × 3^(log10(total) − 1)). For example, 600 seconds gives log10 ≈
        // 2.778, 3^1.778 ≈ 7.05 and 7.05 × 3 ≈ 21.2, which rounds up to 22.
        int cost = Mathf.CeilToInt(Mathf.Pow(3f, Mathf.Log10(totalSeconds) - 1f) * 3f);
        return cost;
    }

    public int GetCostForResetAllActiveSkillCooldowns()
    {
        return GetResetCooldownCost();
    }

    /// <summary>
    /// Each call below that changes a status fires Ready through the delegate, so the effects
    /// update as well.
    /// </summary>
    public void ResetAllActiveSkillCooldowns()
    {
        ResetSkillCooldown(SkillID.AutoTap);
        ResetSkillCooldown(SkillID.BurstCash);
        ResetSkillCooldown(SkillID.BusinessDuration);
        ResetSkillCooldown(SkillID.CritChance);
        ResetSkillCooldown(SkillID.SuperTap);
    }

    public void ResetSkillCooldown(SkillID skillID)
    {
        SkillInfo skillInfo = allSkillInfos[skillID];
        // Only a skill on cooldown is reset; an Active skill keeps running.
        if (skillInfo.status == SkillStatus.OnCooldown)
        {
            skillInfo.status = SkillStatus.Ready;
            skillInfo.cooldownTimer = 0f;
            activatedSkills.Remove(skillInfo);
            if (skillStatusChangedDelegate != null)
            {
                skillStatusChangedDelegate(skillInfo.ID, skillInfo.status);
            }
        }
    }

    /// <summary>
    /// Every skill goes into exactly one of the global or local saves, chosen by its sheet flag.
    /// </summary>
    public SaveDict GetSaveDictGlobal()
    {
        Dictionary<SkillID, Dictionary<string, object>> skills = new Dictionary<SkillID, Dictionary<string, object>>();
        foreach (SkillInfo skillInfo in allSkillInfos.Values)
        {
            if (skillInfo.isGlobal)
            {
                skills[skillInfo.ID] = skillInfo.GetSaveDict();
            }
        }
        SaveDict saveDict = new SaveDict();
        saveDict["allGlobalSkills"] = skills;
        return saveDict;
    }

    /// <summary>
    /// Restores level, status and cooldown only; the timer list and bonuses are rebuilt in
    /// SaveFileLoadedHandler. Any exception is caught and logged, so skills loaded before the
    /// failure keep their new values.
    /// </summary>
    public void LoadSaveDictGlobal(SaveDict saveDict)
    {
        try
        {
            if (saveDict.ContainsKey("allGlobalSkills"))
            {
                Dictionary<SkillID, Dictionary<string, object>> skills = saveDict.GetValueOrDefault<Dictionary<SkillID, Dictionary<string, object>>>("allGlobalSkills", null);
                foreach (SkillID skillID in skills.Keys)
                {
                    SkillInfo skillInfo;
                    if (allSkillInfos.ContainsKey(skillID))
                    {
                        skillInfo = allSkillInfos[skillID];
                    }
                    else
                    {
                        skillInfo = new SkillInfo();
                    }
                    skillInfo.LoadSaveDict(skills[skillID]);
                }
            }
        }
        catch (Exception e)
        {
            TeltaRel.LogErrorInTestMode("Failed to load SkillInfoSave: " + e);
        }
    }

    /// <summary>
    /// The local counterpart of GetSaveDictGlobal, under the key "allSkills".
    /// </summary>
    public SaveDict GetSaveDictLocal()
    {
        Dictionary<SkillID, Dictionary<string, object>> skills = new Dictionary<SkillID, Dictionary<string, object>>();
        foreach (SkillInfo skillInfo in allSkillInfos.Values)
        {
            if (!skillInfo.isGlobal)
            {
                skills[skillInfo.ID] = skillInfo.GetSaveDict();
            }
        }
        SaveDict saveDict = new SaveDict();
        saveDict["allSkills"] = skills;
        return saveDict;
    }

    public void LoadSaveDictLocal(SaveDict saveDict)
    {
        try
        {
            if (saveDict.ContainsKey("allSkills"))
            {
                Dictionary<SkillID, Dictionary<string, object>> skills = saveDict.GetValueOrDefault<Dictionary<SkillID, Dictionary<string, object>>>("allSkills", null);
                foreach (SkillID skillID in skills.Keys)
                {
                    SkillInfo skillInfo;
                    if (allSkillInfos.ContainsKey(skillID))
                    {
                        skillInfo = allSkillInfos[skillID];
                    }
                    else
                    {
                        skillInfo = new SkillInfo();
                    }
                    skillInfo.LoadSaveDict(skills[skillID]);
                }
            }
        }
        catch (Exception e)
        {
            TeltaRel.LogErrorInTestMode("Failed to load SkillInfoSave: " + e);
        }
    }

    public string GetSkillDetails(SkillID skillID)
    {
        string details = string.Empty;
        SkillInfo skillInfo = GetSkillInfo(skillID);
        if (skillInfo != null)
        {
            // The localized description gets the amount as {0} and the duration as {1}; an unknown
            // skill gives an empty string.
            details = string.Format(LocalizationModel.GetLocalizedString("SKILL_DESC_" + skillID.ToString()), skillInfo.amount, skillInfo.duration);
        }
        return details;
    }

    public string GetSkillName(SkillID skillID)
    {
        // The key is built from the enum name, so renaming a SkillID needs a matching localization
        // key.
        return LocalizationModel.GetLocalizedString("SKILL_NAME_" + skillID.ToString());
    }
}
