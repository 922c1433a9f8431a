/*
 * Models one invasion-screen unit: it unlocks from the invasion screen flag, a player stat and an
 * optional prerequisite unit, and saves itself under short keys. Most types never produce; only
 * HFL fills over game time, drawing from energy production scaled by GS.HFLDrain and clamped to a
 * cap derived from fused crystals. InitState must run before Unlocked is read, since it resolves
 * the prerequisite unit and computes the cap that ProcessGameTime and AdjustCountAndPlayerStat
 * depend on. DefeatedOrUpgradedCount feeds both ArmySize and the unlock gate of any unit that
 * names this one as its prerequisite.
 */
using System;
using System.Runtime.Serialization;
using Quadruple;

[Serializable]
public class InvasionUnitItem : UnitItem, ISerializable
{
    public INVASION_UNIT_TYPE UnitType;

    /// <summary>
    /// Counts defeats or upgrades of this unit; each adds a fixed bonus to ArmySize, and a value
    /// above zero unlocks units whose data names this type in UnlockedBy.
    /// </summary>
    public int DefeatedOrUpgradedCount;

    /// <summary>
    /// Only meaningful for HFL; recomputed by UpdateCachedCap and used as the ceiling in
    /// ProcessGameTime and AdjustCountAndPlayerStat.
    /// </summary>
    public Quad CachedUnitCap;

    private const int RE_CHALLENGE_BONUS_ARMY_SIZE = 20;

    /// <summary>
    /// Resolved in InitState; stays null when the unit has no prerequisite, which the Unlocked
    /// check treats as already satisfied.
    /// </summary>
    private InvasionUnitItem unlockedByUnit;

    public InvasionUnitItem(INVASION_UNIT_TYPE unitType, int count = 0)
    {
        UnitType = unitType;
        Count = count;
    }

    private InvasionUnitItem(SerializationInfo info, StreamingContext context)
    {
        UnitType = (INVASION_UNIT_TYPE) info.GetValue("U", typeof(INVASION_UNIT_TYPE));
        // Count is stored as a string so the full Quad value round-trips through Quad.Parse.
        Count = Quad.Parse((string)info.GetValue("C", typeof(string)));
        // A save without a "D" entry makes GetValue throw; swallowing it leaves
        // DefeatedOrUpgradedCount at 0.
        try
        {
            DefeatedOrUpgradedCount = (int)info.GetValue("D", typeof(int));
        }
        catch(Exception) {}
    }

    public override bool Unlocked
    {
        get
        {
            if(GlobalUIController.Instance.RevealAllUnits)
            {
                return true;
            }

            // HFL skips the player-stat test because PlayerStatType maps it to NONE; every other
            // type needs its stat above zero.
            var enabled = GS.InvasionScreenUnlocked && 
                          (UnitType == INVASION_UNIT_TYPE.HFL || GS.PlayerStats[(int) PlayerStatType] > 0) &&
                          (unlockedByUnit == null || unlockedByUnit.DefeatedOrUpgradedCount > 0);

            // Because _unlocked is reassigned to enabled below, the notification fires only on the
            // read where the unit goes from locked to enabled.
            if (enabled && !_unlocked)
            {
                UnityEngine.Debug.Log(">>> " + UnitData.Name + " unlocked");

                Singleton<NotificationsController>.Instance.AddNewUnitNotification(UnitData, RESOURCE_TYPE.INVASION);

                if(GlobalUIController.Instance.CurrentScreenController.ScreenResourceType == RESOURCE_TYPE.INVASION)
                {
                    // Set before ResetScreenItems so that, if the reset reads Unlocked again, it
                    // already sees true and does not add a second notification.
                    _unlocked = true;

                    Singleton<GlobalUIController>.Instance.CurrentScreenController.ResetScreenItems();
                }
            }

            _unlocked = enabled;

            return _unlocked;
        }
    }

    public override UnitData UnitData
    {
        get
        {
            // Looked up once and cached; a type with no matching entry in GameData.InvasionUnits
            // leaves it null and searches again on every read.
            _unitData = _unitData ?? GameData.InvasionUnits.Find(i => i.UnitType == UnitType);

            return _unitData;
        }
    }

    public override PLAYER_STAT_TYPE PlayerStatType
    {
        get
        {
            // NONE doubles as the "not yet computed" marker, so HFL and NONE, which map to NONE,
            // go through the switch on every read.
            if (_playerStatType != PLAYER_STAT_TYPE.NONE)
            {
                return _playerStatType;
            }

            switch (UnitType)
            {
                case INVASION_UNIT_TYPE.HFL:
                case INVASION_UNIT_TYPE.NONE:
                    _playerStatType = PLAYER_STAT_TYPE.NONE;
                    break;
                case INVASION_UNIT_TYPE.LARVA:
                    _playerStatType = PLAYER_STAT_TYPE.LARVAE_SPAWNED;
                    break;
                case INVASION_UNIT_TYPE.DRONE:
                    _playerStatType = PLAYER_STAT_TYPE.DRONES_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.QUEEN:
                    _playerStatType = PLAYER_STAT_TYPE.QUEENS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.NEST:
                    _playerStatType = PLAYER_STAT_TYPE.NESTS_BUILT;
                    break;
                case INVASION_UNIT_TYPE.GREATER_QUEEN:
                    _playerStatType = PLAYER_STAT_TYPE.GREATER_QUEENS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.HIVE:
                    _playerStatType = PLAYER_STAT_TYPE.HIVES_BUILT;
                    break;
                case INVASION_UNIT_TYPE.HIVE_QUEEN:
                    _playerStatType = PLAYER_STAT_TYPE.HIVE_QUEENS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.HIVE_EMPRESS:
                    _playerStatType = PLAYER_STAT_TYPE.HIVE_EMPRESSS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.NEUROPROPHET:
                    _playerStatType = PLAYER_STAT_TYPE.NEUROPROPHETS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.HIVE_NEURON:
                    _playerStatType = PLAYER_STAT_TYPE.HIVE_NEURONS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.NEURAL_CLUSTER:
                    _playerStatType = PLAYER_STAT_TYPE.NEURAL_CLUSTERS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.HIVE_NETWORK:
                    _playerStatType = PLAYER_STAT_TYPE.HIVE_NETWORKS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.LESSER_HIVE_MIND:
                    _playerStatType = PLAYER_STAT_TYPE.LESSER_HIVE_MINDS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.HIVE_MIND:
                    _playerStatType = PLAYER_STAT_TYPE.HIVE_MINDS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.ARCH_MIND:
                    _playerStatType = PLAYER_STAT_TYPE.ARCH_MINDS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.OVERMIND:
                    _playerStatType = PLAYER_STAT_TYPE.OVERMINDS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.ASCENDED:
                    _playerStatType = PLAYER_STAT_TYPE.ASCENDED_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.COSMIC_NETWORK:
                    _playerStatType = PLAYER_STAT_TYPE.COSMIC_NETWORKS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.GALACTIC_CLUSTER:
                    _playerStatType = PLAYER_STAT_TYPE.GALACTIC_CLUSTERS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.UNIVERSAL_CORTEX:
                    _playerStatType = PLAYER_STAT_TYPE.UNIVERSAL_CORTEX_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.ENDLESS:
                    _playerStatType = PLAYER_STAT_TYPE.ENDLESS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.SWARMLING:
                    _playerStatType = PLAYER_STAT_TYPE.SWARMLINGS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.STINGER:
                    _playerStatType = PLAYER_STAT_TYPE.STINGERS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.ARACHNOMORPH:
                    _playerStatType = PLAYER_STAT_TYPE.ARACHNOMORPHS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.CULICIMORPH:
                    _playerStatType = PLAYER_STAT_TYPE.CULICIMORPHS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.LOCUST:
                    _playerStatType = PLAYER_STAT_TYPE.LOCUSTS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.ROACH:
                    _playerStatType = PLAYER_STAT_TYPE.ROACHS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.GIANT_ARACNOMORPH:
                    _playerStatType = PLAYER_STAT_TYPE.GIANT_ARACHNOMORPHS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.CHILOPODOMORPH:
                    _playerStatType = PLAYER_STAT_TYPE.CHILOPODOMORPHS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.WASP:
                    _playerStatType = PLAYER_STAT_TYPE.WASPS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.DEVOURER:
                    _playerStatType = PLAYER_STAT_TYPE.DEVOURERS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.GOON:
                    _playerStatType = PLAYER_STAT_TYPE.GOONS_HATCHED;
                    break;
                case INVASION_UNIT_TYPE.NIGHTBUG:
                    _playerStatType = PLAYER_STAT_TYPE.NIGHTBUGS;
                    break;
                case INVASION_UNIT_TYPE.LEPIDOPTERA:
                    _playerStatType = PLAYER_STAT_TYPE.LEPIDOPTERA;
                    break;
                case INVASION_UNIT_TYPE.BAT:
                    _playerStatType = PLAYER_STAT_TYPE.BATS;
                    break;
                default:
                    // Any type without a mapping throws here, and so does Unlocked, which indexes
                    // PlayerStats through this property.
                    throw new ArgumentOutOfRangeException();
            }

            return _playerStatType;
        }
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue("U", UnitType);
        info.AddValue("C", Count.ToString());
        info.AddValue("D", DefeatedOrUpgradedCount);
    }

    public override void InitState()
    {
        // The base state is initialised first; the prerequisite is then read from the unit data,
        // so UnitData must resolve for this type.
        base.InitState();

        INVASION_UNIT_TYPE unlockedBy = ((InvasionUnitData)UnitData).UnlockedBy;

        if(unlockedBy != INVASION_UNIT_TYPE.NONE)
        {
            // If no unit of that type is in GS.InvasionUnits, Find returns null and the unit is
            // treated as having no prerequisite.
            unlockedByUnit = GS.InvasionUnits.Find(i => i.UnitType == unlockedBy);
        }
        
        UpdateCachedCap();
    }

    public override void ProcessGameTime(float deltaTime)
    {
        if (UnitType == INVASION_UNIT_TYPE.HFL)
        {
            // A full HFL produces nothing, and no HFL production happens at all while
            // swarmwarping.
            if (GameController.Instance.Swarmwarping || Count >= CachedUnitCap)
            {
                return;
            }
            
            // The clamp in AdjustCountAndPlayerStat keeps the step from overshooting; for example
            // cap 20,000, count 19,990 and a step of 50 adds only 10, leaving the count exactly at
            // the cap.
            AdjustCountAndPlayerStat(deltaTime * TotalProductionPerSecond);

            if (Count >= CachedUnitCap)
            {
                //The HFL will drain down to its default HFLDrain now
                GS.UpdateHFLDrain();
            }
        }
        else
        {
            // UpdateTotalProductionPerSecond sets non-HFL production to 0, so this adds nothing
            // unless TotalProductionPerSecond is set elsewhere.
            AdjustCountAndPlayerStat(deltaTime * TotalProductionPerSecond);
        }
    }

    public override void AdjustCountAndPlayerStat(Quad delta, bool notifyPlayer = false)
    {
        // Only increases that would pass the cap are clamped; if Count is already above the cap,
        // any positive delta is replaced by a negative one that pulls Count back down to the cap.
        if(UnitType == INVASION_UNIT_TYPE.HFL && Count + delta > CachedUnitCap)
        {
            delta = CachedUnitCap - Count;
        }

        base.AdjustCountAndPlayerStat(delta, notifyPlayer);
    }

    public int ArmySize()
    {
        // Each re-challenge adds 20 to the data's default size; for example a default of 50 with
        // DefeatedOrUpgradedCount 3 gives 50 + 60 = 110.
        return ((InvasionUnitData) UnitData).DefaultArmySize + RE_CHALLENGE_BONUS_ARMY_SIZE * DefeatedOrUpgradedCount;
    }

    public void UpdateCachedCap()
    {
        // Only HFL has a cap; for other types CachedUnitCap keeps whatever value it already had.
        if (UnitType == INVASION_UNIT_TYPE.HFL)
        {
            // Base cap of 10,000 plus 20 per HFL crystal fused; for example, 500 crystals
            // gives a cap of 20,000.
            CachedUnitCap = Constants.DEFAULT_MAX_HFL_ENERGY + GS.PlayerStats[(int)PLAYER_STAT_TYPE.HFL_CRYSTALS_FUSED] * Constants.ENERGY_CAP_RAISE_PER_FUSED_CRYSTAL;
        }
    }

    public override void UpdateTotalProductionPerSecond()
    {
        switch (UnitType)
        {
            case INVASION_UNIT_TYPE.NONE:
                TotalProductionPerSecond = 0;
                break;
            case INVASION_UNIT_TYPE.HFL:
                // HFL fills by taking a share of energy production before the HFL draw, the share
                // set by GS.HFLDrain.
                TotalProductionPerSecond = GS.Energy.PreHFLTotalProduction() * GS.HFLDrain;
                break;
            default:
                TotalProductionPerSecond = 0;
                break;
        }
    }
}
