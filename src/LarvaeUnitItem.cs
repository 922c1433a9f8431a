/*
 * Models the larva and cocoon units: larva production is a product of hatchery levels, expansion
 * and mutagen multipliers, achievements, a mutation benefit, shards, two doubling conditions and
 * an active elixir. UpdateUnitCalculations refreshes the two stored multipliers before the base
 * calculation; UpdateSingleProductionPerSecond then builds the rate, and
 * UpdateTotalProductionPerSecond passes it through unchanged so ProcessGameTime can add it each
 * tick. The hatchery, expansion and cocooning upgrades are bought with meat, territory and meat
 * respectively, and the affordability helpers count how many levels can be bought at once. Only
 * LARVA has production, an elixir, a player stat and an invasion counterpart; COCOON unlocks once
 * cocooning is bought.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using CodeStage.AntiCheat.ObscuredTypes;
using Quadruple;

[Serializable]
public class LarvaeUnitItem : UnitItem, ISerializable
{
    public LARVAE_UNIT_TYPE UnitType;

    public UpgradeItem HatcheryUpgrade;
    /// <summary>
    /// Cost growth ratio and first-level cost passed to SBUtils.UpgradeCost for hatcheries, paid in
    /// meat.
    /// </summary>
    public const double HATCHERY_RATIO = 10.0d;
    public const int    HATCHERY_STARTING_COST = 300;
 
    public UpgradeItem ExpansionUpgrade;
    /// <summary>
    /// Cost growth ratio and first-level cost for expansions, paid in territory.
    /// </summary>
    public const double EXPANSIONS_RATIO = 2.45d;
    public const int EXPANSIONS_STARTING_COST = 10;
 
    public UpgradeItem CocooningUpgrade;
 
    /// <summary>
    /// Both multipliers start at 1 and are only changed for LARVA, so other types keep the neutral
    /// value.
    /// </summary>
    public Quad        ExpansionsMultiplier = 1;
    public Quad        MutagenMultiplier = 1;
 
    public LarvaeUnitItem(LARVAE_UNIT_TYPE unitType, UpgradeItem hatcheryUpgrade = null, UpgradeItem expansionUpgrade = null, UpgradeItem cocooningUpgrade = null, int count = 0)
    {
        UnitType = unitType;
 
        HatcheryUpgrade = hatcheryUpgrade;
        ExpansionUpgrade = expansionUpgrade;
        CocooningUpgrade = cocooningUpgrade;
        
        Count = count;
    }
 
    private LarvaeUnitItem(SerializationInfo info, StreamingContext context)
    {
        Count = Quad.Parse((string)info.GetValue("C", typeof(string)));
        UnitType = (LARVAE_UNIT_TYPE)info.GetValue("U", typeof(LARVAE_UNIT_TYPE));
        HatcheryUpgrade = (UpgradeItem)info.GetValue("H", typeof(UpgradeItem));
        ExpansionUpgrade = (UpgradeItem)info.GetValue("E", typeof(UpgradeItem));
        CocooningUpgrade = (UpgradeItem)info.GetValue("O", typeof(UpgradeItem));
        // Shards and the selected skin are optional in a save; a missing entry makes GetValue
        // throw, and the catch keeps the default.
        try
        {
            Shards = (int)info.GetValue("S", typeof(int));
        }
        catch { }
        try
        {
            SkinSelected = (SKIN_TYPE)info.GetValue("K", typeof(SKIN_TYPE));
        }
        catch { }
    }
 
    public override List<UpgradeItem> Upgrades
    {
        get
        {
            // Built once on first read in hatchery, expansion, cocooning order with null upgrades
            // left out; reassigning an upgrade field afterwards does not change the cached list.
            if(_upgrades == null)
            {
                _upgrades = new List<UpgradeItem>();
 
                if (HatcheryUpgrade != null)
                {
                    _upgrades.Add(HatcheryUpgrade);
                }
                if (ExpansionUpgrade != null)
                {
                    _upgrades.Add(ExpansionUpgrade);
                }
                if (CocooningUpgrade != null)
                {
                    _upgrades.Add(CocooningUpgrade);
                }
            }
            return _upgrades;
        }
    }
 
    public override bool Unlocked
    {
        get
        {
            if(GlobalUIController.Instance.RevealAllUnits)
            {
                return true;
            }

            bool enabled;

            switch (UnitType)
            {
                case LARVAE_UNIT_TYPE.LARVA:
                    enabled = true;
                    break;
                case LARVAE_UNIT_TYPE.COCOON:
                    // The cocoon checks the cocooning upgrade on GS.Larvae rather than on its own
                    // fields.
                    enabled = GS.Larvae.CocooningUpgrade.Count > 0;
                    break;
                default:
                    // NONE and any other type throw here, so only LARVA and COCOON may be queried.
                    throw new ArgumentOutOfRangeException();
            }
 
            // Notifies only on the read where the unit first becomes enabled, since _unlocked is
            // overwritten with enabled below.
            if(enabled && !_unlocked)
            {
                UnityEngine.Debug.Log(">>> " + UnitData.Name + " unlocked");

                Singleton<NotificationsController>.Instance.AddNewUnitNotification(UnitData, RESOURCE_TYPE.LARVAE);

                if(GlobalUIController.Instance.CurrentScreenController.ScreenResourceType == RESOURCE_TYPE.LARVAE)
                {
                    // Set before resetting the screen so a nested read of Unlocked during the
                    // reset sees true and does not notify again.
                    _unlocked = true;

                    Singleton<GlobalUIController>.Instance.CurrentScreenController.ResetScreenItems();
                }
            }
 
            _unlocked = enabled;
 
            return _unlocked;
        }
    }
 
    public override ElixirItem ElixirItem
    {
        get
        {
            if (_elixirItem != null)
            {
                return _elixirItem;
            }
 
            // Only LARVA has an elixir (WOOHOO); for other types the result stays null and the
            // lookup is retried on every read.
            switch (UnitType)
            {
                case LARVAE_UNIT_TYPE.LARVA:
                    _elixirItem = GS.ElixirItems.Find(i => i.ElixirType == ELIXIR_TYPE.WOOHOO);
                    break;
            }
 
            return _elixirItem;
        }
    }

    public override UnitData UnitData
    {
        get
        {
            _unitData = _unitData ?? GameData.LarvaeUnits.Find(i => i.UnitType == UnitType);
 
            return _unitData;
        }
    }
 
    public override PLAYER_STAT_TYPE PlayerStatType
    {
        get
        {
            // NONE marks "not computed", so types other than LARVA run the switch on every read.
            if (_playerStatType != PLAYER_STAT_TYPE.NONE)
            {
                return _playerStatType;
            }
 
            switch (UnitType)
            {
                case LARVAE_UNIT_TYPE.LARVA:
                    _playerStatType = PLAYER_STAT_TYPE.LARVAE_SPAWNED;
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
        info.AddValue("C", Count.ToString());
        info.AddValue("U", UnitType);
        info.AddValue("H", HatcheryUpgrade);
        info.AddValue("E", ExpansionUpgrade);
        info.AddValue("O", CocooningUpgrade);
        // Shards is written as an int to match the int read in the deserialising constructor.
        info.AddValue("S", (int)Shards);
        info.AddValue("K", SkinSelected);
    }
	
	public override void ProcessGameTime(float deltaTime)
	{
		AdjustCountAndPlayerStat(deltaTime * TotalProductionPerSecond);
	}

    public override void UpdateUnitCalculations()
    {
        // Refreshing the stored multipliers first means the base calculation sees current values
        // when it works out production.
        UpdateExpansionsMultiplier();
        UpdateMutagenMultiplier();

        base.UpdateUnitCalculations();
    }
 
    public int MaxPossibleHatcheriesUpgrades()
    {
        int upgradeLevels = 0;
 
        // Tries one more level at a time and stops at the first unaffordable total or at
        // Constants.MAX_POSSIBLE_UPGRADES; returns 0 when even one level is unaffordable.
        while(upgradeLevels < Constants.MAX_POSSIBLE_UPGRADES)
        {
            if (CanAffordHatcheriesUpgradeLevels(upgradeLevels + 1))
            {
                upgradeLevels++;
            }
            else
            {
                break;
            }
        }
 
        return upgradeLevels;
    }
 
    public bool CanAffordHatcheriesUpgradeLevels(int upgradeLevels)
    {
        // Cost of buying upgradeLevels more levels on top of the current hatchery level, checked
        // against current meat; needs HatcheryUpgrade to be set.
        Quad cost = SBUtils.UpgradeCost(upgradeLevels, HATCHERY_STARTING_COST, HatcheryUpgrade.Count, HATCHERY_RATIO);
 
        return cost <= GS.Meat.Count;
    }
 
    public int MaxPossibleExpansionsUpgrades()
    {
        int upgradeLevels = 0;
 
        while (upgradeLevels < Constants.MAX_POSSIBLE_UPGRADES)
        {
            if (CanAffordExpansionsUpgradeLevels(upgradeLevels + 1))
            {
                upgradeLevels++;
            }
            else
            {
                break;
            }
        }
 
        return upgradeLevels;
    }
 
    public bool CanAffordExpansionsUpgradeLevels(int upgradeLevels)
    {
        // Same check for expansions, priced from the current expansion level and paid in
        // territory; needs ExpansionUpgrade to be set.
        Quad cost = SBUtils.UpgradeCost(upgradeLevels, EXPANSIONS_STARTING_COST, ExpansionUpgrade.Count, EXPANSIONS_RATIO);
 
        return cost <= GS.Territory.Count;
    }
 
    public override void UpdateUpgradeAvailableState()
    {
        base.UpdateUpgradeAvailableState();
 
        switch (UnitType)
        {
            // Cocoons have no upgrades, so nothing beyond the base state is updated.
            case LARVAE_UNIT_TYPE.COCOON:
                break;
            case LARVAE_UNIT_TYPE.LARVA:
                HatcheryUpgrade.UpgradeAvailable = CanAffordHatcheriesUpgradeLevels(1);
                ExpansionUpgrade.UpgradeAvailable = CanAffordExpansionsUpgradeLevels(1);
                // Cocooning is a one-time purchase: it needs none bought yet, enough meat and at
                // least four NEXUS energy units.
                CocooningUpgrade.UpgradeAvailable = CocooningUpgrade.Count == 0 && GS.Meat.Count >= Constants.COCOONING_COST && GS.EnergyUnits.Find(i => i.UnitType == ENERGY_UNIT_TYPE.NEXUS).Count >= 4;
                UpgradeAvailable = HatcheryUpgrade.UpgradeAvailable || ExpansionUpgrade.UpgradeAvailable || CocooningUpgrade.UpgradeAvailable;
                // The badge is shown only for an affordable upgrade whose availability treatment
                // is SHOWN, while UpgradeAvailable counts any affordable one.
                ShowUpgradeAvailable = (HatcheryUpgrade.UpgradeAvailable && HatcheryUpgrade.UpgradeAvailabilityTreatment == UPGRADE_AVAILABILITY_TREATMENT.SHOWN) ||
                                       (ExpansionUpgrade.UpgradeAvailable && ExpansionUpgrade.UpgradeAvailabilityTreatment == UPGRADE_AVAILABILITY_TREATMENT.SHOWN) ||
                                       (CocooningUpgrade.UpgradeAvailable && CocooningUpgrade.UpgradeAvailabilityTreatment == UPGRADE_AVAILABILITY_TREATMENT.SHOWN);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
 
    public override void UpdateSingleProductionPerSecond()
    {
        switch (UnitType)
        {
            case LARVAE_UNIT_TYPE.NONE:
                SingleProductionPerSecond = 0;
                break;
            case LARVAE_UNIT_TYPE.LARVA:
                // For example hatchery level 4 gives 5, 50 achievement points give 1.5, and with
                // every other factor at 1 the rate is 7.5 per second. Each shard adds 10%, and the
                // rate doubles for an owned purchase and again once the invasion larva has been
                // defeated.
                SingleProductionPerSecond = (1 + HatcheryUpgrade.Count) *
                                            ExpansionsMultiplier *
                                            (1 + (GS.AchievementPointsEarned / 100d)) *
                                            MutagenMultiplier *
                                            GS.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTATION_LARVA).Benefit() *
                                            Quad.Pow(1.1, Shards) *
                                            (GS.PurchaseItemOwned("com.britelix.swarmsimulator.packnoads") ? 2 : 1) *
                                            ((GS.InvasionUnits.Find(i => i.UnitType == INVASION_UNIT_TYPE.LARVA).DefeatedOrUpgradedCount > 0) ? 2 : 1);

                // The elixir benefit applies only while its duration is above zero and is
                // multiplied on top of every other factor.
                if (ElixirItem.Duration > 0)
                {
                    SingleProductionPerSecond *= ElixirItem.ElixirData.ElixirBenefit;
                }
                break;
            default:
                SingleProductionPerSecond = 0;
                break;
        }
    }
 
    public override void UpdateTotalProductionPerSecond()
    {
        switch (UnitType)
        {
            case LARVAE_UNIT_TYPE.NONE:
                TotalProductionPerSecond = 0;
                break;
            case LARVAE_UNIT_TYPE.LARVA:
                // Total equals the single-unit rate and is not multiplied by Count, so larva
                // output does not grow with the number of larvae held.
                TotalProductionPerSecond = SingleProductionPerSecond;
                break;
            default:
                TotalProductionPerSecond = 0;
                break;
        }
    }

    
    private void UpdateExpansionsMultiplier()
    {
        // Each expansion level compounds by 10%; for example level 10 gives 1.1^10 ≈ 2.59.
        if (UnitType == LARVAE_UNIT_TYPE.LARVA) ExpansionsMultiplier = 1 * Quad.Pow(1.1, ExpansionUpgrade.Count);
    }

    private void UpdateMutagenMultiplier()
    {
        if (UnitType == LARVAE_UNIT_TYPE.LARVA) MutagenMultiplier = GS.Mutagen.Benefit();
    }

    public override INVASION_UNIT_TYPE InvasionUnitType()
    {
        // Links a larva unit to its invasion counterpart; cocoons have none, and any other type
        // throws.
        switch (UnitType)
        {
            case LARVAE_UNIT_TYPE.LARVA:
                return INVASION_UNIT_TYPE.LARVA;
            case LARVAE_UNIT_TYPE.COCOON:
                return INVASION_UNIT_TYPE.NONE;
            
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
