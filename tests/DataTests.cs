using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using I2.Loc;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's data under src/Resources: every table loads through GameData.LoadData, and each row the
/// code looks up by type, id or sequence is there.
/// </summary>
public class DataTests
{
    static readonly object Gate = new object();

    static DataTests()
    {
        lock (Gate)
        {
            Resources.Root = Path.Combine(AppContext.BaseDirectory, "Resources");
            GameData.LoadData();
        }
    }

    static IEnumerable<T> All<T>() where T : struct, Enum => Enum.GetValues<T>().Distinct();

    static void HasRowFor<T, E>(List<T> rows, Func<T, E> key, IEnumerable<E> values) where T : class
    {
        foreach (var v in values)
            Assert.True(rows.Find(r => EqualityComparer<E>.Default.Equals(key(r), v)) != null,
                typeof(T).Name + " has no row for " + v);
    }

    [Fact]
    public void EveryTableLoads()
    {
        Assert.NotEmpty(GameData.Achievements);
        Assert.NotEmpty(GameData.MeatUnits);
        Assert.NotEmpty(GameData.TerritoryUnits);
        Assert.NotEmpty(GameData.EnergyUnits);
        Assert.NotEmpty(GameData.LarvaeUnits);
        Assert.NotEmpty(GameData.MutationUnits);
        Assert.NotEmpty(GameData.GameDialog);
        Assert.NotEmpty(GameData.Elixirs);
        Assert.NotEmpty(GameData.ShopItems);
        Assert.NotEmpty(GameData.SwarmpediaItems);
        Assert.NotEmpty(GameData.GoldBugUpgrades);
        Assert.NotEmpty(GameData.InvasionUnits);
    }

    [Fact]
    public void EveryUnitTypeHasItsRow()
    {
        HasRowFor(GameData.MeatUnits, r => r.UnitType, All<MEAT_UNIT_TYPE>());
        HasRowFor(GameData.TerritoryUnits, r => r.UnitType, All<TERRITORY_UNIT_TYPE>());
        HasRowFor(GameData.EnergyUnits, r => r.UnitType, All<ENERGY_UNIT_TYPE>());
        HasRowFor(GameData.LarvaeUnits, r => r.UnitType, new[] { LARVAE_UNIT_TYPE.LARVA, LARVAE_UNIT_TYPE.COCOON });
        HasRowFor(GameData.MutationUnits, r => r.UnitType, All<MUTATION_UNIT_TYPE>());
        HasRowFor(GameData.InvasionUnits, r => r.UnitType, All<INVASION_UNIT_TYPE>().Where(t => t != INVASION_UNIT_TYPE.NONE));
        foreach (var r in GameData.InvasionUnits.Where(r => r.UnlockedBy != INVASION_UNIT_TYPE.NONE))
            Assert.Contains(GameData.InvasionUnits, o => o.UnitType == r.UnlockedBy);
    }

    [Fact]
    public void EveryElixirGoldBugUpgradeAchievementAndShopProductHasItsRow()
    {
        HasRowFor(GameData.Elixirs, r => r.ElixirType, All<ELIXIR_TYPE>());
        HasRowFor(GameData.GoldBugUpgrades, r => r.UpgradeType, All<GOLD_BUG_UPGRADE>());
        Assert.Equal(GameData.Achievements.Count, GameData.Achievements.Select(a => a.AchievementID).Distinct().Count());

        // Every product id Constants names, the four packs the shop requires among them.
        var ids = typeof(Constants).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => f.Name.StartsWith("IAPID_") && f.FieldType == typeof(string))
            .Select(f => (string)f.GetValue(null)).Distinct().ToList();
        Assert.NotEmpty(ids);
        HasRowFor(GameData.ShopItems, r => (string)r.IAPID, ids);
    }

    [Fact]
    public void EveryTutorialDialogAndSwarmpediaSectionHasItsRow()
    {
        HasRowFor(GameData.GameDialog, r => r.DialogSequence, new[]
        {
            DIALOG_SEQUENCE.INTRO, DIALOG_SEQUENCE.WELCOME, DIALOG_SEQUENCE.HATCHERY_UPGRADE_AVAILABLE,
            DIALOG_SEQUENCE.DRONE_FASTER_UPGRADE_AVAILABLE, DIALOG_SEQUENCE.TWINS_UPGRADE_AVAILABLE,
            DIALOG_SEQUENCE.EXPANSION_AVAILABLE, DIALOG_SEQUENCE.TERRITORY_SCREEN_UNLOCKED,
            DIALOG_SEQUENCE.ENERGY_SCREEN_UNLOCKED, DIALOG_SEQUENCE.MUTATION_SCREEN_UNLOCKED,
            DIALOG_SEQUENCE.FIRST_NEXUS_BOUGHT, DIALOG_SEQUENCE.THIRD_NEXUS_BOUGHT, DIALOG_SEQUENCE.FOURTH_NEXUS_BOUGHT,
            DIALOG_SEQUENCE.FIFTH_NEXUS_BOUGHT, DIALOG_SEQUENCE.EMPOWER_AVAILABLE, DIALOG_SEQUENCE.ASCENSION_AVAILABLE,
            DIALOG_SEQUENCE.ASCENDED, DIALOG_SEQUENCE.SWARM_LORDS_UNLOCKED, DIALOG_SEQUENCE.FIRST_ELIXIR,
            DIALOG_SEQUENCE.SWARM_LORD_DEFEATED, DIALOG_SEQUENCE.GOLD_SKIN_UNLOCKED, DIALOG_SEQUENCE.FIRST_SHARD,
            DIALOG_SEQUENCE.OFFLINE_EARNING, DIALOG_SEQUENCE.FIRST_GOLD_BUG, DIALOG_SEQUENCE.HFL_ACTIVATED
        });
        Assert.All(GameData.GameDialog, d => Assert.NotEmpty(d.DialogLines));
        HasRowFor(GameData.SwarmpediaItems.Where(r => r.Header).ToList(), r => r.Section, All<SWARMPEDIA_SECTION>());
    }

    [Fact]
    public void NothingTheCodeDividesByOrPaysWithIsZero()
    {
        Assert.All(GameData.MeatUnits.Where(r => r.UnitType != MEAT_UNIT_TYPE.MEAT), r => Assert.True(r.MeatCost > 0 && r.UnitProduction > 0));
        Assert.All(GameData.MeatUnits.Where(r => r.UnitType >= MEAT_UNIT_TYPE.QUEEN), r => Assert.True(r.UnitCost > 0));
        Assert.All(GameData.TerritoryUnits.Where(r => r.UnitType != TERRITORY_UNIT_TYPE.TERRITORY), r => Assert.True(r.MeatCost > 0 && r.ProductionPerSecond > 0));
        Assert.All(GameData.EnergyUnits.Where(r => r.UnitType >= ENERGY_UNIT_TYPE.LARVA_RUSH), r => Assert.True(r.EnergyCost > 0 && r.Val1 > 0));
        Assert.All(GameData.InvasionUnits, r => Assert.True(r.DefaultArmySize > 0));
        Assert.All(GameData.Elixirs, r => Assert.True(r.ElixirBenefit > 1 && r.ElixirDuration > 0));
        Assert.All(GameData.Achievements, r => Assert.True(r.RequirementCountToComplete > 0));
    }

    [Fact]
    public void EveryUnitRowHasItsTerms()
    {
        var rows = new List<UnitData>();
        rows.AddRange(GameData.MeatUnits);
        rows.AddRange(GameData.TerritoryUnits);
        rows.AddRange(GameData.EnergyUnits);
        rows.AddRange(GameData.LarvaeUnits);
        rows.AddRange(GameData.MutationUnits);
        rows.AddRange(GameData.InvasionUnits);
        foreach (var u in rows)
        {
            foreach (var text in new[] { u.Name, u.Plural, u.Description, u.Lol, u.BuyVerb, u.ProgressiveBuyVerb })
                Assert.False(string.IsNullOrEmpty(text), u.GetType().Name + " " + u.AssetName + " lacks a term");
        }
        Assert.All(GameData.MutationUnits, u => Assert.False(string.IsNullOrEmpty(u.BenefitReceiver)));
        Assert.Equal("Drone", GameData.MeatUnits.Find(r => r.UnitType == MEAT_UNIT_TYPE.DRONE).Name);
        Assert.False(string.IsNullOrEmpty(ScriptLocalization.Larvos_Description));
    }

    [Theory]
    [InlineData("larvae")]
    [InlineData("meat")]
    [InlineData("territory")]
    [InlineData("energy")]
    [InlineData("mutation")]
    [InlineData("invasion")]
    public void EveryBackgroundHasAPositionPerItem(string screen)
    {
        // Positions are indexed by the unit's enum value, so one per value up to the screen's highest.
        int positions = 1 + screen switch
        {
            "larvae" => (int)LARVAE_UNIT_TYPE.COCOON,
            "meat" => All<MEAT_UNIT_TYPE>().Max(v => (int)v),
            "territory" => All<TERRITORY_UNIT_TYPE>().Max(v => (int)v),
            "energy" => All<ENERGY_UNIT_TYPE>().Max(v => (int)v),
            "mutation" => All<MUTATION_UNIT_TYPE>().Max(v => (int)v),
            _ => All<INVASION_UNIT_TYPE>().Max(v => (int)v),
        };
        var prefab = Resources.Load<GameObject>("Backgrounds/" + screen + " background");
        var bsc = prefab.GetComponent<BackgroundSceneController>();
        Assert.NotNull(bsc.CameraPathController);
        Assert.NotNull(bsc.Background3D);
        Assert.NotNull(bsc.Background2D);
        Assert.True(bsc.UnitPositions.Count >= positions);
        Assert.All(bsc.UnitPositions, t => Assert.NotNull(t));
    }
}
