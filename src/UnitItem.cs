/*
 * Base for an owned unit's runtime state: count, shards, skins, upgrades, unlock flag, and
 * production rates, with subclasses supplying the definition lookup and formulas through
 * overrides. InitState binds the shared GameState, marks the unit unlocked, and runs
 * UpdateUnitCalculations, which computes single production before total because the total is built
 * from it.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Quadruple;
public abstract class UnitItem
{
    Quad _count;
    ObscuredInt _shards;
    protected List<UpgradeItem> _upgrades;
    public bool UpgradeAvailable;
    public bool ShowUpgradeAvailable;
    protected bool _unlocked;

    [NonSerialized] protected ElixirItem _elixirItem;

    [NonSerialized] public GameState GS;
    [NonSerialized] protected UnitData _unitData;

    public Quad TotalProductionPerSecond = 0, SingleProductionPerSecond = 0, ShardBenefit = 1;
    protected PLAYER_STAT_TYPE _playerStatType;
    public SKIN_TYPE SkinSelected;


    public abstract UnitData UnitData { get; }


    protected UnitItem()
    {
    }

    public Quad Count
    {
        get => _count;
        // Negative values clamp to zero, so setting -5 stores 0.
        set => _count = Quad.Max(0, value);
    }

    public ObscuredInt Shards
    {
        get => _shards;
        set
        {
            _shards = value;
            // Each set recomputes ShardBenefit as 1.1^shards, or 1.01^shards for energy units; 10
            // shards give about 2.59. The setter reads UnitData, so definitions must be loaded
            // first.
            ShardBenefit = Quad.Pow(UnitData.ResourceType == RESOURCE_TYPE.ENERGY ? 1.01 : 1.1, _shards);
        }
    }

    public virtual List<UpgradeItem> Upgrades
    {
        get => _upgrades;
    }

    public virtual bool Unlocked
    {
        get => _unlocked;
    }

    public virtual ElixirItem ElixirItem
    {
        get => _elixirItem;
    }
    
    public virtual PLAYER_STAT_TYPE PlayerStatType
    {
        get => _playerStatType;
    }

    public virtual void InitState()
    {
        GS = DataController.Instance.GS;
        _unlocked = true;
        UpdateUnitCalculations();
    }
    

    public virtual void UpdateUnitCalculations()
    {
        UpdateSingleProductionPerSecond();
        UpdateTotalProductionPerSecond();
    }

    public virtual void ProcessGameTime(float deltaTime)
    {
    }

    public virtual void AdjustCountAndPlayerStat(Quad delta, bool notifyPlayer = false)
    {
        // A zero delta does nothing. A negative delta lowers Count, never below zero, but leaves
        // the player stat alone and sends no notification.
        if (delta == 0)
        {
            return;
        }

        Count += delta;

        if (delta > 0)
        {
            GS.AdjustPlayerStat(PlayerStatType, delta);

            if (notifyPlayer)
            {
                // A delta of exactly 1 uses the singular name; any other amount uses the plural.
                var notificationTitle = (delta == 1 ? UnitData.Name : UnitData.Plural) + " Gained";
                var description = "Added [22FF22]+" + NumberFormatting.MegaFormat(delta) + "[-] " +
                                  (delta == 1 ? UnitData.Name : UnitData.Plural) + ".";
                
                NotificationsController.Instance.SpawnGenericNotification(
                    notificationTitle,
                    description,
                    UnitData.AssetName
                );
            }
        }
    }

    public virtual void UpdateUpgradeAvailableState()
    {
        UpgradeAvailable = false;
        ShowUpgradeAvailable = false;
    }

    public virtual void UpdateSingleProductionPerSecond()
    {
    }

    public virtual void UpdateTotalProductionPerSecond()
    {
    }

    public int SkinsAvailable()
    {
        // One default skin, plus one each for the gold and boss skins once they are unlocked.
        var skinCount = 1;

        if (GoldSkinUnlocked())
            skinCount++;

        if (BossSkinUnlocked())
            skinCount++;

        return skinCount;
    }

    public bool GoldSkinUnlocked()
    {
        // The gold skin needs 10 shards, unless both debug flags are on.
        return Shards >= 10 || (DataController.Instance.DebugMode && DataController.Instance.DebugUnlockAllSkins);
    }

    public bool BossSkinUnlocked()
    {
        // The boss skin needs an invasion unit of the matching type that has been defeated or
        // upgraded at least once; the base InvasionUnitType returns NONE.
        InvasionUnitItem matchingUnit = GS.InvasionUnits.Find(i => i.UnitType == InvasionUnitType());
        return matchingUnit != null && (matchingUnit.DefeatedOrUpgradedCount > 0 || (DataController.Instance.DebugMode && DataController.Instance.DebugUnlockAllSkins));
    }

    public virtual INVASION_UNIT_TYPE InvasionUnitType()
    {
        return INVASION_UNIT_TYPE.NONE;
    }
}
