/*
 * Tracks per-world prestige progress, the country bonus, world unlocks and the weekly war timer in
 * a singleton model, and keeps them in step with server responses. Five obscured arrays hold one
 * slot per world, and the matching properties read and write the slot of GameModel's current
 * world, so those arrays must be created by LoadSaveDictGlobal before any property is touched. A
 * prestige runs Prestige, then a server or offline calculation, then pending fields, then
 * PrestigeAnimationFinishedHandler, which applies them, saves and restarts the game. War timing
 * combines the saved warEndsAt with a weekly schedule from server variables to decide when to
 * fetch and show results, and flag sprites are looked up by country code.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

public class CountryModel : Singleton<CountryModel>, ISavableGlobal {

    /// <summary>
    /// Per-world storage: each array has three slots indexed by (int)WorldID and is allocated only
    /// in LoadSaveDictGlobal. The five properties below all route through
    /// GameModel.instance.currentWorld, so switching worlds switches which slot they see.
    /// </summary>
    private ObscuredDouble[] prestigeBonusSave;
    private ObscuredInt[] prestigeCountSave;
    private ObscuredDouble[] lastPrestigeNetworthSave;
    private ObscuredDouble[] armySentSave;
    private ObscuredInt[] grandPrestigeCountSave;

    /// <summary>
    /// Percentage value: 5 means a 1.05 profit factor, as used by GameLoadedHandler and
    /// SetPrestigeBonus.
    /// </summary>
    public double prestigeBonus {///affects game, get/set
        get {
            return prestigeBonusSave[(int)GameModel.instance.currentWorld];
        }

        set {
            prestigeBonusSave[(int)GameModel.instance.currentWorld] = value;
        }
    }
    /// <summary>
    /// Stored separately per world; GetTotalPrestigeCount sums all three slots.
    /// </summary>
    public int prestigeCount {///affects menu, don't use to calculate prestige amount, get/set
        get {
            return prestigeCountSave[(int)GameModel.instance.currentWorld];
        }

        set {
            prestigeCountSave[(int)GameModel.instance.currentWorld] = value;
        }
    }
    /// <summary>
    /// Shared by all worlds (not per-world) and stored as a percentage; only SetCountryBonus and
    /// LoadSaveDictGlobal write it, and SetCountryBonus also pushes the change into BonusModel.
    /// </summary>
    public ObscuredDouble countryBonus { get; private set; }///affects game
    /// <summary>
    /// Networth at the current world's last prestige attempt; Prestige refuses to run while the
    /// player's networth is below it.
    /// </summary>
    public double lastPrestigeNetworth {
        get { return lastPrestigeNetworthSave[(int)GameModel.instance.currentWorld]; }
        set { lastPrestigeNetworthSave[(int)GameModel.instance.currentWorld] = value; }
    }///affects menu
    /// <summary>
    /// Cumulative army for the current world; CalculateArmyAmountByNetworth subtracts it so only
    /// the increase is granted. All three slots are zeroed by ResetArmySentAfterWar.
    /// </summary>
    public double armySent {
        get {
            return armySentSave[(int)GameModel.instance.currentWorld];
        }

        set {
            armySentSave[(int)GameModel.instance.currentWorld] = value;
        }
    }///affects game
    public int grandPrestigeCount {
        get {
            return grandPrestigeCountSave[(int)GameModel.instance.currentWorld];
        }

        set {
            grandPrestigeCountSave[(int)GameModel.instance.currentWorld] = value;
        }
    }///affects game, mainly for iron man check

    /// <summary>
    /// Written from server data only (SetWorldCountToBeSameAsServer, CheckWorldCountAgainstServer,
    /// ExpandCallBack) and from the save.
    /// </summary>
    public ObscuredBool world2Unlocked { get; private set; }///menu related
    public ObscuredBool world3Unlocked { get; private set; }///menu related
    /// <summary>
    /// Re-entrancy guard for the prestige flow: set in Prestige and cleared either on a failed
    /// server reply or in PrestigeAnimationFinishedHandler.
    /// </summary>
    public bool isPrestiging { get; private set; }

    /// <summary>
    /// DateTime.MaxValue means no war end is pending; it is the load default and is set again after
    /// results are fetched.
    /// </summary>
    public DateTime warEndsAt { get; private set; }//war should end at....
    /// <summary>
    /// Target shown by GetWarTimeRemaining; computed by SetNextWarEndTime from warEndsAt or from
    /// the weekly schedule.
    /// </summary>
    public DateTime nextWarEndTime { get; private set; }
    /// <summary>
    /// Set only by SetNeedToShowWar.
    /// </summary>
    public bool needToShowWarResults { get; private set; }
    /// <summary>
    /// Compared against the latest scheduled weekly war end in SetNeedToShowWar; MinValue when
    /// absent from the save, which makes results due.
    /// </summary>
    public DateTime lastWarViewed;

    /// <summary>
    /// Cached country leaderboard payload for the prestige panel, saved with the game;
    /// countryPanelDataDate records when it was fetched.
    /// </summary>
    private Dictionary<string, object> countryPanelServerData;
    private DateTime countryPanelDataDate;

    /// <summary>
    /// Both delegates receive (old, new) percentages and fire only when the value actually changes.
    /// </summary>
    public Action<double, double> PrestigeBonusChangedDelegate;
    public Action<double, double> CountryBonusChangedDelegate;

    /// <summary>
    /// Subscribes to GameController events, so GameController.instance must already exist when this
    /// object wakes; OnDestroy removes the same three handlers.
    /// </summary>
    void Awake() {
        isPrestiging = false;
        GameController.instance.GameResetDelegate += GameResetHandler;
        GameController.instance.GameLoadedDelegate += GameLoadedHandler;
        GameController.instance.SaveFileLoadedDelegate += SaveFileLoadedHandler;

        // Fills the flag lookup from the inspector array by fixed position: flagIcons needs at
        // least 38 entries in exactly this key order, or Awake throws on the first missing index.
        countryFlagDict["CountryFlag_AR"] = flagIcons[0];
        countryFlagDict["CountryFlag_AT"] = flagIcons[1];
        countryFlagDict["CountryFlag_AU"] = flagIcons[2];
        countryFlagDict["CountryFlag_BE"] = flagIcons[3];
        countryFlagDict["CountryFlag_BR"] = flagIcons[4];
        countryFlagDict["CountryFlag_CA"] = flagIcons[5];
        countryFlagDict["CountryFlag_CH"] = flagIcons[6];
        countryFlagDict["CountryFlag_CN"] = flagIcons[7];
        countryFlagDict["CountryFlag_CO"] = flagIcons[8];
        countryFlagDict["CountryFlag_DE"] = flagIcons[9];
        countryFlagDict["CountryFlag_DK"] = flagIcons[10];
        countryFlagDict["CountryFlag_EARTH"] = flagIcons[11];
        countryFlagDict["CountryFlag_ES"] = flagIcons[12];
        countryFlagDict["CountryFlag_FI"] = flagIcons[13];
        countryFlagDict["CountryFlag_FR"] = flagIcons[14];
        countryFlagDict["CountryFlag_GB"] = flagIcons[15];
        countryFlagDict["CountryFlag_HK"] = flagIcons[16];
        countryFlagDict["CountryFlag_ID"] = flagIcons[17];
        countryFlagDict["CountryFlag_IN"] = flagIcons[18];
        countryFlagDict["CountryFlag_IT"] = flagIcons[19];
        countryFlagDict["CountryFlag_JP"] = flagIcons[20];
        countryFlagDict["CountryFlag_KR"] = flagIcons[21];
        countryFlagDict["CountryFlag_MX"] = flagIcons[22];
        countryFlagDict["CountryFlag_MY"] = flagIcons[23];
        countryFlagDict["CountryFlag_NA"] = flagIcons[24];
        countryFlagDict["CountryFlag_NL"] = flagIcons[25];
        countryFlagDict["CountryFlag_NO"] = flagIcons[26];
        countryFlagDict["CountryFlag_PL"] = flagIcons[27];
        countryFlagDict["CountryFlag_PT"] = flagIcons[28];
        countryFlagDict["CountryFlag_RU"] = flagIcons[29];
        countryFlagDict["CountryFlag_SA"] = flagIcons[30];
        countryFlagDict["CountryFlag_SE"] = flagIcons[31];
        countryFlagDict["CountryFlag_SG"] = flagIcons[32];
        countryFlagDict["CountryFlag_TH"] = flagIcons[33];
        countryFlagDict["CountryFlag_TR"] = flagIcons[34];
        countryFlagDict["CountryFlag_TW"] = flagIcons[35];
        countryFlagDict["CountryFlag_US"] = flagIcons[36];
        countryFlagDict["CountryFlag_UX"] = flagIcons[37];
    }

    void OnDestroy() {
        GameController.instance.GameResetDelegate -= GameResetHandler;
        GameController.instance.GameLoadedDelegate -= GameLoadedHandler;
        GameController.instance.SaveFileLoadedDelegate -= SaveFileLoadedHandler;
    }

    /// <summary>
    /// Tech card ids granted by the current prestige, filled by the server reply or OfflinePrestige
    /// and consumed in PrestigeAnimationFinishedHandler.
    /// </summary>
    List<int> newTechCardsAfterPrestige = new List<int>();
    void Start() {}
    void Update() {}
    

    /// <summary>
    /// Writes each per-world slot under its base key plus the world index, e.g. "armySentSave2" for
    /// world 3. LoadSaveDictGlobal reads back the same names, so renaming a key on one side loses
    /// that value.
    /// </summary>
    public SaveDict GetSaveDictGlobal() {
        SaveDict saveDict = new SaveDict();
        for (int i = 0; i < 3; i++) {
            saveDict.Add("prestigeBonusSave" + i, (double)prestigeBonusSave[i]);
            saveDict.Add("prestigeCountSave" + i, (int)prestigeCountSave[i]);
            saveDict.Add("lastPrestigeNetworthSave" + i, (double)lastPrestigeNetworthSave[i]);
            saveDict.Add("armySentSave" + i, (double)armySentSave[i]);
            saveDict.Add("grandPrestigeCountSave" + i, (int)grandPrestigeCountSave[i]);
        }
        saveDict.Add("countryBonus", (double)countryBonus);
        saveDict.Add("world2Unlocked", (bool)world2Unlocked);
        saveDict.Add("world3Unlocked", (bool)world3Unlocked);
        saveDict.Add("warEndsAt", warEndsAt);
        saveDict.Add("lastWarViewed", lastWarViewed);
        // The leaderboard cache is saved, but its fetch time is saved only to be ignored on load.
        saveDict.Add("countryPanelData", countryPanelServerData);
        saveDict.Add("countryPanelDataDate", countryPanelDataDate);
        return saveDict;
    }

    /// <summary>
    /// Allocates the per-world arrays, so this must run before any per-world property is used.
    /// Missing keys fall back to 0, false or the given dates, which is also how an empty save
    /// starts.
    /// </summary>
    public void LoadSaveDictGlobal(SaveDict saveDict) {
        prestigeBonusSave = new ObscuredDouble[3];
        prestigeCountSave = new ObscuredInt[3];
        lastPrestigeNetworthSave = new ObscuredDouble[3];
        armySentSave = new ObscuredDouble[3];
        grandPrestigeCountSave = new ObscuredInt[3];
        for (int i = 0; i < 3; i++) {
            prestigeBonusSave[i] = saveDict.GetValueOrDefault<double>("prestigeBonusSave" + i, 0d);
            prestigeCountSave[i] = saveDict.GetValueOrDefault<int>("prestigeCountSave" + i, 0);
            lastPrestigeNetworthSave[i] = saveDict.GetValueOrDefault<double>("lastPrestigeNetworthSave" + i, 0d);
            armySentSave[i] = saveDict.GetValueOrDefault<double>("armySentSave" + i, 0d);
            grandPrestigeCountSave[i] = saveDict.GetValueOrDefault<int>("grandPrestigeCountSave" + i, 0);
        }
        countryBonus = saveDict.GetValueOrDefault<double>("countryBonus", 0d);
        world2Unlocked = saveDict.GetValueOrDefault<bool>("world2Unlocked", false);
        world3Unlocked = saveDict.GetValueOrDefault<bool>("world3Unlocked", false);
        // MaxValue means no war end is pending, so CheckIfNeedToGetWarResult stays false and
        // SetNextWarEndTime falls back to the weekly schedule.
        warEndsAt = saveDict.GetValueOrDefault<DateTime>("warEndsAt", DateTime.MaxValue);
        lastWarViewed = saveDict.GetValueOrDefault<DateTime>("lastWarViewed", DateTime.MinValue);
        countryPanelServerData = saveDict.GetValueOrEmpty<Dictionary<string, object>>("countryPanelData");
        // Always reset rather than loaded, so the first ShowPrestigePanel after a load sees the
        // cache as stale (now minus MinValue exceeds any refresh time) and downloads fresh data.
        countryPanelDataDate = DateTime.MinValue;
    }

    /// <summary>
    /// On a new game, marking the war as viewed now keeps SetNeedToShowWar from treating earlier
    /// weekly wars as unseen. The timer is then recomputed with onStart true, which may request war
    /// results immediately.
    /// </summary>
    public void SaveFileLoadedHandler(bool isNewGame, bool isNewLocalWorld) {
        if (isNewGame) {
            lastWarViewed = GHTime.currentTimeUTC;
        }
        SetNextWarEndTime(true);
    }
    

    /// <summary>
    /// The value is a percentage. BonusModel gets the ratio of the new factor to the old one, e.g.
    /// old 4 and new 5 pass 1.05 / 1.04 ≈ 1.0096. An equal value does nothing and fires no
    /// delegate.
    /// </summary>
    public void SetCountryBonus(double newCountryBonus) {
        if ((double)countryBonus != newCountryBonus) {
            double oldCountryBonus = countryBonus;
            countryBonus = newCountryBonus;
            BonusModel.instance.ModifyBonus(BonusType.AllProfit, (1.0 + countryBonus * 0.01f) / (1.0 + oldCountryBonus * 0.01f));
            if (CountryBonusChangedDelegate != null) {
                CountryBonusChangedDelegate(oldCountryBonus, countryBonus);
            }
        }

    }

    /// <summary>
    /// Works like SetCountryBonus but on the current world's slot. Passing false skips the
    /// BonusModel update while still storing the value and firing PrestigeBonusChangedDelegate,
    /// which is how PrestigeAnimationFinishedHandler calls it.
    /// </summary>
    void SetPrestigeBonus(double newAmount, bool needToCallBonusModel = true) {
        if (prestigeBonus != newAmount) {
            double oldAmount = prestigeBonus;
            prestigeBonus = newAmount;
            if (needToCallBonusModel) {
                Debug.LogError("newAmount:" + newAmount);
                Debug.LogError("oldAmount:" + oldAmount);

                BonusModel.instance.ModifyBonus(BonusType.AllProfit, (1.0 + newAmount * 0.01f) / (1.0 + oldAmount * 0.01f));
            }
            if (PrestigeBonusChangedDelegate != null) {
                PrestigeBonusChangedDelegate(oldAmount, newAmount);
            }
        }
    }

    //current bonus, army sent, and country bonus is in server result
    public void SyncCountryModelToServer(ServerResponse result, bool _needToForceReset = false) {
        // Goes through SetCountryBonus so BonusModel and listeners see the change; the per-world
        // values below are written straight into the arrays without bonus or delegate updates.
        SetCountryBonus(result.GetDouble("country_bonus"));
        for (int i = 0; i < 3; i++) {
            armySentSave[i] = result.GetDouble("world_" + i + "_army_sent");
            grandPrestigeCountSave[i] = result.GetInt("world_" + i + "_grand_prestige_count");
            lastPrestigeNetworthSave[i] = result.GetDouble("world_" + i + "_net_worth");
            // This local hides the prestigeBonus property inside the loop, so it refers to the
            // server value for world i, not the current world.
            double prestigeBonus = result.GetDouble("world_" + i + "_prestige_bonus");
            prestigeBonusSave[i] = prestigeBonus;
            AchievementModel.instance.UpdateMaxNetworth(lastPrestigeNetworthSave[i]);
            int worldPrestigeCount = result.GetInt("world_" + i + "_prestige_count");

            // A differing or forced count is adopted from the server. The local save of that world
            // is deleted only when the server also flags that world for reset (or reset is forced)
            // and ServerVarsModel.restartWrongPrestigeCount is on.
            if (_needToForceReset || worldPrestigeCount != (int)prestigeCountSave[i]) {
                if (_needToForceReset) {
                    TeltaRel.LogErrorInTestMode("deleting world " + i + " save because force resetting");
                }
                else {
                    TeltaRel.LogErrorInTestMode("world " + i + " prestige count is different from server:"+ worldPrestigeCount + "(s)/" + prestigeCountSave[i] + ". Deleting save file if needed");
                }
                prestigeCountSave[i] = worldPrestigeCount;
                bool resetThisWorld = result.GetBool("world_" + i + "_reset_stats", false);
                if (_needToForceReset || resetThisWorld) {
                    TeltaRel.LogErrorInTestMode("Resetting " + (WorldID)i + " ...");
                    if (ServerVarsModel.restartWrongPrestigeCount) {
                        SaveModel.RemoveLocalSaveFile((WorldID)i);
                    }
                }
            }
        }
        //syncup world count, make sure world number is right
        SetWorldCountToBeSameAsServer(result.GetInt("world_count"));

        // Runs after the networth values above are stored.
        IAPModel.instance.RefreshDiamondReceivedNetworth();

    }

    public void TestSetPrestigeCount() {
        prestigeCountSave[0] = 5;
    }

    public int GetPrestigeCountForWorld(WorldID id) {
        return prestigeCountSave[(int)id];
    }

    /// <summary>
    /// Writes only the current world's slot.
    /// </summary>
    void SetArmySent(double newAmount) {
        armySent = newAmount;
    }

    /// <summary>
    /// Clears every world's slot, because war results settle the army of all worlds at once.
    /// </summary>
    void ResetArmySentAfterWar() {
        for (int i = 0; i < 3; i++) {
            armySentSave[i] = 0d;
        }
    }

    /// <summary>
    /// Sum of all three worlds' army, independent of the current world.
    /// </summary>
    public double GetArmySentAllWorlds() {
        double result = 0.0;
        for (int i = 0; i < 3; i++) {
            result += armySentSave[i];
        }
        return result;
    }



    /// <summary>
    /// Pending outcome of a prestige, held between the server reply (or OfflinePrestige) and
    /// PrestigeAnimationFinishedHandler, which applies them.
    /// </summary>
    double prestigeBonusAfterPrestige;
    double armySentAfterPrestige;
    int prestigeCountAfterPrestige;
    /// <summary>
    /// Id returned by ScreenBlocker.Add for the prestige blocker; GetGlobalLeaderboard stores its
    /// own blocker id in this same field, so the two flows must not overlap.
    /// </summary>
    int screenBlockerInt;
    /// <summary>
    /// The guards run in a fixed order: already prestiging, pending war results, not synced,
    /// networth too low, then the diamond charge for a no-reset prestige. Each one returns without
    /// setting isPrestiging, so nothing needs undoing.
    /// </summary>
    public void Prestige(bool withoutReset) {
        if (isPrestiging) {
            return;
        }
        // An expired war must be settled first: the check also starts the result request and
        // blocks the screen for 4 seconds while it runs.
        if (CheckIfNeedToGetWarResult()) {
            TeltaRel.LogErrorInTestMode("Can't prestige before handling war result!");
            ScreenBlocker.Add(4f, false);
            return;
        }

        if (!AccountModel.instance.IsSyncedToServer()) {
            string noInternetZH = LocalizationModel.GetLocalizedString("PRESTIGE_NO_INTERNET");
            NotificationModel.instance.ShowNotification(noInternetZH, 5.0f);
            return;
        }
        // Networth must reach both this world's last prestige networth and the global prestige
        // requirement; the reason is shown only in test mode.
        if (PlayerModel.instance.netWorth < lastPrestigeNetworth || PlayerModel.instance.netWorth < ServerVarsModel.prestigeReq) {
            if (GameModel.isTestMode) {
                string notEnoughStr = "Networth not enough to prestige: " + TeltaRel.ShowDoubleInShortString(PlayerModel.instance.netWorth) + "/" + TeltaRel.ShowDoubleInShortString(lastPrestigeNetworth);
                NotificationModel.instance.ShowNotification(notEnoughStr, 5.0f);
            }
            return;
        }
        // Reset on every attempt so a previous diamond prestige does not carry over. The diamonds
        // are spent here before the server call, and PrestigeCallBack may refund them on failure.
        prestigeWithoutReset = false;
        if (withoutReset) {
            if (IAPModel.instance.CheckEnoughDiamondThenSpend(ServerVarsModel.prestigeDiamondCost, DiamondTransactionType.Server, "DiamondPrestige", true)) {
                prestigeWithoutReset = true;
            }
            else {
                return;
            }
        }
        

        if (GameModel.isTestMode) {
            Debug.Log("Prestiging...");
        }
        isPrestiging = true;
        screenBlockerInt = ScreenBlocker.Add(0f, false);
        
        // Recorded before the server answers, so a failed prestige still raises the networth bar
        // for the next attempt.
        lastPrestigeNetworth = PlayerModel.instance.netWorth;
        // Clean accounts go to the server; flagged accounts get a local calculation after one
        // second via Invoke, which finds OfflinePrestige by its string name, so renaming that
        // method breaks this path.
        if (AccountModel.instance.cheaterState == CheaterState.Clean) {
            ServerAPI.Prestige(prestigeWithoutReset, PrestigeCallBack);
        }
        else {
            Invoke("OfflinePrestige", 1f);
        }
    }

    bool prestigeWithoutReset;
    /// <summary>
    /// On success, isPrestiging and the screen blocker stay on until
    /// PrestigeAnimationFinishedHandler runs. A critical error marks the account caught and falls
    /// back to OfflinePrestige, while other errors end the attempt here and resync the player.
    /// </summary>
    private void PrestigeCallBack(ServerResponse result) {
        if (result.IsSuccess) {
            #region Test logging
            if (GameModel.isTestMode) {
                // Test-only comparison of the local formulas against the server. The server's
                // army_sent is a total, so the current army is subtracted to match
                // CalculateArmyAmountByNetworth's increase.
                TestCheckDifferencePercentage(CalculateTotalPrestigeBonusByNetworth(), result.GetDouble("prestige_bonus"), "Prestige Bonus");

                TestCheckDifferencePercentage(CalculateArmyAmountByNetworth(), result.GetDouble("army_sent") - armySent, "Army Sent");

                TestCheckDifferencePercentage(prestigeCount + 1, result.GetInt("prestige_count"), "Prestige Count");
            }
            #endregion
            prestigeBonusAfterPrestige = result.GetDouble("prestige_bonus");
            armySentAfterPrestige = result.GetDouble("army_sent");
            prestigeCountAfterPrestige = result.GetInt("prestige_count");

            // The card count is raised now, but the cards themselves are granted only in
            // PrestigeAnimationFinishedHandler.
            newTechCardsAfterPrestige = result.GetIntList("prestige_tech_cards");

            TechModel.instance.SetPrestigeTechCardCountByServer(TechModel.instance.prestigeTechCardCount + newTechCardsAfterPrestige.Count);

            // Only ever turns on here; a false reply never clears an earlier true.
            if (!GameModel.instance.max_prestiged) {
                GameModel.instance.max_prestiged = (result.GetBool("max_prestige", false));
            }

            IAPModel.instance.SyncDiamondToServer(result, false);

            // Also recomputes nextWarEndTime and the show-results flag through SetNextWarEndTime.
            SetWarEndsAt(result.GetDateTime("war_ends_at"));

            HUD.instance.menuBar.SwitchTab(Tab.Closed, false);
            PlayerController.instance.DoPrestigeAnimation();

            AnalyticsModel.instance.LogEvent("Prestige:" + GameModel.instance.currentWorld + ":" + prestigeCountAfterPrestige, null);
        } 
        else if (result.ErrorCode == GHConst.ERROR_CODE_CRITICAL){
            // A state that is already non-clean is left as it is.
            if(AccountModel.instance.cheaterState == CheaterState.Clean){
                AccountModel.instance.SetCheaterState(CheaterState.Caught);
            }
            if (GameModel.isTestMode) {
                Debug.LogError("Player is cheating! Cheater state:" + AccountModel.instance.cheaterState + ". Fake prestiging...");
            }
            OfflinePrestige();
        }
        else {

            // Off-sync errors skip the diamond refund below; the resync at the end handles them.
            bool needToResync = false;
            if (result.ErrorCode == GHConst.ERROR_CODE_OFF_SYNC) {
                if (GameModel.isTestMode) {
                    Debug.LogError("Player out of sync, can't prestige. Resyncing... Error (" + result.ErrorCode + ")" + result.ErrorMessage);
                }
                needToResync = true;
            }
            else if (result.ErrorCode == GHConst.ERROR_CODE_SERVER_BUSY) {
                if (GameModel.isTestMode) {
                    Debug.LogError("server is calculating war result");
                }
                string serverBusy = LocalizationModel.GetLocalizedString("PRESTIGE_WAR_ON_MSG");
                NotificationModel.instance.ShowNotification(serverBusy, 10);
            }
            else {
                string prestigeFailed = LocalizationModel.GetLocalizedString("PRESTIGE_FAILED");
                NotificationModel.instance.ShowNotification(prestigeFailed, 5.0f);
            }

            if (!needToResync) {
                // Sender is cast to bool and decides whether ServerVarsModel.prestigeDiamondCost
                // is refunded. It throws if Sender is not a boxed bool.
                bool _isframeUpdate = (bool)result.Sender;
                if (_isframeUpdate) {
                    IAPModel.instance.RefundDiamondSpentServer(ServerVarsModel.prestigeDiamondCost);
                }
            }
            isPrestiging = false;
            ScreenBlocker.Remove(screenBlockerInt);
            // Runs after every non-critical failure, whatever the error code.
            AccountModel.instance.SyncPlayer(true);
        }
    }

    /// <summary>
    /// Reproduces the server's prestige result with the local formulas for accounts that do not
    /// prestige through the server; the values then follow the same animation path as a server
    /// success.
    /// </summary>
    void OfflinePrestige() {
        prestigeBonusAfterPrestige = CalculateTotalPrestigeBonusByNetworth();
        // CalculateArmyAmountByNetworth returns only the increase, so adding the current army
        // gives the new total, matching the server's army_sent.
        armySentAfterPrestige = armySent + CalculateArmyAmountByNetworth();
        prestigeCountAfterPrestige = prestigeCount + 1;

        newTechCardsAfterPrestige = TechModel.instance.GetNewTechCardByNetworth(PlayerModel.instance.netWorth);

        TechModel.instance.SetPrestigeTechCardCountByServer(TechModel.instance.prestigeTechCardCount + newTechCardsAfterPrestige.Count);

        PlayerController.instance.DoPrestigeAnimation();
    }


    /// <summary>
    /// Applies the stored prestige and country percentages as two separate AllProfit factors, e.g.
    /// 20 and 5 pass 1.2 and 1.05. SetCountryBonus and SetPrestigeBonus later pass only the ratio
    /// of new to old.
    /// </summary>
    public void GameLoadedHandler(bool isNewGame, bool isNewWorld) {
        BonusModel.instance.ModifyBonus(BonusType.AllProfit, 1.0 + (prestigeBonus * 0.01f));
        BonusModel.instance.ModifyBonus(BonusType.AllProfit, 1.0 + (countryBonus * 0.01f));
    }

    /// <summary>
    /// Does nothing unless a prestige is in flight. Otherwise it applies the pending values, grants
    /// new tech cards, saves, deletes this world's local save unless diamonds bought a no-reset
    /// prestige, restarts the game, then clears the guard and blocker and saves again.
    /// </summary>
    public void PrestigeAnimationFinishedHandler() {
        if (isPrestiging) {
            // The increase is taken before SetArmySent overwrites armySent, e.g. pending 60 minus
            // current 45 adds 15 to the achievement total.
            double newArmySentAmount = armySentAfterPrestige - armySent;
            AchievementModel.instance.IncrementTotalArmySent(newArmySentAmount);
            // BonusModel is not told about the new bonus here.
            SetPrestigeBonus(prestigeBonusAfterPrestige, false);
            AchievementModel.instance.RefreshAchievement(AchievementType.PrestigeBonus);
            SetArmySent(armySentAfterPrestige);
            prestigeCount = prestigeCountAfterPrestige;

            if (newTechCardsAfterPrestige != null && newTechCardsAfterPrestige.Count > 0) {
                TechModel.instance.GetNewTechCard(newTechCardsAfterPrestige, true);
            }

            SaveModel.instance.Save(false);

            // The save is deleted after the Save(false) above, so a normal prestige starts this
            // world from scratch when RestartGame runs.
            if (!prestigeWithoutReset) {
                SaveModel.RemoveLocalSaveFile(GameModel.instance.currentWorld);
            }
           
            GameController.instance.RestartGame();
            // Cleared only after RestartGame returns, so anything RestartGame triggers still sees
            // a prestige in progress.
            isPrestiging = false;
            ScreenBlocker.Remove(screenBlockerInt);
            SaveModel.instance.Save(true);
        }
    }

    /// <summary>
    /// Test-only tolerance check: the difference is taken relative to the mean of both values, or
    /// as an absolute difference when that mean is under 1. An alert is raised at 10% or more.
    /// </summary>
    void TestCheckDifferencePercentage(double clientVal, double serverVal, string testDebugString = "default") {
        double maxDifferentPercentAllowed = 0.1;
        double actualDifferentPercent = 0.0;
        // Example: client 100, server 95 gives a mean of 97.5, a difference of 5 and about 5.1%,
        // which passes; client 0.2, server 0.4 gives a mean under 1, so the raw 0.2 (20%) is
        // flagged.
        double averageVal = (clientVal + serverVal) / 2.0;
        double diffAbsVal = Math.Abs(clientVal - serverVal);
        if (averageVal < 1.0)
        {
            actualDifferentPercent = diffAbsVal;
        }
        else
        {
            actualDifferentPercent = diffAbsVal / averageVal;
        }

        if (actualDifferentPercent >= maxDifferentPercentAllowed) {
            PanelModel.instance.CreateAlertPanel("Tell Morgan: " + testDebugString + " is bad!\nclient:" + clientVal + "\nserver:" + serverVal + "\nPercent:" + actualDifferentPercent*100.0+"%");
        }
    }



    /// <summary>
    /// Bonus from this run alone: constant1 × (networth / constant2)^constant3, capped at
    /// maxPrestigeBonus. With constants 1, 1e6 and 0.5, a networth of 4e6 gives 2.
    /// </summary>
    public double CalculatePrestigeAmountByNetworth() {
        double toReturn = ServerVarsModel.prestigeConstant1 * Math.Pow((PlayerModel.instance.netWorth / ServerVarsModel.prestigeConstant2), ServerVarsModel.prestigeConstant3);
        if (toReturn > ServerVarsModel.maxPrestigeBonus) {
            toReturn = ServerVarsModel.maxPrestigeBonus;
        }
        return toReturn;
    }

    /// <summary>
    /// Adds the current world's existing bonus and caps the sum at the same maximum, so a world
    /// already at the cap gains nothing more.
    /// </summary>
    public double CalculateTotalPrestigeBonusByNetworth() {
        double toReturn = CalculatePrestigeAmountByNetworth() + CountryModel.instance.prestigeBonus;
        if (toReturn > ServerVarsModel.maxPrestigeBonus) {
            toReturn = ServerVarsModel.maxPrestigeBonus;
        }
        return toReturn;
    }

    /// <summary>
    /// Army the next prestige would add: armyConstant1 × log10(networth), capped at
    /// maxArmyPerWorld, minus the current world's army, floored at 0. With a constant of 10 and a
    /// networth of 1e6 the total is 60; an army of 45 leaves 15.
    /// </summary>
    public double CalculateArmyAmountByNetworth() {
        //now calculate army sent amount
        double toReturn = ServerVarsModel.armyConstant1 * Math.Log10(PlayerModel.instance.netWorth);
        if (toReturn > GetMaxArmyCount()) {
            toReturn = GetMaxArmyCount();
        }

        double toReturnMinusOldArmySent = toReturn - armySent;
        if (toReturnMinusOldArmySent < 0) {
            toReturnMinusOldArmySent = 0;
        }
        return toReturnMinusOldArmySent;
    }
    
    double GetMaxArmyCount() {
        return ServerVarsModel.maxArmyPerWorld;
    }


    /// <summary>
    /// Only locks worlds the server count does not cover and never unlocks any; if a world was
    /// locked and the player is not in world 1, they are sent there.
    /// </summary>
    public void CheckWorldCountAgainstServer(int worldCount) {
        bool needToGoToWorld1 = false;
        if (worldCount < 2 && world2Unlocked) {
            needToGoToWorld1 = true;
            world2Unlocked = false;
        }
        if (worldCount < 3 && world3Unlocked) {
            needToGoToWorld1 = true;
            world3Unlocked = false;
        }
        if (needToGoToWorld1 && GameModel.instance.currentWorld != WorldID.World1) {
            GameController.instance.GoToWorld(WorldID.World1);
        }
    }

    /// <summary>
    /// Counts other than 2 or 3 leave both extra worlds locked, e.g. 1 or 4 both lock worlds 2 and
    /// 3.
    /// </summary>
    void SetWorldCountToBeSameAsServer(int iWourldCount) {
        world2Unlocked = false;
        world3Unlocked = false;

        if (iWourldCount == 2) {
            world2Unlocked = true;
        }
        else if (iWourldCount == 3) {
            world2Unlocked = true;
            world3Unlocked = true;
        }
    }

    /// <summary>
    /// Blocker id for Expand, kept apart from screenBlockerInt.
    /// </summary>
    int screenBlockInt;
    /// <summary>
    /// World 3 cannot be expanded. Other worlds need the all-time maximum networth to be strictly
    /// above the requirement from GetUnlockWorldNetWorthReq before the server is asked.
    /// </summary>
    public void Expand(WorldID currentWorldID) {
        if (currentWorldID == WorldID.World3) {
            if (GameModel.isTestMode) {
                NotificationModel.instance.ShowNotification("Can only expand world 1 and 2!", 5.0f);
            }
        }
        else {
            if (AchievementModel.instance.statsMaxNetworth > GetUnlockWorldNetWorthReq(currentWorldID)) {
                screenBlockInt = ScreenBlocker.Add(0f, true);
                ServerAPI.Expand((int)currentWorldID, ExpandCallBack);
            }
            else {
                Debug.LogError("need " + GetUnlockWorldNetWorthReq(currentWorldID) + " to expand");
            }
        }
    }

    public Action<bool> ExpandResponseDelegate;

    /// <summary>
    /// The blocker is removed on every reply. On success a world counts as unlocked only if the
    /// count matches it and it was still locked, so a repeat reply gives false to the delegate and
    /// plays no animation; failures do not invoke the delegate.
    /// </summary>
    void ExpandCallBack(ServerResponse result) {
        ScreenBlocker.Remove(screenBlockInt);
        if (result.IsSuccess) {
            int newWorldCount = result.GetInt("world_count");

            bool didUnlockNewWorld = false;
            WorldID worldIDJustUnlocked = WorldID.World1;
            if (newWorldCount == 2 && !world2Unlocked) {
                world2Unlocked = true;
                didUnlockNewWorld = true;
                worldIDJustUnlocked = WorldID.World2;
            }
            else if (newWorldCount == 3 && !world3Unlocked) {
                world3Unlocked = true;
                didUnlockNewWorld = true;
                worldIDJustUnlocked = WorldID.World3;
            }

            if (didUnlockNewWorld) {
                PlayerController.instance.PlayExpandWorldAnimation(worldIDJustUnlocked);
            }


            if(ExpandResponseDelegate != null){
                ExpandResponseDelegate(didUnlockNewWorld);
            }
        }
    }

    /// <summary>
    /// Returns 0 for World3, which Expand rejects before asking.
    /// </summary>
    public double GetUnlockWorldNetWorthReq(WorldID currentWorldID) {
        double reqToReturn = 0.0;
        if (currentWorldID == WorldID.World1) {
            reqToReturn = ServerVarsModel.world1ExpandReq;
        }
        else if (currentWorldID == WorldID.World2) {
            reqToReturn = ServerVarsModel.world2ExpandReq;
        }
        return reqToReturn;
    }

    void GameResetHandler() {
    }

    #region Prestige Panel
    PrestigePanelScript currentPrestigePanel;
    /// <summary>
    /// A first prestige in world 1 below the requirement gets an explanatory alert instead of the
    /// panel. Otherwise the panel opens with cached leaderboard data, or with null and then a
    /// download when the cache is missing or older than leaderboardPanelRefreshTime minutes.
    /// </summary>
    public void ShowPrestigePanel() {
        if(GameModel.instance.currentWorld == WorldID.World1 && prestigeCount < 1 && PlayerModel.instance.netWorth < ServerVarsModel.prestigeReq){
            string prestigeReq = LocalizationModel.GetLocalizedString("PRESTIGE_REQUIREMENT");
            prestigeReq = TeltaRel.ReplaceStringInString(prestigeReq, "{0}", "$" + TeltaRel.ShowDoubleInShortString(ServerVarsModel.prestigeReq));
            PanelModel.instance.CreateAlertPanel(prestigeReq, "PRESTIGE");
        }
        else {
            currentPrestigePanel = PanelModel.instance.CreatePrestigePanel();
            if (currentPrestigePanel != null) {
                if ((GHTime.GetCurrentTimeUTC() - countryPanelDataDate).TotalMinutes > ServerVarsModel.leaderboardPanelRefreshTime || countryPanelServerData == null) {
                    //show intermediate leaderboard, then download the server data for this
                    currentPrestigePanel.InitPanelData(null);
                    // CountryLeaderboardCallBack fills the panel when the data arrives.
                    ServerAPI.CountryLeaderboard(CountryLeaderboardCallBack, false);
                }
                else {
                    currentPrestigePanel.InitPanelData(countryPanelServerData);
                }
            }
            if (TechModel.instance.prestigeTechCardCount == 0) {
                CheckTechCardTutorial();
            }
        }
        

    }

    /// <summary>
    /// Kept in memory only, so the tutorial check runs at most once per session.
    /// </summary>
    bool prestigeTechCardShownOnce;
    /// <summary>
    /// Shows the tech card tutorial only if prestiging at the current networth would grant at least
    /// one card.
    /// </summary>
    void CheckTechCardTutorial() {
        if (!prestigeTechCardShownOnce) {
            prestigeTechCardShownOnce = true;
            List<int> newTechCards = TechModel.instance.GetNewTechCardByNetworth(PlayerModel.instance.netWorth);
            if (newTechCards.Count > 0) {
                TutorialController.instance.ShowTutorialPanel("TUTORIAL", "TECH_CARD_TUTORIAL_DESCRIPTION", true);
            }
        }
    }

    /// <summary>
    /// A failed or empty reply leaves the old cache and its timestamp untouched.
    /// </summary>
    void CountryLeaderboardCallBack(ServerResponse result) {
        if (result.IsSuccess) {
            Dictionary<string, object> serverData = result.GetData();
            if (serverData != null) {
                //save the server data and datetime
                countryPanelServerData = serverData;
                countryPanelDataDate = GHTime.GetCurrentTimeUTC();

                //update current leaderboardPanel
                if (currentPrestigePanel != null) {
                    currentPrestigePanel.InitPanelData(serverData);
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Both options call the same global leaderboard endpoint and differ only in which tab
    /// CreateLeaderboard opens.
    /// </summary>
    public void GetGlobalLeaderboard(bool showCountry = false) {
        screenBlockerInt = ScreenBlocker.Add(0f, false);
        if (showCountry)
        {
            ServerAPI.GlobalLeaderboard(CountryLeaderboardCallback, false);
        }
        else
        {
            ServerAPI.GlobalLeaderboard(GlobalLeaderboardCallBack, false);
        }
    }

    /// <summary>
    /// Distinct from CountryLeaderboardCallBack, which feeds the prestige panel cache.
    /// </summary>
    void CountryLeaderboardCallback(ServerResponse result)
    {
        CreateLeaderboard(result, true);
    }

    void GlobalLeaderboardCallBack(ServerResponse result) {
        CreateLeaderboard(result, false);
    }

    /// <summary>
    /// Either list stays null when its key is missing from the reply. The blocker from
    /// GetGlobalLeaderboard is removed whatever the result.
    /// </summary>
    void CreateLeaderboard(ServerResponse result, bool showCountry)
    {
        if (result.IsSuccess) {
            List<object> leaderboard = null;
            List<object> countryLeaderboard = null;
            if(result.ContainsKey("leaderboard"))
            {
                leaderboard = result.GetList("leaderboard");
            }
            if(result.ContainsKey("country_leaderboard"))
            {
                countryLeaderboard = result.GetList("country_leaderboard");
            }
            PanelModel.instance.CreateGloablLeaderboardPanel(leaderboard, countryLeaderboard, showCountry);
            TutorialController.instance.DoCountryLeaderboardTutorial();
        } 

        else if (result.ErrorCode == "Unknown") {
            // Only the "Unknown" error code shows the internet message; other failures close
            // silently.
            NotificationModel.instance.ShowNotification(LocalizationModel.GetLocalizedString("INTERNET_REQUIRED"), 5);
        }
        ScreenBlocker.Remove(screenBlockerInt);
    }

    /// <summary>
    /// The country code becomes a localization key, e.g. "CA" looks up "COUNTRY_NAME_CA".
    /// </summary>
    public string GetMyCountryName() {
        return GetCountryName(AccountModel.instance.countryCode);
    }

    public string GetCountryName(string countryCode)
    {
        return LocalizationModel.GetLocalizedString("COUNTRY_NAME_" + countryCode);
    }



    #region War Timer and Results stuff
    /// <summary>
    /// Always recomputes nextWarEndTime and the show-results flag.
    /// </summary>
    public void SetWarEndsAt(DateTime newWarEndsAt) {
        warEndsAt = newWarEndsAt;
        SetNextWarEndTime();
    }

    //returns true if it needs war results
    public bool CheckIfNeedToGetWarResult() {
        // Also starts the result request as a side effect, so callers must not fetch results again
        // when this returns true.
        if (warEndsAt < GHTime.GetCurrentTimeUTC()) {
            TeltaRel.LogInTestMode("war already ended, checking result..." + warEndsAt + "/" + GHTime.GetCurrentTimeUTC());
            GetWarResult();
            return true;
        }
        else {
            TeltaRel.LogInTestMode("war is still going on. No need to checK:" + warEndsAt + "/" + GHTime.GetCurrentTimeUTC());
        }
        return false;
    }

    public void GetWarResult() {
        ServerAPI.WarResults(GetWarResultCallBack);
    }

    /// <summary>
    /// On success it applies the new country bonus, grants rank tech cards, resyncs cards if the
    /// server total differs, zeroes the army of every world, marks the war viewed, clears
    /// warEndsAt, saves and offers the results button. A "404" means results are still being
    /// calculated.
    /// </summary>
    void GetWarResultCallBack(ServerResponse result) {
        if (result.IsSuccess) {
            //update saved statics
            double newCountryBonus = result.GetDouble("country_bonus");
            // Taken before SetCountryBonus overwrites countryBonus.
            double bonusDifference = newCountryBonus - countryBonus;
            Debug.Log("Show new country bonus on panel:" + bonusDifference);

            SetCountryBonus(newCountryBonus);

            int countryRank = result.GetInt("country_rank");
            //iron man tech card displayed in UI is diabled until a future release. field could be available anyway.
            List<int> newRankTechCards = result.GetIntList("tech_card_rewards");
            if (newRankTechCards.Count > 0) {
                TechModel.instance.GetNewTechCard(newRankTechCards, true);
            }

            int serverTechCardSum = result.GetInt("tech_cards_count");
            // Compares the server's total against the client's count after the rewards above were
            // added.
            if (serverTechCardSum != TechModel.instance.techCardReceivedCount) {
                if (GameModel.isTestMode) {
                    Debug.LogError("server tech card sum" + serverTechCardSum + " does not match with client tech card sum:" + TechModel.instance.techCardReceivedCount);
                }
                TechModel.instance.SyncServerTechCards();
            }

            ResetArmySentAfterWar();

            lastWarViewed = GHTime.currentTimeUTC;
            // Clearing the war end makes SetNextWarEndTime fall back to the weekly schedule.
            SetWarEndsAt(DateTime.MaxValue);
            SaveModel.instance.Save(true);

            Dictionary<string, object> warResultData = result.GetData();
            if (warResultData != null) {
                PanelModel.instance.CreateActivateWarButton(warResultData);
            }


        }
        else if (result.ErrorCode == "404") {
            NotificationModel.instance.ShowNotification(LocalizationModel.GetLocalizedString("WAR_RESULTS_CALCULATING"), 5.0f);
        }
    }

    /// <summary>
    /// Builds a fixed result with ten leaderboard entries and opens the war results button. Later
    /// assignments overwrite earlier ones, so rank 1 and bonus 5 are what the panel receives.
    /// </summary>
    public void TEST_DONT_USE_GetWarResultCallBack2() {
        Dictionary<string, object> fakeResult = new Dictionary<string, object>();

        fakeResult["country_rank"] = 3;
        fakeResult["country_bonus"] = 4;

        Dictionary<string, object> 
        c1 = new Dictionary<string, object>() { { "country_code", "CA" } },
        c2 = new Dictionary<string, object>() { { "country_code", "UX" } },
        c3 = new Dictionary<string, object>() { { "country_code", "SG" } },
        c4 = new Dictionary<string, object>() { { "country_code", "DE" } },
        c5 = new Dictionary<string, object>() { { "country_code", "IT" } },
        c6 = new Dictionary<string, object>() { { "country_code", "AU" } },
        c7 = new Dictionary<string, object>() { { "country_code", "RU" } },
        c8 = new Dictionary<string, object>() { { "country_code", "MX" } },
        c9 = new Dictionary<string, object>() { { "country_code", "PL" } },
        c10 = new Dictionary<string, object>() { { "country_code", "HK" } };
        List<object> fakeList = new List<object>() { c1,c2,c3,c4,c5,c6,c7,c8,c9,c10 };
        fakeResult["leaderboard"] = fakeList;

        fakeResult["army_sent"] = 230;
        fakeResult["country_army_sent"] = 15230;
        fakeResult["country_bonus"] = 5;
        fakeResult["country_rank"] = 1;
        List<object> newRankTechCards = new List<object>() { "1", "2" };
        fakeResult["tech_card_rewards"] = newRankTechCards;
        fakeResult["tech_cards_count"] = 1;

        PanelModel.instance.CreateActivateWarButton(fakeResult);
    }

    /// <summary>
    /// Same as the method above but with twenty leaderboard entries.
    /// </summary>
    public void TEST_DONT_USE_GetWarResultCallBack() {
        Dictionary<string, object> fakeResult = new Dictionary<string, object>();

        fakeResult["country_rank"] = 3;
        fakeResult["country_bonus"] = 4;

        Dictionary<string, object>
        c1 = new Dictionary<string, object>() { { "country_code", "CA" } },
        c2 = new Dictionary<string, object>() { { "country_code", "UX" } },
        c3 = new Dictionary<string, object>() { { "country_code", "SG" } },
        c4 = new Dictionary<string, object>() { { "country_code", "DE" } },
        c5 = new Dictionary<string, object>() { { "country_code", "IT" } },
        c6 = new Dictionary<string, object>() { { "country_code", "AU" } },
        c7 = new Dictionary<string, object>() { { "country_code", "RU" } },
        c8 = new Dictionary<string, object>() { { "country_code", "MX" } },
        c9 = new Dictionary<string, object>() { { "country_code", "PL" } },
        c10 = new Dictionary<string, object>() { { "country_code", "HK" } };
        Dictionary<string, object>
        c11 = new Dictionary<string, object>() { { "country_code", "AT" } },
        c12 = new Dictionary<string, object>() { { "country_code", "TH" } },
        c13 = new Dictionary<string, object>() { { "country_code", "IN" } },
        c14 = new Dictionary<string, object>() { { "country_code", "DK" } },
        c15 = new Dictionary<string, object>() { { "country_code", "AR" } },
        c16 = new Dictionary<string, object>() { { "country_code", "GB" } },
        c17 = new Dictionary<string, object>() { { "country_code", "JP" } },
        c18 = new Dictionary<string, object>() { { "country_code", "ES" } },
        c19 = new Dictionary<string, object>() { { "country_code", "NL" } },
        c20 = new Dictionary<string, object>() { { "country_code", "SE" } };
        List<object> fakeList = new List<object>() { c1, c2, c3, c4, c5, c6, c7, c8, c9, c10, c11, c12, c13, c14, c15, c16, c17, c18, c19, c20 };
        fakeResult["leaderboard"] = fakeList;

        fakeResult["army_sent"] = 230;
        fakeResult["country_army_sent"] = 15230;
        fakeResult["country_bonus"] = 5;
        fakeResult["country_rank"] = 1;
        List<object> newRankTechCards = new List<object>() { "1", "2" };
        fakeResult["tech_card_rewards"] = newRankTechCards;
        fakeResult["tech_cards_count"] = 1;

        PanelModel.instance.CreateActivateWarButton(fakeResult);
    }

    /// <summary>
    /// Sum over all worlds; returns 0 when the save has not been loaded yet.
    /// </summary>
    public int GetTotalPrestigeCount() {
        if (prestigeCountSave == null || prestigeCountSave.Length < 3) {
            return 0;
        }
        return prestigeCountSave[0] + prestigeCountSave[1] + prestigeCountSave[2];
    }

    public int GetPrestigeCount(WorldID worldID) {
        return prestigeCountSave[(int)worldID];
    }


    /// <summary>
    /// Checks world 1 only, whatever the current world is.
    /// </summary>
    public bool HasPrestigedAtLeastOnce() {
        return prestigeCountSave[0] > 0;
    }

    /// <summary>
    /// Largest stored prestige bonus across the three worlds.
    /// </summary>
    public double GetMaxPrestigeBonus() {
        return Math.Max(Math.Max((double)prestigeBonusSave[0], (double)prestigeBonusSave[1]), (double)prestigeBonusSave[2]);
    }

    /// <summary>
    /// Loads the war prefab from Resources, places it under the HUD at local z -10 with unit scale
    /// and a zero size delta, then passes the server data and the spawned root to its
    /// WarResultsManager.
    /// </summary>
    public void StartWarCollection(Dictionary<string, object> serverData) {
        GameObject warPrefab = Resources.Load("Prefabs/WarLWFPrefab") as GameObject;
        if (warPrefab != null) {
            GameObject warObject = (GameObject)Instantiate(warPrefab);
            if (warObject != null) {
                warObject.transform.parent = HUD.instance.transform;
                warObject.transform.localPosition = new Vector3(0, 0, -10);
                warObject.transform.localScale = new Vector3(1f, 1f, 1f);
                RectTransform myCanvasRect = (RectTransform)HUD.instance.transform;
                ((RectTransform)warObject.transform).sizeDelta = Vector2.zero;
                WarResultsManager warResults = warObject.GetComponentInChildren<WarResultsManager>();
                if (warResults != null) {
                    warResults.InitWarData(serverData, warObject);
                }
            }
        }
    }

    /// <summary>
    /// Uses warEndsAt while it is set and not more than five minutes past. Otherwise it takes the
    /// weekly end (warEndDayOfWeek at warEndHour:00), e.g. on a Wednesday with a Monday target (1 -
    /// 3 + 7) % 7 = 5 days ahead; it adds a week once that time is over five minutes gone.
    /// </summary>
    public void SetNextWarEndTime(bool onStart = false) {
        
        double timeToWarEndSeconds = (Singleton<CountryModel>.instance.warEndsAt - GHTime.currentTimeUTC).TotalSeconds;
        // The MaxValue check is needed because MaxValue minus now is a huge positive span that
        // would pass the first test.
        if (timeToWarEndSeconds > -300 && warEndsAt != DateTime.MaxValue) {
            nextWarEndTime = warEndsAt;
        }
        else {
            DateTime now = GHTime.currentTimeUTC;
            DateTime warEndToday = new DateTime(now.Year, now.Month, now.Day, ServerVarsModel.warEndHour, 0, 0);
            int daysToAdd = 0;
            if (warEndToday.DayOfWeek != (DayOfWeek)ServerVarsModel.warEndDayOfWeek) {
                daysToAdd = (ServerVarsModel.warEndDayOfWeek - (int)warEndToday.DayOfWeek + 7) % 7;
            }
            nextWarEndTime = warEndToday.AddDays(daysToAdd);
            //add a week if we have already passed this week
            if (now - nextWarEndTime > TimeSpan.FromMinutes(5)) {
                // Happens only on the war day itself, when today's end is more than five minutes
                // in the past.
                nextWarEndTime += TimeSpan.FromDays(7);
            }
        }
        // Passes onStart through, so only the startup call can fetch results.
        SetNeedToShowWar(onStart);
    }


    /// <summary>
    /// Results are shown if the stored war expired more than 5 minutes ago, or if the latest weekly
    /// end (at warEndHour:09) is later than, or within 5 minutes before, lastWarViewed. Example:
    /// target Monday on a Wednesday gives (1 - 3 + 7) % 7 = 5, and 5 - 7 = -2, so the Monday two
    /// days ago. On the war day itself it is today's end once that has passed.
    /// </summary>
    public void SetNeedToShowWar(bool onStart) {
        // Either condition below is enough to make results due.
        bool needToShow = false;
        double timeToExpireWar = (Singleton<CountryModel>.instance.warEndsAt - GHTime.currentTimeUTC).TotalSeconds;
        if (timeToExpireWar < -300) {//if war already expired by more than 5 minutes
            needToShow = true;
        }

        DateTime now = GHTime.currentTimeUTC;
        DateTime warEndMonday = new DateTime(now.Year, now.Month, now.Day, ServerVarsModel.warEndHour, 9, 0);//setting war end 9 minutes later than normal to avoid pop up if battle ends at exactly monday 12am sharp
        int daysToDeduct = 7;
        if (warEndMonday.DayOfWeek != (DayOfWeek)ServerVarsModel.warEndDayOfWeek || warEndMonday > now) {
            daysToDeduct = (ServerVarsModel.warEndDayOfWeek - (int)warEndMonday.DayOfWeek + 7) % 7;
        }
        warEndMonday = warEndMonday.AddDays(daysToDeduct - 7);
        // A missing lastWarViewed (MinValue) gives a huge positive gap, so results show; a view
        // after the latest end gives a negative gap, which counts only when it is less than five
        // minutes.
        double timeToWarEnd = (warEndMonday - lastWarViewed).TotalSeconds;
        if (timeToWarEnd > -300) {
            needToShow = true;
        }
        needToShowWarResults = needToShow;
        // Only a startup call requests the results; other callers only update the flag.
        if (needToShowWarResults && onStart) {
            GetWarResult();
        }
    }

    /// <summary>
    /// Negative values mean the war end has passed. Once it is more than five minutes past, the
    /// target is recomputed so an open game moves on to the next war.
    /// </summary>
    public TimeSpan GetWarTimeRemaining() {
        TimeSpan result = nextWarEndTime - GHTime.currentTimeUTC;
        //failsafe if game stays open when war expires
        if (result.TotalSeconds < -300) {//if expired with more than 5 minutes, set next warendtime
            SetNextWarEndTime();
            result = nextWarEndTime - GHTime.currentTimeUTC;
        }
        return result;
    }
    #endregion

    /// <summary>
    /// Reads the given world's slot, not the current world's.
    /// </summary>
    public double GetLastPrestigeNetworth(WorldID worldID) {
        return lastPrestigeNetworthSave[(int)worldID];
    }


    #region Flag sprites
    public Sprite[] flagIcons;
    /// <summary>
    /// Keys are "CountryFlag_" plus the country code, filled in Awake.
    /// </summary>
    public Dictionary<string, Sprite> countryFlagDict = new Dictionary<string, Sprite>();

    /// <summary>
    /// Returns null for codes without a flag entry.
    /// </summary>
    public Sprite GetCountrySprite(string countryCode) {
        if (countryFlagDict.ContainsKey("CountryFlag_" + countryCode)) {
            return countryFlagDict["CountryFlag_" + countryCode];
        }
        return null;
    }
    #endregion

}
