/*
 * Owns the single live GameState and handles its loading, saving, migration and per-tick updates.
 * At load, a JSON string is read from ObscuredPrefs and deserialized, or a new GameState is built.
 * PostLoad then installs it as GS, applies version-based fixes to older saves, rebuilds unit state
 * and UI preferences, and raises onGameStateChanged. Start schedules SaveGame every three seconds,
 * and SaveGame writes GS back under the same key. ProcessClockTime runs the war cry and invasion
 * timers, and ProcessGameTime advances unit production. Export strings wrap the same JSON in
 * encryption, LZMA compression and Base64 so a save can be moved by hand.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Quadruple;
using UnityEngine.SocialPlatforms;

public class DataController : Singleton<DataController>
{
    /// <summary>
    /// Awake forces this to false after the inspector values are applied, so the debug reset in
    /// LoadGameOrDefaults and DebugStuff in PostLoad run only if something sets it true later.
    /// </summary>
    public bool DebugMode;
    public bool DebugResetSaveGame;
    public int DebugOfflineTime;
    public int DebugIdleTime;
    public string DebugStartingMeat;
    public string DebugStartingDrones;
    public string DebugStartingQueens;
    public string DebugStartingNests;
    public string DebugStartingLarvae;
    /// <summary>
    /// The DebugStarting string fields are read by Quad.Parse in DebugStuff, and a value of empty
    /// or "0" leaves that resource untouched.
    /// </summary>
    public string DebugStartingTerritory;
    public string DebugStartingEnergy;
    public string DebugStartingMutagen;
    public string DebugStartingDormantMutagen;
    public string DebugStartingSwarmlings;
    public int DebugElixirs;
    public int DebugCrystal;
    public int DebugShards;
    public int DebugGoldBugCollectedCount;
    public bool DebugUnlockEverything;    
    public bool DebugQuickGoldBugs;
    public bool DebugIPhoneX;
    public bool DebugUnlockAllSkins;
    public int DebugFrameRate;
    public int DebugAscensionsCount;
    public Double DebugRocketFuel;
    public int DebugInvasionArmySize;
    /// <summary>
    /// DebugStuff compares this with &gt;=, so each level also marks as complete the dialog
    /// sequences of every lower level.
    /// </summary>
    public TUTORIAL_SKIP_LEVEL TutorialSkipLevel;
    public bool AllowDebugLeaderboards;

    /// <summary>
    /// Written into GS.GameSaveVersion on each save unless the save already carries a newer
    /// version.
    /// </summary>
    public string GameVersion = string.Empty;

    public DataController() { }
    
    protected override void Awake()
    {
        // GameData.LoadData runs before the clock-time subscription, and LoadGameOrDefaults is a
        // separate public call, so GS can still be null until something triggers a load.
        base.Awake();
        
        DebugMode = false;   // WARNING SET TO FALSE AFTER FINISHED DEBUGGING!!!!
        
        GameData.LoadData();
        
        Singleton<GameController>.Instance.onProcessClockTime += this.ProcessClockTime;
    }

    void Start()
    {
        // InvokeRepeating finds SaveGame by its string name, so renaming that method stops
        // autosaving without a compile error. The first call comes after 3 seconds and then every
        // 3 seconds.
        this.InvokeRepeating("SaveGame", 3f, 3f);
    }

    public delegate void OnGameStateChanged(GameState gameState);
    /// <summary>
    /// Invoked at the end of PostLoad with the newly installed state.
    /// </summary>
    public OnGameStateChanged onGameStateChanged;
    
    public void LoadGameOrDefaults()
    {
        GameState gs = null;

        // A debug reset wipes every PlayerPrefs key and starts from a new GameState without
        // reading the stored save.
        if (DebugMode && DebugResetSaveGame)
        {
            PlayerPrefs.DeleteAll();

            gs = new GameState();

            PostLoad(gs);
        }
        else
        {
            LoadGameFromPlayerPrefs();
        }       
    }

    void LoadGameFromPlayerPrefs()
    {
        GameState gs;
        // Missing or unreadable data is handled below, either as a null result or as a caught
        // exception.
        string storedGame = ObscuredPrefs.GetString(Constants.LOCAL_SAVE_NAME);

        try
        {
            gs = DeserializeJsonGameState(storedGame);           
        }
        catch (Exception ex)
        {
            // After a failed parse this returns without calling PostLoad, so GS keeps its previous
            // value and onGameStateChanged is not raised.
            HandleDeserializationException(ex,storedGame);
            return;
        }

        // No save found...
        if (gs == null)
        {
            Debug.Log("no game save found in player prefs");
        }
        else //game save found
        {
            Debug.Log("loaded game from player prefs");
        }

        if (gs == null)
        {
            // A null result from deserializing, meaning no stored save, falls through to a new
            // GameState, so PostLoad always receives a non-null state here.
            gs = new GameState();
            Debug.Log("created a fresh game state");
        }

        PostLoad(gs);
    }

    void HandleDeserializationException(Exception ex, string input)
    {
        // The raw save string is logged in full next to the error so the broken input can be
        // recovered from the log.
        Debug.LogError("exception in deserializing game state: " + ex.Message);
        Debug.Log(input);

        // The status message and report button are shown only when an intro panel exists in the
        // scene. Otherwise the failure appears only in the log.
        IntroPanelController ipc = FindObjectOfType<IntroPanelController>();

        if (ipc != null)
        {
            ipc.StatusLabel.text = "Game save failed to load, let the developer know!";
            ipc.ReportIssueButtonUI.SetActive(true);
        }
    }

    public GameState DeserializeJsonGameState(string json)
    {
        return JsonConvert.DeserializeObject<GameState>(json);
    }

    private void PostLoad(GameState newGameState)
    {
        if (newGameState == null)
        {
            Debug.Log("invalid game state");
            return;
        }

        // GS must be assigned first, because every step below reads it rather than the parameter.
        GS = newGameState;

        // Migrations run before unit states are initialised, so InitUnitStates sees the corrected
        // counts and stats.
        FixBadDecisions();

        // AchievementPointsEarned is rebuilt from scratch on every load, so only the stored
        // completion flags count and reloading does not add points twice.
        GS.AchievementPointsEarned = 0;

        foreach (AchievementItem ai in GS.AchievementItems)
        {
            if (ai.AchievementState == ACHIEVEMENT_STATE.COMPLETE)
            {
                GS.AchievementPointsEarned += ai.AD.AchievementPointsGranted;
            }
        }

        // Screen unlock states are checked here and checked again at the end of
        // SetPlayerPreferences, after the preferences are applied.
        InitUnitStates();

        GS.CheckScreenUnlockStates();

        if (DebugMode)
        {
            DebugStuff();
        }

        SetPlayerPreferences();

        //kill spawned gold bug if one was recorded          
        GoldBugController gbc = FindObjectOfType<GoldBugController>();

        // A gold bug or invasion bug left over from the previous state goes back to its pool so it
        // cannot belong to the new one.
        if (gbc != null)
        {
            gbc.ReturnToPool();
        }

        //kill spawned invasion bug if one was recorded          
        InvasionBugController ibc = FindObjectOfType<InvasionBugController>();
        if (ibc != null)
        {
            ibc.ReturnToPool();
        }

        Singleton<GlobalUIController>.Instance.CloseAllOpenGamePanels();

        // Raised last, after panels are closed, so listeners see a fully prepared state.
        onGameStateChanged(GS);
    }

    private void SetPlayerPreferences()
    {
        Singleton<GlobalUIController>.Instance.RevealAllUnits = DebugMode && DebugUnlockEverything;
        // Number notation has no default argument, while the graphics, 3D background, render
        // texture, tooltip and screen info preferences default to 1 when unset.
        NumberFormatting.NumberFormatNotation = (NUMBER_FORMAT_NOTATION)GS.GetIntPlayerPref(PLAYER_PREFERENCE.NUMBER_NOTATION);
        Singleton<GlobalUIController>.Instance.EnableShadowsParticlesAndLights = GS.GetIntPlayerPref(PLAYER_PREFERENCE.ENABLE_ALL_GRAPHICS_OPTIONS, 1) == 1;
        // For example, a stored preference of 1 turns the effects on and passes quality 1 to
        // SetGraphicsQuality.
        int quality = Singleton<GlobalUIController>.Instance.EnableShadowsParticlesAndLights ? 1 : 0; // the code assumes values of 1 or 0 not true or false
        Singleton<GlobalUIController>.Instance.SetGraphicsQuality(quality);
        Singleton<GlobalUIController>.Instance.Enable3DBackgrounds = GS.GetIntPlayerPref(PLAYER_PREFERENCE.ENABLE_3D_BACKGROUNDS, 1) == 1;
        Singleton<GlobalUIController>.Instance.UseHiResRenderTexture = GS.GetIntPlayerPref(PLAYER_PREFERENCE.USE_HI_RES_RENDER_TEXTURE, 1) == 1;
        // Called after UseHiResRenderTexture is set so it uses the value just loaded.
        Singleton<GlobalUIController>.Instance.SetRenderTextureQuality();
        Singleton<GlobalUIController>.Instance.ShowTooltips = GS.GetIntPlayerPref(PLAYER_PREFERENCE.TOOLTIPS, 1) == 1;
        Singleton<GlobalUIController>.Instance.ScreenInfoMode = (SCREEN_INFO_MODE)GS.GetIntPlayerPref(PLAYER_PREFERENCE.SCREEN_INFO_MODE, 1);
        GS.CheckScreenUnlockStates();
    }

    void FixBadDecisions()
    {
        // A save with no version string skips every migration below.
        if (string.IsNullOrEmpty(GS.GameSaveVersion))
        {
            return;
        }

        GS.SanityCheckGameState();

        if (GS.Mutagen.AscensionUpgrade == null)
        {
            // A missing ascension upgrade is rebuilt from the ascension count recorded in
            // PlayerStats.
            GS.Mutagen.AscensionUpgrade = new UpgradeItem(UPGRADE_TYPE.ASCENSION, (int)GS.PlayerStats[(int)PLAYER_STAT_TYPE.ASCENSIONS]);
        }

        // Only raises the stat, never lowers it, so afterwards the ascension stat is at least the
        // upgrade count.
        if (GS.Mutagen.AscensionUpgrade.Count > GS.PlayerStats[(int)PLAYER_STAT_TYPE.ASCENSIONS])
        {
            GS.SetPlayerStatToValue(PLAYER_STAT_TYPE.ASCENSIONS, GS.Mutagen.AscensionUpgrade.Count);
        }

        // fixing fuel to be 1/100th of total energy. from 1.4.2
        int[] version = SBUtils.VersionNumbersFromString(GS.GameSaveVersion);

        // Saves from major version 0 or 1.0 get rocket fuel recomputed from energy spent. For
        // example, 5000 energy spent gives adjustFuelFrom 50. UpdateAscensionCost runs first so
        // AdjustRocketFuel works from current costs.
        if (version[0] == 0 || (version[0] == 1 && version[1] == 0))
        {
            Quad energySpent = GS.PlayerStats[(int)PLAYER_STAT_TYPE.ENERGY_SPENT];

            double adjustFuelFrom = (double)energySpent / 100d;

            GS.UpdateAscensionCost();

            double fuelToSpend = GS.AdjustRocketFuel(adjustFuelFrom, false);

            Debug.Log(string.Format("energy spent: {0} fuel: {1}", energySpent, fuelToSpend));
        }

        // upgrade their crystals if needed
        int crystalsOwed = 0;
        if (version[0] == 0)
        {
            // Applies to any version from 0.0 through 0.8.1. For example, 0.8.1 qualifies and
            // 0.8.2 does not. Each known purchase ID adds a fixed amount, and the multi-purchase
            // packs multiply it by PurchaseCount.
            if (version[1] < 8 || (version[1] == 8 && version[2] <= 1))
            {
                foreach (PurchaseItem pi in GS.PurchaseItems)
                {
                    switch (pi.IAPID)
                    {
                        case "com.britelix.swarmsimulator.packcrystallineking2":
                            crystalsOwed += 500;
                            break;

                        case "com.britelix.swarmsimulator.packnoads":
                            crystalsOwed += 200;
                            break;

                        case "com.britelix.swarmsimulator.crystals2":
                            crystalsOwed += (40 * (int)pi.PurchaseCount);
                            break;

                        case "com.britelix.swarmsimulator.crystals5":
                            crystalsOwed += (110 * (int)pi.PurchaseCount);
                            break;

                        case "com.britelix.swarmsimulator.crystals10":
                            crystalsOwed += (240 * (int)pi.PurchaseCount);
                            break;

                        case "com.britelix.swarmsimulator.crystals20":
                            crystalsOwed += (500 * (int)pi.PurchaseCount);
                            break;

                        case "com.britelix.swarmsimulator.crystals30":
                            crystalsOwed += (800 * (int)pi.PurchaseCount);
                            break;

                        case "com.britelix.swarmsimulator.crystals50":
                            crystalsOwed += (1500 * (int)pi.PurchaseCount);
                            break;

                    }
                }
            }
         }

        if (crystalsOwed > 0)
        {
            // The bonus is capped at four times the crystals currently held. For example, two
            // purchases of the 110 pack give 220 owed, and holding 30 crystals gives min(120, 220)
            // = 120. InitState runs before the bonus is added.
            int crystalBonus = (int)Quad.Min((GS.Crystal.Count * 4), crystalsOwed);
            GS.Crystal.InitState();
            GS.Crystal.AdjustCountAndPlayerStat(crystalBonus);
        }

        if (version[0] == 0)
        {
            // Saves from 0.0 through 0.9.19 have the mutagen-activated stat set to the current
            // mutagen count plus the cached total spent.
            if (version[1] < 9 || (version[1] == 9 && version[2] <= 19))
            {
                // this was released in 0.9.19 and sets the target back to the current inventory of active mutagen
                Quad MutagenAct = GS.Mutagen.Count + GS.UpdateCachedMutagenSpent();
                // UpdateCachedMutagenSpent is called on the line above for its return value, so
                // the cached spent figure is refreshed while it is read.
                GS.SetPlayerStatToValue(PLAYER_STAT_TYPE.MUTAGEN_ACTIVATED, MutagenAct);
                Debug.Log("Set total mutagen activated to " + NumberFormatting.MegaFormat(MutagenAct));
            }
        }

        if (version[0] == 0 || (version[0] == 1 && version[1] <= 4))
        {
            // Screen button settings are keyed as (resource + 1) * 10 + position + 1. For example,
            // resource 2 at position 1 gives 3 * 10 + 2 = 32. Saves up to 1.4.x have the mutagen
            // middle button overwritten with a 50/50 custom percentage.
            GS.ScreenButtonsBuyQtyInfo[((int)RESOURCE_TYPE.MUTAGEN + 1) * 10 + (int)SCREEN_BUTTON_POSITION.MID + 1] = new ScreenButtonBuyQtyInfo(BUY_QTY_PREFERENCE.CUSTOM_PERCENTAGE, BUY_QTY_PREFERENCE.CUSTOM_PERCENTAGE, 50, 50);
        }

        // Being lazy, this is a step of the cleanup I finished after the 1.5.5 release.
        // Save game could have been set to the HFL because it used to be an invasion. Now that its not an invasion, this null it out.
        if (GS.ActiveInvasionUnitType == INVASION_UNIT_TYPE.HFL)
        {
            // An active invasion of type HFL is cleared to NONE on every load, whatever the save
            // version.
            GS.ActiveInvasionUnitType = INVASION_UNIT_TYPE.NONE;
        }

        // Give crystal rewards for defeating hfl in 1.5.6 pre-release. Was too imbalancing, reduced in saved game but still too much, fixing again. 2/8/18
        if (version[0] == 1 && version[1] == 5 && version[2] <= 5 && GS.HFL.DefeatedOrUpgradedCount > 0)
        {
            // The crystal item and the global UI controller are pointed at the state being
            // migrated before the crystals are granted.
            GS.Crystal.GS = GS;
            Singleton<GlobalUIController>.Instance.GS = GS;
            // The 100 crystals are granted only to saves from 1.5.0 to 1.5.5 that have defeated or
            // upgraded HFL at least once.
            GS.Crystal.AdjustCountAndPlayerStat(100, true);
        }

        // The invasion middle button default is added only when the key is absent, so an existing
        // player choice is kept.
        if (!GS.ScreenButtonsBuyQtyInfo.ContainsKey(((int)RESOURCE_TYPE.INVASION + 1) * 10 + (int)SCREEN_BUTTON_POSITION.MID + 1))
        {
            GS.ScreenButtonsBuyQtyInfo[((int)RESOURCE_TYPE.INVASION + 1) * 10 + (int)SCREEN_BUTTON_POSITION.MID + 1] = new ScreenButtonBuyQtyInfo(BUY_QTY_PREFERENCE.PERCENTAGE, BUY_QTY_PREFERENCE.CUSTOM_PERCENTAGE,100, 100);
        }

        GS.UpdateSkinsUnlocked();
    }

    public void InitUnitStates()
    {
        // Mutation and energy units, then the Energy resource, meat, territory, larvae and
        // invasion units are initialised before the aggregate updates below, which work from those
        // per-unit states.
        foreach (MutationUnitItem mm in GS.MutationUnits)
        {
            mm.InitState();
        }

        foreach (EnergyUnitItem e in GS.EnergyUnits)
        {
            e.InitState();
        }

        GS.Energy.InitState();

        // Meat and territory units are walked from the last element to the first.
        for (int i = GS.MeatUnits.Count - 1; i >= 0; i--)
        {
            GS.MeatUnits[i].InitState();
        }
        
        for (int i = GS.TerritoryUnits.Count - 1; i >= 0; i--)
        {
            GS.TerritoryUnits[i].InitState();
        }

        foreach (LarvaeUnitItem l in GS.LarvaeUnits)
        {
            l.InitState();
        }

        foreach (InvasionUnitItem h in GS.InvasionUnits)
        {
            h.InitState();
        }

        // The ascension cost, cached mutagen spent, active invasion unit and HFL level, cost and
        // drain are all recomputed from the unit states set above.
        GS.UpdateAscensionCost();
        GS.UpdateCachedMutagenSpent();
        GS.UpdateActiveInvasionUnitAndType(GS.ActiveInvasionUnitType);
        GS.UpdateHFLLevelAndCosts();
        GS.UpdateHFLDrain();
    }

    /// <summary>
    /// Unlike InitUnitStates, this recalculates only energy, meat, territory, larvae and HFL, and
    /// skips the mutation and invasion lists.
    /// </summary>
    public void UpdateAllUnitCalcs()
    {
        foreach (EnergyUnitItem e in GS.EnergyUnits)
        {
            e.UpdateUnitCalculations();
        }

        GS.Energy.UpdateUnitCalculations();

        for (int i = GS.MeatUnits.Count - 1; i >= 0; i--)
        {
            GS.MeatUnits[i].UpdateUnitCalculations();
        }
        
        for (int i = GS.TerritoryUnits.Count - 1; i >= 0; i--)
        {
            GS.TerritoryUnits[i].UpdateUnitCalculations();
        }

        foreach (LarvaeUnitItem l in GS.LarvaeUnits)
        {
            l.UpdateUnitCalculations();
        }

        GS.HFL.UpdateUnitCalculations();
    }

    void DebugStuff()
    {
        if ((DebugStartingMeat != string.Empty) && (!DebugStartingMeat.Equals("0")))
        {
            // Each debug resource has its count zeroed and then raised by the parsed amount, so
            // the matching player stat grows by the amount instead of the count being set
            // outright.
            GS.Meat.Count = 0;
            GS.Meat.AdjustCountAndPlayerStat(Quad.Parse(DebugStartingMeat));
        }

        if ((DebugStartingDrones != string.Empty) && (!DebugStartingDrones.Equals("0")))
        {
            GS.MeatUnits.Find(i => i.UnitType == MEAT_UNIT_TYPE.DRONE).Count = 0;
            GS.MeatUnits.Find(i => i.UnitType == MEAT_UNIT_TYPE.DRONE).AdjustCountAndPlayerStat(Quad.Parse(DebugStartingDrones));
        }

        if ((DebugStartingQueens != string.Empty) && (!DebugStartingQueens.Equals("0")))
        {
            GS.MeatUnits.Find(i => i.UnitType == MEAT_UNIT_TYPE.QUEEN).Count = 0;
            GS.MeatUnits.Find(i => i.UnitType == MEAT_UNIT_TYPE.QUEEN).AdjustCountAndPlayerStat(Quad.Parse(DebugStartingQueens));
        }

        if ((DebugStartingNests != string.Empty) && (!DebugStartingNests.Equals("0")))
        {
            GS.MeatUnits.Find(i => i.UnitType == MEAT_UNIT_TYPE.NEST).Count = 0;
            GS.MeatUnits.Find(i => i.UnitType == MEAT_UNIT_TYPE.NEST).AdjustCountAndPlayerStat(Quad.Parse(DebugStartingNests));
        }

        if ((DebugStartingLarvae != string.Empty) && (!DebugStartingLarvae.Equals("0")))
        {
            GS.Larvae.Count = 0;
            GS.Larvae.AdjustCountAndPlayerStat(Quad.Parse(DebugStartingLarvae));            
        }

        if ((DebugStartingTerritory != string.Empty) && (!DebugStartingTerritory.Equals("0")))
        {
            GS.Territory.Count = 0;
            GS.Territory.AdjustCountAndPlayerStat(Quad.Parse(DebugStartingTerritory));            
        }

        if ((DebugStartingEnergy != string.Empty) && (!DebugStartingEnergy.Equals("0")))
        {
            GS.Energy.Count = 0;
            GS.Energy.AdjustCountAndPlayerStat(Quad.Parse(DebugStartingEnergy));
        }

        if ((DebugStartingMutagen != string.Empty) && (!DebugStartingMutagen.Equals("0")))
        {
            GS.Mutagen.Count = 0;
            GS.Mutagen.AdjustCountAndPlayerStat(Quad.Parse(DebugStartingMutagen));
            // A debug mutagen grant also sets the ascension upgrade and the ascension stat to 1.
            GS.Mutagen.AscensionUpgrade.Count = 1;
            GS.PlayerStats[(int)PLAYER_STAT_TYPE.ASCENSIONS] = 1;
        }

        if ((DebugStartingDormantMutagen != string.Empty) && (!DebugStartingDormantMutagen.Equals("0")))
        {
            GS.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTAGEN_INACTIVE).Count = 0;
            GS.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTAGEN_INACTIVE).AdjustCountAndPlayerStat(Quad.Parse(DebugStartingDormantMutagen));
        }

        if ((DebugStartingSwarmlings != string.Empty) && (!DebugStartingSwarmlings.Equals("0")))
        {
            GS.TerritoryUnits.Find(i => i.UnitType == TERRITORY_UNIT_TYPE.SWARMLING).Count = 0;
            GS.TerritoryUnits.Find(i => i.UnitType == TERRITORY_UNIT_TYPE.SWARMLING).AdjustCountAndPlayerStat(Quad.Parse(DebugStartingSwarmlings));
        }

        if (DebugElixirs > 0)
        {
            // The elixir menu gets GS before its button state is refreshed and each elixir
            // receives DebugElixirs.
            Singleton<ElixirMenuController>.Instance.GS = GS;
            Singleton<ElixirMenuController>.Instance.SetElixirsMenuButtonState();

            foreach (ElixirItem ei in GS.ElixirItems)
            {
                ei.AdjustCountAndAcquireStat(DebugElixirs);
            }
        }

        if (DebugCrystal > 0)
        {
            Singleton<GlobalUIController>.Instance.GS = GS;
            GS.Crystal.AdjustCountAndPlayerStat(DebugCrystal);
        }

        if (DebugShards > 0)
        {
            // Larvae and every meat and territory unit except the base Meat and Territory items
            // get DebugShards, and SHARDS_EARNED rises by DebugShards once for each unit that
            // received them.
            GS.Larvae.Shards = DebugShards;
            GS.AdjustPlayerStat(PLAYER_STAT_TYPE.SHARDS_EARNED, DebugShards);

            foreach (MeatUnitItem m in GS.MeatUnits)
            {
                if (m == GS.Meat)
                {
                    continue;
                }

                m.Shards = DebugShards;
                GS.AdjustPlayerStat(PLAYER_STAT_TYPE.SHARDS_EARNED, DebugShards);
            }

            foreach (TerritoryUnitItem t in GS.TerritoryUnits)
            {
                if (t == GS.Territory)
                {
                    continue;
                }

                t.Shards = DebugShards;
                GS.AdjustPlayerStat(PLAYER_STAT_TYPE.SHARDS_EARNED, DebugShards);
            }
        }

        if (DebugGoldBugCollectedCount > 0)
        {
            GS.PlayerStats[(int)PLAYER_STAT_TYPE.GOLD_BUG_COLLECTED] = DebugGoldBugCollectedCount;
        }

        if (DebugFrameRate > 0)
        {
            // Changes the engine-wide target frame rate, not just something stored in GS.
            Application.targetFrameRate = DebugFrameRate;
        }

        if (DebugAscensionsCount > 0)
        {
            GS.Mutagen.AscensionUpgrade.Count = DebugAscensionsCount;
            GS.PlayerStats[(int)PLAYER_STAT_TYPE.ASCENSIONS] = DebugAscensionsCount;
        }

        if (DebugRocketFuel > 0)
        {
            GS.RocketFuel = DebugRocketFuel;
        }

        // The tutorial controller must point at GS before sequences are marked complete.
        Singleton<TutorialController>.Instance.GS = GS;

        if (TutorialSkipLevel >= TUTORIAL_SKIP_LEVEL.WELCOME)
        {
            Singleton<TutorialController>.Instance.AddDialogSequenceAsComplete(DIALOG_SEQUENCE.WELCOME);
        }

        if (TutorialSkipLevel >= TUTORIAL_SKIP_LEVEL.UPGRADES)
        {
            Singleton<TutorialController>.Instance.AddDialogSequencesAsComplete(new DIALOG_SEQUENCE[] { DIALOG_SEQUENCE.DRONE_FASTER_UPGRADE_AVAILABLE, DIALOG_SEQUENCE.HATCHERY_UPGRADE_AVAILABLE, DIALOG_SEQUENCE.TWINS_UPGRADE_AVAILABLE, DIALOG_SEQUENCE.OFFLINE_EARNING });
        }

        if (TutorialSkipLevel >= TUTORIAL_SKIP_LEVEL.TERRITORY)
        {
            Singleton<TutorialController>.Instance.AddDialogSequencesAsComplete(new DIALOG_SEQUENCE[] { DIALOG_SEQUENCE.TERRITORY_SCREEN_UNLOCKED, DIALOG_SEQUENCE.EXPANSION_AVAILABLE});
        }

        if (TutorialSkipLevel >= TUTORIAL_SKIP_LEVEL.ENERGY)
        {
            // The ENERGY level repeats two sequences already added at TERRITORY.
            Singleton<TutorialController>.Instance.AddDialogSequencesAsComplete(new DIALOG_SEQUENCE[] { DIALOG_SEQUENCE.EXPANSION_AVAILABLE, DIALOG_SEQUENCE.TERRITORY_SCREEN_UNLOCKED, DIALOG_SEQUENCE.ENERGY_SCREEN_UNLOCKED});
        }

        if (TutorialSkipLevel >= TUTORIAL_SKIP_LEVEL.INVASION)
        {
            Singleton<TutorialController>.Instance.AddDialogSequencesAsComplete(new DIALOG_SEQUENCE[] { DIALOG_SEQUENCE.FIRST_NEXUS_BOUGHT, DIALOG_SEQUENCE.THIRD_NEXUS_BOUGHT, DIALOG_SEQUENCE.FOURTH_NEXUS_BOUGHT, DIALOG_SEQUENCE.FIFTH_NEXUS_BOUGHT, DIALOG_SEQUENCE.FIRST_ELIXIR, DIALOG_SEQUENCE.FIRST_GOLD_BUG});
        }

        if (TutorialSkipLevel >= TUTORIAL_SKIP_LEVEL.MUTATION)
        {
            Singleton<TutorialController>.Instance.AddDialogSequencesAsComplete(new DIALOG_SEQUENCE[] { DIALOG_SEQUENCE.MUTATION_SCREEN_UNLOCKED, DIALOG_SEQUENCE.EMPOWER_AVAILABLE});
        }

        if (TutorialSkipLevel >= TUTORIAL_SKIP_LEVEL.ASCENSION)
        {
            Singleton<TutorialController>.Instance.AddDialogSequencesAsComplete(new DIALOG_SEQUENCE[] { DIALOG_SEQUENCE.ASCENSION_AVAILABLE, DIALOG_SEQUENCE.ASCENDED, DIALOG_SEQUENCE.FIRST_SHARD, DIALOG_SEQUENCE.GOLD_SKIN_UNLOCKED});
        }

        if (TutorialSkipLevel >= TUTORIAL_SKIP_LEVEL.ALL_BUT_INVADE)
        {
            Singleton<TutorialController>.Instance.AddDialogSequencesAsComplete(new DIALOG_SEQUENCE[] { DIALOG_SEQUENCE.SWARM_LORDS_UNLOCKED, DIALOG_SEQUENCE.SWARM_LORD_DEFEATED });            
        }

        // see if there is now something we have enough to DO that wasn't previoulsy possible
        InitUnitStates();
    }

    public void SaveGame()
    {      
        if (GS == null)
        {
            Debug.LogError("No GameState to save");
            return;
        }

        //skip save if we are paused           
        if (Singleton<GameController>.Instance.PauseProgress)
        {
            Debug.Log("skipping SaveGame() as paused.");
            return;
        }

        // The timestamps and version are stamped before serialising so they are written in the
        // same save.
        UpdateGameStateForSave();
        string gsjson = JsonSerializeGameState(GS);
        // This is the same key LoadGameFromPlayerPrefs reads, and Save flushes it at once instead
        // of waiting for the engine.
        ObscuredPrefs.SetString(Constants.LOCAL_SAVE_NAME, gsjson);
        ObscuredPrefs.Save();
    }


    public void UpdateGameStateForSave()
    {
        GS.LastKnownServerTime = Singleton<GameController>.Instance.CurrentServerTime();

        // DateTime.MinValue means the start time was never set, so StartedPlaying is filled in on
        // the first save only.
        if (GS.StartedPlaying == DateTime.MinValue)
        {
            GS.StartedPlaying = Singleton<GameController>.Instance.CurrentServerTime();
        }

        // Do not update if our save on disk is newer than the game version
        if (!SBUtils.VersionIsNewerThanCurrent(GS.GameSaveVersion))
        {
            GS.GameSaveVersion = GameVersion;
        }
    }

    public string JsonSerializeGameState(GameState gs)
    {
        return JsonConvert.SerializeObject(gs);
    }

    public void ProcessClockTime(float deltaTime)
    {
        // Warcry timer
        if (GS.WarCryTimeRemaining > 0f)
        {
            // The timer is only reduced while positive, so it can end a little below zero but is
            // never reduced again after that.
            GS.WarCryTimeRemaining -= deltaTime;
        }

        // Invasion timer
        if (GS.InvasionTimeRemaining > 0f)
        {
            GS.InvasionTimeRemaining -= deltaTime;
            // This fires once per countdown, on the tick that takes the timer from positive to
            // zero or below.
            if (GS.InvasionTimeRemaining <= 0f)
            {
                InvasionUnitItem ac = GS.ActiveInvasionUnit;

                // An invasion unit still alive when time runs out counts as a failed challenge:
                // its count is cleared and the active invasion becomes NONE. Otherwise the notice
                // says a new challenge is available.
                if (ac != null && ac.Count > 0)
                {
                    Singleton<NotificationsController>.Instance.SpawnGenericNotification("Challenge Failed!", string.Format("{0} reigns, try again!", ac.UnitData.Name), ac.UnitData.AssetName, UI_ATLAS.TWO);
                    ac.Count = 0;
                    GS.UpdateActiveInvasionUnitAndType(INVASION_UNIT_TYPE.NONE);
                }
                else
                {
                    Singleton<NotificationsController>.Instance.SpawnGenericNotification("Challenge Available!", "Invasion Challenges timer up, get ready to challenge another Swarm Lord!", "challenge", UI_ATLAS.ONE);
                }

                ((InvasionScreenController)Singleton<GlobalUIController>.Instance.ScreenControllers[RESOURCE_TYPE.INVASION]).InvasionTimerUp();
            }
        }
    }

    public override void ProcessGameTime(float deltaTime)
    {
        // Steps shorter than 60 seconds use each meat unit's own per-tick update. Longer steps,
        // such as offline time, use the closed-form sum below so the growth of lower tiers from
        // higher ones is counted.
        if (deltaTime < 60f)
        {
            foreach (MeatUnitItem m in GS.MeatUnits)
            {
                m.ProcessGameTime(deltaTime);
            }
        }
        else // do it the hard way
        {
            List<Quad> unitCounts = new List<Quad>();
            List<Quad> unitVelocities = new List<Quad>();

            foreach (MeatUnitItem m in GS.MeatUnits)
            {
                // Only unlocked units are listed. Each entry pairs a unit's count with the
                // per-unit production of its Child, or 0 when it has none.
                if (m.Unlocked)
                {
                    unitCounts.Add(m.Count);
                    unitVelocities.Add(m.Child?.SingleProductionPerSecond ?? 0);                   
                }
            }

            // Only units with positive total production get a delta, and each child's production
            // rate is refreshed after its parent's count changes.
            foreach (MeatUnitItem m in GS.MeatUnits.FindAll(i => i.TotalProductionPerSecond > 0))
            {
                Quad unitDelta = UnitsEarnedForDeltaTime((int)m.UnitType, deltaTime, unitCounts, unitVelocities);

                Debug.Log(string.Format("unit: {0} unit delta: {1}, {2}", m.UnitData.Name, unitDelta, NumberFormatting.MegaFormat(unitDelta)));

                m.AdjustCountAndPlayerStat(unitDelta);

                if (m.Child == null)
                {
                    continue;
                }

                m.Child.UpdateTotalProductionPerSecond();                              
            }
        }

        // special types
        GS.Larvae.ProcessGameTime(deltaTime);
        GS.Energy.ProcessGameTime(deltaTime);
        GS.HFL.ProcessGameTime(deltaTime);
        GS.Territory.ProcessGameTime(deltaTime);
    }

    Quad UnitsEarnedForDeltaTime(int unit, float deltaTime, List<Quad> unitCounts, List<Quad> unitVelocities)
    {
        // For each higher tier i, with n = i - unit, this sums v[unit+1]·…·v[i]·c[i]·t^n / n!. For
        // example, with c1=2, v1=3, c2=5, v2=4, t=100 and unit 0: 3·2·100/1 = 600, plus
        // 3·4·5·10000/2 = 300000, total 300600.
        Quad count = 0;
        Quad velocityProduct = 1;

        for (int i = unit + 1; i < unitCounts.Count; i++)
        {
            int n = i - unit;
            // velocityProduct carries the running product of velocities, so each term multiplies in
            // only one new one.
            velocityProduct *= unitVelocities[i];
            count += (velocityProduct * unitCounts[i] * Quad.Pow((double)deltaTime, n) / Factorial(n));
        }

        return count;
    }
    
    static double Factorial(int n)
    {
        // Returns 1 for any n below 2, including 0 and negatives. For example, Factorial(3) =
        // 3·2·1 = 6. The result is a double, so large n gives an inexact result instead of integer
        // overflow.
        if (n >= 2)
        {
            return n * Factorial(n - 1);
        }
        return 1.0;
    }

    public void HardResetSaveGame()
    {
        GameState gs = new GameState();

        // A hard reset starts from a new GameState but carries over the purchase items.
        gs.PurchaseItems = GS.PurchaseItems;

        ResetGameWithNewGameState(gs);
        // The starting screen opens only after the reset has run PostLoad and notified
        // GameController.
        Singleton<GlobalUIController>.Instance.OpenStartingScreen();
    }

    public void ResetGameWithNewGameState(GameState gs)
    {
        Debug.Log(string.Format("Loading a game state with version: {0}", gs.GameSaveVersion));

        foreach (ScreenController sc in Singleton<GlobalUIController>.Instance.ScreenControllers.Values)
        {
            // Each screen's selection goes back to index 0 before the new state is installed, so
            // no screen keeps an index from the old state.
            sc.SelectedItemIndex = 0;
        }

        PostLoad(gs);
        // GameController is told about the reset only after PostLoad has installed and prepared
        // the new state.
        Singleton<GameController>.Instance.GameResetWithNewGameState();
    }

    public string ExportGameString(GameState g)
    {
        // Export goes JSON, then ObscuredString encrypted form, then ASCII bytes, then LZMA, then
        // Base64. GameStateFromExportString reverses those steps in the opposite order.
        ObscuredString os = JsonSerializeGameState(g);

        string encryptedString = os.GetEncrypted();
        byte[] encryptedStringBytes = Encoding.ASCII.GetBytes(encryptedString);

        byte[] compressedBytes = LZMAtools.CompressByteArrayToLZMAByteArray(encryptedStringBytes);
        string compressedString = Convert.ToBase64String(compressedBytes);

        return compressedString;
    }

    public GameState GameStateFromExportString(string save)
    {
        // no game save        
        if (save == null)
        {
            // A null string returns null without decoding. Malformed Base64 or compressed data is
            // not caught here and throws to the caller.
            return null;
        }

        byte[] compressedBytes = Convert.FromBase64String(save);

        byte[] encryptedStringBytes = LZMAtools.DecompressLZMAByteArrayToByteArray(compressedBytes);
        string encryptedString = Encoding.UTF8.GetString(encryptedStringBytes);

        ObscuredString os = string.Empty;
        // SetEncrypted loads the already-encrypted text, and passing os to
        // DeserializeJsonGameState converts it back to plain JSON.
        os.SetEncrypted(encryptedString);

        return DeserializeJsonGameState(os);
    }
}
