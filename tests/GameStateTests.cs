/*
 * Exercises GameState on tables that the static constructor loads unless they are already present.
 * The areas covered are a Json.NET save and read-back, the repair of a trimmed older save through
 * SanityCheckGameState, Ascend, the screen unlocks, the rocket-fuel cap, gold bug spending, and
 * smaller rules for stats, the HFL, mutagen and skins. PlayedGame builds one state with values set
 * across units, stats, preferences and timers, and the round-trip and Ascend tests start from it;
 * the other tests start from a new GameState. MeatUnit reaches units by enum index, so it assumes
 * the lists are in enum order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quadruple;
using UnityEngine;
using Xunit;

/// <summary>
/// GameState: the save round trip, an older save's repair, Ascend, the screen unlocks,
/// rocket fuel's cap, gold bugs and the smaller rules. The tables come from src/Resources through
/// GameData.LoadData (the achievements list and the units' shard bonus read them).
/// </summary>
public class GameStateTests
{
    /// <summary>
    /// Guards the check-then-load in the static constructor.
    /// </summary>
    static readonly object Gate = new object();

    /// <summary>
    /// Runs once before this class's first test. If another class has already filled
    /// GameData.Achievements, the tables are not loaded again.
    /// </summary>
    static GameStateTests()
    {
        lock (Gate)
        {
            if (GameData.Achievements == null)
            {
                Resources.Root = Path.Combine(AppContext.BaseDirectory, "Resources");
                GameData.LoadData();
            }
        }
    }

    /// <summary>
    /// Distinct drops the duplicate values that aliased enum names would add.
    /// </summary>
    static IEnumerable<T> All<T>() where T : struct, Enum => Enum.GetValues<T>().Distinct();

    // The same calls as DataController.JsonSerializeGameState / DeserializeJsonGameState.
    static string Save(GameState gs) => JsonConvert.SerializeObject(gs);
    /// <summary>
    /// Returns null for the text null and for an empty string, as AnEmptyOrNullSaveIsNoState
    /// expects.
    /// </summary>
    static GameState Load(string json) => JsonConvert.DeserializeObject<GameState>(json);

    /// <summary>
    /// Finds the MUTAGEN_INACTIVE item by search and returns null if the list has none.
    /// </summary>
    static MutationUnitItem Dormant(GameState gs) => gs.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTAGEN_INACTIVE);
    /// <summary>
    /// Indexes by the enum's value, which only works while MeatUnits is in enum order; the repair
    /// test asserts that order.
    /// </summary>
    static MeatUnitItem MeatUnit(GameState gs, MEAT_UNIT_TYPE t) => gs.MeatUnits[(int)t];

    // ---------------------------------------------------------------- save round trip

    static GameState PlayedGame()
    {
        // Each value below differs from the default, so a field the save lost would change the
        // second save's text. The Update calls at the end set the derived values the round-trip
        // test compares.
        var gs = new GameState();

        // Twenty significant digits and an exponent of 4000 are beyond a double's range, so
        // reading back this exact text shows the Quad was written in full.
        gs.Meat.Count = Quad.Parse("1.2345678901234567891E+4000");
        MeatUnit(gs, MEAT_UNIT_TYPE.DRONE).Count = 12345;
        MeatUnit(gs, MEAT_UNIT_TYPE.DRONE).Shards = 12;
        MeatUnit(gs, MEAT_UNIT_TYPE.DRONE).SkinSelected = SKIN_TYPE.GOLD;
        MeatUnit(gs, MEAT_UNIT_TYPE.DRONE).TwinsUpgrade.Count = 7;
        MeatUnit(gs, MEAT_UNIT_TYPE.QUEEN).FasterUpgrade.Count = 3;
        MeatUnit(gs, MEAT_UNIT_TYPE.QUEEN).FasterUpgrade.UpgradeAvailabilityTreatment = UPGRADE_AVAILABILITY_TREATMENT.AT_2X;
        // A fraction, so the larvae count must not come back as a whole number.
        gs.Larvae.Count = Quad.Parse("0.1");
        gs.Larvae.HatcheryUpgrade.Count = 41;
        gs.Larvae.ExpansionUpgrade.Count = 80;
        gs.Cocoons.Count = 99;
        gs.Territory.Count = 555;
        gs.TerritoryUnits[(int)TERRITORY_UNIT_TYPE.SWARMLING].EmpowerUpgrade.Count = 2;
        gs.TerritoryUnits[(int)TERRITORY_UNIT_TYPE.SWARMLING].Count = 150;
        gs.Energy.Count = 777.5;
        gs.Crystal.Count = 321;
        gs.EnergyUnits[(int)ENERGY_UNIT_TYPE.NEXUS].Count = 3;
        gs.Mutagen.Count = 42;
        gs.Mutagen.AscensionUpgrade.Count = 2;
        Dormant(gs).Count = 17;
        var larvaMutation = gs.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTATION_LARVA);
        larvaMutation.Active = true;
        larvaMutation.Count = 5;
        gs.HFL.DefeatedOrUpgradedCount = 2;
        gs.HFL.Count = 1500;
        var boss = gs.InvasionUnits.Find(i => i.UnitType == INVASION_UNIT_TYPE.QUEEN);
        boss.DefeatedOrUpgradedCount = 1;
        boss.Count = 60;
        gs.ElixirItems[(int)ELIXIR_TYPE.WARPER].Count = 4;
        gs.ElixirItems[(int)ELIXIR_TYPE.FEAST].Duration = 12.5f;
        gs.AchievementItems[0].DateEarned = 1600000000.25;

        // A stat value far beyond a double's range, stored in the stats list rather than on a
        // unit.
        gs.SetPlayerStatToValue(PLAYER_STAT_TYPE.MEAT_GENERATED, Quad.Parse("9.87654321E+1234"));
        gs.SetPlayerStatToValue(PLAYER_STAT_TYPE.ASCENSIONS, 2);
        gs.SetPlayerStatToValue(PLAYER_STAT_TYPE.QUEENS_HATCHED, 10);
        gs.SetPlayerStatToValue(PLAYER_STAT_TYPE.GOLD_BUGS_CAPTURED, 75);
        gs.SetPlayerStatToValue(PLAYER_STAT_TYPE.ACTIVE_MUTATIONS, 1);
        gs.DialogsStarted.Add((int)DIALOG_SEQUENCE.FIRST_ELIXIR);
        gs.DialogsFinished.Add((int)DIALOG_SEQUENCE.FIRST_NEXUS_BOUGHT);
        gs.SetIntPlayerPref(PLAYER_PREFERENCE.NUMBER_NOTATION, 2);
        gs.SetFloatPlayerPref(PLAYER_PREFERENCE.MUSIC_VOLUME, 0.3f);
        gs.SetStringPlayerPref(PLAYER_PREFERENCE.LAST_APP_RELEASE_NOTES_VERSION_SEEN, "1.6.0");
        // Sets the screen unlock flags from the counts above, so they are saved as they would be
        // in play.
        gs.CheckScreenUnlockStates();

        // The ascension cost is set before any fuel is added, because AdjustRocketFuel stops at
        // that cost.
        gs.UpdateAscensionCost();
        gs.AdjustRocketFuel(3.25);
        // Makes the QUEEN invasion unit the active one. After loading, the copy's
        // ActiveInvasionUnit must be that same list item again.
        gs.UpdateActiveInvasionUnitAndType(INVASION_UNIT_TYPE.QUEEN);
        gs.InvasionTimeRemaining = 1234.5f;
        gs.WarCryTimeRemaining = 60f;
        gs.GoldBugUpgrades[0] = 2;
        gs.GoldBugUpgrades[3] = 1;
        gs.TimeToNextGoldBug = 33.5f;
        // These times carry milliseconds and the UTC kind, so a save that dropped either would
        // write different text the second time.
        gs.AdsWatched.Add(new DateTime(2024, 5, 6, 7, 8, 9, 321, DateTimeKind.Utc));
        gs.PurchaseItems.Add(new PurchaseItem(Constants.IAPID_PACK_NO_ADS, 1));
        gs.LastKnownServerTime = new DateTime(2024, 5, 6, 8, 0, 0, 5, DateTimeKind.Utc);
        gs.StartedPlaying = new DateTime(2023, 1, 2, 3, 4, 5, 678, DateTimeKind.Utc);
        gs.GameSaveVersion = "1.6.0";
        gs.FailedPlayerAuth = true;
        // Keyed by resource and button position: one entry holds a Quad beyond a double's range,
        // the other a percentage.
        gs.ScreenButtonsBuyQtyInfo[GameState.BuyQtyKey(RESOURCE_TYPE.MEAT, SCREEN_BUTTON_POSITION.MID)] =
            new ScreenButtonBuyQtyInfo(BUY_QTY_PREFERENCE.CUSTOM_INTEGER, BUY_QTY_PREFERENCE.CUSTOM_MAX_INTEGER, 7, Quad.Parse("2.5E+30"));
        gs.ScreenButtonsBuyQtyInfo[GameState.BuyQtyKey(RESOURCE_TYPE.INVASION, SCREEN_BUTTON_POSITION.MID)] =
            new ScreenButtonBuyQtyInfo(BUY_QTY_PREFERENCE.PERCENTAGE, BUY_QTY_PREFERENCE.CUSTOM_PERCENTAGE, 25, 25);
        // These three set the HFL costs, the HFL drain and the cached mutagen total from the state
        // above. The round-trip test compares two of them on the copy.
        gs.UpdateHFLLevelAndCosts();
        gs.UpdateHFLDrain();
        gs.UpdateCachedMutagenSpent();
        return gs;
    }

    [Fact]
    public void SaveReadBackKeepsWhatTheJobsRead()
    {
        var a = PlayedGame();
        // b is the state as a later session would read it back.
        var b = Load(Save(a));

        // All that is written reads back as it was: a second save writes the same text, Quads to the last digit.
        Assert.Equal(Save(a), Save(b));
        Assert.Equal("1.2345678901234567891E+4000", b.Meat.Count.ToString());

        // The copy's shortcuts are its own items, and what follows from the saved state comes back the same.
        Assert.Same(b.MeatUnits[0], b.Meat);
        // The active invasion unit must be the copy's own list item, not a separate object.
        Assert.Same(b.InvasionUnits.Find(i => i.UnitType == INVASION_UNIT_TYPE.QUEEN), b.ActiveInvasionUnit);
        // These must match after loading, whether they are saved or rebuilt.
        Assert.Equal(a.CostToShootHFL, b.CostToShootHFL);
        Assert.Equal(a.CachedTotalMutagenSpent, b.CachedTotalMutagenSpent);
    }

    [Fact]
    public void AnEmptyOrNullSaveIsNoState()
    {
        Assert.Null(Load("null"));
        Assert.Null(Load(""));
    }

    [Fact]
    public void AnOlderSaveIsRepairedSoTheJobsCanIndexIt()
    {
        // A new state's save, changed below the way an earlier save might differ.
        var json = JObject.Parse(Save(new GameState()));
        ((JArray)json["MeatUnits"]).Last.Remove();                       // a tier added later
        ((JArray)json["EnergyUnits"]).First.Remove();                    // out of order once re-added
        ((JObject)json["MeatUnits"][(int)MEAT_UNIT_TYPE.DRONE])["F"] = null; // an upgrade added later
        ((JObject)json["MutationUnits"][0]).Remove("Q");                 // no ascension upgrade yet
        // Keeps only 40 stats; the repair must grow the list past the highest stat index so that
        // any stat can be indexed.
        json["PlayerStats"] = new JArray(((JArray)json["PlayerStats"]).Take(40));
        // Empties the buy-quantity map; the repair must restore at least the INVASION/MID key,
        // which the HFL test uses to set the drain.
        json["ScreenButtonsBuyQtyInfo"] = new JObject();
        // Two elixirs are left; the repair must bring back one item per ELIXIR_TYPE, WARPER among
        // them.
        json["ElixirItems"] = new JArray(json["ElixirItems"].Take(2));
        // No achievements; afterwards there must be one item per loaded achievement.
        json["AchievementItems"] = new JArray();
        // The gold bug levels are missing altogether; four must come back.
        json.Remove("GoldBugUpgrades");
        json["DialogsFinished"] = null;
        // The ascensions stat is given as a string. The test expects the mutagen's ascension
        // upgrade, removed above, to come back at this count of 3.
        json["PlayerStats"][(int)PLAYER_STAT_TYPE.ASCENSIONS] = "3";

        // The asserts read the state only after the SanityCheckGameState call.
        var gs = Load(json.ToString());
        gs.SanityCheckGameState();

        // Each slot must hold its own type again, although one meat tier was missing and the
        // energy list started at its second item.
        foreach (var t in All<MEAT_UNIT_TYPE>())
            Assert.Equal(t, gs.MeatUnits[(int)t].UnitType);
        foreach (var t in All<ENERGY_UNIT_TYPE>())
            Assert.Equal(t, gs.EnergyUnits[(int)t].UnitType);
        Assert.NotNull(MeatUnit(gs, MEAT_UNIT_TYPE.DRONE).FasterUpgrade);
        Assert.Equal(3, gs.Mutagen.AscensionUpgrade.Count);
        Assert.True(gs.PlayerStats.Count > All<PLAYER_STAT_TYPE>().Max(t => (int)t));
        Assert.Equal(All<ELIXIR_TYPE>().Count(), gs.ElixirItems.Count);
        Assert.NotNull(gs.ElixirItems.Find(e => e.ElixirType == ELIXIR_TYPE.WARPER));
        Assert.Equal(GameData.Achievements.Count, gs.AchievementItems.Count);
        Assert.Equal(4, gs.GoldBugUpgrades.Count);
        Assert.NotNull(gs.DialogsFinished);
        Assert.True(gs.ScreenButtonsBuyQtyInfo.ContainsKey(GameState.BuyQtyKey(RESOURCE_TYPE.INVASION, SCREEN_BUTTON_POSITION.MID)));
        // The Energy shortcut must point at the reordered list's ENERGY item.
        Assert.Same(gs.EnergyUnits[(int)ENERGY_UNIT_TYPE.ENERGY], gs.Energy);
    }

    // ---------------------------------------------------------------- Ascend

    [Fact]
    public void AscendKeepsWhatItKeepsAndRestartsTheRest()
    {
        // Starts from the played game, so there is something to keep and something to reset.
        var gs = PlayedGame();
        // Fuel is set to the full ascension cost, the most AdjustRocketFuel allows.
        gs.RocketFuel = gs.AscensionCost;
        // Nonzero, so that its reset to zero by Ascend can be seen.
        gs.SetPlayerStatToValue(PLAYER_STAT_TYPE.MEAT_GENERATED_THIS_ASCENSION, 5);
        // The lifetime meat stat before ascending; it must be unchanged after.
        var meatGenerated = gs.PlayerStats[(int)PLAYER_STAT_TYPE.MEAT_GENERATED];

        gs.Ascend();

        // The run restarts: the units, their upgrades and this ascension's stats.
        Assert.Equal((Quad)Constants.STARTING_MEAT, gs.Meat.Count);
        Assert.Equal(Quad.Zero, MeatUnit(gs, MEAT_UNIT_TYPE.DRONE).Count);
        Assert.Equal(0, MeatUnit(gs, MEAT_UNIT_TYPE.DRONE).TwinsUpgrade.Count);
        Assert.Equal(Quad.Zero, gs.PlayerStats[(int)PLAYER_STAT_TYPE.MEAT_GENERATED_THIS_ASCENSION]);

        // Kept: crystals, shards and skins, mutations, lifetime stats; the shortcuts follow the new lists.
        Assert.Equal((Quad)321, gs.Crystal.Count);
        Assert.Equal(12, (int)MeatUnit(gs, MEAT_UNIT_TYPE.DRONE).Shards);
        Assert.Equal(SKIN_TYPE.GOLD, MeatUnit(gs, MEAT_UNIT_TYPE.DRONE).SkinSelected);
        Assert.True(gs.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTATION_LARVA).Active);
        Assert.Equal(meatGenerated, gs.PlayerStats[(int)PLAYER_STAT_TYPE.MEAT_GENERATED]);
        // The Meat shortcut must be the new list's first item, not the one from before Ascend.
        Assert.Same(gs.MeatUnits[0], gs.Meat);
    }

    // ---------------------------------------------------------------- unlocks

    [Fact]
    public void TerritoryOpensAtTenQueensAndStaysOpen()
    {
        var gs = new GameState();
        // One queen short of the threshold leaves the screen locked.
        MeatUnit(gs, MEAT_UNIT_TYPE.QUEEN).Count = Constants.QUEENS_TO_UNLOCK_TERRITORY_SCREEN - 1;
        gs.CheckTerritoryScreenUnlock();
        Assert.False(gs.TerritoryScreenUnlocked);

        MeatUnit(gs, MEAT_UNIT_TYPE.QUEEN).Count = Constants.QUEENS_TO_UNLOCK_TERRITORY_SCREEN;
        gs.CheckTerritoryScreenUnlock();
        Assert.True(gs.TerritoryScreenUnlocked);

        // Dropping to zero queens and checking every unlock again must not lock the screen.
        MeatUnit(gs, MEAT_UNIT_TYPE.QUEEN).Count = 0;
        gs.CheckScreenUnlockStates();
        Assert.True(gs.TerritoryScreenUnlocked);
    }

    [Fact]
    public void EnergyOpensAtAHundredTerritoryUnitsAndStaysOpen()
    {
        var gs = new GameState();
        // Territory's own count is not summed; only the units below are.
        gs.Territory.Count = 1000;   // territory itself is not a unit
        // 60 + 39 = 99 units, one short.
        gs.TerritoryUnits[(int)TERRITORY_UNIT_TYPE.SWARMLING].Count = 60;
        gs.TerritoryUnits[(int)TERRITORY_UNIT_TYPE.STINGER].Count = 39;
        gs.CheckEnergyScreenUnlock();
        Assert.False(gs.EnergyScreenUnlocked);

        // 60 + 40 = 100 reaches the threshold.
        gs.TerritoryUnits[(int)TERRITORY_UNIT_TYPE.STINGER].Count = 40;
        gs.CheckEnergyScreenUnlock();
        Assert.True(gs.EnergyScreenUnlocked);

        // Now only 40 units, but the screen stays open once opened.
        gs.TerritoryUnits[(int)TERRITORY_UNIT_TYPE.SWARMLING].Count = 0;
        gs.CheckScreenUnlockStates();
        Assert.True(gs.EnergyScreenUnlocked);
    }

    [Fact]
    public void MutationsOpenAtEightyExpansionsOrFortyHatcheries()
    {
        var byExpansions = new GameState();
        // Both counts are one level short, so neither path opens the screen.
        byExpansions.Larvae.ExpansionUpgrade.Count = Constants.MIN_EXPANSIONS_LEVEL_TO_GRANT_MUTAGEN - 1;
        byExpansions.Larvae.HatcheryUpgrade.Count = Constants.MIN_HATCHERIES_LEVEL_TO_GRANT_MUTAGEN - 1;
        byExpansions.CheckMutationScreenUnlock();
        Assert.False(byExpansions.MutationScreenUnlocked);
        byExpansions.Larvae.ExpansionUpgrade.Count = Constants.MIN_EXPANSIONS_LEVEL_TO_GRANT_MUTAGEN;
        byExpansions.CheckMutationScreenUnlock();
        Assert.True(byExpansions.MutationScreenUnlocked);

        var byHatcheries = new GameState();
        // Hatcheries alone reach the mutation threshold. The full check opens mutations but not
        // invasion.
        byHatcheries.Larvae.HatcheryUpgrade.Count = Constants.MIN_HATCHERIES_LEVEL_TO_GRANT_MUTAGEN;
        byHatcheries.CheckScreenUnlockStates();
        Assert.True(byHatcheries.MutationScreenUnlocked);
        Assert.False(byHatcheries.InvasionScreenUnlocked);

        var byDormantMutagen = new GameState();
        // A single dormant mutagen opens the screen with no upgrades bought.
        Dormant(byDormantMutagen).Count = 1;
        byDormantMutagen.CheckMutationScreenUnlock();
        Assert.True(byDormantMutagen.MutationScreenUnlocked);
    }

    // ---------------------------------------------------------------- rocket fuel

    [Fact]
    public void RocketFuelStopsAtTheAscensionCost()
    {
        var gs = new GameState();
        // A new state already has a cost above 1, so the first step can add cost - 1.
        Quad cost = gs.AscensionCost;
        Assert.True(cost > 1);

        // AdjustRocketFuel returns the amount actually added; here all of cost - 1 fits.
        Assert.Equal((double)cost - 1, gs.AdjustRocketFuel((double)cost - 1));
        Assert.Equal((Quad)((double)cost - 1), gs.RocketFuel);

        // Only 1 of the 5 fits before the cap, so 1 is returned and the fuel equals the cost.
        Assert.Equal(1d, gs.AdjustRocketFuel(5));
        Assert.Equal(cost, gs.RocketFuel);

        // At the cap nothing more is added.
        Assert.Equal(0d, gs.AdjustRocketFuel(3));
        Assert.Equal(cost, gs.RocketFuel);

        // A negative amount at the cap also returns 0 and leaves the fuel at the cost.
        Assert.Equal(0d, gs.AdjustRocketFuel(-2));
        Assert.Equal(cost, gs.RocketFuel);
    }

    // ---------------------------------------------------------------- gold bugs

    [Fact]
    public void GoldBugsSpentAndUnspent()
    {
        var gs = new GameState();
        // 150 captured and no levels bought, so all 150 are unspent.
        gs.SetPlayerStatToValue(PLAYER_STAT_TYPE.GOLD_BUGS_CAPTURED, 150);
        Assert.Equal(0, gs.SpentGoldBugs());
        Assert.Equal(150, gs.UnspentGoldBugs());

        // Levels cost 10, 20, 30 ... each (GoldBugUpgradesPanel.UpgradeCost).
        gs.GoldBugUpgrades[(int)GOLD_BUG_UPGRADE.ALCHEMY] = 2;       // 10 + 20
        gs.GoldBugUpgrades[(int)GOLD_BUG_UPGRADE.ENTOMOLOGIST] = 1;  // 10
        gs.GoldBugUpgrades[(int)GOLD_BUG_UPGRADE.SCARAB_KING] = 3;   // 10 + 20 + 30
        // 30 + 10 + 60 = 100 spent, leaving 50 of the 150.
        Assert.Equal(100, gs.SpentGoldBugs());
        Assert.Equal(50, gs.UnspentGoldBugs());

        // Buying the next level spends exactly what the panel charges.
        int level = gs.GoldBugUpgrades[(int)GOLD_BUG_UPGRADE.CHRONOMANCY];
        int cost = (level + 1) * 10;
        gs.GoldBugUpgrades[(int)GOLD_BUG_UPGRADE.CHRONOMANCY]++;
        Assert.Equal(100 + cost, gs.SpentGoldBugs());
        Assert.Equal(50 - cost, gs.UnspentGoldBugs());

        // With these levels the daily limit is the default plus 3; after the reset below it is the
        // default again.
        Assert.Equal(Constants.DEFAULT_MAX_GOLD_BUGS_PER_DAY + 3, gs.GoldBugsAllowedPerDay());

        var scarab = GameData.GoldBugUpgrades.Find(u => u.UpgradeType == GOLD_BUG_UPGRADE.SCARAB_KING);
        // Three SCARAB_KING levels give three times the table's per-level benefit, compared to 5
        // decimal places.
        Assert.Equal(3 * scarab.Benefit, gs.GoldBugUpgradeBenefit(GOLD_BUG_UPGRADE.SCARAB_KING), 5);

        // The reset gives every gold bug back.
        for (int i = 0; i < gs.GoldBugUpgrades.Count; i++) gs.GoldBugUpgrades[i] = 0;
        Assert.Equal(0, gs.SpentGoldBugs());
        Assert.Equal(150, gs.UnspentGoldBugs());
        Assert.Equal(Constants.DEFAULT_MAX_GOLD_BUGS_PER_DAY, gs.GoldBugsAllowedPerDay());
    }

    // ---------------------------------------------------------------- smaller rules

    [Fact]
    public void PlayerStatsAdjustSetAndKeepTheMaximum()
    {
        var gs = new GameState();
        var t = PLAYER_STAT_TYPE.ABILITY_CLONE_LARVAE_CAST;

        // 3 + 2 = 5. A lower maximum of 1 leaves 5, and a higher one of 10 replaces it.
        gs.SetPlayerStatToValue(t, 3);
        gs.AdjustPlayerStat(t, 2);
        Assert.Equal((Quad)5, gs.PlayerStats[(int)t]);
        gs.UpdateMaxStatValue(t, 1);
        Assert.Equal((Quad)5, gs.PlayerStats[(int)t]);
        gs.UpdateMaxStatValue(t, 10);
        Assert.Equal((Quad)10, gs.PlayerStats[(int)t]);

        // The four overloads add 1 (the call with no amount), 1, 0.5 and -2, so 10 + 1 + 1 + 0.5 -
        // 2 = 10.5.
        gs.AdjustPlayerStat(t);
        gs.AdjustPlayerStat(t, 1u);
        gs.AdjustPlayerStat(t, 0.5f);
        gs.AdjustPlayerStat(t, (Quad)(-2));
        Assert.Equal((Quad)10.5, gs.PlayerStats[t]);

        // NONE is not a stat.
        gs.AdjustPlayerStat(PLAYER_STAT_TYPE.NONE, 7);
        Assert.Equal(Quad.Zero, gs.PlayerStats[(int)PLAYER_STAT_TYPE.NONE]);
    }

    [Fact]
    public void TheHFLLevelShotCostUpgradeCostAndDrain()
    {
        var gs = new GameState();
        // A new state drains nothing.
        Assert.Equal(0f, gs.HFLDrain);
        // The upgrade cost at level 0, kept to compare with level 1's.
        int activation = gs.CostToUpgradeHFL;

        // One defeat or upgrade gives level 1, where a shot costs 500 and the next upgrade costs
        // more than activation did.
        gs.HFL.DefeatedOrUpgradedCount = 1;
        gs.UpdateHFLLevelAndCosts();
        Assert.Equal(1, gs.HFLLevel);
        Assert.Equal((Quad)500, gs.CostToShootHFL);
        Assert.True(gs.CostToUpgradeHFL > activation);

        gs.HFL.DefeatedOrUpgradedCount = 3;
        gs.UpdateHFLLevelAndCosts();
        Assert.Equal(3, gs.HFLLevel);
        // Going from 320 at level 3 to 256 at level 4 is a factor of 0.8, and 500 × 0.8 × 0.8 also
        // gives 320, so the expected costs fit four fifths of the level before.
        Assert.Equal(320d, (double)gs.CostToShootHFL, 6);
        Assert.Equal(256d, (double)gs.CostToShootHFLForLevel(gs.HFLLevel + 1), 6);

        // An active HFL that is not full takes the percentage set on its button.
        gs.ScreenButtonsBuyQtyInfo[GameState.BuyQtyKey(RESOURCE_TYPE.INVASION, SCREEN_BUTTON_POSITION.MID)].SelectedQty = 25;
        gs.UpdateHFLDrain();
        Assert.Equal(0.25f, gs.HFLDrain);

        // At maximum energy the drain is 0, whatever the button says.
        gs.HFL.Count = Constants.DEFAULT_MAX_HFL_ENERGY;
        gs.UpdateHFLDrain();
        Assert.Equal(0f, gs.HFLDrain);
    }

    [Fact]
    public void MutagenSpentCountsInvestmentAndActivationAndIsZeroAfterRespec()
    {
        var gs = new GameState();
        var a = gs.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTATION_LARVA);
        var b = gs.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTATION_DRONE);
        // 5 + 7 = 12 mutagen put in, plus the unlock cost of a first and a second activation.
        a.Active = true; a.Count = 5;
        b.Active = true; b.Count = 7;

        Quad expected = (Quad)12 + SBUtils.MutationUnlockCost(0) + SBUtils.MutationUnlockCost(1);
        Assert.Equal(expected, gs.UpdateCachedMutagenSpent());
        Assert.Equal(expected, gs.CachedTotalMutagenSpent);

        // With both mutations inactive and empty the total is zero, as after a respec.
        a.Active = false; a.Count = 0;
        b.Active = false; b.Count = 0;
        Assert.Equal(Quad.Zero, gs.UpdateCachedMutagenSpent());
    }

    [Fact]
    public void SkinsUnlockedCountsGoldAndSwarmLordSkins()
    {
        var gs = new GameState();
        // Shards at the gold threshold unlock one skin and one QUEEN invasion defeat unlocks
        // another, so the stat reads 2.
        MeatUnit(gs, MEAT_UNIT_TYPE.DRONE).Shards = Constants.GOLD_SKIN_THRESHOLD;
        gs.InvasionUnits.Find(i => i.UnitType == INVASION_UNIT_TYPE.QUEEN).DefeatedOrUpgradedCount = 1;
        gs.UpdateSkinsUnlocked();
        Assert.Equal((Quad)2, gs.PlayerStats[(int)PLAYER_STAT_TYPE.SKINS_UNLOCKED]);
    }
}
