/*
 * Calls helper functions directly, without playing a run. It pins enum values and checks SBUtils
 * costs, buy quantities, stat curves, durations, versions and leaderboard packing, along with
 * NumberFormatting.MegaFormat and the PooledObject pool. The format notation is swapped only
 * inside WithNotation, which restores it afterwards. The engine-backed tests reset EngineHost both
 * before and after. CountingPooledObject is a pooled subclass that counts resets, so the pool test
 * can see each take reset its object.
 */
using System;
using System.Linq;
using Quadruple;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's own helpers that the jobs rest on: the enum numbers the code reads, upgrade costs
/// over several levels, the buy-quantity modes, MegaFormat in each notation and magnitude,
/// version comparison, leaderboard packing and the object pool. NumberFormatting's notation and
/// the engine are global, so these run apart from other tests.
/// </summary>
[Collection("Own types (global state)")]
public class OwnTypesTests
{
    [Fact]
    public void EnumNumbersMatchTheLiteralsTheCodeReads()
    {
        // These pin enum values that code converts to or from integers; reordering an enum shifts
        // them and fails these checks.
        Assert.Equal(0, (int)PLAYER_STAT_TYPE.NONE);
        Assert.Equal(new[] { 39, 40, 66, 67, 70, 72 }, new[]
        {
            (int)PLAYER_STAT_TYPE.ASCENSIONS, (int)PLAYER_STAT_TYPE.CRYSTAL_EARNED, (int)PLAYER_STAT_TYPE.GOLD_BUGS_CAPTURED,
            (int)PLAYER_STAT_TYPE.SHARDS_EARNED, (int)PLAYER_STAT_TYPE.CRYSTALS_FUSED, (int)PLAYER_STAT_TYPE.HFL_CRYSTALS_FUSED
        });
        // The two drone stats must stay adjacent, with DRONES_HATCHED directly before
        // NUMBER_OF_DRONES_BOUGHT.
        Assert.Equal(PLAYER_STAT_TYPE.DRONES_HATCHED, PLAYER_STAT_TYPE.NUMBER_OF_DRONES_BOUGHT - 1);
        // MEAT_UNIT_TYPE holds exactly the values 0 through 20 in order, with no gaps, and ENDLESS
        // is 20.
        Assert.Equal(Enumerable.Range(0, 21), Enum.GetValues<MEAT_UNIT_TYPE>().Select(t => (int)t));
        Assert.Equal(MEAT_UNIT_TYPE.ENDLESS, (MEAT_UNIT_TYPE)20);
        Assert.Equal(0, (int)ENERGY_UNIT_TYPE.NEXUS);
        Assert.Equal(new[] { 0, 1, 2, 3 }, new[] { (int)GOLD_BUG_UPGRADE.ALCHEMY, (int)GOLD_BUG_UPGRADE.CHRONOMANCY, (int)GOLD_BUG_UPGRADE.ENTOMOLOGIST, (int)GOLD_BUG_UPGRADE.SCARAB_KING });
        Assert.Equal(new[] { 0, 1, 2 }, new[] { (int)SCREEN_BUTTON_POSITION.LEFT, (int)SCREEN_BUTTON_POSITION.MID, (int)SCREEN_BUTTON_POSITION.RIGHT });
        Assert.Equal(new[] { 0, 9, 18 }, new[] { (int)DIALOG_SEQUENCE.NONE, (int)DIALOG_SEQUENCE.FIRST_NEXUS_BOUGHT, (int)DIALOG_SEQUENCE.FIRST_ELIXIR });
        // ENERGY is 2.
        Assert.Equal(3, (int)RESOURCE_TYPE.ENERGY + 1);
        Assert.Equal(1, (int)LARVAE_UNIT_TYPE.PROTOPLASM);
    }

    [Theory]
    // A ratio: the first level 300 * 2 * 10^(1 + 1), the second ten times that.
    [InlineData(2, 300, 1, 10, 1, 2, 660000)]
    // Ratio 1: each level costs the same.
    [InlineData(5, 10, 3, 1, 0, 1, 50)]
    // No levels cost nothing.
    [InlineData(0, 300, 4, 10, 0, 1, 0)]
    public void UpgradeCostSumsTheGeometricPriceOfEachLevel(int levels, double start, int current, double ratio, int already, double multiplier, double expected)
    {
        double cost = (double)SBUtils.UpgradeCost(levels, start, current, ratio, already, multiplier);
        // The tolerance is relative, 1e-12 of the expected value. For the zero-level row it is 0,
        // so that result must be exactly 0.
        Assert.Equal(expected, cost, expected * 1e-12);
    }

    [Fact]
    public void UpgradeCostOfManyLevelsIsTheCostOfTheFirstOnesPlusTheRest()
    {
        // Buying 30 levels at once must cost the same as buying 12 and then 18 more with 12
        // already counted, checked as a ratio to twelve decimal places.
        Quad all = SBUtils.UpgradeCost(30, 10, 4, 2.45);
        Quad split = SBUtils.UpgradeCost(12, 10, 4, 2.45) + SBUtils.UpgradeCost(18, 10, 4, 2.45, 12);
        Assert.Equal(1d, (double)(all / split), 12);
    }

    [Theory]
    [InlineData(BUY_QTY_PREFERENCE.PERCENTAGE, 25, 10, 0, 2)]
    [InlineData(BUY_QTY_PREFERENCE.PERCENTAGE, 100, 7.9, 0, 7)]
    [InlineData(BUY_QTY_PREFERENCE.PERCENTAGE, 1, 50, 0, 1)]
    [InlineData(BUY_QTY_PREFERENCE.CUSTOM_PERCENTAGE, 50, 0.5, 0, 0)]
    [InlineData(BUY_QTY_PREFERENCE.CUSTOM_INTEGER, 40, 10, 0, 40)]
    [InlineData(BUY_QTY_PREFERENCE.CUSTOM_MAX_INTEGER, 50, 100, 20, 30)]
    [InlineData(BUY_QTY_PREFERENCE.CUSTOM_MAX_INTEGER, 50, 10, 20, 10)]
    [InlineData(BUY_QTY_PREFERENCE.CUSTOM_MAX_INTEGER, 50, 100, 60, 0)]
    public void BuyQuantityFollowsTheButtonsSetting(BUY_QTY_PREFERENCE preference, double qty, double maxPossible, double current, double expected)
    {
        // Both preferences and both quantities get the same value, so the result does not depend
        // on which of the pair is read.
        var info = new ScreenButtonBuyQtyInfo(preference, preference, qty, qty);
        // Traced rows: 25% of 10 is 2.5, giving 2; 100% of 7.9 gives 7; 1% of 50 is 0.5 yet gives
        // 1; and 50% of 0.5 gives 0. A custom maximum of 50 with 20 held gives 30, capped to 10
        // when only 10 are possible, and gives 0 when 60 are already held.
        Assert.Equal(expected, (double)SBUtils.DesiredGivenMaxPossible(maxPossible, info, current));
    }

    [Theory]
    [InlineData(NUMBER_FORMAT_NOTATION.SHORT_SCALE, "999.9", "999")]
    [InlineData(NUMBER_FORMAT_NOTATION.SHORT_SCALE, "8999.4", "8.999K")]
    [InlineData(NUMBER_FORMAT_NOTATION.SHORT_SCALE, "12500", "12.5K")]
    [InlineData(NUMBER_FORMAT_NOTATION.SHORT_SCALE, "-1500", "-1.5K")]
    [InlineData(NUMBER_FORMAT_NOTATION.SHORT_SCALE, "1E+306", "Zounds!")]
    [InlineData(NUMBER_FORMAT_NOTATION.SCIENTIFIC, "1.5E+400", "1.5e400")]
    [InlineData(NUMBER_FORMAT_NOTATION.ENGINEERING, "123460000", "123.5e6")]
    [InlineData(NUMBER_FORMAT_NOTATION.TWO_LETTER, "1E+15", "1aa")]
    [InlineData(NUMBER_FORMAT_NOTATION.TWO_LETTER, "1E+2043", "Zounds!")]
    [InlineData(NUMBER_FORMAT_NOTATION.SCIENTIFIC, "Infinity", "Zounds!")]
    public void MegaFormatWritesEachMagnitudeInTheChosenNotation(NUMBER_FORMAT_NOTATION notation, string value, string expected)
    {
        // The values are parsed into Quad, so magnitudes beyond double, such as 1.5E+400, reach
        // MegaFormat. Traced rows: 999.9 shows as 999 and 8999.4 as 8.999K, dropping digits rather
        // than rounding up. 1E+306, 1E+2043 in two-letter notation and Infinity all print Zounds!.
        WithNotation(notation, () => Assert.Equal(expected, NumberFormatting.MegaFormat(Quad.Parse(value))));
    }

    [Fact]
    public void MegaFormatOptionsControlDecimalsRoundingAndWords()
    {
        WithNotation(NUMBER_FORMAT_NOTATION.SHORT_SCALE, () =>
        {
            // With decimals off, 12500 rounds to 13K. By default 0.25 shows as 0, while false as
            // the second argument keeps 0.25.
            Assert.Equal("9K", NumberFormatting.MegaFormat(9000d, allowDecimals: false));
            Assert.Equal("13K", NumberFormatting.MegaFormat(12500d, allowDecimals: false));
            Assert.Equal("0.25", NumberFormatting.MegaFormat(0.25d, false));
            Assert.Equal("0", NumberFormatting.MegaFormat(0.25d));
            Assert.Equal("1.33", NumberFormatting.MegaFormat(1.331d, false, false));
            Assert.Equal("1.5 million", NumberFormatting.MegaFormat(1500000d, abbreviate: false));
            Assert.Equal("2 decillion", NumberFormatting.MegaFormat(2e33, abbreviate: false, forceUpdate: true));
        });
        // Typed quantities are matched against the suffix tables ignoring case: K is 1e3, M 1e6.
        foreach (var suffixes in new[] { NumberFormatting.shortScaleAbreviatedSuffixes, NumberFormatting.twoLetterSuffixes })
        {
            Assert.Equal(new[] { "k", "m", "b", "t" }, suffixes.Take(4).Select(s => s.ToLowerInvariant()));
            // No two entries may differ only by case, or a typed suffix would match more than one.
            Assert.Equal(suffixes.Length, suffixes.Select(s => s.ToLowerInvariant()).Distinct().Count());
        }
    }

    [Fact]
    public void StatCurvesStartAtOneAndDurationsReadInTwoUnits()
    {
        // Mutation benefits multiply production even before anything is invested.
        Assert.Equal(1d, (double)SBUtils.AsympStatCalc(0, 5, .001));
        Assert.Equal(1d, (double)SBUtils.LogStatCalc(0, .1, 10, .5));
        Assert.Equal(1d, (double)SBUtils.ExpStatCalc(0, .2, .001));
        // A huge input brings the asymptotic curve to its limit of 5.
        Assert.Equal(5d, (double)SBUtils.AsympStatCalc(1e9, 5, .001), 9);
        Assert.Equal(4d, (double)SBUtils.LogStatCalc(999, 1, 10, 1), 9);
        // Each further mutation costs more to unlock than the one before.
        Assert.True(SBUtils.MutationUnlockCost(1) > SBUtils.MutationUnlockCost(0));

        // Negative seconds show as 0s and fractions are dropped, so 45.9 shows as 45s. Each
        // duration shows its two largest units: 90061 is 86400 + 3600 + 61, which shows as 1d 1h.
        // 400 days is 365 + 35, which shows as 1y 35d.
        Assert.Equal(new[] { "0s", "45s", "2m 5s", "1h 0m", "1d 1h", "1y 35d" },
            new double[] { -3, 45.9, 125, 3600, 90061, 400 * 86400 }.Select(SBUtils.FormatSecondsAsTimeString));
        Assert.Equal("XIV", SBUtils.RomanNumeralsForInt(14));
    }

    [Theory]
    [InlineData("1.5.6", new[] { 1, 5, 6 })]
    [InlineData("2.0", new[] { 2, 0, 0 })]
    [InlineData("v1.10.3\n", new[] { 1, 10, 3 })]
    [InlineData(null, new[] { 0, 0, 0 })]
    public void VersionNumbersAreReadPartByPart(string version, int[] expected)
    {
        // Missing parts read as 0, a leading v and a trailing newline are ignored, and null gives
        // 0.0.0.
        Assert.Equal(expected, SBUtils.VersionNumbersFromString(version));
    }

    [Fact]
    public void OnlyALaterVersionIsNewerThanTheGames()
    {
        // The engine and the game statics are reset so the DataController found is the one created
        // here.
        EngineHost.Reset();
        Session.ResetGameStatics();
        try
        {
            // The scene is left unfinished so DataController is found without waking up.
            EngineHost.BeginScene();
            new GameObject("data").AddComponent<DataController>().GameVersion = "1.5.6";

            // The parts compare as numbers, so 1.10.0 is newer than 1.5.6. An equal, older, empty
            // or null version is not newer.
            Assert.True(SBUtils.VersionIsNewerThanCurrent("1.5.7"));
            Assert.True(SBUtils.VersionIsNewerThanCurrent("1.10.0"));
            Assert.True(SBUtils.VersionIsNewerThanCurrent("2.0"));
            Assert.False(SBUtils.VersionIsNewerThanCurrent("1.5.6"));
            Assert.False(SBUtils.VersionIsNewerThanCurrent("1.4.9"));
            Assert.False(SBUtils.VersionIsNewerThanCurrent(""));
            Assert.False(SBUtils.VersionIsNewerThanCurrent(null));
        }
        finally
        {
            EngineHost.Reset();
        }
    }

    [Fact]
    public void LeaderboardValuesSortAsTheNumbersAndComeBackToSixDigits()
    {
        // Zero and fractions below 1 pack to 0. Whole numbers up to six digits come back exactly,
        // but 1234567 keeps six significant digits and comes back as 1234560.
        Assert.Equal(0, SBUtils.LeaderboardValueFromQuad(0));
        Assert.Equal(0, SBUtils.LeaderboardValueFromQuad(0.5));
        foreach (long whole in new long[] { 1, 9, 10, 123, 999999 })
        {
            Assert.Equal((double)whole, (double)SBUtils.QuadFromLeaderboardValue(SBUtils.LeaderboardValueFromQuad(whole)));
        }
        Assert.Equal(1234560d, (double)SBUtils.QuadFromLeaderboardValue(SBUtils.LeaderboardValueFromQuad(1234567)));

        Quad huge = Quad.Parse("1.23456E+400");
        // 1.23456E+400 comes back to within 1e-9 of itself, while 1E+3000 saturates at
        // int.MaxValue.
        Assert.Equal(1d, (double)(SBUtils.QuadFromLeaderboardValue(SBUtils.LeaderboardValueFromQuad(huge)) / huge), 9);
        Assert.Equal(int.MaxValue, SBUtils.LeaderboardValueFromQuad(Quad.Parse("1E+3000")));

        var ascending = new[] { "1", "2", "999999", "1000000", "1000010", "5E+20", "5.00001E+20", "1E+300", "1E+400" }.Select(Quad.Parse).ToArray();
        var packed = ascending.Select(SBUtils.LeaderboardValueFromQuad).ToArray();
        // The packed values must rise strictly with the numbers, even for 5E+20 and 5.00001E+20,
        // which differ only in the sixth significant digit.
        Assert.Equal(packed.OrderBy(p => p), packed);
        Assert.Equal(packed.Length, packed.Distinct().Count());
    }

    [Fact]
    public void APooledObjectGoesBackToItsPrefabsPoolAndIsResetOnEachTake()
    {
        EngineHost.Reset();
        try
        {
            new GameObject("UI Object Pools");
            var parent = new GameObject("parent").transform;
            var prefab = new GameObject("item").AddComponent<CountingPooledObject>();

            // The first take makes a new copy rather than handing out the prefab. The copy has a
            // pool, is parented under the given transform, and has been reset once.
            var first = prefab.GetPooledInstance<CountingPooledObject>(parent);
            Assert.NotSame(prefab, first);
            Assert.NotNull(first.Pool);
            Assert.Same(parent, first.transform.parent);
            Assert.Equal(1, first.Resets);

            // Returning deactivates the object, and the next take hands back that same object,
            // reset a second time. A further take while it is in use makes a new one.
            first.ReturnToPool();
            Assert.False(first.gameObject.activeSelf);
            var again = prefab.GetPooledInstance<CountingPooledObject>(parent);
            Assert.Same(first, again);
            Assert.Equal(2, again.Resets);
            Assert.NotSame(first, prefab.GetPooledInstance<CountingPooledObject>(parent));

            // An object that came from no pool is destroyed instead.
            prefab.ReturnToPool();
            // Unity destroys objects at the end of a frame, so a frame runs before the check.
            // Unity's overloaded == makes a destroyed object compare equal to null.
            EngineHost.Frame(0.1f);
            Assert.True(prefab == null);
        }
        finally
        {
            EngineHost.Reset();
        }
    }

    /// <summary>
    /// Runs check under the given notation and restores the previous one even if an assertion
    /// throws.
    /// </summary>
    static void WithNotation(NUMBER_FORMAT_NOTATION notation, Action check)
    {
        var saved = NumberFormatting.NumberFormatNotation;
        NumberFormatting.NumberFormatNotation = notation;
        try
        {
            check();
        }
        finally
        {
            NumberFormatting.NumberFormatNotation = saved;
        }
    }
}

/// <summary>
/// Counts calls to ResetState and calls the base first, so the normal reset still runs; the pool
/// test reads Resets after each take.
/// </summary>
public class CountingPooledObject : PooledObject
{
    public int Resets;

    protected override void ResetState()
    {
        base.ResetState();
        Resets++;
    }
}

/// <summary>
/// xUnit runs test collections in parallel by default, and DisableParallelization keeps this
/// collection from running alongside any other.
/// </summary>
[CollectionDefinition("Own types (global state)", DisableParallelization = true)]
public class OwnTypesCollection
{
}
