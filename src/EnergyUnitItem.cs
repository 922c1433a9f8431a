/*
 * Models one energy-resource unit in the player's game state: its Quad count, shards, chosen skin
 * and, for ENERGY only, a cached storage cap. Switches on UnitType drive most behavior: unlock
 * thresholds read from the NEXUS count, the elixir that boosts it, the player stat it feeds, and
 * its production. Each tick, ProcessGameTime adds deltaTime × TotalProductionPerSecond through
 * AdjustCountAndPlayerStat, which clamps ENERGY to CachedUnitCap. ENERGY's rate reads NEXUS's
 * stored total, so NEXUS's production must be updated first for the figure to be current.
 * UpdateCachedCap must rerun whenever its inputs change.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Quadruple;

[Serializable]
public class EnergyUnitItem : UnitItem, ISerializable
{
    public ENERGY_UNIT_TYPE UnitType;
    /// <summary>
    /// Only UpdateCachedCap sets this, and only for ENERGY; other types keep the default value.
    /// </summary>
    public Quad CachedUnitCap;
    
    public EnergyUnitItem(ENERGY_UNIT_TYPE unitType, int count = 0)
    {
        UnitType = unitType;
        Count = count;
    }
    /// <summary>
    /// The count is parsed from its string text. Shards and skin are read inside try blocks, so
    /// saved data without those keys still loads and leaves them as the base constructor set them.
    /// </summary>
    EnergyUnitItem(SerializationInfo info, StreamingContext context) : base()
    {
        Count = Quad.Parse((string) info.GetValue("C", typeof(string)));
        UnitType = (ENERGY_UNIT_TYPE) info.GetValue("U", typeof(ENERGY_UNIT_TYPE));
        try
        {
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
    
    /// <summary>
    /// Side-effecting getter. Apart from the reveal-all override, unlock depends on the NEXUS
    /// count: NEXUS is always unlocked; ENERGY, LARVA_RUSH, SWARMWARP and CRYSTAL need it above 0;
    /// MEAT_RUSH above 1; TERRITORY_RUSH and NIGHTBUG above 2; CLONE_LARVAE and LEPIDOPTERA above
    /// 3; HOUSE_OF_MIRRORS and BAT above 4. The comparisons are on a Quad, so a count of 1.5
    /// already unlocks MEAT_RUSH. The getter assumes GS.EnergyUnits holds a NEXUS entry.
    /// </summary>
    public override bool Unlocked
    {
        get
        {
            if (Singleton<GlobalUIController>.Instance.RevealAllUnits) return true;
      
            bool unlocked;
            Quad nexusCount = GS.EnergyUnits.Find(i => i.UnitType == ENERGY_UNIT_TYPE.NEXUS).Count;
            switch (UnitType)
            {
                    case ENERGY_UNIT_TYPE.NEXUS:
                        unlocked = true;
                        break;
                    case ENERGY_UNIT_TYPE.ENERGY:
                    case ENERGY_UNIT_TYPE.LARVA_RUSH:
                    case ENERGY_UNIT_TYPE.SWARMWARP:                   
                        unlocked = nexusCount > 0;
                        break;
                    case ENERGY_UNIT_TYPE.MEAT_RUSH:
                        unlocked = nexusCount > 1;
                        break;
                    case ENERGY_UNIT_TYPE.TERRITORY_RUSH:
                        unlocked = nexusCount > 2;
                        break;
                    case ENERGY_UNIT_TYPE.CLONE_LARVAE:
                        unlocked = nexusCount > 3;
                        break;
                    case ENERGY_UNIT_TYPE.HOUSE_OF_MIRRORS:
                        unlocked = nexusCount > 4;
                        break;
                    case ENERGY_UNIT_TYPE.CRYSTAL:
                        unlocked = nexusCount > 0;
                        break;                    
                    case ENERGY_UNIT_TYPE.NIGHTBUG:
                        unlocked = nexusCount > 2;
                        break;
                    case ENERGY_UNIT_TYPE.LEPIDOPTERA:
                        unlocked = nexusCount > 3;
                        break;
                    case ENERGY_UNIT_TYPE.BAT:
                        unlocked = nexusCount > 4;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Runs only on a locked-to-unlocked change. _unlocked is set before
                // ResetScreenItems, so a read of Unlocked during that reset sees no change and
                // does not notify twice.
                if (unlocked && !_unlocked)
                {
                    UnityEngine.Debug.Log($">>> {UnitData.Name} unlocked");
                    Singleton<NotificationsController>.Instance.AddNewUnitNotification(UnitData, RESOURCE_TYPE.ENERGY);
                    if (Singleton<GlobalUIController>.Instance.CurrentScreenController.ScreenResourceType ==
                        RESOURCE_TYPE.ENERGY)
                    {
                        _unlocked = true;
                        Singleton<GlobalUIController>.Instance.CurrentScreenController.ResetScreenItems();
                    }
                }

                // Storing the latest result means the notification fires once per change. If the
                // nexus count later drops and the unit locks again, the next unlock notifies
                // again.
                _unlocked = unlocked;
                return _unlocked;
            }
    }
    /// <summary>
    /// Only NEXUS and ENERGY map to the CONDUIT elixir. For every other type the cache stays null,
    /// so the getter returns null and redoes the switch on each read.
    /// </summary>
    public override ElixirItem ElixirItem
    {
        get
        {
            if (_elixirItem != null) return _elixirItem;
            switch (UnitType)
            {
                case ENERGY_UNIT_TYPE.NEXUS:
                case ENERGY_UNIT_TYPE.ENERGY:
                    _elixirItem = GS.ElixirItems.Find(i => i.ElixirType == ELIXIR_TYPE.CONDUIT);
                    break;
                case ENERGY_UNIT_TYPE.LARVA_RUSH:
                case ENERGY_UNIT_TYPE.SWARMWARP:
                case ENERGY_UNIT_TYPE.MEAT_RUSH:
                case ENERGY_UNIT_TYPE.TERRITORY_RUSH:
                case ENERGY_UNIT_TYPE.CLONE_LARVAE:
                case ENERGY_UNIT_TYPE.HOUSE_OF_MIRRORS:
                    break;
                case ENERGY_UNIT_TYPE.CRYSTAL:
                    break;
                case ENERGY_UNIT_TYPE.NIGHTBUG:
                case ENERGY_UNIT_TYPE.LEPIDOPTERA:
                case ENERGY_UNIT_TYPE.BAT:
                    break;
            }

            return _elixirItem;
        }
    }
    public override UnitData UnitData 
    {
	    get
	    {
            // Cached after the first lookup by type in GameData.EnergyUnits.
            _unitData = _unitData ?? GameData.EnergyUnits.Find(i => i.UnitType == UnitType);
		    return _unitData;
	    }
    }

    public override void InitState()
    {
        base.InitState();
        // Has no effect for non-ENERGY units.
        UpdateCachedCap();
    }
    /// <summary>
    /// Types without a stat resolve to NONE. NONE is also the "unresolved" marker, so for those
    /// types the switch reruns on every read.
    /// </summary>
    public override PLAYER_STAT_TYPE PlayerStatType 
    {
        get
        {
            if (_playerStatType != PLAYER_STAT_TYPE.NONE) return _playerStatType;
			
            switch (UnitType)
            {
                case ENERGY_UNIT_TYPE.ENERGY:
                    _playerStatType = PLAYER_STAT_TYPE.ENERGY_GENERATED;
                    break;
                case ENERGY_UNIT_TYPE.NEXUS:
				    _playerStatType = PLAYER_STAT_TYPE.ACTIVE_NEXUS;
                    break;
                case ENERGY_UNIT_TYPE.CRYSTAL:
                    _playerStatType = PLAYER_STAT_TYPE.CRYSTAL_EARNED;
                    break;                
                case ENERGY_UNIT_TYPE.NIGHTBUG:
                    _playerStatType = PLAYER_STAT_TYPE.NIGHTBUGS;
                    break;
                case ENERGY_UNIT_TYPE.LEPIDOPTERA:
                    _playerStatType = PLAYER_STAT_TYPE.LEPIDOPTERA;
                    break;
                case ENERGY_UNIT_TYPE.BAT:
                    _playerStatType = PLAYER_STAT_TYPE.BATS;
                    break;
                case ENERGY_UNIT_TYPE.LARVA_RUSH:
				    _playerStatType = PLAYER_STAT_TYPE.ABILITY_LARVA_RUSH_CAST;
                    break;
                case ENERGY_UNIT_TYPE.SWARMWARP:
				    _playerStatType = PLAYER_STAT_TYPE.ABILITY_SWARMWARP_CAST;
                    break;
                case ENERGY_UNIT_TYPE.MEAT_RUSH:
				    _playerStatType = PLAYER_STAT_TYPE.ABILITY_MEAT_RUSH_CAST;
                    break;
                case ENERGY_UNIT_TYPE.TERRITORY_RUSH:
				    _playerStatType = PLAYER_STAT_TYPE.ABILITY_TERRITORY_RUSH_CAST;
                    break;
                case ENERGY_UNIT_TYPE.CLONE_LARVAE:
				    _playerStatType = PLAYER_STAT_TYPE.ABILITY_CLONE_LARVAE_CAST;
                    break;
                case ENERGY_UNIT_TYPE.HOUSE_OF_MIRRORS:
				    _playerStatType = PLAYER_STAT_TYPE.ABILITY_HOUSE_OF_MIRRORS_CAST;
                    break;
                default:
				    _playerStatType = PLAYER_STAT_TYPE.NONE;
                    break;
			}
			return _playerStatType;
		}
	}
	
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        // Count is written as string text, and Shards is cast to int before saving.
        info.AddValue("C", Count.ToString());
        info.AddValue("U", UnitType);
        info.AddValue("S", (int) Shards);
        info.AddValue("K", SkinSelected);
    }

    /// <summary>
    /// ENERGY stops accumulating while swarmwarping. Example: a rate of 10 per second over 0.5 s
    /// adds 5.
    /// </summary>
    public override void ProcessGameTime(float deltaTime)
    {
        if (UnitType == ENERGY_UNIT_TYPE.ENERGY && Singleton<GameController>.Instance.Swarmwarping) return;
        AdjustCountAndPlayerStat(deltaTime * TotalProductionPerSecond, false);
    }
    
    public override void AdjustCountAndPlayerStat(Quad delta, bool notifyPlayer = false)
    {
        // Clamps ENERGY to the cap. With Count 13900, cap 14100 and delta 500, delta becomes 200.
        // If Count is already above the cap, delta turns negative and pulls Count down to the cap.
        if (UnitType == ENERGY_UNIT_TYPE.ENERGY && Count + delta > CachedUnitCap) delta = CachedUnitCap - Count;
        
        base.AdjustCountAndPlayerStat(delta, notifyPlayer);
        
        // Runs after the base adjustment so the crystal UI shows the new count.
        if (UnitType == ENERGY_UNIT_TYPE.CRYSTAL) Singleton<GlobalUIController>.Instance.UpdateCrystalUI();
    }
    /// <summary>
    /// Cap = 10000 × the nightbug bonus (1 when no nightbugs) + crystals fused × 20 + 2000 for each
    /// energy invasion unit defeated or upgraded. For example, with no nightbugs, 5 crystals fused and
    /// 2 such units: 10000 + 100 + 4000 = 14100. Call this again after any of those inputs change.
    /// </summary>
    public void UpdateCachedCap()
    {
        // Other types leave CachedUnitCap unchanged.
        if (UnitType != ENERGY_UNIT_TYPE.ENERGY) return;
        
        EnergyUnitItem nightbugItem = GS.EnergyUnits.Find(i => i.UnitType == ENERGY_UNIT_TYPE.NIGHTBUG);
        // The nightbug Benefit grows with the nightbug count through AsympStatCalc. Assumes a
        // NIGHTBUG entry exists.
        Quad unitBenefit = nightbugItem.Count > 0 ? nightbugItem.Benefit() * nightbugItem.ShardBenefit : 1;
                    
        // The invasion term counts units that have been defeated or upgraded at least once and
        // whose data has ResourceType ENERGY. The cast assumes every invasion unit's UnitData is
        // InvasionUnitData.
        CachedUnitCap =
            Constants.DEFAULT_MAX_ENERGY * unitBenefit +
            GS.PlayerStats[(int)PLAYER_STAT_TYPE.CRYSTALS_FUSED] * Constants.ENERGY_CAP_RAISE_PER_FUSED_CRYSTAL +
            Constants.ENERGY_STORAGE_PER_ENERGY_SWARM_LORD_DEFEATED * GS.InvasionUnits.Count(i => i.DefeatedOrUpgradedCount > 0 && ((InvasionUnitData)i.UnitData).ResourceType == RESOURCE_TYPE.ENERGY);
    }
    /// <summary>
    /// Only NEXUS produces anything: its base per-unit rate, multiplied by the conduit elixir's
    /// benefit while that elixir has Duration left. This dereferences ElixirItem, so GS must hold a
    /// CONDUIT elixir.
    /// </summary>
    public override void UpdateSingleProductionPerSecond()
    {
        switch (UnitType)
        {
                case ENERGY_UNIT_TYPE.NEXUS:
                    SingleProductionPerSecond = Constants.DEFAULT_ENERGY_PER_SECOND; // 5% Energy
                    if (ElixirItem.Duration > 0) SingleProductionPerSecond *= ElixirItem.ElixirData.ElixirBenefit;
                    break;
                case ENERGY_UNIT_TYPE.ENERGY:
                    SingleProductionPerSecond = 0;
                    break;
                case ENERGY_UNIT_TYPE.CRYSTAL:
                case ENERGY_UNIT_TYPE.LARVA_RUSH:
                case ENERGY_UNIT_TYPE.SWARMWARP:
                case ENERGY_UNIT_TYPE.MEAT_RUSH:
                case ENERGY_UNIT_TYPE.TERRITORY_RUSH:
                case ENERGY_UNIT_TYPE.CLONE_LARVAE:
                case ENERGY_UNIT_TYPE.HOUSE_OF_MIRRORS:
                case ENERGY_UNIT_TYPE.NIGHTBUG:
                case ENERGY_UNIT_TYPE.LEPIDOPTERA:
                case ENERGY_UNIT_TYPE.BAT:
                default:
                    SingleProductionPerSecond = 0;
                    break;
            }
        }

        /// <summary>
        /// ENERGY takes the pre-drain rate and scales it by (1 − HFLDrain): 100 with a drain of
        /// 0.25 gives 75. NEXUS uses per-unit rate × Count, and every other type is 0.
        /// </summary>
        public override void UpdateTotalProductionPerSecond()
        {
            switch (UnitType)
            {
                case ENERGY_UNIT_TYPE.ENERGY:
                    TotalProductionPerSecond = PreHFLTotalProduction();
                    TotalProductionPerSecond *= (1f - GS.HFLDrain);
                    break;
                case ENERGY_UNIT_TYPE.NEXUS:
                    TotalProductionPerSecond = SingleProductionPerSecond * Count;
                    break;
                case ENERGY_UNIT_TYPE.CRYSTAL:
                case ENERGY_UNIT_TYPE.LARVA_RUSH:
                case ENERGY_UNIT_TYPE.SWARMWARP:
                case ENERGY_UNIT_TYPE.MEAT_RUSH:
                case ENERGY_UNIT_TYPE.TERRITORY_RUSH:
                case ENERGY_UNIT_TYPE.CLONE_LARVAE:
                case ENERGY_UNIT_TYPE.HOUSE_OF_MIRRORS:
                case ENERGY_UNIT_TYPE.NIGHTBUG:
                case ENERGY_UNIT_TYPE.LEPIDOPTERA:
                case ENERGY_UNIT_TYPE.BAT:
                default:
                    TotalProductionPerSecond = 0;
                    break;
            }
        }

        /// <summary>
        /// Starts from NEXUS's stored total rate. When lepidoptera are owned, it multiplies in
        /// their Benefit, the lepidoptera mutation's Benefit and their ShardBenefit. Each of the
        /// two owned purchases then doubles the result: 10 per second with no lepidoptera and both
        /// purchases gives 40. Non-ENERGY types return 0.
        /// </summary>
        public Quad PreHFLTotalProduction()
        {
            if (UnitType == ENERGY_UNIT_TYPE.ENERGY)
            {
                Quad prod = GS.EnergyUnits.Find(i => i.UnitType == ENERGY_UNIT_TYPE.NEXUS).TotalProductionPerSecond;

                EnergyUnitItem lepItem = GS.EnergyUnits.Find(i => i.UnitType == ENERGY_UNIT_TYPE.LEPIDOPTERA);
                if (lepItem.Count > 0) prod *= lepItem.Benefit() * GS.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTATION_LEPIDOPTERA).Benefit() * lepItem.ShardBenefit;
                
                prod *= (GS.PurchaseItemOwned("com.britelix.swarmsimulator.packnoads") ? 2 : 1);
                prod *= (GS.PurchaseItemOwned("com.britelix.swarmsimulator.packarcaneamplifier") ? 2 : 1);
                
                return prod;
            }
            return 0;
        }
        /// <summary>
        /// Ability types return the flat Val1. NIGHTBUG, LEPIDOPTERA and BAT scale with Count
        /// through AsympStatCalc(Count, Val1, Val2). NEXUS, ENERGY and CRYSTAL throw, so callers
        /// must ask only for the listed types.
        /// </summary>
        public Quad Benefit()
        {
            switch (UnitType)
            {
                case ENERGY_UNIT_TYPE.LARVA_RUSH:
                case ENERGY_UNIT_TYPE.SWARMWARP:
                case ENERGY_UNIT_TYPE.MEAT_RUSH:
                case ENERGY_UNIT_TYPE.TERRITORY_RUSH:
                case ENERGY_UNIT_TYPE.CLONE_LARVAE:
                case ENERGY_UNIT_TYPE.HOUSE_OF_MIRRORS:
                    return ((EnergyUnitData) UnitData).Val1;
                case ENERGY_UNIT_TYPE.NIGHTBUG:
                case ENERGY_UNIT_TYPE.LEPIDOPTERA:
                case ENERGY_UNIT_TYPE.BAT:
                    EnergyUnitData unitData = (EnergyUnitData) UnitData;
                    return SBUtils.AsympStatCalc(Count, unitData.Val1, unitData.Val2);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Only NIGHTBUG, LEPIDOPTERA and BAT map to an invasion type of the same name; the other
        /// listed types give NONE, and unlisted types throw.
        /// </summary>
        public override INVASION_UNIT_TYPE InvasionUnitType()
        {
            switch (UnitType)
            {
                case ENERGY_UNIT_TYPE.NEXUS:
                    return INVASION_UNIT_TYPE.NONE;
                case ENERGY_UNIT_TYPE.ENERGY:
                    return INVASION_UNIT_TYPE.NONE;
                case ENERGY_UNIT_TYPE.CRYSTAL:
                    return INVASION_UNIT_TYPE.NONE;
                case ENERGY_UNIT_TYPE.LARVA_RUSH:
                    return INVASION_UNIT_TYPE.NONE;
                case ENERGY_UNIT_TYPE.SWARMWARP:
                    return INVASION_UNIT_TYPE.NONE;
                case ENERGY_UNIT_TYPE.MEAT_RUSH:
                    return INVASION_UNIT_TYPE.NONE;
                case ENERGY_UNIT_TYPE.TERRITORY_RUSH:
                    return INVASION_UNIT_TYPE.NONE;
                case ENERGY_UNIT_TYPE.CLONE_LARVAE:
                    return INVASION_UNIT_TYPE.NONE;
                case ENERGY_UNIT_TYPE.HOUSE_OF_MIRRORS:
                    return INVASION_UNIT_TYPE.NONE;
                case ENERGY_UNIT_TYPE.NIGHTBUG:
                    return INVASION_UNIT_TYPE.NIGHTBUG;
                case ENERGY_UNIT_TYPE.LEPIDOPTERA:
                    return INVASION_UNIT_TYPE.LEPIDOPTERA;
                case ENERGY_UNIT_TYPE.BAT:
                    return INVASION_UNIT_TYPE.BAT;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
