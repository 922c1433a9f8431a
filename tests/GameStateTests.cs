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
/// GameState: the new game the jobs index blindly, the save round trip, Ascend, the screen unlocks,
/// rocket fuel's cap, gold bugs and the smaller rules. The tables come from src/Resources through
/// GameData.LoadData (the achievements list and the units' shard bonus read them).
/// </summary>
public class GameStateTests
{
    static readonly object Gate = new object();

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

    static IEnumerable<T> All<T>() where T : struct, Enum => Enum.GetValues<T>().Distinct();

    // The same calls as DataController.JsonSerializeGameState / DeserializeJsonGameState.
    static string Save(GameState gs) => JsonConvert.SerializeObject(gs);
    static GameState Load(string json) => JsonConvert.DeserializeObject<GameState>(json);

    static MutationUnitItem Dormant(GameState gs) => gs.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTAGEN_INACTIVE);
    static MeatUnitItem MeatUnit(GameState gs, MEAT_UNIT_TYPE t) => gs.MeatUnits[(int)t];

    // ---------------------------------------------------------------- new game

    [Fact]
    public void NewGameHasOneItemPerTypeAtTheIndexTheJobsUse()
    {
        var gs = new GameState();

        Assert.Equal(All<MEAT_UNIT_TYPE>().Count(), gs.MeatUnits.Count);
        foreach (var t in All<MEAT_UNIT_TYPE>())
            Assert.Equal(t, gs.MeatUnits[(int)t].UnitType);

        Assert.Equal(2, gs.LarvaeUnits.Count);
        Assert.Equal(LARVAE_UNIT_TYPE.LARVA, gs.LarvaeUnits[(int)LARVAE_UNIT_TYPE.LARVA].UnitType);
        Assert.Equal(LARVAE_UNIT_TYPE.COCOON, gs.LarvaeUnits[(int)LARVAE_UNIT_TYPE.PROTOPLASM].UnitType);

        Assert.Equal(All<TERRITORY_UNIT_TYPE>().Count(), gs.TerritoryUnits.Count);
        foreach (var t in All<TERRITORY_UNIT_TYPE>())
            Assert.Equal(t, gs.TerritoryUnits[(int)t].UnitType);

        Assert.Equal(All<ENERGY_UNIT_TYPE>().Count(), gs.EnergyUnits.Count);
        foreach (var t in All<ENERGY_UNIT_TYPE>())
            Assert.Equal(t, gs.EnergyUnits[(int)t].UnitType);
        Assert.Equal(ENERGY_UNIT_TYPE.NEXUS, gs.EnergyUnits[0].UnitType);

        Assert.Equal(All<MUTATION_UNIT_TYPE>().Count(), gs.MutationUnits.Count);
        Assert.Equal(MUTATION_UNIT_TYPE.MUTAGEN_ACTIVE, gs.MutationUnits[0].UnitType);
        foreach (var t in All<MUTATION_UNIT_TYPE>())
            Assert.Single(gs.MutationUnits, i => i.UnitType == t);

        Assert.Equal(INVASION_UNIT_TYPE.HFL, gs.InvasionUnits[0].UnitType);
        Assert.DoesNotContain(gs.InvasionUnits, i => i.UnitType == INVASION_UNIT_TYPE.NONE);
        foreach (var t in All<INVASION_UNIT_TYPE>().Where(t => t != INVASION_UNIT_TYPE.NONE))
            Assert.Single(gs.InvasionUnits, i => i.UnitType == t);

        Assert.Equal(All<ELIXIR_TYPE>().Count(), gs.ElixirItems.Count);
        foreach (var t in All<ELIXIR_TYPE>())
            Assert.Equal(t, gs.ElixirItems[(int)t].ElixirType);

        Assert.Equal(GameData.Achievements.Select(a => a.AchievementID), gs.AchievementItems.Select(a => a.AchievementID));
        Assert.All(gs.AchievementItems, a => Assert.Equal(0d, a.DateEarned));
    }

    [Fact]
    public void NewGameHasTheUpgradesTheUnitsDereference()
    {
        var gs = new GameState();

        Assert.Null(gs.Meat.TwinsUpgrade);
        Assert.Null(gs.Meat.FasterUpgrade);
        foreach (var m in gs.MeatUnits.Where(m => m.UnitType != MEAT_UNIT_TYPE.MEAT))
        {
            Assert.Equal(UPGRADE_TYPE.TWINS, m.TwinsUpgrade.UpgradeType);
            Assert.Equal(UPGRADE_TYPE.FASTER, m.FasterUpgrade.UpgradeType);
        }

        Assert.Equal(UPGRADE_TYPE.HATCHERY, gs.Larvae.HatcheryUpgrade.UpgradeType);
        Assert.Equal(UPGRADE_TYPE.EXPANSION, gs.Larvae.ExpansionUpgrade.UpgradeType);
        Assert.Equal(UPGRADE_TYPE.COCOONING, gs.Larvae.CocooningUpgrade.UpgradeType);

        foreach (var t in gs.TerritoryUnits.Where(t => t.UnitType != TERRITORY_UNIT_TYPE.TERRITORY))
        {
            Assert.Equal(UPGRADE_TYPE.TWINS, t.TwinsUpgrade.UpgradeType);
            Assert.Equal(UPGRADE_TYPE.EMPOWER, t.EmpowerUpgrade.UpgradeType);
        }

        Assert.Equal(UPGRADE_TYPE.ASCENSION, gs.Mutagen.AscensionUpgrade.UpgradeType);
        Assert.Equal(0, gs.Mutagen.AscensionUpgrade.Count);
    }

    [Fact]
    public void NewGameShortcutsAreTheItemsInTheLists()
    {
        var gs = new GameState();

        Assert.Same(gs.MeatUnits[(int)MEAT_UNIT_TYPE.MEAT], gs.Meat);
        Assert.Same(gs.LarvaeUnits[(int)LARVAE_UNIT_TYPE.LARVA], gs.Larvae);
        Assert.Same(gs.LarvaeUnits[(int)LARVAE_UNIT_TYPE.COCOON], gs.Cocoons);
        Assert.Same(gs.TerritoryUnits[(int)TERRITORY_UNIT_TYPE.TERRITORY], gs.Territory);
        Assert.Same(gs.EnergyUnits[(int)ENERGY_UNIT_TYPE.ENERGY], gs.Energy);
        Assert.Same(gs.EnergyUnits[(int)ENERGY_UNIT_TYPE.CRYSTAL], gs.Crystal);
        Assert.Same(gs.InvasionUnits[0], gs.HFL);
        Assert.Same(gs.MutationUnits[0], gs.Mutagen);

        var all = gs.AllUnitItems;
        Assert.Contains(gs.Larvae, all);
        Assert.Contains(gs.Meat, all);
        Assert.Contains(gs.Territory, all);
        Assert.Contains(gs.Crystal, all);
        Assert.Same(MeatUnit(gs, MEAT_UNIT_TYPE.DRONE), all.Find(i => i.InvasionUnitType() == INVASION_UNIT_TYPE.DRONE));
    }

    [Fact]
    public void NewGameHasStatsGoldBugLevelsBuyQtysAndStartingResources()
    {
        var gs = new GameState();

        int highestStat = All<PLAYER_STAT_TYPE>().Max(t => (int)t);
        Assert.True(gs.PlayerStats.Count > highestStat);
        Assert.All(gs.PlayerStats, v => Assert.Equal(Quad.Zero, v));

        Assert.Equal(4, gs.GoldBugUpgrades.Count);
        Assert.All(gs.GoldBugUpgrades, l => Assert.Equal(0, l));

        // Every key BuyQtyController and the tutorial compute: row = screen + 1, column = position + 1,
        // and column 0 on the energy row.
        foreach (var screen in All<RESOURCE_TYPE>())
        {
            foreach (var pos in All<SCREEN_BUTTON_POSITION>())
                Assert.True(gs.ScreenButtonsBuyQtyInfo.ContainsKey(int.Parse(((int)screen + 1) + "" + ((int)pos + 1))));
        }
        Assert.True(gs.ScreenButtonsBuyQtyInfo.ContainsKey(((int)RESOURCE_TYPE.ENERGY + 1) * 10));

        Assert.Empty(gs.DialogsStarted);
        Assert.Empty(gs.DialogsFinished);
        Assert.Empty(gs.PurchaseItems);
        Assert.Empty(gs.AdsWatched);
        Assert.Equal(DateTime.MinValue, gs.StartedPlaying);
        Assert.Equal(DateTime.MinValue, gs.LastKnownServerTime);
        Assert.True(string.IsNullOrEmpty(gs.GameSaveVersion));
        Assert.Equal(INVASION_UNIT_TYPE.NONE, gs.ActiveInvasionUnitType);
        Assert.Null(gs.ActiveInvasionUnit);

        Assert.Equal((Quad)Constants.STARTING_MEAT, gs.Meat.Count);
        Assert.Equal((Quad)Constants.STARTING_LARVAE, gs.Larvae.Count);
        Assert.Equal((Quad)Constants.STARTING_TERRITORY, gs.Territory.Count);
        Assert.Equal((Quad)Constants.STARTING_ENERGY, gs.Energy.Count);
        Assert.Equal((Quad)Constants.STARTING_CRYSTALS, gs.Crystal.Count);

        Assert.True(gs.AscensionCost > 0);
        Assert.Equal(Quad.Zero, gs.RocketFuel);
        Assert.Equal(0, gs.HFLLevel);
        Assert.Equal((Quad)Constants.DEFAULT_HFL_ENERGY_COST, gs.CostToShootHFL);
        Assert.True(gs.CostToUpgradeHFL > 0);
        Assert.Equal(0f, gs.HFLDrain);

        Assert.False(gs.TerritoryScreenUnlocked);
        Assert.False(gs.EnergyScreenUnlocked);
        Assert.False(gs.MutationScreenUnlocked);
        Assert.False(gs.InvasionScreenUnlocked);
    }

    // ---------------------------------------------------------------- save round trip

    static GameState PlayedGame()
    {
        var gs = new GameState();

        gs.Meat.Count = Quad.Parse("1.2345678901234567891E+4000");
        MeatUnit(gs, MEAT_UNIT_TYPE.DRONE).Count = 12345;
        MeatUnit(gs, MEAT_UNIT_TYPE.DRONE).Shards = 12;
        MeatUnit(gs, MEAT_UNIT_TYPE.DRONE).SkinSelected = SKIN_TYPE.GOLD;
        MeatUnit(gs, MEAT_UNIT_TYPE.DRONE).TwinsUpgrade.Count = 7;
        MeatUnit(gs, MEAT_UNIT_TYPE.QUEEN).FasterUpgrade.Count = 3;
        MeatUnit(gs, MEAT_UNIT_TYPE.QUEEN).FasterUpgrade.UpgradeAvailabilityTreatment = UPGRADE_AVAILABILITY_TREATMENT.AT_2X;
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
        gs.CheckScreenUnlockStates();

        gs.UpdateAscensionCost();
        gs.AdjustRocketFuel(3.25);
        gs.UpdateActiveInvasionUnitAndType(INVASION_UNIT_TYPE.QUEEN);
        gs.InvasionTimeRemaining = 1234.5f;
        gs.WarCryTimeRemaining = 60f;
        gs.GoldBugUpgrades[0] = 2;
        gs.GoldBugUpgrades[3] = 1;
        gs.TimeToNextGoldBug = 33.5f;
        gs.AdsWatched.Add(new DateTime(2024, 5, 6, 7, 8, 9, 321, DateTimeKind.Utc));
        gs.PurchaseItems.Add(new PurchaseItem(Constants.IAPID_PACK_NO_ADS, 1));
        gs.LastKnownServerTime = new DateTime(2024, 5, 6, 8, 0, 0, 5, DateTimeKind.Utc);
        gs.StartedPlaying = new DateTime(2023, 1, 2, 3, 4, 5, 678, DateTimeKind.Utc);
        gs.GameSaveVersion = "1.6.0";
        gs.FailedPlayerAuth = true;
        gs.ScreenButtonsBuyQtyInfo[GameState.BuyQtyKey(RESOURCE_TYPE.MEAT, SCREEN_BUTTON_POSITION.MID)] =
            new ScreenButtonBuyQtyInfo(BUY_QTY_PREFERENCE.CUSTOM_INTEGER, BUY_QTY_PREFERENCE.CUSTOM_MAX_INTEGER, 7, Quad.Parse("2.5E+30"));
        gs.ScreenButtonsBuyQtyInfo[GameState.BuyQtyKey(RESOURCE_TYPE.INVASION, SCREEN_BUTTON_POSITION.MID)] =
            new ScreenButtonBuyQtyInfo(BUY_QTY_PREFERENCE.PERCENTAGE, BUY_QTY_PREFERENCE.CUSTOM_PERCENTAGE, 25, 25);
        gs.UpdateHFLLevelAndCosts();
        gs.UpdateHFLDrain();
        gs.UpdateCachedMutagenSpent();
        return gs;
    }

    [Fact]
    public void SaveReadBackKeepsWhatTheJobsRead()
    {
        var a = PlayedGame();
        var b = Load(Save(a));

        // Lists are replaced, not appended to the new game's.
        Assert.Equal(a.MeatUnits.Count, b.MeatUnits.Count);
        Assert.Equal(a.LarvaeUnits.Count, b.LarvaeUnits.Count);
        Assert.Equal(a.TerritoryUnits.Count, b.TerritoryUnits.Count);
        Assert.Equal(a.EnergyUnits.Count, b.EnergyUnits.Count);
        Assert.Equal(a.MutationUnits.Count, b.MutationUnits.Count);
        Assert.Equal(a.InvasionUnits.Count, b.InvasionUnits.Count);
        Assert.Equal(a.ElixirItems.Count, b.ElixirItems.Count);
        Assert.Equal(a.AchievementItems.Count, b.AchievementItems.Count);
        Assert.Equal(a.PlayerStats.Count, b.PlayerStats.Count);
        Assert.Equal(a.GoldBugUpgrades, b.GoldBugUpgrades);
        Assert.Equal(a.ScreenButtonsBuyQtyInfo.Keys.OrderBy(k => k), b.ScreenButtonsBuyQtyInfo.Keys.OrderBy(k => k));

        // Units, upgrades, shards and skins; Quads keep their exact text.
        for (int i = 0; i < a.MeatUnits.Count; i++)
        {
            Assert.Equal(a.MeatUnits[i].UnitType, b.MeatUnits[i].UnitType);
            Assert.Equal(a.MeatUnits[i].Count.ToString(), b.MeatUnits[i].Count.ToString());
            Assert.Equal((int)a.MeatUnits[i].Shards, (int)b.MeatUnits[i].Shards);
            Assert.Equal(a.MeatUnits[i].SkinSelected, b.MeatUnits[i].SkinSelected);
            Assert.Equal(a.MeatUnits[i].TwinsUpgrade?.Count, b.MeatUnits[i].TwinsUpgrade?.Count);
            Assert.Equal(a.MeatUnits[i].FasterUpgrade?.Count, b.MeatUnits[i].FasterUpgrade?.Count);
            Assert.Equal(a.MeatUnits[i].FasterUpgrade?.UpgradeAvailabilityTreatment, b.MeatUnits[i].FasterUpgrade?.UpgradeAvailabilityTreatment);
        }
        Assert.Equal("1.2345678901234567891E+4000", b.Meat.Count.ToString());
        Assert.Equal(a.Larvae.Count.ToString(), b.Larvae.Count.ToString());
        Assert.Equal(41, b.Larvae.HatcheryUpgrade.Count);
        Assert.Equal(80, b.Larvae.ExpansionUpgrade.Count);
        Assert.Equal(0, b.Larvae.CocooningUpgrade.Count);
        Assert.Equal((Quad)99, b.Cocoons.Count);
        Assert.Equal((Quad)555, b.Territory.Count);
        Assert.Equal(2, b.TerritoryUnits[(int)TERRITORY_UNIT_TYPE.SWARMLING].EmpowerUpgrade.Count);
        Assert.Equal((Quad)150, b.TerritoryUnits[(int)TERRITORY_UNIT_TYPE.SWARMLING].Count);
        Assert.Equal((Quad)777.5, b.Energy.Count);
        Assert.Equal((Quad)321, b.Crystal.Count);
        Assert.Equal((Quad)3, b.EnergyUnits[0].Count);
        Assert.Equal((Quad)42, b.Mutagen.Count);
        Assert.Equal(2, b.Mutagen.AscensionUpgrade.Count);
        Assert.Equal((Quad)17, Dormant(b).Count);
        var larvaMutation = b.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTATION_LARVA);
        Assert.True(larvaMutation.Active);
        Assert.Equal((Quad)5, larvaMutation.Count);
        Assert.Equal(2, b.HFL.DefeatedOrUpgradedCount);
        Assert.Equal((Quad)1500, b.HFL.Count);
        Assert.Equal(4, b.ElixirItems[(int)ELIXIR_TYPE.WARPER].Count);
        Assert.Equal(12.5f, b.ElixirItems[(int)ELIXIR_TYPE.FEAST].Duration);
        Assert.Equal(1600000000.25, b.AchievementItems[0].DateEarned);

        // Shortcuts of the copy are its own items, found without PostLoad.
        Assert.Same(b.MeatUnits[0], b.Meat);
        Assert.Same(b.LarvaeUnits[0], b.Larvae);
        Assert.Same(b.TerritoryUnits[0], b.Territory);
        Assert.Same(b.EnergyUnits[(int)ENERGY_UNIT_TYPE.CRYSTAL], b.Crystal);
        Assert.Same(b.InvasionUnits.Find(i => i.UnitType == INVASION_UNIT_TYPE.QUEEN), b.ActiveInvasionUnit);

        // Stats, dialogs, preferences, flags, timers, gold bugs, purchases, times, settings.
        for (int i = 0; i < a.PlayerStats.Count; i++)
            Assert.Equal(a.PlayerStats[i].ToString(), b.PlayerStats[i].ToString());
        Assert.Equal("9.87654321E+1234", b.PlayerStats[(int)PLAYER_STAT_TYPE.MEAT_GENERATED].ToString());
        Assert.Contains(18, b.DialogsStarted);
        Assert.Contains(9, b.DialogsFinished);
        Assert.Equal(2, b.GetIntPlayerPref(PLAYER_PREFERENCE.NUMBER_NOTATION));
        Assert.Equal(0.3f, b.GetFloatPlayerPref(PLAYER_PREFERENCE.MUSIC_VOLUME, 0.5f));
        Assert.Equal("1.6.0", b.GetStringPlayerPref(PLAYER_PREFERENCE.LAST_APP_RELEASE_NOTES_VERSION_SEEN));
        Assert.True(b.TerritoryScreenUnlocked);
        Assert.True(b.EnergyScreenUnlocked);
        Assert.True(b.MutationScreenUnlocked);
        Assert.True(b.InvasionScreenUnlocked);
        Assert.Equal(a.RocketFuel.ToString(), b.RocketFuel.ToString());
        Assert.Equal(a.AscensionCost, b.AscensionCost);
        Assert.Equal(INVASION_UNIT_TYPE.QUEEN, b.ActiveInvasionUnitType);
        Assert.Equal(1234.5f, (float)b.InvasionTimeRemaining);
        Assert.Equal(60f, (float)b.WarCryTimeRemaining);
        Assert.Equal(33.5f, b.TimeToNextGoldBug);
        Assert.Equal(a.AdsWatched, b.AdsWatched);
        Assert.True(b.PurchaseItemOwned(Constants.IAPID_PACK_NO_ADS));
        Assert.Equal(1, (int)b.PurchaseItems[0].PurchaseCount);
        Assert.Equal(a.LastKnownServerTime, b.LastKnownServerTime);
        Assert.Equal(a.StartedPlaying, b.StartedPlaying);
        Assert.Equal(678, b.StartedPlaying.Millisecond);
        Assert.Equal("1.6.0", b.GameSaveVersion);
        Assert.True(b.FailedPlayerAuth);
        var meatMid = b.ScreenButtonsBuyQtyInfo[GameState.BuyQtyKey(RESOURCE_TYPE.MEAT, SCREEN_BUTTON_POSITION.MID)];
        Assert.Equal(BUY_QTY_PREFERENCE.CUSTOM_INTEGER, meatMid.SelectedBuyQtyPreference);
        Assert.Equal(BUY_QTY_PREFERENCE.CUSTOM_MAX_INTEGER, meatMid.CustomBuyQtyPreference);
        Assert.Equal((Quad)7, meatMid.SelectedQty);
        Assert.Equal("2.5E+30", meatMid.CustomQty.ToString());

        // What follows from the saved state comes back the same.
        Assert.Equal(a.HFLLevel, b.HFLLevel);
        Assert.Equal(a.CostToShootHFL, b.CostToShootHFL);
        Assert.Equal(a.CostToUpgradeHFL, b.CostToUpgradeHFL);
        Assert.Equal(a.HFLDrain, b.HFLDrain);
        Assert.Equal(a.CachedTotalMutagenSpent, b.CachedTotalMutagenSpent);

        // A second round trip writes the same text: nothing drifts from one run to the next.
        Assert.Equal(Save(a), Save(b));
    }

    [Fact]
    public void SavedItemsWriteTheirShortKeys()
    {
        var json = JObject.Parse(Save(PlayedGame()));

        var drone = (JObject)json["MeatUnits"][(int)MEAT_UNIT_TYPE.DRONE];
        Assert.Equal(new[] { "C", "U", "T", "F", "S", "K" }, drone.Properties().Select(p => p.Name));
        Assert.Equal("12345", (string)drone["C"]);
        Assert.Equal(new[] { "U", "C", "T" }, ((JObject)drone["T"]).Properties().Select(p => p.Name));

        var larva = (JObject)json["LarvaeUnits"][0];
        Assert.Equal(new[] { "C", "U", "H", "E", "O", "S", "K" }, larva.Properties().Select(p => p.Name));
        Assert.Equal(new[] { "C", "E", "D" }, ((JObject)json["ElixirItems"][0]).Properties().Select(p => p.Name));
        Assert.Equal(new[] { "I", "D" }, ((JObject)json["AchievementItems"][0]).Properties().Select(p => p.Name));
        Assert.Equal(new[] { "C", "I" }, ((JObject)json["PurchaseItems"][0]).Properties().Select(p => p.Name));
        Assert.Equal(1, (int)json["PurchaseItems"][0]["C"]);
        Assert.Equal(new[] { "sp", "cp", "sq", "cq" }, ((JObject)json["ScreenButtonsBuyQtyInfo"]["22"]).Properties().Select(p => p.Name));
        Assert.Equal(new[] { "U", "C", "D" }, ((JObject)json["InvasionUnits"][0]).Properties().Select(p => p.Name));
        Assert.Equal(JTokenType.String, json["RocketFuel"].Type);
        Assert.Equal(JTokenType.String, json["PlayerStats"][0].Type);

        // Derived values and the shortcuts are not written.
        Assert.Null(json["Meat"]);
        Assert.Null(json["AllUnitItems"]);
        Assert.Null(json["AscensionCost"]);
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
        var json = JObject.Parse(Save(new GameState()));
        ((JArray)json["MeatUnits"]).Last.Remove();                       // a tier added later
        ((JArray)json["EnergyUnits"]).First.Remove();                    // out of order once re-added
        ((JObject)json["MeatUnits"][(int)MEAT_UNIT_TYPE.DRONE])["F"] = null; // an upgrade added later
        ((JObject)json["MutationUnits"][0]).Remove("Q");                 // no ascension upgrade yet
        json["PlayerStats"] = new JArray(((JArray)json["PlayerStats"]).Take(40));
        json["ScreenButtonsBuyQtyInfo"] = new JObject();
        json["ElixirItems"] = new JArray(json["ElixirItems"].Take(2));
        json["AchievementItems"] = new JArray();
        json.Remove("GoldBugUpgrades");
        json["DialogsFinished"] = null;
        json["PlayerStats"][(int)PLAYER_STAT_TYPE.ASCENSIONS] = "3";

        var gs = Load(json.ToString());
        gs.SanityCheckGameState();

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
        Assert.Same(gs.EnergyUnits[(int)ENERGY_UNIT_TYPE.ENERGY], gs.Energy);
    }

    // ---------------------------------------------------------------- Ascend

    [Fact]
    public void AscendKeepsWhatItKeepsAndRestartsTheRest()
    {
        var gs = PlayedGame();
        gs.RocketFuel = gs.AscensionCost;
        var costBefore = gs.AscensionCost;
        var activatedBefore = gs.PlayerStats[(int)PLAYER_STAT_TYPE.MUTAGEN_ACTIVATED];
        gs.SetPlayerStatToValue(PLAYER_STAT_TYPE.MEAT_GENERATED_THIS_ASCENSION, 5);
        gs.SetPlayerStatToValue(PLAYER_STAT_TYPE.ENERGY_SPENT_THIS_ASCENSION, 6);
        gs.SetPlayerStatToValue(PLAYER_STAT_TYPE.GAME_TIME_ELAPSED_THIS_ASCENSION, 7);
        var meatGenerated = gs.PlayerStats[(int)PLAYER_STAT_TYPE.MEAT_GENERATED];
        var oldDrone = MeatUnit(gs, MEAT_UNIT_TYPE.DRONE);

        gs.Ascend();

        // Dormant mutagen became active mutagen; one more ascension; fuel spent.
        Assert.Equal((Quad)(42 + 17), gs.Mutagen.Count);
        Assert.Equal(Quad.Zero, Dormant(gs).Count);
        Assert.Equal(activatedBefore + 17, gs.PlayerStats[(int)PLAYER_STAT_TYPE.MUTAGEN_ACTIVATED]);
        Assert.Equal(3, gs.Mutagen.AscensionUpgrade.Count);
        Assert.Equal((Quad)3, gs.PlayerStats[(int)PLAYER_STAT_TYPE.ASCENSIONS]);
        Assert.Equal(Quad.Zero, gs.RocketFuel);
        Assert.True(gs.AscensionCost > costBefore);

        // The run restarts.
        Assert.Equal((Quad)Constants.STARTING_MEAT, gs.Meat.Count);
        Assert.Equal((Quad)Constants.STARTING_LARVAE, gs.Larvae.Count);
        Assert.Equal(Quad.Zero, gs.Cocoons.Count);
        Assert.Equal(0, gs.Larvae.HatcheryUpgrade.Count);
        Assert.Equal(0, gs.Larvae.ExpansionUpgrade.Count);
        Assert.Equal(Quad.Zero, MeatUnit(gs, MEAT_UNIT_TYPE.DRONE).Count);
        Assert.Equal(0, MeatUnit(gs, MEAT_UNIT_TYPE.DRONE).TwinsUpgrade.Count);
        Assert.Equal(0, MeatUnit(gs, MEAT_UNIT_TYPE.QUEEN).FasterUpgrade.Count);
        Assert.Equal(Quad.Zero, gs.TerritoryUnits[(int)TERRITORY_UNIT_TYPE.SWARMLING].Count);
        Assert.Equal(0, gs.TerritoryUnits[(int)TERRITORY_UNIT_TYPE.SWARMLING].EmpowerUpgrade.Count);
        Assert.Equal(Quad.Zero, gs.EnergyUnits[0].Count);
        Assert.Equal((Quad)Constants.STARTING_ENERGY, gs.Energy.Count);
        Assert.Equal(Quad.Zero, gs.PlayerStats[(int)PLAYER_STAT_TYPE.MEAT_GENERATED_THIS_ASCENSION]);
        Assert.Equal(Quad.Zero, gs.PlayerStats[(int)PLAYER_STAT_TYPE.ENERGY_SPENT_THIS_ASCENSION]);
        Assert.Equal(Quad.Zero, gs.PlayerStats[(int)PLAYER_STAT_TYPE.GAME_TIME_ELAPSED_THIS_ASCENSION]);

        // Kept: crystals, shards and skins, mutations, gold-bug upgrades, achievements, purchases,
        // elixirs, invasions, lifetime stats, unlocks, dialogs, preferences.
        Assert.Equal((Quad)321, gs.Crystal.Count);
        Assert.NotSame(oldDrone, MeatUnit(gs, MEAT_UNIT_TYPE.DRONE));
        Assert.Equal(12, (int)MeatUnit(gs, MEAT_UNIT_TYPE.DRONE).Shards);
        Assert.Equal(SKIN_TYPE.GOLD, MeatUnit(gs, MEAT_UNIT_TYPE.DRONE).SkinSelected);
        var larvaMutation = gs.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTATION_LARVA);
        Assert.True(larvaMutation.Active);
        Assert.Equal((Quad)5, larvaMutation.Count);
        Assert.Equal(new List<int> { 2, 0, 0, 1 }, gs.GoldBugUpgrades);
        Assert.Equal(1600000000.25, gs.AchievementItems[0].DateEarned);
        Assert.True(gs.PurchaseItemOwned(Constants.IAPID_PACK_NO_ADS));
        Assert.Equal(4, gs.ElixirItems[(int)ELIXIR_TYPE.WARPER].Count);
        Assert.Equal(2, gs.HFL.DefeatedOrUpgradedCount);
        Assert.Equal(INVASION_UNIT_TYPE.QUEEN, gs.ActiveInvasionUnitType);
        Assert.Equal(meatGenerated, gs.PlayerStats[(int)PLAYER_STAT_TYPE.MEAT_GENERATED]);
        Assert.True(gs.TerritoryScreenUnlocked);
        Assert.True(gs.EnergyScreenUnlocked);
        Assert.True(gs.MutationScreenUnlocked);
        Assert.Contains(9, gs.DialogsFinished);
        Assert.Equal(2, gs.GetIntPlayerPref(PLAYER_PREFERENCE.NUMBER_NOTATION));

        // The shortcuts follow the new lists.
        Assert.Same(gs.MeatUnits[0], gs.Meat);
        Assert.Same(gs.LarvaeUnits[0], gs.Larvae);
        Assert.Same(gs.EnergyUnits[(int)ENERGY_UNIT_TYPE.CRYSTAL], gs.Crystal);
    }

    [Fact]
    public void TheSecondAscensionUnlocksInvasions()
    {
        var gs = new GameState();
        Dormant(gs).Count = 10;

        gs.Ascend();
        Assert.True(gs.MutationScreenUnlocked);
        Assert.False(gs.InvasionScreenUnlocked);
        Assert.Equal((Quad)10, gs.Mutagen.Count);

        gs.Ascend();
        Assert.True(gs.InvasionScreenUnlocked);
        Assert.Equal(2, gs.Mutagen.AscensionUpgrade.Count);
        Assert.Equal((Quad)2, gs.PlayerStats[(int)PLAYER_STAT_TYPE.ASCENSIONS]);
        Assert.Equal(GameState.AscensionCostForAscensions(2), gs.AscensionCost);
        Assert.True(GameState.AscensionCostForAscensions(2) > GameState.AscensionCostForAscensions(1));
        Assert.True(GameState.AscensionCostForAscensions(1) > GameState.AscensionCostForAscensions(0));
    }

    // ---------------------------------------------------------------- unlocks

    [Fact]
    public void TerritoryOpensAtTenQueensAndStaysOpen()
    {
        var gs = new GameState();
        MeatUnit(gs, MEAT_UNIT_TYPE.QUEEN).Count = Constants.QUEENS_TO_UNLOCK_TERRITORY_SCREEN - 1;
        gs.CheckTerritoryScreenUnlock();
        Assert.False(gs.TerritoryScreenUnlocked);

        MeatUnit(gs, MEAT_UNIT_TYPE.QUEEN).Count = Constants.QUEENS_TO_UNLOCK_TERRITORY_SCREEN;
        gs.CheckTerritoryScreenUnlock();
        Assert.True(gs.TerritoryScreenUnlocked);

        MeatUnit(gs, MEAT_UNIT_TYPE.QUEEN).Count = 0;
        gs.CheckScreenUnlockStates();
        Assert.True(gs.TerritoryScreenUnlocked);
    }

    [Fact]
    public void EnergyOpensAtAHundredTerritoryUnitsAndStaysOpen()
    {
        var gs = new GameState();
        gs.Territory.Count = 1000;   // territory itself is not a unit
        gs.TerritoryUnits[(int)TERRITORY_UNIT_TYPE.SWARMLING].Count = 60;
        gs.TerritoryUnits[(int)TERRITORY_UNIT_TYPE.STINGER].Count = 39;
        gs.CheckEnergyScreenUnlock();
        Assert.False(gs.EnergyScreenUnlocked);

        gs.TerritoryUnits[(int)TERRITORY_UNIT_TYPE.STINGER].Count = 40;
        gs.CheckEnergyScreenUnlock();
        Assert.True(gs.EnergyScreenUnlocked);

        gs.TerritoryUnits[(int)TERRITORY_UNIT_TYPE.SWARMLING].Count = 0;
        gs.CheckScreenUnlockStates();
        Assert.True(gs.EnergyScreenUnlocked);
    }

    [Fact]
    public void MutationsOpenAtEightyExpansionsOrFortyHatcheries()
    {
        var byExpansions = new GameState();
        byExpansions.Larvae.ExpansionUpgrade.Count = Constants.MIN_EXPANSIONS_LEVEL_TO_GRANT_MUTAGEN - 1;
        byExpansions.Larvae.HatcheryUpgrade.Count = Constants.MIN_HATCHERIES_LEVEL_TO_GRANT_MUTAGEN - 1;
        byExpansions.CheckMutationScreenUnlock();
        Assert.False(byExpansions.MutationScreenUnlocked);
        byExpansions.Larvae.ExpansionUpgrade.Count = Constants.MIN_EXPANSIONS_LEVEL_TO_GRANT_MUTAGEN;
        byExpansions.CheckMutationScreenUnlock();
        Assert.True(byExpansions.MutationScreenUnlocked);

        var byHatcheries = new GameState();
        byHatcheries.Larvae.HatcheryUpgrade.Count = Constants.MIN_HATCHERIES_LEVEL_TO_GRANT_MUTAGEN;
        byHatcheries.CheckScreenUnlockStates();
        Assert.True(byHatcheries.MutationScreenUnlocked);
        Assert.False(byHatcheries.InvasionScreenUnlocked);

        var byDormantMutagen = new GameState();
        Dormant(byDormantMutagen).Count = 1;
        byDormantMutagen.CheckMutationScreenUnlock();
        Assert.True(byDormantMutagen.MutationScreenUnlocked);
    }

    [Fact]
    public void InvasionsOpenAfterTwoAscensionsAndStayOpen()
    {
        var gs = new GameState();
        gs.Mutagen.AscensionUpgrade.Count = 1;
        gs.CheckScreenUnlockStates();
        Assert.False(gs.InvasionScreenUnlocked);

        gs.Mutagen.AscensionUpgrade.Count = 2;
        gs.CheckScreenUnlockStates();
        Assert.True(gs.InvasionScreenUnlocked);

        gs.Mutagen.AscensionUpgrade.Count = 0;
        gs.CheckScreenUnlockStates();
        Assert.True(gs.InvasionScreenUnlocked);
    }

    // ---------------------------------------------------------------- rocket fuel

    [Fact]
    public void RocketFuelStopsAtTheAscensionCost()
    {
        var gs = new GameState();
        Quad cost = gs.AscensionCost;
        Assert.True(cost > 1);

        Assert.Equal((double)cost - 1, gs.AdjustRocketFuel((double)cost - 1));
        Assert.Equal((Quad)((double)cost - 1), gs.RocketFuel);

        Assert.Equal(1d, gs.AdjustRocketFuel(5));
        Assert.Equal(cost, gs.RocketFuel);

        Assert.Equal(0d, gs.AdjustRocketFuel(3));
        Assert.Equal(cost, gs.RocketFuel);

        Assert.Equal(0d, gs.AdjustRocketFuel(-2));
        Assert.Equal(cost, gs.RocketFuel);
    }

    // ---------------------------------------------------------------- gold bugs

    [Fact]
    public void GoldBugsSpentAndUnspent()
    {
        var gs = new GameState();
        gs.SetPlayerStatToValue(PLAYER_STAT_TYPE.GOLD_BUGS_CAPTURED, 150);
        Assert.Equal(0, gs.SpentGoldBugs());
        Assert.Equal(150, gs.UnspentGoldBugs());

        // Levels cost 10, 20, 30 ... each (GoldBugUpgradesPanel.UpgradeCost).
        gs.GoldBugUpgrades[(int)GOLD_BUG_UPGRADE.ALCHEMY] = 2;       // 10 + 20
        gs.GoldBugUpgrades[(int)GOLD_BUG_UPGRADE.ENTOMOLOGIST] = 1;  // 10
        gs.GoldBugUpgrades[(int)GOLD_BUG_UPGRADE.SCARAB_KING] = 3;   // 10 + 20 + 30
        Assert.Equal(100, gs.SpentGoldBugs());
        Assert.Equal(50, gs.UnspentGoldBugs());

        // Buying the next level spends exactly what the panel charges.
        int level = gs.GoldBugUpgrades[(int)GOLD_BUG_UPGRADE.CHRONOMANCY];
        int cost = (level + 1) * 10;
        gs.GoldBugUpgrades[(int)GOLD_BUG_UPGRADE.CHRONOMANCY]++;
        Assert.Equal(100 + cost, gs.SpentGoldBugs());
        Assert.Equal(50 - cost, gs.UnspentGoldBugs());

        Assert.Equal(Constants.DEFAULT_MAX_GOLD_BUGS_PER_DAY + 3, gs.GoldBugsAllowedPerDay());

        var scarab = GameData.GoldBugUpgrades.Find(u => u.UpgradeType == GOLD_BUG_UPGRADE.SCARAB_KING);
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

        gs.SetPlayerStatToValue(t, 3);
        gs.AdjustPlayerStat(t, 2);
        Assert.Equal((Quad)5, gs.PlayerStats[(int)t]);
        gs.UpdateMaxStatValue(t, 1);
        Assert.Equal((Quad)5, gs.PlayerStats[(int)t]);
        gs.UpdateMaxStatValue(t, 10);
        Assert.Equal((Quad)10, gs.PlayerStats[(int)t]);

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
    public void PreferencesFallBackToTheCallersDefault()
    {
        var gs = new GameState();
        Assert.Equal(1, gs.GetIntPlayerPref(PLAYER_PREFERENCE.TOOLTIPS, 1));
        Assert.Equal(0, gs.GetIntPlayerPref(PLAYER_PREFERENCE.SCREEN_SHOWN));
        Assert.Equal(0.5f, gs.GetFloatPlayerPref(PLAYER_PREFERENCE.SFX_VOLUME, 0.5f));
        Assert.True(string.IsNullOrEmpty(gs.GetStringPlayerPref(PLAYER_PREFERENCE.LAST_APP_RELEASE_NOTES_VERSION_SEEN)));
        Assert.False(gs.GamePreferences.ContainsKey(PLAYER_PREFERENCE.USE_HI_RES_RENDER_TEXTURE));

        gs.SetIntPlayerPref(PLAYER_PREFERENCE.TOOLTIPS, 0);
        gs.SetFloatPlayerPref(PLAYER_PREFERENCE.SFX_VOLUME, 0.25f);
        Assert.Equal(0, gs.GetIntPlayerPref(PLAYER_PREFERENCE.TOOLTIPS, 1));
        Assert.Equal(0.25f, gs.GetFloatPlayerPref(PLAYER_PREFERENCE.SFX_VOLUME, 0.5f));
    }

    [Fact]
    public void PurchasesOwnedByTheirId()
    {
        var gs = new GameState();
        Assert.False(gs.PurchaseItemOwned(Constants.IAPID_PACK_NO_ADS));
        gs.PurchaseItems.Add(new PurchaseItem(Constants.IAPID_PACK_NO_ADS, 1));
        Assert.True(gs.PurchaseItemOwned(Constants.IAPID_PACK_NO_ADS));
        Assert.False(gs.PurchaseItemOwned(Constants.IAPID_PACK_ARCANE_AMPLIFIER));
    }

    [Fact]
    public void TheHFLLevelShotCostUpgradeCostAndDrain()
    {
        var gs = new GameState();
        Assert.Equal(0f, gs.HFLDrain);
        int activation = gs.CostToUpgradeHFL;

        gs.HFL.DefeatedOrUpgradedCount = 1;
        gs.UpdateHFLLevelAndCosts();
        Assert.Equal(1, gs.HFLLevel);
        Assert.Equal((Quad)500, gs.CostToShootHFL);
        Assert.True(gs.CostToUpgradeHFL > activation);

        gs.HFL.DefeatedOrUpgradedCount = 3;
        gs.UpdateHFLLevelAndCosts();
        Assert.Equal(3, gs.HFLLevel);
        Assert.Equal(320d, (double)gs.CostToShootHFL, 6);
        Assert.Equal(256d, (double)gs.CostToShootHFLForLevel(gs.HFLLevel + 1), 6);

        // An active HFL that is not full takes the percentage set on its button.
        gs.ScreenButtonsBuyQtyInfo[GameState.BuyQtyKey(RESOURCE_TYPE.INVASION, SCREEN_BUTTON_POSITION.MID)].SelectedQty = 25;
        gs.UpdateHFLDrain();
        Assert.Equal(0.25f, gs.HFLDrain);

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
        a.Active = true; a.Count = 5;
        b.Active = true; b.Count = 7;

        Quad expected = (Quad)12 + SBUtils.MutationUnlockCost(0) + SBUtils.MutationUnlockCost(1);
        Assert.Equal(expected, gs.UpdateCachedMutagenSpent());
        Assert.Equal(expected, gs.CachedTotalMutagenSpent);

        a.Active = false; a.Count = 0;
        b.Active = false; b.Count = 0;
        Assert.Equal(Quad.Zero, gs.UpdateCachedMutagenSpent());
    }

    [Fact]
    public void TheInvasionUnitFollowsItsType()
    {
        var gs = new GameState();
        gs.UpdateActiveInvasionUnitAndType(INVASION_UNIT_TYPE.LOCUST);
        Assert.Same(gs.InvasionUnits.Find(i => i.UnitType == INVASION_UNIT_TYPE.LOCUST), gs.ActiveInvasionUnit);
        gs.UpdateActiveInvasionUnitAndType(INVASION_UNIT_TYPE.NONE);
        Assert.Null(gs.ActiveInvasionUnit);
    }

    [Fact]
    public void SkinsUnlockedCountsGoldAndSwarmLordSkins()
    {
        var gs = new GameState();
        MeatUnit(gs, MEAT_UNIT_TYPE.DRONE).Shards = Constants.GOLD_SKIN_THRESHOLD;
        gs.InvasionUnits.Find(i => i.UnitType == INVASION_UNIT_TYPE.QUEEN).DefeatedOrUpgradedCount = 1;
        gs.UpdateSkinsUnlocked();
        Assert.Equal((Quad)2, gs.PlayerStats[(int)PLAYER_STAT_TYPE.SKINS_UNLOCKED]);
    }
}
