/*
 * Tracks one territory unit during play: its owned count, its twins and empower upgrades, shards,
 * skin, and the production multipliers derived from them, all saved and restored through
 * ISerializable under one-letter keys. After construction or loading, InitState binds the shared
 * GameState and computes the multipliers before the base class derives production, because the
 * production formula reads them. Each tick, ProcessGameTime grows Count from
 * TotalProductionPerSecond, and the affordability methods compare geometric empower costs and
 * twins costs against the player's meat and larvae. The TERRITORY entry differs: it has no
 * upgrades and no mutation bonus, and it builds its production from the other territory units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using Quadruple;
using UnityEngine;

[Serializable]
public class TerritoryUnitItem : UnitItem, ISerializable
{
    #region Constants

    /// <summary>
    /// Each empower level costs this factor times the previous one; 450^11 is roughly 1.5e29,
    /// computed in double and then held as a Quad.
    /// </summary>
    private static Quad EmpowerCostRatio = Math.Pow(450, 11);

    #endregion

    #region Instance Variables

    public TERRITORY_UNIT_TYPE UnitType;
    public UpgradeItem TwinsUpgrade, EmpowerUpgrade;
    /// <summary>
    /// Cache for InitialEmpowerCost; Quad.Zero marks it as not yet computed.
    /// </summary>
    Quad _initialEmpowerCost = Quad.Zero;
    /// <summary>
    /// Multipliers start at 1, so a fresh item is unscaled until InitState runs the Update methods.
    /// </summary>
    public Quad TwinsMultiplier = 1, EmpowerMultiplier = 1, MutationMultiplier = 1;

    #endregion

    #region Constructors

    /// <summary>
    /// Upgrade items may be null, as for the TERRITORY unit; other units need both, because
    /// UpdateUpgradeAvailableState and the affordability checks dereference them.
    /// </summary>
    public TerritoryUnitItem(TERRITORY_UNIT_TYPE unitType, UpgradeItem twinsUpgradeItem = null,
        UpgradeItem empowerUpgradeItem = null, int count = 0)
    {
        UnitType = unitType;
        TwinsUpgrade = twinsUpgradeItem;
        EmpowerUpgrade = empowerUpgradeItem;
        // The Count setter clamps negative values to zero.
        Count = count;
    }

    private TerritoryUnitItem(SerializationInfo info, StreamingContext context)
    {
        // Count is stored as text so the Quad round-trips through Quad.Parse, matching the
        // ToString in GetObjectData.
        Count = Quad.Parse((string) info.GetValue("C", typeof(string)));
        UnitType = (TERRITORY_UNIT_TYPE) info.GetValue("U", typeof(TERRITORY_UNIT_TYPE));
        TwinsUpgrade = (UpgradeItem) info.GetValue("T", typeof(UpgradeItem));
        EmpowerUpgrade = (UpgradeItem) info.GetValue("E", typeof(UpgradeItem));
        try
        {
            // UnitType must already be set here, because the Shards setter looks up UnitData by
            // type to pick the shard base. Saves without "S" or "K" skip these reads and keep zero
            // shards and the default skin.
            Shards = (int) info.GetValue("S", typeof(int));
        }
        catch
        {
        }
        
        try
        {
            SkinSelected = (SKIN_TYPE) info.GetValue("K", typeof(SKIN_TYPE));
        }
        catch
        {
        }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Built once, on first read, from the non-null upgrades with twins first; reassigning
    /// TwinsUpgrade or EmpowerUpgrade later does not change the cached list.
    /// </summary>
    public override List<UpgradeItem> Upgrades
    {
        get
        {
            if (_upgrades == null)
            {
                _upgrades = new List<UpgradeItem>();

                if (TwinsUpgrade != null)
                    _upgrades.Add(TwinsUpgrade);

                if (EmpowerUpgrade != null)
                    _upgrades.Add(EmpowerUpgrade);
            }

            return _upgrades;
        }
    }

    public override bool Unlocked
    {
        get
        {
            // The reveal-all switch returns early, so it neither notifies nor updates _unlocked.
            if (GlobalUIController.Instance.RevealAllUnits)
            {
                return true;
            }

            // A unit is revealed if it is the TERRITORY unit, or once the territory screen is open
            // and the MEAT_GAINED stat reaches its MeatQtyToReveal; with 1000 it unlocks at 1000,
            // not 999.
            bool unlockedResult = UnitType == TERRITORY_UNIT_TYPE.TERRITORY ||
                                  (GS.TerritoryScreenUnlocked &&
                                   GS.PlayerStats[(int) PLAYER_STAT_TYPE.MEAT_GAINED] >=
                                   ((TerritoryUnitData) UnitData).MeatQtyToReveal);

            // The notification fires only when the result changes from false to true between
            // reads; because InitState sets _unlocked to true, a unit already eligible at load is
            // not announced.
            if (unlockedResult && !_unlocked)
            {
                Debug.Log(">>> " + UnitData.Name + " unlocked");
                NotificationsController.Instance.AddNewUnitNotification(UnitData, RESOURCE_TYPE.TERRITORY);

                if (GlobalUIController.Instance.CurrentScreenController.ScreenResourceType == RESOURCE_TYPE.TERRITORY)
                {
                    // _unlocked is set before ResetScreenItems, so any Unlocked read during the
                    // rebuild sees the unit as already unlocked and does not notify again.
                    _unlocked = true;
                    GlobalUIController.Instance.CurrentScreenController.ResetScreenItems();
                }
            }

            _unlocked = unlockedResult;
            return _unlocked;
        }
    }

    public override ElixirItem ElixirItem
    {
        get
        {
            // A null result from Find is not cached, so the search repeats on each read until a
            // rage elixir exists.
            if (_elixirItem == null)
            {
                // Every territory unit has the rage elixir, which multiplies territory production.
                _elixirItem = GS.ElixirItems.Find(i => i.ElixirType == ELIXIR_TYPE.RAGE);
            }

            return _elixirItem;
        }
    }

    public override UnitData UnitData
    {
        get
        {
            // Looked up by UnitType and cached; if no definition matches, the search runs again on
            // every read.
            _unitData = _unitData ??
                        GameData.TerritoryUnits.Find(i => i.UnitType == UnitType);
            return _unitData;
        }
    }

    public override PLAYER_STAT_TYPE PlayerStatType
    {
        get
        {
            // NONE also serves as the not-yet-computed marker, so types the switch does not map
            // are recomputed on every read.
            if (_playerStatType != PLAYER_STAT_TYPE.NONE)
                return _playerStatType;

            switch (UnitType)
            {
                case TERRITORY_UNIT_TYPE.TERRITORY:
                    _playerStatType = PLAYER_STAT_TYPE.TERRITORY_CONQUERED;
                    break;

                case TERRITORY_UNIT_TYPE.SWARMLING:
                    _playerStatType = PLAYER_STAT_TYPE.SWARMLINGS_HATCHED;
                    break;

                case TERRITORY_UNIT_TYPE.STINGER:
                    _playerStatType = PLAYER_STAT_TYPE.STINGERS_HATCHED;
                    break;

                case TERRITORY_UNIT_TYPE.ARACHNOMORPH:
                    _playerStatType = PLAYER_STAT_TYPE.ARACHNOMORPHS_HATCHED;
                    break;

                case TERRITORY_UNIT_TYPE.CULICIMORPH:
                    _playerStatType = PLAYER_STAT_TYPE.CULICIMORPHS_HATCHED;
                    break;

                case TERRITORY_UNIT_TYPE.LOCUST:
                    _playerStatType = PLAYER_STAT_TYPE.LOCUSTS_HATCHED;
                    break;

                case TERRITORY_UNIT_TYPE.ROACH:
                    _playerStatType = PLAYER_STAT_TYPE.ROACHS_HATCHED;
                    break;

                case TERRITORY_UNIT_TYPE.GIANT_ARACNOMORPH:
                    _playerStatType = PLAYER_STAT_TYPE.GIANT_ARACHNOMORPHS_HATCHED;
                    break;

                case TERRITORY_UNIT_TYPE.CHILOPODOMORPH:
                    _playerStatType = PLAYER_STAT_TYPE.CHILOPODOMORPHS_HATCHED;
                    break;

                case TERRITORY_UNIT_TYPE.WASP:
                    _playerStatType = PLAYER_STAT_TYPE.WASPS_HATCHED;
                    break;

                case TERRITORY_UNIT_TYPE.DEVOURER:
                    _playerStatType = PLAYER_STAT_TYPE.DEVOURERS_HATCHED;
                    break;

                case TERRITORY_UNIT_TYPE.GOON:
                    _playerStatType = PLAYER_STAT_TYPE.GOONS_HATCHED;
                    break;
                default:
                    _playerStatType = PLAYER_STAT_TYPE.NONE;
                    break;
            }

            return _playerStatType;
        }
    }

    public Quad InitialEmpowerCost
    {
        get
        {
            // Computed on first use as the price of the first empower level; MeatCost 10 gives
            // about 1.5e30. A zero MeatCost leaves the cache at zero, so it is recomputed on each
            // read.
            if (_initialEmpowerCost == Quad.Zero)
            {
                _initialEmpowerCost = ((TerritoryUnitData) UnitData).MeatCost * EmpowerCostRatio;
            }

            return _initialEmpowerCost;
        }
    }

    #endregion

    #region Public Methods

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        // Keys must match those read by the deserialization constructor; Count is written as a
        // string and Shards as a plain int.
        info.AddValue("C", Count.ToString());
        info.AddValue("U", UnitType);
        info.AddValue("T", TwinsUpgrade);
        info.AddValue("E", EmpowerUpgrade);
        info.AddValue("S", (int) Shards);
        info.AddValue("K", SkinSelected);
    }

    public override void InitState()
    {
        GS = DataController.Instance.GS;
        // The three multipliers must be current before base.InitState, which runs
        // UpdateUnitCalculations and multiplies them into production.
        UpdateEmpowerMultiplier();
        UpdateTwinsMultiplier();
        UpdateMutationMultiplier();
        base.InitState();
    }

    public string EmpoweredName()
    {
        // The numeral is one more than the empower count, so Count 2 reads "Name III"; an
        // unempowered unit shows the bare name.
        string roman = EmpowerUpgrade != null && EmpowerUpgrade.Count > 0
            ? " " + SBUtils.RomanNumeralsForInt(EmpowerUpgrade.Count + 1)
            : string.Empty;

        return UnitData.Name + roman;
    }

    public override void ProcessGameTime(float deltaTime)
    {
        // deltaTime is scaled by the total rate: 0.5 s at 40 per second adds 20 units and the same
        // amount to the player stat, with no notification.
        AdjustCountAndPlayerStat(deltaTime * TotalProductionPerSecond, false);
    }

    public void UpdateTwinsMultiplier()
    {
        // Each twins level doubles production; 3 levels give 2^3 = 8.
        TwinsMultiplier = TwinsUpgrade == null ? 1 : Quad.Pow(2, TwinsUpgrade.Count);
    }

    public void UpdateEmpowerMultiplier()
    {
        // Each empower level multiplies production by 45^11, while the cost rises by 450^11 per
        // level; at Count 0 the power is 1.
        EmpowerMultiplier = EmpowerUpgrade == null
            ? 1
            : Quad.Max(1, Quad.Pow(Math.Pow(45, 11), EmpowerUpgrade.Count));
    }

    public void UpdateMutationMultiplier()
    {
        // The TERRITORY unit ignores mutation; every other unit takes the Benefit of GameState's
        // MUTATION_TERRITORY unit, so that unit must be present in GS.MutationUnits.
        MutationMultiplier = UnitType == TERRITORY_UNIT_TYPE.TERRITORY ? 1 :
            GS.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTATION_TERRITORY).Benefit();
    }

    /// <summary>
    /// Level k costs InitialEmpowerCost × r^(k-1), so the first n levels sum to a(1 - r^n)/(1 - r).
    /// Subtracting the sum already paid for currentEmpowerLevel leaves the price of the next
    /// additionalUpgradeLevels. With current 1 and additional 1: a(1 + r) - a = a·r.
    /// </summary>
    public Quad EmpowerUpgradeCost(int currentEmpowerLevel, int additionalUpgradeLevels)
    {
        Quad costForUpgradeLevels = InitialEmpowerCost *
                                    (1 - Quad.Pow(EmpowerCostRatio, currentEmpowerLevel + additionalUpgradeLevels)) /
                                    (1 - EmpowerCostRatio);
        // At level zero the series would also give zero, since 1 - r^0 is 0; this branch just
        // skips the power.
        Quad costForCurrentUpgradeLevels = currentEmpowerLevel == 0
            ? 0
            : InitialEmpowerCost * (1 - Quad.Pow(EmpowerCostRatio, currentEmpowerLevel)) / (1 - EmpowerCostRatio);

        return costForUpgradeLevels - costForCurrentUpgradeLevels;
    }

    /// <summary>
    /// Counts up while the cumulative price of count + 1 levels fits the current meat, stopping at
    /// the first unaffordable level or at Constants.MAX_POSSIBLE_UPGRADES. Each level costs more
    /// than the one before, so the first failure ends the search. Each step recomputes the whole
    /// series.
    /// </summary>
    public int MaxPossibleEmpowerUpgrades()
    {
        var count = 0;

        while (count < Constants.MAX_POSSIBLE_UPGRADES)
        {
            if (CanAffordEmpowerUpgradeLevels(count + 1))
            {
                count++;
            }
            else
            {
                break;
            }
        }

        return count;
    }

    bool CanAffordEmpowerUpgradeLevels(int upgradeLevels)
    {
        // Checks only the meat on hand, and needs EmpowerUpgrade to be non-null.
        Quad upgradedCost = EmpowerUpgradeCost(EmpowerUpgrade.Count, upgradeLevels);

        return upgradedCost <= GS.Meat.Count;
    }

    /// <summary>
    /// Same upward scan as MaxPossibleEmpowerUpgrades, but limited by both meat and larvae.
    /// </summary>
    public int MaxPossibleTwinUpgrades()
    {
        var count = 0;

        while (count < Constants.MAX_POSSIBLE_UPGRADES)
        {
            if (CanAffordTwinUpgradeLevels(count + 1))
            {
                count++;
            }
            else
            {
                break;
            }
        }

        return count;
    }

    bool CanAffordTwinUpgradeLevels(int upgradeLevels)
    {
        // Twins levels cost meat and larvae together, and both must fit for the levels to count as
        // affordable.
        Quad upgradedMeatCost = SBUtils.UpgradeCost(upgradeLevels, 100, TwinsUpgrade.Count, 500);
        Quad upgradedLarvaeCost = SBUtils.UpgradeCost(upgradeLevels, 1, TwinsUpgrade.Count, 50);

        return upgradedMeatCost <= GS.Meat.Count && upgradedLarvaeCost <= GS.Larvae.Count;
    }

    public override void UpdateUpgradeAvailableState()
    {
        // The base call clears both flags, so the TERRITORY unit, which returns here, always
        // reports no upgrade available.
        base.UpdateUpgradeAvailableState();

        if (UnitType == TERRITORY_UNIT_TYPE.TERRITORY)
            return;

        EmpowerUpgrade.UpgradeAvailable = CanAffordEmpowerUpgradeLevels(1);
        TwinsUpgrade.UpgradeAvailable = CanAffordTwinUpgradeLevels(1);

        // An upgrade counts as available if either one can buy a level, but the indicator shows
        // only for upgrades whose treatment is SHOWN.
        UpgradeAvailable = EmpowerUpgrade.UpgradeAvailable || TwinsUpgrade.UpgradeAvailable;
        ShowUpgradeAvailable = (TwinsUpgrade.UpgradeAvailable &&
                                TwinsUpgrade.UpgradeAvailabilityTreatment == UPGRADE_AVAILABILITY_TREATMENT.SHOWN) ||
                               (EmpowerUpgrade.UpgradeAvailable &&
                                EmpowerUpgrade.UpgradeAvailabilityTreatment ==
                                UPGRADE_AVAILABILITY_TREATMENT.SHOWN);
    }

    /// <summary>
    /// Base production times empower only, leaving out shards, mutation, the purchase, invasions,
    /// and elixirs.
    /// </summary>
    public Quad EmpoweredProductionPerSecond()
    {
        return ((TerritoryUnitData) UnitData).ProductionPerSecond * EmpowerMultiplier;
    }

    public override void UpdateSingleProductionPerSecond()
    {
        // Product of every production factor. With base 2, empower 1, no shards, mutation 1.5, the
        // purchase owned, and one defeated territory invasion unit: 2 × 1 × 1 × 1.5 × 2 × 2 = 12
        // per second.
        SingleProductionPerSecond = ((TerritoryUnitData) UnitData).ProductionPerSecond *
                                    EmpowerMultiplier *
                                    ShardBenefit *
                                    MutationMultiplier *
                                    (GS.PurchaseItemOwned("com.britelix.swarmsimulator.packnoads") ? 2 : 1) *
                                    Math.Pow(2, GS.InvasionUnits.Count(i =>
                                        i.DefeatedOrUpgradedCount > 0 &&
                                        ((InvasionUnitData) i.UnitData).ResourceType == RESOURCE_TYPE.TERRITORY));
        
        // An elixir with Duration above zero multiplies the rate by its ElixirBenefit; an expired
        // one leaves the rate as it is.
        if (ElixirItem != null && ElixirItem.Duration > 0)
        {
            SingleProductionPerSecond *= ElixirItem.ElixirData.ElixirBenefit;
        }
    }

    public override void UpdateTotalProductionPerSecond()
    {
        if (UnitType == TERRITORY_UNIT_TYPE.TERRITORY)
        {
            // The TERRITORY entry starts from zero and skips itself, so its own total is not
            // folded in.
            TotalProductionPerSecond = 0;

            foreach (TerritoryUnitItem territoryUnitItem in GS.TerritoryUnits)
            {
                if (territoryUnitItem == this)
                    continue;

                TotalProductionPerSecond.Add(territoryUnitItem.TotalProductionPerSecond);
            }
        }
        else
        {
            // Other units produce Count × SingleProductionPerSecond, so the single rate must be
            // updated first, as UpdateUnitCalculations does.
            TotalProductionPerSecond = Count * SingleProductionPerSecond;
        }
    }

    public override INVASION_UNIT_TYPE InvasionUnitType()
    {
        // Maps each territory unit to its same-named invasion unit for BossSkinUnlocked; TERRITORY
        // maps to NONE, and an unmapped type throws.
        switch (UnitType)
        {
            case TERRITORY_UNIT_TYPE.TERRITORY:
                return INVASION_UNIT_TYPE.NONE;
            
            case TERRITORY_UNIT_TYPE.SWARMLING:
                return INVASION_UNIT_TYPE.SWARMLING;
            
            case TERRITORY_UNIT_TYPE.STINGER:
                return INVASION_UNIT_TYPE.STINGER;
            
            case TERRITORY_UNIT_TYPE.ARACHNOMORPH:
                return INVASION_UNIT_TYPE.ARACHNOMORPH;
            
            case TERRITORY_UNIT_TYPE.CULICIMORPH:
                return INVASION_UNIT_TYPE.CULICIMORPH;
            
            case TERRITORY_UNIT_TYPE.LOCUST:
                return INVASION_UNIT_TYPE.LOCUST;
            
            case TERRITORY_UNIT_TYPE.ROACH:
                return INVASION_UNIT_TYPE.ROACH;
            
            case TERRITORY_UNIT_TYPE.GIANT_ARACNOMORPH:
                return INVASION_UNIT_TYPE.GIANT_ARACNOMORPH;
            
            case TERRITORY_UNIT_TYPE.CHILOPODOMORPH:
                return INVASION_UNIT_TYPE.CHILOPODOMORPH;
            
            case TERRITORY_UNIT_TYPE.WASP:
                return INVASION_UNIT_TYPE.WASP;
            
            case TERRITORY_UNIT_TYPE.DEVOURER:
                return INVASION_UNIT_TYPE.DEVOURER;
            
            case TERRITORY_UNIT_TYPE.GOON:
                return INVASION_UNIT_TYPE.GOON;
        }

        throw new ArgumentOutOfRangeException();
    }

    #endregion
}
