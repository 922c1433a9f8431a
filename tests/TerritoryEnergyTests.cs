using System;
using System.IO;
using System.Linq;
using Quadruple;
using Xunit;

public class TerritoryEnergyTests
{
    // A new game whose tutorial is done and that has reached the territory screen (10 queens), on the swarmling.
    static Play OnTerritory(double meat, double larvae, double meatGained = 0)
    {
        Play play = new Play();
        foreach (DIALOG_SEQUENCE d in Enum.GetValues(typeof(DIALOG_SEQUENCE))) play.GS.DialogsFinished.Add((int)d);
        play.Do("press AgreeButton");
        play.Do("wait 12");
        play.GS.MeatUnits.Find(u => u.UnitType == MEAT_UNIT_TYPE.QUEEN).Count = 10;
        play.GS.CheckTerritoryScreenUnlock();
        play.GS.AdjustPlayerStat(PLAYER_STAT_TYPE.MEAT_GAINED, meatGained);
        play.GS.Meat.Count = meat;
        play.GS.Larvae.Count = larvae;
        play.Do("press LowerMenuController/TERRITORY/Button");
        play.Do("press ScreenItemsGrid/001/Button");
        return play;
    }

    static TerritoryUnitItem Unit(Play play, TERRITORY_UNIT_TYPE type) { return play.GS.TerritoryUnits.Find(u => u.UnitType == type); }

    static void Dump(Play play, string name) { File.WriteAllLines("/tmp/territory/" + name + ".txt", play.Log.Concat(play.Screen())); }

    [Fact]
    public void J14_HatchingSwarmlingsPaysLarvaeAndMeatAndUnlocksTheEnergyScreenAt100()
    {
        Play play = OnTerritory(1e9, 150);
        Assert.False(play.GS.EnergyScreenUnlocked);

        play.Do("press hatch");

        TerritoryUnitItem swarmling = Unit(play, TERRITORY_UNIT_TYPE.SWARMLING);
        // Larvae and meat grow while the screen settles, so the hatch takes what there is then.
        double count = (double)swarmling.Count;
        Assert.InRange(count, 150, 155);
        Assert.True(play.GS.Larvae.Count < 3);
        Assert.InRange((double)play.GS.Meat.Count, 1e9 - count * (double)((TerritoryUnitData)swarmling.UnitData).MeatCost, 1e9 - count * (double)((TerritoryUnitData)swarmling.UnitData).MeatCost + 1000);
        Assert.True(play.GS.EnergyScreenUnlocked);
        Assert.Equal("You own " + count + " Swarmlings", play.Label("ScreenUnitCountLabel"));
        Assert.True(play.GS.Territory.TotalProductionPerSecond > 0);
    }

    [Fact]
    public void J14_AHatchThatCannotBePaidChangesNothing()
    {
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
        Play play = OnTerritory(1e33, 0);
        TerritoryUnitItem swarmling = Unit(play, TERRITORY_UNIT_TYPE.SWARMLING);
        swarmling.Count = 40;
        Quad before = swarmling.EmpoweredProductionPerSecond();
        Quad cost = swarmling.EmpowerUpgradeCost(0, swarmling.MaxPossibleEmpowerUpgrades());
        play.Do("wait 1");

        play.Do("press EMPOWER");

        Assert.True(swarmling.EmpowerUpgrade.Count > 0);
        Assert.Equal(0, (double)swarmling.Count);
        Assert.True(play.GS.Meat.Count < 1e33 - cost * 0.999);
        Assert.True(swarmling.EmpoweredProductionPerSecond() > before);
        Assert.Contains(play.Screen(), l => l.EndsWith("Button/TitleLabel: EMPOWER " + swarmling.EmpowerUpgrade.Count));
    }

    [Fact]
    public void J17_UpgradeAllTwinsThroughTheRadialMenuAndItsConfirmPanel()
    {
        Play play = OnTerritory(1e12, 1e6, 1e15);
        Unit(play, TERRITORY_UNIT_TYPE.SWARMLING).Count = 1;
        Unit(play, TERRITORY_UNIT_TYPE.STINGER).Count = 1;
        play.Do("wait 1");

        play.Do("press upgrades: TWINS");
        Assert.Contains(play.Screen(), l => l.Contains("[upgrade all]"));
        play.Do("press upgrade all");
        Assert.Equal("UPGRADE ALL", play.Label("PanelTitle"));
        Assert.DoesNotContain(play.Screen(), l => l.Contains("[upgrade all]"));
        play.Do("press UPGRADE");

        Assert.True(Unit(play, TERRITORY_UNIT_TYPE.SWARMLING).TwinsUpgrade.Count > 0);
        Assert.True(Unit(play, TERRITORY_UNIT_TYPE.STINGER).TwinsUpgrade.Count > 0);
        Assert.True(play.GS.Meat.Count < 1e12);
        Assert.Null(play.Label("PanelTitle"));
        Dump(play, "j17");
    }

    [Fact]
    public void J17_TheRadialMenuSetsHowTheUpgradeIsShown()
    {
        Play play = OnTerritory(1e9, 1e6);
        play.Do("press upgrades: TWINS");
        play.Do("press upgrade red x");

        Assert.Equal(UPGRADE_AVAILABILITY_TREATMENT.HIDDEN, Unit(play, TERRITORY_UNIT_TYPE.SWARMLING).TwinsUpgrade.UpgradeAvailabilityTreatment);
        Assert.Contains(play.Screen(), l => l.EndsWith("Caption: upgrades: TWINS red x"));
        Assert.DoesNotContain(play.Screen(), l => l.Contains("[upgrade all]"));
    }

    [Fact]
    public void ExploreEnergy()
    {
        Play play = OnTerritory(3.34e12, 0);
        Unit(play, TERRITORY_UNIT_TYPE.SWARMLING).Count = 100;
        play.GS.CheckEnergyScreenUnlock();
        play.Do("press LowerMenuController/ENERGY/Button");
        play.Do("show");
        play.Do("press build");
        play.Do("show");
        play.Do("wait 10");
        play.Do("press ScreenItemsGrid/1.001/Button");
        play.Do("press ScreenItemsGrid/1.002/Button");
        play.Do("press ScreenItemsGrid/2.003/Button");
        play.Do("press ScreenItemsGrid/1.001/Button");
        play.Do("press ScreenItemsGrid/1.000/Button");
        Dump(play, "energy");
    }
}
