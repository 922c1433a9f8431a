/*
 * Loads every game table from the Resources folder next to the test binaries, then checks enum by
 * enum that each type, id or sequence the game looks up has a row. All supplies each enum's values
 * and HasRowFor searches one table at a time. The checks read the GameData lists only after
 * GameData.LoadData has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's tables under src/Resources: each loads through GameData.LoadData with every row the code
/// looks up by type, id or sequence.
/// </summary>
public class DataTests
{
    /// <summary>
    /// Enum.GetValues returns one entry per named member, so two names that share a value would
    /// appear twice; Distinct keeps each value once.
    /// </summary>
    static IEnumerable<T> All<T>() where T : struct, Enum => Enum.GetValues<T>().Distinct();

    /// <summary>
    /// Fails on the first value that no row's key equals, naming the row type and that value. Each
    /// value costs a linear Find over all rows, and Find reports no match as null, which is why T
    /// must be a class.
    /// </summary>
    static void HasRowFor<T, E>(List<T> rows, Func<T, E> key, IEnumerable<E> values) where T : class
    {
        foreach (var v in values)
            Assert.True(rows.Find(r => EqualityComparer<E>.Default.Equals(key(r), v)) != null,
                typeof(T).Name + " has no row for " + v);
    }

    [Fact]
    public void EveryTableLoadsWithTheRowsTheCodeLooksUp()
    {
        // Points Resources at the copied folder before the tables load.
        Resources.Root = Path.Combine(AppContext.BaseDirectory, "Resources");
        GameData.LoadData();

        HasRowFor(GameData.MeatUnits, r => r.UnitType, All<MEAT_UNIT_TYPE>());
        HasRowFor(GameData.TerritoryUnits, r => r.UnitType, All<TERRITORY_UNIT_TYPE>());
        HasRowFor(GameData.EnergyUnits, r => r.UnitType, All<ENERGY_UNIT_TYPE>());
        // Only these two larvae types are required, not the whole enum.
        HasRowFor(GameData.LarvaeUnits, r => r.UnitType, new[] { LARVAE_UNIT_TYPE.LARVA, LARVAE_UNIT_TYPE.COCOON });
        HasRowFor(GameData.MutationUnits, r => r.UnitType, All<MUTATION_UNIT_TYPE>());
        // NONE is left out of the required rows.
        HasRowFor(GameData.InvasionUnits, r => r.UnitType, All<INVASION_UNIT_TYPE>().Where(t => t != INVASION_UNIT_TYPE.NONE));
        HasRowFor(GameData.Elixirs, r => r.ElixirType, All<ELIXIR_TYPE>());
        HasRowFor(GameData.GoldBugUpgrades, r => r.UpgradeType, All<GOLD_BUG_UPGRADE>());
        Assert.NotEmpty(GameData.Achievements);

        // Every product id Constants names.
        var ids = typeof(Constants).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => f.Name.StartsWith("IAPID_") && f.FieldType == typeof(string))
            .Select(f => (string)f.GetValue(null)).Distinct().ToList();
        // Without this, a reflection that found no id fields would let the next check pass with
        // nothing checked.
        Assert.NotEmpty(ids);
        HasRowFor(GameData.ShopItems, r => (string)r.IAPID, ids);

        // Every tutorial dialog but the second ascension's, whose trigger the game never finished.
        HasRowFor(GameData.GameDialog, r => r.DialogSequence,
            All<DIALOG_SEQUENCE>().Where(d => d != DIALOG_SEQUENCE.NONE && d != DIALOG_SEQUENCE.ASCENDED_TWICE));
        // Only header rows count here: each section needs one header row, while the other items
        // are not required per section.
        HasRowFor(GameData.SwarmpediaItems.Where(r => r.Header).ToList(), r => r.Section, All<SWARMPEDIA_SECTION>());
    }
}
