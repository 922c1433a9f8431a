/*
 * Models one tier of the meat production chain. Each unit type is produced by the type one step
 * above it in GS.MeatUnits and pays for twins upgrades with that parent's count. InitState must
 * run first: it binds GS, sets the twins cost ratio and computes the faster, twins and mutation
 * multipliers. On each tick, ProcessGameTime adds this unit's total production to its count and
 * then has its child recompute its total, because the child's rate depends on this count. Unlock
 * state, upgrade availability and save data are all derived from the same chain and its upgrade
 * counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quadruple;
using UnityEngine;

[Serializable]
public class MeatUnitItem : UnitItem, System.Runtime.Serialization.ISerializable
{
    public MEAT_UNIT_TYPE UnitType;
    public UpgradeItem TwinsUpgrade;
    public UpgradeItem FasterUpgrade;
    /// <summary>
    /// Twins cost ratio taken from RatioForSelectedUnit in InitState and passed to the cost formula
    /// in CanAffordTwinUpgradeLevels.
    /// </summary>
    public int TwinsCostRatio;
    /// <summary>
    /// Cached neighbours in GS.MeatUnits. The list must be ordered by MEAT_UNIT_TYPE value, because
    /// Parent reads index UnitType + 1 and Child reads index UnitType - 1.
    /// </summary>
    private MeatUnitItem _parent;
    private MeatUnitItem _child;
    /// <summary>
    /// Each multiplier is 2 raised to its upgrade's count, and MutationMultiplier differs from 1
    /// only for DRONE. All three change only when their Update methods are called.
    /// </summary>
    public Quad TwinsMultiplier = 1;
    public Quad FasterMultiplier = 1;
    public Quad MutationMultiplier = 1;

    /// <summary>
    /// Built once on first read, with twins before faster and null upgrades skipped. Later changes
    /// to either field do not reach the cached list.
    /// </summary>
    public override List<UpgradeItem> Upgrades
    {
        get
        {
            if (_upgrades == null)
            {
                _upgrades = new List<UpgradeItem>();
                if (TwinsUpgrade != null) _upgrades.Add(TwinsUpgrade);
                if (FasterUpgrade != null) _upgrades.Add(FasterUpgrade);
            }

            return _upgrades;
        }
    }


    public override bool Unlocked
    {
        get
        {
            // Reveal-all mode returns before _unlocked is touched, so no unlock notification fires
            // while it is on.
            if (GlobalUIController.Instance.RevealAllUnits) return true;
            bool ret;
            switch (UnitType)
            {
                case MEAT_UNIT_TYPE.MEAT:
                    ret = true;
                    break;
                case MEAT_UNIT_TYPE.DRONE:
                    ret = true;
                    break;
                case MEAT_UNIT_TYPE.QUEEN:
                    // A queen unlocks with the hatchery upgrade, or after ascension once at least
                    // one drone, its child, exists.
                    ret = GS.Larvae.HatcheryUpgrade.Count > 0 || (GS.Mutagen.AscensionUpgrade.Count > 0 && Child.Count > 0);
                    break;
                case MEAT_UNIT_TYPE.NEST:
                    // A nest unlocks once the drone's twins upgrade has been bought, or after
                    // ascension once a queen exists.
                    ret = GS.MeatUnits[(int)MEAT_UNIT_TYPE.DRONE].TwinsUpgrade.Count > 0 || (GS.Mutagen.AscensionUpgrade.Count > 0 && Child.Count > 0);
                    break;
                default:
                    // Higher tiers unlock when they or their child are owned, or when the
                    // grandchild has a twins upgrade. For GREATER_QUEEN that grandchild is QUEEN,
                    // since NEST is its child.
                    ret = Count > 0 || Child.Count > 0 || (Child.Child.TwinsUpgrade != null && Child.Child.TwinsUpgrade.Count > 0);
                    break;
            }

            // Runs only on the change from locked to unlocked, so the log and notification fire
            // once per change rather than on every read.
            if (ret && !_unlocked)
            {
                Debug.Log(">>> " + UnitData.Name + " unlocked");
                NotificationsController.Instance.AddNewUnitNotification(UnitData, RESOURCE_TYPE.MEAT);
                if (GlobalUIController.Instance.CurrentScreenController.ScreenResourceType == RESOURCE_TYPE.MEAT)
                {
                    // Set before the reset so that, if ResetScreenItems reads Unlocked again, it
                    // finds the flag already set and skips the notification.
                    _unlocked = true;
                    GlobalUIController.Instance.CurrentScreenController.ResetScreenItems();
                }
            }

            // Stored even when false, so a unit that becomes locked again notifies again on its
            // next unlock.
            _unlocked = ret;
            return _unlocked;
        }
    }

    public override ElixirItem ElixirItem
    {
        get
        {
            if (_elixirItem != null) return _elixirItem;
            // Only MEAT has an elixir, FEAST. For other types the field stays null, so every read
            // repeats the switch and returns null.
            switch (UnitType)
            {
                case MEAT_UNIT_TYPE.MEAT:
                    _elixirItem = GS.ElixirItems.Find(i => i.ElixirType == ELIXIR_TYPE.FEAST);
                    break;
            }

            return _elixirItem;
        }
    }

    /// <summary>
    /// Looked up once by type in the static game data and then cached in _unitData.
    /// </summary>
    public override UnitData UnitData => _unitData = _unitData ?? GameData.MeatUnits.Find(i => i.UnitType == UnitType);

    public MeatUnitItem Parent
    {
        get
        {
            if (UnitType == MEAT_UNIT_TYPE.ENDLESS) return null;
            // ENDLESS is the top tier and has no parent. Any other type reads the next index; for
            // example, DRONE's parent is QUEEN.
            if (_parent == null) _parent = DataController.Instance.GS.MeatUnits[(int)UnitType + 1];
            return _parent;
        }
    }

    public MeatUnitItem Child
    {
        get
        {
            if (UnitType == MEAT_UNIT_TYPE.MEAT) return null;
            // MEAT is the bottom tier and has no child.
            return _child ?? (_child = DataController.Instance.GS.MeatUnits[(int)UnitType - 1]);
        }
    }

    public override PLAYER_STAT_TYPE PlayerStatType
    {
        get
        {
            // NONE also means "not yet resolved", so a type with no mapping repeats the switch on
            // every read.
            if (_playerStatType != PLAYER_STAT_TYPE.NONE) return _playerStatType;
            switch (UnitType)
            {
                case MEAT_UNIT_TYPE.MEAT:
                    _playerStatType = PLAYER_STAT_TYPE.MEAT_GENERATED;
                    break;
                case MEAT_UNIT_TYPE.DRONE:
                    _playerStatType = PLAYER_STAT_TYPE.DRONES_HATCHED;
                    break;
                case MEAT_UNIT_TYPE.QUEEN:
                    _playerStatType = PLAYER_STAT_TYPE.QUEENS_HATCHED;
                    break;
                case MEAT_UNIT_TYPE.NEST:
                    _playerStatType = PLAYER_STAT_TYPE.NESTS_BUILT;
                    break;
                case MEAT_UNIT_TYPE.GREATER_QUEEN:
                    _playerStatType = PLAYER_STAT_TYPE.GREATER_QUEENS_HATCHED;
                    break;
                case MEAT_UNIT_TYPE.HIVE:
                    _playerStatType = PLAYER_STAT_TYPE.HIVES_BUILT;
                    break;
                case MEAT_UNIT_TYPE.HIVE_QUEEN:
                    _playerStatType = PLAYER_STAT_TYPE.HIVE_QUEENS_HATCHED;
                    break;
                case MEAT_UNIT_TYPE.HIVE_EMPRESS:
                    _playerStatType = PLAYER_STAT_TYPE.HIVE_EMPRESSS_HATCHED;
                    break;
                case MEAT_UNIT_TYPE.NEUROPROPHET:
                    _playerStatType = PLAYER_STAT_TYPE.NEUROPROPHETS_HATCHED;
                    break;
                case MEAT_UNIT_TYPE.HIVE_NEURON:
                    _playerStatType = PLAYER_STAT_TYPE.HIVE_NEURONS_HATCHED;
                    break;
                case MEAT_UNIT_TYPE.NEURAL_CLUSTER:
                    _playerStatType = PLAYER_STAT_TYPE.NEURAL_CLUSTERS_HATCHED;
                    break;
                case MEAT_UNIT_TYPE.HIVE_NETWORK:
                    _playerStatType = PLAYER_STAT_TYPE.HIVE_NETWORKS_HATCHED;
                    break;
                case MEAT_UNIT_TYPE.LESSER_HIVE_MIND:
                    _playerStatType = PLAYER_STAT_TYPE.LESSER_HIVE_MINDS_HATCHED;
                    break;
                case MEAT_UNIT_TYPE.HIVE_MIND:
                    _playerStatType = PLAYER_STAT_TYPE.HIVE_MINDS_HATCHED;
                    break;
                case MEAT_UNIT_TYPE.ARCH_MIND:
                    _playerStatType = PLAYER_STAT_TYPE.ARCH_MINDS_HATCHED;
                    break;
                case MEAT_UNIT_TYPE.OVERMIND:
                    _playerStatType = PLAYER_STAT_TYPE.OVERMINDS_HATCHED;
                    break;
                case MEAT_UNIT_TYPE.ASCENDED:
                    _playerStatType = PLAYER_STAT_TYPE.ASCENDED_HATCHED;
                    break;
                case MEAT_UNIT_TYPE.COSMIC_NETWORK:
                    _playerStatType = PLAYER_STAT_TYPE.COSMIC_NETWORKS_HATCHED;
                    break;
                case MEAT_UNIT_TYPE.GALACTIC_CLUSTER:
                    _playerStatType = PLAYER_STAT_TYPE.GALACTIC_CLUSTERS_HATCHED;
                    break;
                case MEAT_UNIT_TYPE.UNIVERSAL_CORTEX:
                    _playerStatType = PLAYER_STAT_TYPE.UNIVERSAL_CORTEX_HATCHED;
                    break;
                case MEAT_UNIT_TYPE.ENDLESS:
                    _playerStatType = PLAYER_STAT_TYPE.ENDLESS_HATCHED;
                    break;
                default:
                    _playerStatType = PLAYER_STAT_TYPE.NONE;
                    break;
            }

            return _playerStatType;
        }
    }

    public override void AdjustCountAndPlayerStat(Quad delta, bool notifyPlayer = false)
    {
        // Only positive meat deltas are added to the per-ascension total, so spending meat does
        // not lower it.
        if (UnitType == MEAT_UNIT_TYPE.MEAT && delta > 0) GS.AdjustPlayerStat(PLAYER_STAT_TYPE.MEAT_GENERATED_THIS_ASCENSION, delta);
        base.AdjustCountAndPlayerStat(delta, notifyPlayer);
    }

    /// <summary>
    /// Twins cost ratio is 10 for every type not listed. It rises by 2 per tier, from 12 at
    /// OVERMIND to 22 at ENDLESS.
    /// </summary>
    private int RatioForSelectedUnit()
    {
        return UnitType switch
        {
            MEAT_UNIT_TYPE.OVERMIND => 12,
            MEAT_UNIT_TYPE.ASCENDED => 14,
            MEAT_UNIT_TYPE.COSMIC_NETWORK => 16,
            MEAT_UNIT_TYPE.GALACTIC_CLUSTER => 18,
            MEAT_UNIT_TYPE.UNIVERSAL_CORTEX => 20,
            MEAT_UNIT_TYPE.ENDLESS => 22,
            _ => 10
        };
    }

    public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
        // Count is saved as text so the full Quad value comes back through Quad.Parse without
        // narrowing.
        info.AddValue("C", Count.ToString());
        info.AddValue("U", UnitType);
        info.AddValue("T", TwinsUpgrade);
        info.AddValue("F", FasterUpgrade);

        info.AddValue("S", (int)Shards);
        info.AddValue("K", SkinSelected);
    }

    private MeatUnitItem(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
        Count = Quad.Parse((string)info.GetValue("C", typeof(string)));
        UnitType = (MEAT_UNIT_TYPE)info.GetValue("U", typeof(MEAT_UNIT_TYPE));
        TwinsUpgrade = (UpgradeItem)info.GetValue("T", typeof(UpgradeItem));
        FasterUpgrade = (UpgradeItem)info.GetValue("F", typeof(UpgradeItem));

        // GetValue throws when an entry is absent or cannot be converted. The empty catch blocks
        // then leave Shards and SkinSelected at their defaults.
        try
        {
            Shards = (int)info.GetValue("S", typeof(int));
        }
        catch
        {
        }

        try
        {
            SkinSelected = (SKIN_TYPE)info.GetValue("K", typeof(SKIN_TYPE));
        }
        catch
        {
        }
    }


    /// <summary>
    /// Neither this constructor nor the serialization constructor sets GS or the multipliers, so
    /// InitState must run before the item is used.
    /// </summary>
    public MeatUnitItem(MEAT_UNIT_TYPE unitType, UpgradeItem twinsUpgradeItem = null, UpgradeItem fasterUpgradeItem = null, int count = 0)
    {
        UnitType = unitType;
        TwinsUpgrade = twinsUpgradeItem;
        FasterUpgrade = fasterUpgradeItem;
        Count = count;
    }


    public override void InitState()
    {
        // GS is bound first because UpdateMutationMultiplier and the base initialisation read
        // through it.
        GS = DataController.Instance.GS;
        TwinsCostRatio = RatioForSelectedUnit();
        UpdateFasterMultiplier();
        UpdateTwinsMultiplier();
        UpdateMutationMultiplier();
        base.InitState();
    }

    public override void ProcessGameTime(float deltaTime)
    {
        // Example: a deltaTime of 0.5 with a total of 10 per second adds 5 to Count and to the
        // player stat.
        AdjustCountAndPlayerStat((double)deltaTime * TotalProductionPerSecond);
        // The child's total is this unit's count times the child's single rate, so it is refreshed
        // right after this count changes.
        Child?.UpdateTotalProductionPerSecond();
    }


    public override void UpdateUpgradeAvailableState()
    {
        base.UpdateUpgradeAvailableState();

        // MEAT has no upgrades of its own, so only the base state applies.
        if (UnitType == MEAT_UNIT_TYPE.MEAT) return;

        FasterUpgrade.UpgradeAvailable = CanAffordFasterUpgradeLevels(1);

        // ENDLESS has no parent to pay for twins, so only the faster upgrade is considered.
        if (UnitType != MEAT_UNIT_TYPE.ENDLESS)
        {
            TwinsUpgrade.UpgradeAvailable = CanAffordTwinUpgradeLevels(1);
            UpgradeAvailable = FasterUpgrade.UpgradeAvailable || TwinsUpgrade.UpgradeAvailable;
            // The badge shows when an affordable upgrade has the default treatment or AT_2X. Other
            // treatments still set UpgradeAvailable but keep the badge hidden.
            ShowUpgradeAvailable = (TwinsUpgrade.UpgradeAvailable && (TwinsUpgrade.UpgradeAvailabilityTreatment == default(UPGRADE_AVAILABILITY_TREATMENT) || TwinsUpgrade.UpgradeAvailabilityTreatment == UPGRADE_AVAILABILITY_TREATMENT.AT_2X)) || (FasterUpgrade.UpgradeAvailable && (FasterUpgrade.UpgradeAvailabilityTreatment == default(UPGRADE_AVAILABILITY_TREATMENT) || FasterUpgrade.UpgradeAvailabilityTreatment == UPGRADE_AVAILABILITY_TREATMENT.AT_2X));
        }
        else
        {
            UpgradeAvailable = FasterUpgrade.UpgradeAvailable;
            ShowUpgradeAvailable = FasterUpgrade.UpgradeAvailable && (FasterUpgrade.UpgradeAvailabilityTreatment == default(UPGRADE_AVAILABILITY_TREATMENT) || FasterUpgrade.UpgradeAvailabilityTreatment == UPGRADE_AVAILABILITY_TREATMENT.AT_2X);
        }
    }

    public int MaxPossibleFasterUpgrades()
    {
        // Linear search that tries 1, 2, 3 and more levels until one is unaffordable or the cap is
        // reached. The cost can therefore be computed up to cap + 1 times.
        var ret = 0;
        var max = Constants.MAX_POSSIBLE_UPGRADES;
        while (ret < max && CanAffordFasterUpgradeLevels(ret + 1)) ret++;
        return ret;
    }

    public bool CanAffordFasterUpgradeLevels(int upgradeLevels)
    {
        // Faster levels are paid from this unit's own count. The constant arguments go to
        // SBUtils.UpgradeCost unchanged.
        var cost = SBUtils.UpgradeCost(upgradeLevels, 1, FasterUpgrade.Count, 666, 0, 66);
        // With AT_2X the unit must hold at least twice the cost. Otherwise the cost must be
        // strictly below Count, so a count exactly equal to the cost does not qualify.
        if (FasterUpgrade.UpgradeAvailabilityTreatment == UPGRADE_AVAILABILITY_TREATMENT.AT_2X) return 2 * cost <= Count;
        return cost < Count;
    }

    public int MaxPossibleTwinUpgrades()
    {
        var ret = 0;
        var max = Constants.MAX_POSSIBLE_UPGRADES;
        while (ret < max && CanAffordTwinUpgradeLevels(ret + 1)) ret++;
        return ret;
    }

    public bool CanAffordTwinUpgradeLevels(int upgradeLevels)
    {
        // ENDLESS has no parent, so twins are never affordable for it.
        if (Parent == null) return false;
        // Twins levels are paid from the parent's count, scaled by TwinsCostRatio, and a parent
        // count exactly equal to the cost is enough.
        var cost = SBUtils.UpgradeCost(upgradeLevels, 1, TwinsUpgrade.Count, TwinsCostRatio, 0, 1);
        return cost <= Parent.Count;
    }

    public override void UpdateSingleProductionPerSecond()
    {
        if (Parent != null)
        {
            // The rate per parent unit is the parent's base production times the parent's faster
            // multiplier, its shard benefit, and a factor of 2 when a specific purchase item is
            // owned. Example: base 1, parent faster count 3 (multiplier 8), shard benefit 1 and no
            // purchase give 8 per parent per second.
            SingleProductionPerSecond = (long)((MeatUnitData)Parent.UnitData).UnitProduction * Parent.FasterMultiplier * Parent.ShardBenefit * (GS.PurchaseItemOwned("com.britelix.swarmsimulator.packnoads") ? 2 : 1);
            if (UnitType == MEAT_UNIT_TYPE.MEAT)
            {
                // MEAT's parent is DRONE, the only type whose MutationMultiplier can differ from
                // 1. The elixir applies only while its duration is positive, and two qualifying
                // invasions give a further factor of 4.
                SingleProductionPerSecond *= Parent.MutationMultiplier;
                if (ElixirItem.Duration > 0) SingleProductionPerSecond *= ElixirItem.ElixirData.ElixirBenefit;

                // Every defeated or upgraded meat invasion doubles meat production.
                SingleProductionPerSecond *= Math.Pow(2, GS.InvasionUnits.Count(i => i.DefeatedOrUpgradedCount > 0 && ((InvasionUnitData)i.UnitData).ResourceType == RESOURCE_TYPE.MEAT));
            }
        }
        else
        {
            // With no parent (ENDLESS), nothing produces this unit.
            SingleProductionPerSecond = 0;
        }
    }

    public override void UpdateTotalProductionPerSecond()
    {
        // Example: 100 drones with a single rate of 8 give MEAT a total of 800 per second.
        TotalProductionPerSecond = (Parent != null) ? Parent.Count * SingleProductionPerSecond : 0;
    }

    public void UpdateTwinsMultiplier()
    {
        // Example: a twins count of 3 gives a multiplier of 8, and a missing upgrade gives 1.
        TwinsMultiplier = TwinsUpgrade == null ? 1 : Quad.Pow(2, TwinsUpgrade.Count);
    }

    public void UpdateFasterMultiplier()
    {
        FasterMultiplier = FasterUpgrade == null ? 1 : Quad.Pow(2, FasterUpgrade.Count);
    }

    public void UpdateMutationMultiplier()
    {
        // Only DRONE takes the MUTATION_DRONE benefit. MEAT reads it through
        // Parent.MutationMultiplier in UpdateSingleProductionPerSecond.
        MutationMultiplier = (UnitType == MEAT_UNIT_TYPE.DRONE) ? GS.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTATION_DRONE).Benefit() : 1;
    }


    public override INVASION_UNIT_TYPE InvasionUnitType()
    {
        // Maps each meat type to the invasion type of the same name. MEAT has none, and any other
        // value throws.
        switch (UnitType)
        {
            case MEAT_UNIT_TYPE.MEAT:
                return INVASION_UNIT_TYPE.NONE;
            case MEAT_UNIT_TYPE.DRONE:
                return INVASION_UNIT_TYPE.DRONE;
            case MEAT_UNIT_TYPE.QUEEN:
                return INVASION_UNIT_TYPE.QUEEN;
            case MEAT_UNIT_TYPE.NEST:
                return INVASION_UNIT_TYPE.NEST;
            case MEAT_UNIT_TYPE.GREATER_QUEEN:
                return INVASION_UNIT_TYPE.GREATER_QUEEN;
            case MEAT_UNIT_TYPE.HIVE:
                return INVASION_UNIT_TYPE.HIVE;
            case MEAT_UNIT_TYPE.HIVE_QUEEN:
                return INVASION_UNIT_TYPE.HIVE_QUEEN;
            case MEAT_UNIT_TYPE.HIVE_EMPRESS:
                return INVASION_UNIT_TYPE.HIVE_EMPRESS;
            case MEAT_UNIT_TYPE.NEUROPROPHET:
                return INVASION_UNIT_TYPE.NEUROPROPHET;
            case MEAT_UNIT_TYPE.HIVE_NEURON:
                return INVASION_UNIT_TYPE.HIVE_NEURON;
            case MEAT_UNIT_TYPE.NEURAL_CLUSTER:
                return INVASION_UNIT_TYPE.NEURAL_CLUSTER;
            case MEAT_UNIT_TYPE.HIVE_NETWORK:
                return INVASION_UNIT_TYPE.HIVE_NETWORK;
            case MEAT_UNIT_TYPE.LESSER_HIVE_MIND:
                return INVASION_UNIT_TYPE.LESSER_HIVE_MIND;
            case MEAT_UNIT_TYPE.HIVE_MIND:
                return INVASION_UNIT_TYPE.HIVE_MIND;
            case MEAT_UNIT_TYPE.ARCH_MIND:
                return INVASION_UNIT_TYPE.ARCH_MIND;
            case MEAT_UNIT_TYPE.OVERMIND:
                return INVASION_UNIT_TYPE.OVERMIND;
            case MEAT_UNIT_TYPE.ASCENDED:
                return INVASION_UNIT_TYPE.ASCENDED;
            case MEAT_UNIT_TYPE.COSMIC_NETWORK:
                return INVASION_UNIT_TYPE.COSMIC_NETWORK;
            case MEAT_UNIT_TYPE.GALACTIC_CLUSTER:
                return INVASION_UNIT_TYPE.GALACTIC_CLUSTER;
            case MEAT_UNIT_TYPE.UNIVERSAL_CORTEX:
                return INVASION_UNIT_TYPE.UNIVERSAL_CORTEX;
            case MEAT_UNIT_TYPE.ENDLESS:
                return INVASION_UNIT_TYPE.ENDLESS;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

}
