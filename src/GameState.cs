using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using Quadruple;

/// <summary>
/// The whole state of one game: units, upgrades, elixirs, achievements, statistics, preferences,
/// purchases and timers. DataController saves it with JsonConvert and reads it back the same way,
/// and deep-copies it by a JSON round trip for the idle and offline summaries.
///
/// Only the members marked [JsonProperty] are saved. The lists are replaced on load, not appended
/// to the new game the constructor builds. Quad values are saved as their exact text. Values that
/// follow from the rest (ascension cost, mutagen spent, HFL level and costs, HFL drain, achievement
/// points) are rebuilt after loading rather than trusted from the save.
///
/// The shortcuts (Meat, Larvae, Cocoons, Territory, Energy, Crystal, HFL, Mutagen) are the very
/// items held in the lists, found by unit type, so they also work on a copy that was never
/// initialised.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class GameState
{
    #region Saved state

    // Unit lists. MeatUnits, LarvaeUnits, TerritoryUnits and EnergyUnits hold one item per unit
    // type at the index of its enum value; MutationUnits starts with the active mutagen;
    // InvasionUnits starts with the HFL and follows INVASION_UNIT_TYPE order.
    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<MeatUnitItem> MeatUnits;

    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<LarvaeUnitItem> LarvaeUnits;

    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<TerritoryUnitItem> TerritoryUnits;

    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<EnergyUnitItem> EnergyUnits;

    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<MutationUnitItem> MutationUnits;

    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<InvasionUnitItem> InvasionUnits;

    /// <summary>
    /// One per ELIXIR_TYPE, in enum order.
    /// </summary>
    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<ElixirItem> ElixirItems;

    /// <summary>
    /// One per row of GameData.Achievements, in table order.
    /// </summary>
    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<AchievementItem> AchievementItems;

    /// <summary>
    /// Indexed by (int)PLAYER_STAT_TYPE; one entry per stat. Each value is saved as its Quad text.
    /// </summary>
    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace, ItemConverterType = typeof(QuadJsonConverter))]
    public PlayerStatList PlayerStats;

    /// <summary>
    /// Dialogs as (int)DIALOG_SEQUENCE.
    /// </summary>
    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public DialogSequenceList DialogsStarted;

    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public DialogSequenceList DialogsFinished;

    /// <summary>
    /// Preferences kept with the game, as invariant-culture text. A missing key means "use the
    /// caller's default".
    /// </summary>
    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public Dictionary<PLAYER_PREFERENCE, string> GamePreferences;

    [JsonProperty] public bool TerritoryScreenUnlocked { get; private set; }
    [JsonProperty] public bool EnergyScreenUnlocked { get; private set; }
    [JsonProperty] public bool MutationScreenUnlocked { get; private set; }
    [JsonProperty] public bool InvasionScreenUnlocked { get; private set; }

    /// <summary>
    /// Fuel gathered toward the next ascension; AdjustRocketFuel never takes it past AscensionCost.
    /// </summary>
    [JsonProperty, JsonConverter(typeof(QuadJsonConverter))]
    public Quad RocketFuel;

    [JsonProperty]
    public INVASION_UNIT_TYPE ActiveInvasionUnitType;

    /// <summary>
    /// Seconds left on the current invasion challenge and on the war cry. Both count down in clock
    /// time (DataController.ProcessClockTime). Kept obscured in memory, saved as plain numbers.
    /// </summary>
    public ObscuredFloat InvasionTimeRemaining;
    public ObscuredFloat WarCryTimeRemaining;

    [JsonProperty("InvasionTimeRemaining")]
    float InvasionTimeRemainingSaved
    {
        get => InvasionTimeRemaining;
        set => InvasionTimeRemaining = value;
    }

    [JsonProperty("WarCryTimeRemaining")]
    float WarCryTimeRemainingSaved
    {
        get => WarCryTimeRemaining;
        set => WarCryTimeRemaining = value;
    }

    /// <summary>
    /// Gold-bug upgrade levels, indexed by (int)GOLD_BUG_UPGRADE.
    /// </summary>
    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<int> GoldBugUpgrades;

    /// <summary>
    /// Seconds until AdsController tries to spawn the next gold bug.
    /// </summary>
    [JsonProperty]
    public float TimeToNextGoldBug;

    /// <summary>
    /// Server times of today's gold-bug captures (the name is historical).
    /// </summary>
    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<DateTime> AdsWatched;

    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<PurchaseItem> PurchaseItems;

    /// <summary>
    /// MinValue means unknown (never saved).
    /// </summary>
    [JsonProperty]
    public DateTime LastKnownServerTime;

    [JsonProperty]
    public DateTime StartedPlaying;

    /// <summary>
    /// Null or empty for a state that was never saved; otherwise the version that wrote it.
    /// </summary>
    [JsonProperty]
    public string GameSaveVersion;

    [JsonProperty]
    public bool FailedPlayerAuth;

    /// <summary>
    /// Buy-quantity setting per screen button. Key = 10 × ((int)RESOURCE_TYPE + 1) + column,
    /// column 1 left, 2 mid, 3 right, and 0 for the slot the energy screen's bats, lepidoptera and
    /// nightbugs share.
    /// </summary>
    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public Dictionary<int, ScreenButtonBuyQtyInfo> ScreenButtonsBuyQtyInfo;

    #endregion

    #region Derived state (rebuilt, not saved)

    /// <summary>
    /// Sum of the points of completed achievements; DataController.PostLoad rebuilds it.
    /// </summary>
    public int AchievementPointsEarned;

    public Quad AscensionCost { get; private set; }

    public Quad CachedTotalMutagenSpent { get; private set; }

    public int HFLLevel { get; private set; }

    public Quad CostToShootHFL { get; private set; }

    public int CostToUpgradeHFL { get; private set; }

    /// <summary>
    /// Fraction (0 to 1) of energy production diverted into the HFL.
    /// </summary>
    public float HFLDrain { get; private set; }

    // Shortcut caches: the item found and the list it was found in. A replaced list (a load, an
    // ascension, a repair) is searched again.
    MeatUnitItem _meat;
    object _meatSource;
    LarvaeUnitItem _larvae;
    object _larvaeSource;
    LarvaeUnitItem _cocoons;
    object _cocoonsSource;
    TerritoryUnitItem _territory;
    object _territorySource;
    EnergyUnitItem _energy;
    object _energySource;
    EnergyUnitItem _crystal;
    object _crystalSource;
    InvasionUnitItem _hfl;
    object _hflSource;
    MutationUnitItem _mutagen;
    object _mutagenSource;
    MutationUnitItem _dormantMutagen;
    object _dormantMutagenSource;
    InvasionUnitItem _activeInvasionUnit;
    object _activeInvasionUnitSource;

    #endregion

    #region New game

    /// <summary>
    /// A complete new game. The achievements come from GameData.Achievements, so GameData should be
    /// loaded first (DataController.Awake does); without it the list starts empty and
    /// SanityCheckGameState fills it once the tables are there.
    /// </summary>
    public GameState()
    {
        MeatUnits = NewItems<MEAT_UNIT_TYPE, MeatUnitItem>(NewMeatUnit);
        LarvaeUnits = NewLarvaeUnits();
        TerritoryUnits = NewItems<TERRITORY_UNIT_TYPE, TerritoryUnitItem>(NewTerritoryUnit);
        EnergyUnits = NewItems<ENERGY_UNIT_TYPE, EnergyUnitItem>(NewEnergyUnit);
        MutationUnits = NewItems<MUTATION_UNIT_TYPE, MutationUnitItem>(NewMutationUnit);
        InvasionUnits = NewInvasionUnits();
        ElixirItems = NewItems<ELIXIR_TYPE, ElixirItem>(t => new ElixirItem(t));
        AchievementItems = NewAchievementItems();

        PlayerStats = new PlayerStatList();
        PadPlayerStats();

        DialogsStarted = new DialogSequenceList();
        DialogsFinished = new DialogSequenceList();
        GamePreferences = new Dictionary<PLAYER_PREFERENCE, string>();

        GoldBugUpgrades = new List<int>();
        PadGoldBugUpgrades();
        AdsWatched = new List<DateTime>();
        PurchaseItems = new List<PurchaseItem>();

        ScreenButtonsBuyQtyInfo = new Dictionary<int, ScreenButtonBuyQtyInfo>();
        AddMissingScreenButtonsBuyQtyInfo();

        RocketFuel = 0;
        ActiveInvasionUnitType = INVASION_UNIT_TYPE.NONE;
        InvasionTimeRemaining = 0f;
        WarCryTimeRemaining = 0f;
        TimeToNextGoldBug = 0f;
        LastKnownServerTime = DateTime.MinValue;
        StartedPlaying = DateTime.MinValue;
        GameSaveVersion = string.Empty;

        UpdateDerivedValues();
    }

    static MeatUnitItem NewMeatUnit(MEAT_UNIT_TYPE t)
    {
        // MEAT is the resource itself and has no upgrades; every tier above it has Twins and Faster.
        if (t == MEAT_UNIT_TYPE.MEAT)
        {
            return new MeatUnitItem(t, null, null, Constants.STARTING_MEAT);
        }
        return new MeatUnitItem(t, new UpgradeItem(UPGRADE_TYPE.TWINS), new UpgradeItem(UPGRADE_TYPE.FASTER));
    }

    static List<LarvaeUnitItem> NewLarvaeUnits()
    {
        return new List<LarvaeUnitItem> { NewLarvaeUnit(LARVAE_UNIT_TYPE.LARVA), NewLarvaeUnit(LARVAE_UNIT_TYPE.COCOON) };
    }

    static LarvaeUnitItem NewLarvaeUnit(LARVAE_UNIT_TYPE t)
    {
        // The larva carries the hatchery, expansion and cocooning upgrades; the cocoon has none.
        if (t == LARVAE_UNIT_TYPE.LARVA)
        {
            return new LarvaeUnitItem(t, new UpgradeItem(UPGRADE_TYPE.HATCHERY), new UpgradeItem(UPGRADE_TYPE.EXPANSION),
                new UpgradeItem(UPGRADE_TYPE.COCOONING), Constants.STARTING_LARVAE);
        }
        return new LarvaeUnitItem(t);
    }

    static TerritoryUnitItem NewTerritoryUnit(TERRITORY_UNIT_TYPE t)
    {
        // TERRITORY is the resource itself and has no upgrades; the units have Twins and Empower.
        if (t == TERRITORY_UNIT_TYPE.TERRITORY)
        {
            return new TerritoryUnitItem(t, null, null, Constants.STARTING_TERRITORY);
        }
        return new TerritoryUnitItem(t, new UpgradeItem(UPGRADE_TYPE.TWINS), new UpgradeItem(UPGRADE_TYPE.EMPOWER));
    }

    static EnergyUnitItem NewEnergyUnit(ENERGY_UNIT_TYPE t)
    {
        switch (t)
        {
            case ENERGY_UNIT_TYPE.ENERGY:
                return new EnergyUnitItem(t, Constants.STARTING_ENERGY);
            case ENERGY_UNIT_TYPE.CRYSTAL:
                return new EnergyUnitItem(t, Constants.STARTING_CRYSTALS);
            default:
                return new EnergyUnitItem(t);
        }
    }

    static MutationUnitItem NewMutationUnit(MUTATION_UNIT_TYPE t)
    {
        // The active mutagen carries the ascension upgrade, whose level counts the ascensions.
        if (t == MUTATION_UNIT_TYPE.MUTAGEN_ACTIVE)
        {
            return new MutationUnitItem(t, new UpgradeItem(UPGRADE_TYPE.ASCENSION));
        }
        return new MutationUnitItem(t);
    }

    static List<InvasionUnitItem> NewInvasionUnits()
    {
        List<InvasionUnitItem> list = new List<InvasionUnitItem>();
        foreach (INVASION_UNIT_TYPE t in InvasionTypes())
        {
            list.Add(new InvasionUnitItem(t));
        }
        return list;
    }

    static List<AchievementItem> NewAchievementItems()
    {
        List<AchievementItem> list = new List<AchievementItem>();
        if (GameData.Achievements != null)
        {
            foreach (AchievementData ad in GameData.Achievements)
            {
                list.Add(new AchievementItem(ad.AchievementID));
            }
        }
        return list;
    }

    // One new item per value of the enum, in the order of its numbers.
    static List<I> NewItems<E, I>(Func<E, I> make) where E : struct, Enum
    {
        return SortedValues<E>().Select(make).ToList();
    }

    /// <summary>
    /// The distinct values of an enum in ascending order (aliases appear once).
    /// </summary>
    static List<T> SortedValues<T>() where T : struct, Enum
    {
        return Enum.GetValues(typeof(T)).Cast<T>().Distinct().OrderBy(v => Convert.ToInt64(v)).ToList();
    }

    /// <summary>
    /// HFL first, then every other invasion type in enum order; NONE is not a unit.
    /// </summary>
    static List<INVASION_UNIT_TYPE> InvasionTypes()
    {
        List<INVASION_UNIT_TYPE> types = SortedValues<INVASION_UNIT_TYPE>();
        types.Remove(INVASION_UNIT_TYPE.NONE);
        types.Remove(INVASION_UNIT_TYPE.HFL);
        types.Insert(0, INVASION_UNIT_TYPE.HFL);
        return types;
    }

    static int PlayerStatCount
    {
        get { return SortedValues<PLAYER_STAT_TYPE>().Max(v => (int)v) + 1; }
    }

    static int GoldBugUpgradeCount
    {
        get { return SortedValues<GOLD_BUG_UPGRADE>().Max(v => (int)v) + 1; }
    }

    static ScreenButtonBuyQtyInfo NewBuyQtyInfo()
    {
        // The same default older saves get for a missing entry: 100 percent.
        return new ScreenButtonBuyQtyInfo(BUY_QTY_PREFERENCE.PERCENTAGE, BUY_QTY_PREFERENCE.CUSTOM_PERCENTAGE, 100, 100);
    }

    /// <summary>
    /// The buy-quantity key of a screen button: the row digit is the screen's resource type plus
    /// one, the column digit is the position plus one (0 is the energy screen's shared slot).
    /// </summary>
    public static int BuyQtyKey(RESOURCE_TYPE screen, int column)
    {
        return ((int)screen + 1) * 10 + column;
    }

    public static int BuyQtyKey(RESOURCE_TYPE screen, SCREEN_BUTTON_POSITION position)
    {
        return BuyQtyKey(screen, (int)position + 1);
    }

    #endregion

    #region Shortcuts

    public MeatUnitItem Meat => Shortcut(ref _meat, ref _meatSource, MeatUnits, i => i.UnitType == MEAT_UNIT_TYPE.MEAT);

    public LarvaeUnitItem Larvae => Shortcut(ref _larvae, ref _larvaeSource, LarvaeUnits, i => i.UnitType == LARVAE_UNIT_TYPE.LARVA);

    public LarvaeUnitItem Cocoons => Shortcut(ref _cocoons, ref _cocoonsSource, LarvaeUnits, i => i.UnitType == LARVAE_UNIT_TYPE.COCOON);

    public TerritoryUnitItem Territory => Shortcut(ref _territory, ref _territorySource, TerritoryUnits, i => i.UnitType == TERRITORY_UNIT_TYPE.TERRITORY);

    public EnergyUnitItem Energy => Shortcut(ref _energy, ref _energySource, EnergyUnits, i => i.UnitType == ENERGY_UNIT_TYPE.ENERGY);

    public EnergyUnitItem Crystal => Shortcut(ref _crystal, ref _crystalSource, EnergyUnits, i => i.UnitType == ENERGY_UNIT_TYPE.CRYSTAL);

    public InvasionUnitItem HFL => Shortcut(ref _hfl, ref _hflSource, InvasionUnits, i => i.UnitType == INVASION_UNIT_TYPE.HFL);

    public MutationUnitItem Mutagen => Shortcut(ref _mutagen, ref _mutagenSource, MutationUnits, i => i.UnitType == MUTATION_UNIT_TYPE.MUTAGEN_ACTIVE);

    MutationUnitItem DormantMutagen => Shortcut(ref _dormantMutagen, ref _dormantMutagenSource, MutationUnits, i => i.UnitType == MUTATION_UNIT_TYPE.MUTAGEN_INACTIVE);

    static T Shortcut<T>(ref T cached, ref object source, List<T> list, Predicate<T> match) where T : class
    {
        if (list == null)
        {
            return null;
        }

        if (cached == null || !ReferenceEquals(source, list))
        {
            cached = list.Find(i => i != null && match(i));
            source = list;
        }

        return cached;
    }

    /// <summary>
    /// Every unit item: larvae, meat, territory, energy, mutation and invasion units, in that order.
    /// A new list on each call.
    /// </summary>
    public List<UnitItem> AllUnitItems
    {
        get
        {
            List<UnitItem> all = new List<UnitItem>();
            if (LarvaeUnits != null) all.AddRange(LarvaeUnits);
            if (MeatUnits != null) all.AddRange(MeatUnits);
            if (TerritoryUnits != null) all.AddRange(TerritoryUnits);
            if (EnergyUnits != null) all.AddRange(EnergyUnits);
            if (MutationUnits != null) all.AddRange(MutationUnits);
            if (InvasionUnits != null) all.AddRange(InvasionUnits);
            return all;
        }
    }

    #endregion

    #region Player stats

    public void AdjustPlayerStat(PLAYER_STAT_TYPE statType)
    {
        AdjustPlayerStat(statType, (Quad)1);
    }

    /// <summary>
    /// Adds delta (negative allowed) to the stat. NONE and UNKNOWN are not stats and are ignored.
    /// </summary>
    public void AdjustPlayerStat(PLAYER_STAT_TYPE statType, Quad delta)
    {
        if (!IsStat(statType))
        {
            return;
        }

        int i = StatIndex(statType);
        PlayerStats[i] = PlayerStats[i] + delta;
    }

    // Plain numbers pick these overloads (an int, a uint or a float would otherwise have to
    // choose between Quad's conversions).
    public void AdjustPlayerStat(PLAYER_STAT_TYPE statType, long delta)
    {
        AdjustPlayerStat(statType, (Quad)delta);
    }

    public void AdjustPlayerStat(PLAYER_STAT_TYPE statType, double delta)
    {
        AdjustPlayerStat(statType, (Quad)delta);
    }

    public void SetPlayerStatToValue(PLAYER_STAT_TYPE statType, Quad value)
    {
        if (!IsStat(statType))
        {
            return;
        }

        PlayerStats[StatIndex(statType)] = value;
    }

    /// <summary>
    /// Raises the stat to value if it is lower; never lowers it.
    /// </summary>
    public void UpdateMaxStatValue(PLAYER_STAT_TYPE statType, Quad value)
    {
        if (!IsStat(statType))
        {
            return;
        }

        int i = StatIndex(statType);
        if (value > PlayerStats[i])
        {
            PlayerStats[i] = value;
        }
    }

    static bool IsStat(PLAYER_STAT_TYPE statType)
    {
        return statType != PLAYER_STAT_TYPE.NONE && statType != PLAYER_STAT_TYPE.UNKNOWN && (int)statType >= 0;
    }

    int StatIndex(PLAYER_STAT_TYPE statType)
    {
        if (PlayerStats == null)
        {
            PlayerStats = new PlayerStatList();
        }

        int i = (int)statType;
        while (PlayerStats.Count <= i)
        {
            PlayerStats.Add(Quad.Zero);
        }
        return i;
    }

    void PadPlayerStats()
    {
        if (PlayerStats == null)
        {
            PlayerStats = new PlayerStatList();
        }

        int count = PlayerStatCount;
        while (PlayerStats.Count < count)
        {
            PlayerStats.Add(Quad.Zero);
        }
    }

    Quad Stat(PLAYER_STAT_TYPE statType)
    {
        int i = (int)statType;
        return PlayerStats != null && i >= 0 && i < PlayerStats.Count ? PlayerStats[i] : Quad.Zero;
    }

    #endregion

    #region Preferences

    public int GetIntPlayerPref(PLAYER_PREFERENCE pref, int defaultValue = 0)
    {
        string text;
        if (GamePreferences != null && GamePreferences.TryGetValue(pref, out text))
        {
            int value;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            float f;
            if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
            {
                return (int)f;
            }
        }
        return defaultValue;
    }

    public float GetFloatPlayerPref(PLAYER_PREFERENCE pref, float defaultValue = 0f)
    {
        string text;
        if (GamePreferences != null && GamePreferences.TryGetValue(pref, out text))
        {
            float value;
            if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
        }
        return defaultValue;
    }

    public string GetStringPlayerPref(PLAYER_PREFERENCE pref, string defaultValue = null)
    {
        string text;
        if (GamePreferences != null && GamePreferences.TryGetValue(pref, out text))
        {
            return text;
        }
        return defaultValue;
    }

    public void SetIntPlayerPref(PLAYER_PREFERENCE pref, int value)
    {
        SetPref(pref, value.ToString(CultureInfo.InvariantCulture));
    }

    public void SetFloatPlayerPref(PLAYER_PREFERENCE pref, float value)
    {
        SetPref(pref, value.ToString("R", CultureInfo.InvariantCulture));
    }

    public void SetStringPlayerPref(PLAYER_PREFERENCE pref, string value)
    {
        SetPref(pref, value);
    }

    void SetPref(PLAYER_PREFERENCE pref, string text)
    {
        if (GamePreferences == null)
        {
            GamePreferences = new Dictionary<PLAYER_PREFERENCE, string>();
        }
        GamePreferences[pref] = text;
    }

    #endregion

    #region Purchases and achievements

    public bool PurchaseItemOwned(string iapId)
    {
        return PurchaseItems != null && PurchaseItems.Exists(i => i != null && i.IAPID == iapId);
    }

    /// <summary>
    /// Grants crystals equal to the achievement points earned so far (the tutorial does this when
    /// it introduces crystals; afterwards each achievement pays its points as it completes).
    /// </summary>
    public void AwardAchievementPointsAsCrystals()
    {
        if (AchievementPointsEarned <= 0 || Crystal == null)
        {
            return;
        }

        if (Crystal.GS == null)
        {
            Crystal.GS = this;
        }

        Crystal.AdjustCountAndPlayerStat(AchievementPointsEarned, true);
    }

    /// <summary>
    /// Counts the unlocked non-default skins of every unit: gold once it has GOLD_SKIN_THRESHOLD
    /// shards, Swarm Lord once the matching invasion unit was defeated. The stat never goes down.
    /// </summary>
    public void UpdateSkinsUnlocked()
    {
        int skins = 0;
        foreach (UnitItem ui in SkinnedUnits())
        {
            if (ui.Shards >= Constants.GOLD_SKIN_THRESHOLD)
            {
                skins++;
            }

            INVASION_UNIT_TYPE boss = ui.InvasionUnitType();
            if (boss != INVASION_UNIT_TYPE.NONE && InvasionUnits != null &&
                InvasionUnits.Exists(i => i != null && i.UnitType == boss && i.DefeatedOrUpgradedCount > 0))
            {
                skins++;
            }
        }

        UpdateMaxStatValue(PLAYER_STAT_TYPE.SKINS_UNLOCKED, skins);
    }

    IEnumerable<UnitItem> SkinnedUnits()
    {
        if (LarvaeUnits != null) foreach (LarvaeUnitItem i in LarvaeUnits) if (i != null) yield return i;
        if (MeatUnits != null) foreach (MeatUnitItem i in MeatUnits) if (i != null) yield return i;
        if (TerritoryUnits != null) foreach (TerritoryUnitItem i in TerritoryUnits) if (i != null) yield return i;
        if (EnergyUnits != null) foreach (EnergyUnitItem i in EnergyUnits) if (i != null) yield return i;
    }

    #endregion

    #region Screen unlocks

    /// <summary>
    /// The territory screen opens once QUEENS_TO_UNLOCK_TERRITORY_SCREEN queens are owned (or were
    /// ever hatched). Unlocks are one-way.
    /// </summary>
    public void CheckTerritoryScreenUnlock()
    {
        if (TerritoryScreenUnlocked)
        {
            return;
        }

        MeatUnitItem queens = MeatUnits?.Find(i => i != null && i.UnitType == MEAT_UNIT_TYPE.QUEEN);
        TerritoryScreenUnlocked = (queens != null && queens.Count >= Constants.QUEENS_TO_UNLOCK_TERRITORY_SCREEN) ||
                                  Stat(PLAYER_STAT_TYPE.QUEENS_HATCHED) >= Constants.QUEENS_TO_UNLOCK_TERRITORY_SCREEN;
    }

    /// <summary>
    /// The energy screen opens once UNITS_TO_UNLOCK_ENERGY_SCREEN territory units (not counting
    /// territory itself) are owned.
    /// </summary>
    public void CheckEnergyScreenUnlock()
    {
        if (EnergyScreenUnlocked)
        {
            return;
        }

        Quad units = Quad.Zero;
        if (TerritoryUnits != null)
        {
            foreach (TerritoryUnitItem t in TerritoryUnits)
            {
                if (t != null && t.UnitType != TERRITORY_UNIT_TYPE.TERRITORY)
                {
                    units += t.Count;
                }
            }
        }

        EnergyScreenUnlocked = units >= Constants.UNITS_TO_UNLOCK_ENERGY_SCREEN;
    }

    /// <summary>
    /// The mutation screen opens with the first mutagen: at MIN_EXPANSIONS_LEVEL_TO_GRANT_MUTAGEN
    /// expansions or MIN_HATCHERIES_LEVEL_TO_GRANT_MUTAGEN hatcheries, or whenever mutagen or an
    /// ascension exists. It stays open after an ascension resets those upgrades.
    /// </summary>
    public void CheckMutationScreenUnlock()
    {
        if (MutationScreenUnlocked)
        {
            return;
        }

        LarvaeUnitItem larvae = Larvae;
        bool upgrades = larvae != null &&
                        ((larvae.ExpansionUpgrade != null && larvae.ExpansionUpgrade.Count >= Constants.MIN_EXPANSIONS_LEVEL_TO_GRANT_MUTAGEN) ||
                         (larvae.HatcheryUpgrade != null && larvae.HatcheryUpgrade.Count >= Constants.MIN_HATCHERIES_LEVEL_TO_GRANT_MUTAGEN));
        bool mutagen = (DormantMutagen != null && DormantMutagen.Count > 0) || (Mutagen != null && Mutagen.Count > 0);

        MutationScreenUnlocked = upgrades || mutagen || Ascensions() > 0;
    }

    /// <summary>
    /// Swarm Lord invasion challenges open after ASCENSIONS_TO_UNLOCK_INVASION_SCREEN ascensions.
    /// </summary>
    public void CheckInvasionScreenUnlock()
    {
        if (InvasionScreenUnlocked)
        {
            return;
        }

        InvasionScreenUnlocked = Ascensions() >= Constants.ASCENSIONS_TO_UNLOCK_INVASION_SCREEN;
    }

    public void CheckScreenUnlockStates()
    {
        CheckTerritoryScreenUnlock();
        CheckEnergyScreenUnlock();
        CheckMutationScreenUnlock();
        CheckInvasionScreenUnlock();
    }

    #endregion

    #region Ascension, mutagen, rocket fuel

    /// <summary>
    /// Number of ascensions: the ascension upgrade's level, or the stat where that is higher.
    /// </summary>
    int Ascensions()
    {
        int level = Mutagen != null && Mutagen.AscensionUpgrade != null ? Mutagen.AscensionUpgrade.Count : 0;
        int stat = (int)(double)Stat(PLAYER_STAT_TYPE.ASCENSIONS);
        return Math.Max(level, stat);
    }

    /// <summary>
    /// Rocket fuel needed for the next ascension: ASCENSION_STARTING_COST, times
    /// ASCENSION_COST_RATIO for each ascension already made, rounded down.
    /// </summary>
    public void UpdateAscensionCost()
    {
        AscensionCost = AscensionCostForAscensions(Ascensions());
    }

    public static Quad AscensionCostForAscensions(int ascensions)
    {
        Quad cost = Quad.Floor(SBUtils.UpgradeCost(1, Constants.ASCENSION_STARTING_COST, ascensions, Constants.ASCENSION_COST_RATIO));
        return Quad.Max(1, cost);
    }

    /// <summary>
    /// Adds up to amount of rocket fuel, never taking it past AscensionCost, and returns what was
    /// actually added (0 when full or when amount is not positive).
    /// </summary>
    public double AdjustRocketFuel(double amount, bool notifyPlayer = false)
    {
        if (AscensionCost <= 0)
        {
            UpdateAscensionCost();
        }

        if (!(amount > 0))
        {
            return 0;
        }

        Quad room = AscensionCost - RocketFuel;
        if (room <= 0)
        {
            return 0;
        }

        Quad added = Quad.Min(amount, room);
        RocketFuel += added;

        if (notifyPlayer)
        {
            Singleton<NotificationsController>.Instance.SpawnGenericNotification("Rocket Fuel Gained",
                "Added " + Constants.GREEN_TEXT + "+" + NumberFormatting.MegaFormat(added) + "[-] rocket fuel.",
                Constants.ICON_ROCKET_FUEL, UI_ATLAS.ONE);
        }

        return (double)added;
    }

    /// <summary>
    /// Mutagen invested: what the active mutations hold plus what activating them cost
    /// (SBUtils.MutationUnlockCost for the 1st, 2nd, ... activation). Stored and returned; after
    /// a respec it is 0.
    /// </summary>
    public Quad UpdateCachedMutagenSpent()
    {
        Quad spent = Quad.Zero;
        int active = 0;

        if (MutationUnits != null)
        {
            foreach (MutationUnitItem m in MutationUnits)
            {
                if (m == null || !IsMutation(m.UnitType) || !m.Active)
                {
                    continue;
                }

                spent += m.Count;
                active++;
            }
        }

        for (int k = 0; k < active; k++)
        {
            spent += SBUtils.MutationUnlockCost(k);
        }

        CachedTotalMutagenSpent = spent;
        return spent;
    }

    static bool IsMutation(MUTATION_UNIT_TYPE t)
    {
        return t != MUTATION_UNIT_TYPE.MUTAGEN_ACTIVE && t != MUTATION_UNIT_TYPE.MUTAGEN_INACTIVE;
    }

    /// <summary>
    /// Restarts the run: dormant mutagen becomes active mutagen, the ascension count goes up, the
    /// fuel is spent and the per-ascension stats restart. Kept: mutagen and mutations, crystals,
    /// every unit's shards and skin, gold-bug upgrades and captures, achievements, purchases,
    /// elixirs, the invasion units and challenge, screen unlocks, dialogs, preferences, lifetime
    /// stats and the buy-quantity settings. When this is the live state, the game is then reloaded
    /// with it so every screen starts the new run.
    /// </summary>
    public void Ascend()
    {
        ResetForAscension();

        DataController dc = UnityEngine.Object.FindObjectOfType<DataController>();
        if (dc != null && dc.GS == this)
        {
            dc.ResetGameWithNewGameState(this);
        }
    }

    /// <summary>
    /// The state change of Ascend without the reload.
    /// </summary>
    public void ResetForAscension()
    {
        SanityCheckGameState();

        // Dormant mutagen becomes active.
        MutationUnitItem dormant = DormantMutagen;
        MutationUnitItem mutagen = Mutagen;
        Quad activated = dormant.Count;
        if (activated > 0)
        {
            mutagen.Count += activated;
            AdjustPlayerStat(PLAYER_STAT_TYPE.MUTAGEN_ACTIVATED, activated);
        }
        dormant.Count = 0;

        mutagen.AscensionUpgrade.Count++;
        int ascensions = Math.Max(mutagen.AscensionUpgrade.Count, (int)(double)Stat(PLAYER_STAT_TYPE.ASCENSIONS) + 1);
        SetPlayerStatToValue(PLAYER_STAT_TYPE.ASCENSIONS, ascensions);

        RocketFuel = 0;
        SetPlayerStatToValue(PLAYER_STAT_TYPE.GAME_TIME_ELAPSED_THIS_ASCENSION, 0);
        SetPlayerStatToValue(PLAYER_STAT_TYPE.ENERGY_SPENT_THIS_ASCENSION, 0);
        SetPlayerStatToValue(PLAYER_STAT_TYPE.MEAT_GENERATED_THIS_ASCENSION, 0);

        // A new run of units and upgrades; each unit keeps its shards and skin, and the crystals
        // stay.
        Quad crystals = Crystal.Count;

        List<MeatUnitItem> meat = NewItems<MEAT_UNIT_TYPE, MeatUnitItem>(NewMeatUnit);
        foreach (MeatUnitItem m in meat) KeepLooks(m, MeatUnits.Find(i => i.UnitType == m.UnitType));

        List<LarvaeUnitItem> larvae = NewLarvaeUnits();
        foreach (LarvaeUnitItem l in larvae) KeepLooks(l, LarvaeUnits.Find(i => i.UnitType == l.UnitType));

        List<TerritoryUnitItem> territory = NewItems<TERRITORY_UNIT_TYPE, TerritoryUnitItem>(NewTerritoryUnit);
        foreach (TerritoryUnitItem t in territory) KeepLooks(t, TerritoryUnits.Find(i => i.UnitType == t.UnitType));

        List<EnergyUnitItem> energy = NewItems<ENERGY_UNIT_TYPE, EnergyUnitItem>(NewEnergyUnit);
        foreach (EnergyUnitItem e in energy) KeepLooks(e, EnergyUnits.Find(i => i.UnitType == e.UnitType));

        MeatUnits = meat;
        LarvaeUnits = larvae;
        TerritoryUnits = territory;
        EnergyUnits = energy;
        Crystal.Count = crystals;

        UpdateDerivedValues();
        CheckScreenUnlockStates();
    }

    static void KeepLooks(UnitItem fresh, UnitItem old)
    {
        if (old == null)
        {
            return;
        }

        // Shards resolve the unit's data, so they are only copied when there are some.
        if (old.Shards != 0)
        {
            fresh.Shards = old.Shards;
        }
        fresh.SkinSelected = old.SkinSelected;
    }

    #endregion

    #region HFL

    /// <summary>
    /// Energy per HFL shot at a level: DEFAULT_HFL_ENERGY_COST at level 1 (and 0), each level above
    /// costing HFL_UPGRADE_BENEFIT times the one below (500, 400, 320, ...).
    /// </summary>
    public Quad CostToShootHFLForLevel(int level)
    {
        // Through decimal so the float 0.8 is read as 0.8, not 0.800000011920929.
        double ratio = (double)(decimal)Constants.HFL_UPGRADE_BENEFIT;
        return (Quad)(Constants.DEFAULT_HFL_ENERGY_COST * Math.Pow(ratio, Math.Max(0, level - 1)));
    }

    /// <summary>
    /// Crystals to activate the HFL (level 0) or raise it one level: HFL_UPGRADE_STARTING_COST,
    /// times HFL_UPGRADE_COST_RATIO per level already bought.
    /// </summary>
    public static int CostToUpgradeHFLForLevel(int level)
    {
        double cost = (double)Quad.Floor(SBUtils.UpgradeCost(1, Constants.HFL_UPGRADE_STARTING_COST, level, Constants.HFL_UPGRADE_COST_RATIO));
        return cost >= int.MaxValue ? int.MaxValue : Math.Max(1, (int)cost);
    }

    /// <summary>
    /// The HFL's level is how often it was activated or upgraded.
    /// </summary>
    public void UpdateHFLLevelAndCosts()
    {
        InvasionUnitItem hfl = HFL;
        HFLLevel = hfl != null ? hfl.DefeatedOrUpgradedCount : 0;
        CostToShootHFL = CostToShootHFLForLevel(HFLLevel);
        CostToUpgradeHFL = CostToUpgradeHFLForLevel(HFLLevel);
    }

    /// <summary>
    /// While the HFL is active and not full, it takes the percentage chosen on its button (the
    /// invasion screen's middle button) of the energy production; otherwise nothing. The energy and
    /// HFL production are refreshed when their items are initialised.
    /// </summary>
    public void UpdateHFLDrain()
    {
        HFLDrain = ComputeHFLDrain();

        if (Energy != null && Energy.GS != null)
        {
            Energy.UpdateTotalProductionPerSecond();
        }

        if (HFL != null && HFL.GS != null)
        {
            HFL.UpdateTotalProductionPerSecond();
        }
    }

    float ComputeHFLDrain()
    {
        InvasionUnitItem hfl = HFL;
        if (hfl == null || hfl.DefeatedOrUpgradedCount <= 0)
        {
            return 0f;
        }

        Quad cap = hfl.CachedUnitCap > 0
            ? hfl.CachedUnitCap
            : Constants.DEFAULT_MAX_HFL_ENERGY + Stat(PLAYER_STAT_TYPE.HFL_CRYSTALS_FUSED) * Constants.ENERGY_CAP_RAISE_PER_FUSED_CRYSTAL;
        if (hfl.Count >= cap)
        {
            return 0f;
        }

        ScreenButtonBuyQtyInfo info;
        if (ScreenButtonsBuyQtyInfo == null ||
            !ScreenButtonsBuyQtyInfo.TryGetValue(BuyQtyKey(RESOURCE_TYPE.INVASION, SCREEN_BUTTON_POSITION.MID), out info) ||
            info == null)
        {
            return 1f;
        }

        double fraction = (double)info.SelectedQty / 100d;
        return (float)Math.Max(0d, Math.Min(1d, fraction));
    }

    #endregion

    #region Invasions

    /// <summary>
    /// The invasion unit of the running challenge; null when there is none.
    /// </summary>
    public InvasionUnitItem ActiveInvasionUnit
    {
        get
        {
            if (ActiveInvasionUnitType == INVASION_UNIT_TYPE.NONE || InvasionUnits == null)
            {
                return null;
            }

            if (_activeInvasionUnit == null || _activeInvasionUnit.UnitType != ActiveInvasionUnitType ||
                !ReferenceEquals(_activeInvasionUnitSource, InvasionUnits))
            {
                _activeInvasionUnit = InvasionUnits.Find(i => i != null && i.UnitType == ActiveInvasionUnitType);
                _activeInvasionUnitSource = InvasionUnits;
            }

            return _activeInvasionUnit;
        }
    }

    public void UpdateActiveInvasionUnitAndType(INVASION_UNIT_TYPE unitType)
    {
        ActiveInvasionUnitType = unitType;
        _activeInvasionUnit = null;
        _activeInvasionUnitSource = null;
    }

    #endregion

    #region Gold bugs

    /// <summary>
    /// Gold bugs that may be captured per server day: DEFAULT_MAX_GOLD_BUGS_PER_DAY plus the scarab
    /// king level.
    /// </summary>
    public int GoldBugsAllowedPerDay()
    {
        return Constants.DEFAULT_MAX_GOLD_BUGS_PER_DAY + GoldBugUpgradeLevel(GOLD_BUG_UPGRADE.SCARAB_KING);
    }

    /// <summary>
    /// Level × the upgrade's Benefit from GameData.GoldBugUpgrades (0 without data).
    /// </summary>
    public float GoldBugUpgradeBenefit(GOLD_BUG_UPGRADE upgrade)
    {
        GoldBugUpgradeData data = GameData.GoldBugUpgrades?.Find(i => i.UpgradeType == upgrade);
        return data == null ? 0f : GoldBugUpgradeLevel(upgrade) * data.Benefit;
    }

    /// <summary>
    /// Level L of an upgrade cost GOLD_BUG_UPGRADE_COST_STEP × L gold bugs, so L levels cost
    /// step × L(L+1)/2 in all.
    /// </summary>
    public int SpentGoldBugs()
    {
        int spent = 0;
        if (GoldBugUpgrades != null)
        {
            foreach (int level in GoldBugUpgrades)
            {
                spent += Constants.GOLD_BUG_UPGRADE_COST_STEP * level * (level + 1) / 2;
            }
        }
        return spent;
    }

    /// <summary>
    /// Gold bugs captured and not spent on upgrades.
    /// </summary>
    public int UnspentGoldBugs()
    {
        int captured = (int)(double)Stat(PLAYER_STAT_TYPE.GOLD_BUGS_CAPTURED);
        return Math.Max(0, captured - SpentGoldBugs());
    }

    int GoldBugUpgradeLevel(GOLD_BUG_UPGRADE upgrade)
    {
        int i = (int)upgrade;
        return GoldBugUpgrades != null && i >= 0 && i < GoldBugUpgrades.Count ? GoldBugUpgrades[i] : 0;
    }

    void PadGoldBugUpgrades()
    {
        if (GoldBugUpgrades == null)
        {
            GoldBugUpgrades = new List<int>();
        }

        int count = GoldBugUpgradeCount;
        while (GoldBugUpgrades.Count < count)
        {
            GoldBugUpgrades.Add(0);
        }
    }

    #endregion

    #region Repair

    /// <summary>
    /// Repairs a loaded (possibly older) save so the rest of the code can index it blindly: missing
    /// lists are created, missing unit items, upgrades, elixirs and achievements are added, lists
    /// are put back in index order, the stats and gold-bug levels are padded to their enums and
    /// every screen button gets a buy-quantity setting. Present data is kept.
    /// </summary>
    public void SanityCheckGameState()
    {
        MeatUnits = Repair(MeatUnits, SortedValues<MEAT_UNIT_TYPE>(), i => i.UnitType, NewMeatUnit);
        foreach (MeatUnitItem m in MeatUnits)
        {
            if (m.UnitType == MEAT_UNIT_TYPE.MEAT) continue;
            if (m.TwinsUpgrade == null) m.TwinsUpgrade = new UpgradeItem(UPGRADE_TYPE.TWINS);
            if (m.FasterUpgrade == null) m.FasterUpgrade = new UpgradeItem(UPGRADE_TYPE.FASTER);
        }

        LarvaeUnits = Repair(LarvaeUnits, new List<LARVAE_UNIT_TYPE> { LARVAE_UNIT_TYPE.LARVA, LARVAE_UNIT_TYPE.COCOON },
            i => i.UnitType, NewLarvaeUnit);
        LarvaeUnitItem larva = LarvaeUnits[(int)LARVAE_UNIT_TYPE.LARVA];
        if (larva.HatcheryUpgrade == null) larva.HatcheryUpgrade = new UpgradeItem(UPGRADE_TYPE.HATCHERY);
        if (larva.ExpansionUpgrade == null) larva.ExpansionUpgrade = new UpgradeItem(UPGRADE_TYPE.EXPANSION);
        if (larva.CocooningUpgrade == null) larva.CocooningUpgrade = new UpgradeItem(UPGRADE_TYPE.COCOONING);

        TerritoryUnits = Repair(TerritoryUnits, SortedValues<TERRITORY_UNIT_TYPE>(), i => i.UnitType, NewTerritoryUnit);
        foreach (TerritoryUnitItem t in TerritoryUnits)
        {
            if (t.UnitType == TERRITORY_UNIT_TYPE.TERRITORY) continue;
            if (t.TwinsUpgrade == null) t.TwinsUpgrade = new UpgradeItem(UPGRADE_TYPE.TWINS);
            if (t.EmpowerUpgrade == null) t.EmpowerUpgrade = new UpgradeItem(UPGRADE_TYPE.EMPOWER);
        }

        EnergyUnits = Repair(EnergyUnits, SortedValues<ENERGY_UNIT_TYPE>(), i => i.UnitType, NewEnergyUnit);
        MutationUnits = Repair(MutationUnits, SortedValues<MUTATION_UNIT_TYPE>(), i => i.UnitType, NewMutationUnit);
        InvasionUnits = Repair(InvasionUnits, InvasionTypes(), i => i.UnitType, t => new InvasionUnitItem(t));
        ElixirItems = Repair(ElixirItems, SortedValues<ELIXIR_TYPE>(), i => i.ElixirType, t => new ElixirItem(t));

        PadPlayerStats();

        MutationUnitItem mutagen = Mutagen;
        if (mutagen.AscensionUpgrade == null)
        {
            mutagen.AscensionUpgrade = new UpgradeItem(UPGRADE_TYPE.ASCENSION, (int)(double)Stat(PLAYER_STAT_TYPE.ASCENSIONS));
        }

        if (GameData.Achievements != null)
        {
            List<int> ids = GameData.Achievements.Select(a => a.AchievementID).ToList();
            AchievementItems = Repair(AchievementItems, ids, i => i.AchievementID, id => new AchievementItem(id));
        }
        else if (AchievementItems == null)
        {
            AchievementItems = new List<AchievementItem>();
        }

        if (DialogsStarted == null) DialogsStarted = new DialogSequenceList();
        if (DialogsFinished == null) DialogsFinished = new DialogSequenceList();
        if (GamePreferences == null) GamePreferences = new Dictionary<PLAYER_PREFERENCE, string>();
        PadGoldBugUpgrades();
        if (AdsWatched == null) AdsWatched = new List<DateTime>();
        if (PurchaseItems == null) PurchaseItems = new List<PurchaseItem>();
        PurchaseItems.RemoveAll(i => i == null);
        AddMissingScreenButtonsBuyQtyInfo();

        UpdateDerivedValues();
    }

    /// <summary>
    /// One item per wanted type, in the wanted order: the first saved item of each type, or a new
    /// one. The same list comes back when it is already right.
    /// </summary>
    static List<TItem> Repair<TItem, TType>(List<TItem> list, List<TType> wanted, Func<TItem, TType> typeOf, Func<TType, TItem> create)
        where TItem : class
    {
        EqualityComparer<TType> eq = EqualityComparer<TType>.Default;

        if (list != null && list.Count == wanted.Count)
        {
            bool inOrder = true;
            for (int i = 0; i < wanted.Count && inOrder; i++)
            {
                inOrder = list[i] != null && eq.Equals(typeOf(list[i]), wanted[i]);
            }
            if (inOrder)
            {
                return list;
            }
        }

        List<TItem> repaired = new List<TItem>();
        foreach (TType t in wanted)
        {
            TItem found = list?.Find(i => i != null && eq.Equals(typeOf(i), t));
            repaired.Add(found ?? create(t));
        }
        return repaired;
    }

    void AddMissingScreenButtonsBuyQtyInfo()
    {
        if (ScreenButtonsBuyQtyInfo == null)
        {
            ScreenButtonsBuyQtyInfo = new Dictionary<int, ScreenButtonBuyQtyInfo>();
        }

        foreach (RESOURCE_TYPE screen in SortedValues<RESOURCE_TYPE>())
        {
            for (int column = 0; column <= 3; column++)
            {
                int key = BuyQtyKey(screen, column);
                ScreenButtonBuyQtyInfo info;
                if (!ScreenButtonsBuyQtyInfo.TryGetValue(key, out info) || info == null)
                {
                    ScreenButtonsBuyQtyInfo[key] = NewBuyQtyInfo();
                }
            }
        }
    }

    /// <summary>
    /// Recomputes what follows from the saved state and needs no initialised items.
    /// </summary>
    void UpdateDerivedValues()
    {
        UpdateAscensionCost();
        UpdateCachedMutagenSpent();
        UpdateHFLLevelAndCosts();
        HFLDrain = ComputeHFLDrain();
        _activeInvasionUnit = null;
        _activeInvasionUnitSource = null;
    }

    [OnDeserialized]
    void OnDeserialized(StreamingContext context)
    {
        SanityCheckGameState();
    }

    #endregion
}

/// <summary>
/// GameState.PlayerStats: the stat values, indexable by int or by PLAYER_STAT_TYPE.
/// </summary>
public class PlayerStatList : List<Quad>
{
    public PlayerStatList()
    {
    }

    public Quad this[PLAYER_STAT_TYPE statType]
    {
        get => this[(int)statType];
        set => this[(int)statType] = value;
    }
}

/// <summary>
/// GameState.DialogsStarted/DialogsFinished: dialog ids as ints; Contains also takes the enum.
/// </summary>
public class DialogSequenceList : List<int>
{
    public DialogSequenceList()
    {
    }

    public bool Contains(DIALOG_SEQUENCE sequence)
    {
        return Contains((int)sequence);
    }
}
