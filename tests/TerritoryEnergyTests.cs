/*
 * Walks the territory and energy screens of a game past its tutorial by pressing named controls
 * through Play and then reading the game state and labels. OnTerritory sets the queens, meat and
 * larvae and opens the swarmling item, and OnEnergy builds on it to unlock the energy screen with
 * a chosen number of nexuses and open one energy item. Resources keep growing while presses and
 * waits run, so most checks use ranges, with the lower bound taken from the expected spend and a
 * small allowance for growth.
 */
using System;
using System.Linq;
using Quadruple;
using Xunit;

public class TerritoryEnergyTests
{
    // A new game whose tutorial is done and that has reached the territory screen (10 queens), on the swarmling.
    static Play OnTerritory(double meat, double larvae, double meatGained = 0)
    {
        Play play = Play.PastTutorial();
        // Queens are set directly and the unlock is checked by hand, so no play is needed to reach
        // the territory screen.
        play.GS.MeatUnits.Find(u => u.UnitType == MEAT_UNIT_TYPE.QUEEN).Count = 10;
        play.GS.CheckTerritoryScreenUnlock();
        play.GS.AdjustPlayerStat(PLAYER_STAT_TYPE.MEAT_GAINED, meatGained);
        play.GS.Meat.Count = meat;
        play.GS.Larvae.Count = larvae;
        play.Do("press LowerMenuController/TERRITORY/Button");
        play.Do("press ScreenItemsGrid/001/Button");
        return play;
    }

    /// <summary>
    /// List.Find returns the first unit of that type, or null if there is none.
    /// </summary>
    static TerritoryUnitItem Unit(Play play, TERRITORY_UNIT_TYPE type) { return play.GS.TerritoryUnits.Find(u => u.UnitType == type); }


    [Fact]
    public void J14_HatchingSwarmlingsPaysLarvaeAndMeatAndUnlocksTheEnergyScreenAt100()
    {
        // Ample meat with 150 larvae means the larvae limit the hatch, and 150 is past the 100
        // swarmlings that unlock the energy screen.
        Play play = OnTerritory(1e9, 150);
        Assert.False(play.GS.EnergyScreenUnlocked);

        play.Do("press hatch");

        TerritoryUnitItem swarmling = Unit(play, TERRITORY_UNIT_TYPE.SWARMLING);
        // Larvae and meat grow while the screen settles, so the hatch takes what there is then.
        double count = (double)swarmling.Count;
        Assert.InRange(count, 150, 155);
        Assert.True(play.GS.Larvae.Count < 3);
        // The meat spent is the hatched count times the unit's meat cost, for example 150 hatched
        // takes 150 times that cost from 1e9, and up to 1000 meat of growth is allowed on top.
        Assert.InRange((double)play.GS.Meat.Count, 1e9 - count * (double)((TerritoryUnitData)swarmling.UnitData).MeatCost, 1e9 - count * (double)((TerritoryUnitData)swarmling.UnitData).MeatCost + 1000);
        Assert.True(play.GS.EnergyScreenUnlocked);
        Assert.Equal("You own " + count + " Swarmlings", play.Label("ScreenUnitCountLabel"));
        Assert.True(play.GS.Territory.TotalProductionPerSecond > 0);
    }

    [Fact]
    public void J14_AHatchThatCannotBePaidChangesNothing()
    {
        // With only 100 meat not even one swarmling can be paid, so nothing is hatched and the
        // larvae, which only grow, stay at or above 1e6.
        Play play = OnTerritory(100, 1e6);
        play.Do("press hatch");
        Assert.Equal(0, (double)Unit(play, TERRITORY_UNIT_TYPE.SWARMLING).Count);
        Assert.True(play.GS.Larvae.Count >= 1e6);
        Assert.Equal("You own 0 Swarmlings", play.Label("ScreenUnitCountLabel"));
    }

    [Fact]
    public void J15_TwinsPayMeatAndLarvaeAndShowTheLevel()
    {
        Play play = OnTerritory(1e9, 3000);
        play.Do("press TWINS");

        TerritoryUnitItem swarmling = Unit(play, TERRITORY_UNIT_TYPE.SWARMLING);
        // The level reached is read back and the expected meat and larvae spend is recomputed from
        // it with SBUtils.UpgradeCost, with 1000 meat and 10 larvae of growth allowed.
        int level = swarmling.TwinsUpgrade.Count;
        Assert.True(level > 0);
        Assert.InRange((double)play.GS.Meat.Count, 1e9 - (double)SBUtils.UpgradeCost(level, 100, 0, 500), 1e9 - (double)SBUtils.UpgradeCost(level, 100, 0, 500) + 1000);
        Assert.InRange((double)play.GS.Larvae.Count, 3000 - (double)SBUtils.UpgradeCost(level, 1, 0, 50), 3000 - (double)SBUtils.UpgradeCost(level, 1, 0, 50) + 10);
        Assert.Contains(play.Screen(), l => l.EndsWith("Button/TitleLabel: TWINS " + level));
        Assert.True(swarmling.TwinsMultiplier > 1);
    }

    [Fact]
    public void J16_EmpowerPaysMeatAndEveryUnitAndRaisesProduction()
    {
        // 40 larvae let about 40 swarmlings hatch, so there is something to empower, and 1e33 meat
        // pays for every empower upgrade possible.
        Play play = OnTerritory(1e33, 40);
        TerritoryUnitItem swarmling = Unit(play, TERRITORY_UNIT_TYPE.SWARMLING);
        play.Do("press hatch");
        Quad before = swarmling.EmpoweredProductionPerSecond();
        // Production and cost are taken before the press so they can be compared with the state
        // after it.
        Quad cost = swarmling.EmpowerUpgradeCost(0, swarmling.MaxPossibleEmpowerUpgrades());
        play.Do("wait 1");

        play.Do("press EMPOWER");

        Assert.True(swarmling.EmpowerUpgrade.Count > 0);
        // Empowering uses up every swarmling, so the count and the territory's production both
        // drop to 0.
        Assert.Equal(0, (double)swarmling.Count);
        Assert.Equal(0, (double)play.GS.Territory.TotalProductionPerSecond);
        // The 0.1% slack covers rounding when a cost is subtracted from a number as large as 1e33.
        Assert.True(play.GS.Meat.Count < 1e33 - cost * 0.999);
        Assert.True(swarmling.EmpoweredProductionPerSecond() > before);
        Assert.Contains(play.Screen(), l => l.EndsWith("Button/TitleLabel: EMPOWER " + swarmling.EmpowerUpgrade.Count));
    }

    [Fact]
    public void J17_UpgradeAllTwinsThroughTheRadialMenuAndItsConfirmPanel()
    {
        Play play = OnTerritory(1e12, 1e6, 1e15);
        // One swarmling and one stinger give the upgrade-all action two units to upgrade.
        Unit(play, TERRITORY_UNIT_TYPE.SWARMLING).Count = 1;
        Unit(play, TERRITORY_UNIT_TYPE.STINGER).Count = 1;
        play.Do("wait 1");

        play.Do("press upgrades: TWINS");
        Assert.Contains(play.Screen(), l => l.Contains("[upgrade all]"));
        play.Do("press upgrade all");
        Assert.Equal("UPGRADE ALL", play.Label("PanelTitle"));
        // While the confirm panel is up, the radial menu and its upgrade-all entry are gone.
        Assert.DoesNotContain(play.Screen(), l => l.Contains("[upgrade all]"));
        play.Do("press ConfirmButton");

        Assert.True(Unit(play, TERRITORY_UNIT_TYPE.SWARMLING).TwinsUpgrade.Count > 0);
        Assert.True(Unit(play, TERRITORY_UNIT_TYPE.STINGER).TwinsUpgrade.Count > 0);
        Assert.True(play.GS.Meat.Count < 1e12);
        Assert.Null(play.Label("PanelTitle"));
    }

    [Fact]
    public void J17_TheRadialMenuSetsHowTheUpgradeIsShown()
    {
        Play play = OnTerritory(1e9, 1e6);
        play.Do("press upgrades: TWINS");
        play.Do("press upgrade red x");

        // The red x entry hides the upgrade and is shown in the button's caption, and the
        // upgrade-all entry disappears.
        Assert.Equal(UPGRADE_AVAILABILITY_TREATMENT.HIDDEN, Unit(play, TERRITORY_UNIT_TYPE.SWARMLING).TwinsUpgrade.UpgradeAvailabilityTreatment);
        Assert.Contains(play.Screen(), l => l.EndsWith("Caption: upgrades: TWINS red x"));
        Assert.DoesNotContain(play.Screen(), l => l.Contains("[upgrade all]"));
    }

    // A game that has reached the energy screen with that many nexuses, on the item of that type.
    static Play OnEnergy(int nexuses, double energy, ENERGY_UNIT_TYPE item, double meat = 1e6, double larvae = 0)
    {
        Play play = OnTerritory(meat, larvae);
        // 100 swarmlings meet the unlock threshold checked in J14, and the energy unlock is then
        // checked by hand.
        Unit(play, TERRITORY_UNIT_TYPE.SWARMLING).Count = 100;
        play.GS.CheckEnergyScreenUnlock();
        EnergyUnitItem nexus = EnergyUnit(play, ENERGY_UNIT_TYPE.NEXUS);
        nexus.Count = nexuses;
        // Setting the count does not update derived values, so the nexus and energy calculations
        // are rerun before production is read, for example 5 nexuses give the 0.25 per second
        // checked in J18.
        nexus.UpdateUnitCalculations();
        play.GS.Energy.UpdateUnitCalculations();
        play.GS.Energy.Count = energy;
        play.Do("press LowerMenuController/ENERGY/Button");
        // The grid group depends on the enum order: types up to CRYSTAL are in group 1, types up
        // to HOUSE_OF_MIRRORS are in group 2, and the rest are in group 3.
        string group = item <= ENERGY_UNIT_TYPE.CRYSTAL ? "1." : item <= ENERGY_UNIT_TYPE.HOUSE_OF_MIRRORS ? "2." : "3.";
        // The type number is padded to three digits, so a type numbered 7 in group 2 opens
        // ScreenItemsGrid/2.007/Button.
        play.Do("press ScreenItemsGrid/" + group + ((int)item).ToString("d3") + "/Button");
        return play;
    }

    static EnergyUnitItem EnergyUnit(Play play, ENERGY_UNIT_TYPE type) { return play.GS.EnergyUnits.Find(u => u.UnitType == type); }

    [Fact]
    public void J18_TheFirstNexusCostsMeatGrantsEnergyAndMakesEnergy()
    {
        Play play = OnEnergy(0, 0, ENERGY_UNIT_TYPE.NEXUS, meat: 4e12);
        play.Do("press build");

        Assert.Equal(1, (double)EnergyUnit(play, ENERGY_UNIT_TYPE.NEXUS).Count);
        Assert.InRange((double)play.GS.Meat.Count, 4e12 - 3.333333333333e12, 4e12 - 3.333333333333e12 + 1e4);
        Assert.InRange((double)play.GS.Energy.Count, 2000, 2001);
        Assert.Equal("You own 1 Nexus", play.Label("ScreenUnitCountLabel"));
        Assert.Equal(0.05, (double)play.GS.Energy.TotalProductionPerSecond, 6);
        double energy = (double)play.GS.Energy.Count;
        play.Do("wait 20");
        // At 0.05 energy per second, 20 seconds add 1 energy, and 0.1 is allowed either way.
        Assert.InRange((double)play.GS.Energy.Count, energy + 0.9, energy + 1.1);
    }

    [Fact]
    public void J18_ANexusThatCannotBePaidChangesNothingAndFiveIsTheMost()
    {
        // With one nexus and these amounts the second nexus cannot be afforded, so the count stays
        // 1 and the meat, which only grows, is not reduced.
        Play play = OnEnergy(1, 600, ENERGY_UNIT_TYPE.NEXUS, meat: 1e16);
        play.Do("press build");
        Assert.Equal(1, (double)EnergyUnit(play, ENERGY_UNIT_TYPE.NEXUS).Count);
        Assert.True(play.GS.Meat.Count >= 1e16);

        // At five nexuses the build action is gone even with 1e30 meat, and production is 5 times
        // 0.05.
        play = OnEnergy(5, 0, ENERGY_UNIT_TYPE.NEXUS, meat: 1e30);
        Assert.DoesNotContain(play.Screen(), l => l.Contains("[build]"));
        Assert.Equal(0.25, (double)play.GS.Energy.TotalProductionPerSecond, 6);
    }

    [Fact]
    public void J19_HatchingNightbugsPaysEnergyAndLarvaeAndRaisesTheCap()
    {
        Play play = OnEnergy(3, 1000, ENERGY_UNIT_TYPE.NIGHTBUG, larvae: 10);
        play.Do("press hatch");

        double bugs = (double)EnergyUnit(play, ENERGY_UNIT_TYPE.NIGHTBUG).Count;
        Assert.InRange(bugs, 10, 20);
        // Each nightbug costs 20 energy, for example 10 bugs take 200 of the 1000, and 1 energy of
        // growth is allowed.
        Assert.InRange((double)play.GS.Energy.Count, 1000 - 20 * bugs, 1000 - 20 * bugs + 1);
        Assert.True(play.GS.Larvae.Count < 3);
        Assert.True(play.GS.Energy.CachedUnitCap > 10000);
        Assert.Equal("You own " + bugs + " Nightbugs", play.Label("ScreenUnitCountLabel"));
    }

    [Fact]
    public void J20_EachAbilityPaysItsEnergyAndDoesItsWork()
    {
        Play play = OnEnergy(5, 0, ENERGY_UNIT_TYPE.LARVA_RUSH);
        GameState gs = play.GS;
        // 100 swarmlings with their calculations rerun give the territory a production rate before
        // the abilities are cast.
        Unit(play, TERRITORY_UNIT_TYPE.SWARMLING).Count = 100;
        Unit(play, TERRITORY_UNIT_TYPE.SWARMLING).UpdateUnitCalculations();
        gs.Territory.UpdateTotalProductionPerSecond();
        var effects = new (ENERGY_UNIT_TYPE type, Func<double> measure)[] {
            (ENERGY_UNIT_TYPE.LARVA_RUSH, () => (double)gs.Larvae.Count),
            (ENERGY_UNIT_TYPE.SWARMWARP, () => (double)gs.PlayerStats[(int)PLAYER_STAT_TYPE.TOTAL_GAME_TIME_ELAPSED]),
            (ENERGY_UNIT_TYPE.MEAT_RUSH, () => (double)gs.Meat.Count),
            (ENERGY_UNIT_TYPE.TERRITORY_RUSH, () => (double)gs.Territory.Count),
            (ENERGY_UNIT_TYPE.CLONE_LARVAE, () => (double)gs.Larvae.Count),
            (ENERGY_UNIT_TYPE.HOUSE_OF_MIRRORS, () => (double)Unit(play, TERRITORY_UNIT_TYPE.SWARMLING).Count),
        };
        foreach (var (type, measure) in effects)
        {
            EnergyUnitData data = (EnergyUnitData)EnergyUnit(play, type).UnitData;
            play.Do("press ScreenItemsGrid/2." + ((int)type).ToString("d3") + "/Button");
            // Energy is set to exactly the ability's cost, so less than 1 left after the cast
            // shows the whole cost was paid.
            gs.Energy.Count = data.EnergyCost;
            double before = measure();
            play.Do("press cast");
            Assert.True(gs.Energy.Count < 1, type + " energy " + gs.Energy.Count);
            // Each measure must grow by more than 100, or for the house of mirrors the swarmlings
            // must double, so 100 becomes 200.
            Assert.True(measure() > before + 100 || (type == ENERGY_UNIT_TYPE.HOUSE_OF_MIRRORS && measure() == 2 * before), type + " " + before + " -> " + measure());
            // Each cast is counted once in that ability's own stat.
            Assert.Equal(1, (double)gs.PlayerStats[(int)EnergyUnit(play, type).PlayerStatType]);
        }
        // Every cast started with exactly its own cost in energy, so the total energy spent is the
        // sum of the six costs.
        Assert.Equal(effects.Sum(e => (double)((EnergyUnitData)EnergyUnit(play, e.type).UnitData).EnergyCost), (double)gs.PlayerStats[(int)PLAYER_STAT_TYPE.TOTAL_ENERGY_SPENT]);
        // Without the mutation screen unlocked, casting gives no rocket fuel; the next test covers
        // the unlocked case.
        Assert.Equal(0, (double)gs.RocketFuel);
    }

    [Fact]
    public void J20_AnAbilityGivesRocketFuelOnceMutationIsUnlocked()
    {
        Play play = OnEnergy(1, 2000, ENERGY_UNIT_TYPE.LARVA_RUSH);
        // A single mutagen and a manual check unlock mutation before the cast.
        play.GS.Mutagen.Count = 1;
        play.GS.CheckMutationScreenUnlock();
        play.Do("press cast");
        Assert.True(play.GS.RocketFuel > 0);
        Assert.True(play.GS.Energy.Count < 1);
    }

    [Fact]
    public void J21_TheEnergyButtonJumpsToCrystals()
    {
        Play play = OnEnergy(1, 100, ENERGY_UNIT_TYPE.ENERGY);
        Assert.Equal("Energy", play.Label("ScreenTitleLabel"));
        play.Do("press ProgressButtonControllerPrefab(Clone)/Button");
        Assert.Equal("Crystal", play.Label("ScreenTitleLabel"));
    }

    [Fact]
    public void J22_FusingCrystalsThroughTheConfirmPanelRaisesTheCap()
    {
        Play play = OnEnergy(1, 0, ENERGY_UNIT_TYPE.CRYSTAL);
        play.GS.Crystal.Count = 10;
        play.Do("press Fuse");
        Assert.Equal("FUSE CRYSTAL", play.Label("PanelTitle"));
        play.Do("press ConfirmButton");

        double fused = (double)play.GS.PlayerStats[(int)PLAYER_STAT_TYPE.CRYSTALS_FUSED];
        Assert.InRange(fused, 10, 12);
        Assert.True(play.GS.Crystal.Count < 5, "crystals " + play.GS.Crystal.Count);
        // Each fused crystal raises the energy cap by 20 over the 10000 base, so 10 fused gives a
        // cap of 10200.
        Assert.Equal(10000 + 20 * fused, (double)play.GS.Energy.CachedUnitCap);
        Assert.Null(play.Label("PanelTitle"));
    }

    [Fact]
    public void J23_ThawingCrystalsThroughTheConfirmPanelRefillsEnergy()
    {
        Play play = OnEnergy(1, 0, ENERGY_UNIT_TYPE.CRYSTAL);
        play.GS.Crystal.Count = 4;
        play.Do("press thaw");
        Assert.Equal("THAW CRYSTAL", play.Label("PanelTitle"));
        play.Do("press ConfirmButton");

        double thawed = (double)play.GS.PlayerStats[(int)PLAYER_STAT_TYPE.CRYSTALS_THAWED];
        Assert.InRange(thawed, 4, 6);
        // Each thawed crystal gives 500 energy, so 4 thawed gives 2000, with 1 energy of growth
        // allowed.
        Assert.InRange((double)play.GS.Energy.Count, 500 * thawed, 500 * thawed + 1);
        Assert.True(play.GS.Crystal.Count < 5);
    }

    [Fact]
    public void ThawingAndFusingNeedCrystals()
    {
        Play play = OnEnergy(1, 0, ENERGY_UNIT_TYPE.CRYSTAL);
        play.GS.Crystal.Count = 0;
        play.Do("press thaw");
        play.Do("press Fuse");
        Assert.Null(play.Label("PanelTitle"));
        // With no crystals, neither press opens a confirm panel, and energy stays 0 to the nearest
        // whole number.
        Assert.Equal(0, (double)play.GS.Energy.Count, 0);
    }
}
