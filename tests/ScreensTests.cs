/*
 * Plays games already past their tutorial through the same text commands a player's presses send,
 * then checks the labels in the screen dump and the game state behind them. Many tests write
 * resource counts straight into the game state before pressing, so the size of a purchase is known
 * ahead, and a short wait is added where a label derived from those counts has to catch up.
 * Helpers here read the dump as plain text lines, so matches depend on object paths and label
 * texts as the session prints them.
 */
using System;
using System.Linq;
using Xunit;

// Moving between screens, choosing trade quantities, and what the larvae and meat screens do.
public class ScreensTests
{
    /// <summary>
    /// Matches anywhere in any dump line, so the text can come from an object's path as well as
    /// from a label's value.
    /// </summary>
    static bool Shows(Play play, string text) { return play.Screen().Any(l => l.Contains(text)); }

    /// <summary>
    /// Indexes MeatUnits by the enum's integer value, which holds only while the list is kept in
    /// the enum's order; J03 reads index 1 as the drone in the same way.
    /// </summary>
    static MeatUnitItem Meat(Play play, MEAT_UNIT_TYPE t) { return play.GS.MeatUnits[(int)t]; }

    // Opens the quantity menu of the only action button and types a custom quantity on the keyboard.
    static void TypeQty(Play play, string text)
    {
        // The order matters: the quantity menu must be open for its custom entry to exist, and the
        // custom panel must be open for the typed text to reach it.
        play.Do("press BuyQtyController");
        play.Do("press Set / Custom / Qty");
        play.Do("type " + text);
    }

    [Fact]
    public void J01_TheLowerMenuSwitchesScreensAndALockedOneShowsItsLockMessage()
    {
        Play play = Play.PastTutorial();
        play.Do("press MEAT/Button");
        Assert.Equal("Meat", play.Label("ScreenTitleLabel"));
        // No meat units are owned yet, so the production rate reads zero.
        Assert.Equal("Earning 0 Meat per second.", play.Label("ScreenInfoLabel"));

        play.Do("press TERRITORY/Button");
        // Territory stays locked until queens are hatched, as J11_J13 does with ten; the lock
        // message then takes the info label's place.
        Assert.Equal("Hatch Queens to unlock Territory swarm units!", play.Label("LockScreenMessage"));
        Assert.Null(play.Label("ScreenInfoLabel"));
        // The chosen screen is saved even though it is locked.
        Assert.Equal((int)RESOURCE_TYPE.TERRITORY, play.GS.GetIntPlayerPref(PLAYER_PREFERENCE.SCREEN_SHOWN));

        play.Do("press LARVAE/Button");
        // Switching to an unlocked screen removes the lock message again.
        Assert.Null(play.Label("LockScreenMessage"));
        Assert.Equal("Larva", play.Label("ScreenTitleLabel"));
    }

    [Fact]
    public void J02_SelectingAUnitShowsItsTitleInfoAndButtons()
    {
        Play play = Play.PastTutorial();
        play.Do("press MEAT/Button");
        // Before a unit is chosen there is no buy-quantity control on screen.
        Assert.DoesNotContain(play.Screen(), l => l.Contains("BuyQtyController"));

        play.Do("press 001/Button");
        Assert.Equal("Drone", play.Label("ScreenTitleLabel"));
        Assert.Equal("Each produces 1 Meat per second.", play.Label("ScreenInfoLabel"));
        Assert.Equal("You own 0 Drones", play.Label("ScreenUnitCountLabel"));
        Assert.Equal("hatch", play.Label("TitleLabel"));
        // The saved preference is the row's index, so row 001 is stored as 1.
        Assert.Equal(1, play.GS.GetIntPlayerPref(PLAYER_PREFERENCE.UNIT_SHOWN));

        play.Do("press 000/Button");
        Assert.Equal("Meat", play.Label("ScreenTitleLabel"));
        // Row 000 is the resource itself, which has no hatch button.
        Assert.Null(play.Label("TitleLabel"));
    }

    [Fact]
    public void J03_TheRadialMenuAndACustomQuantitySetWhatTheButtonBuys()
    {
        Play play = Play.PastTutorial();
        play.Do("press MEAT/Button");
        play.Do("press 001/Button");
        // Drones cost one larva and ten meat each (J11_J13 hatches 100 from 100 larvae and 1000
        // meat), so 200 larvae and 2000 meat allow 200, and 25% of that is the +50 checked below.
        play.GS.Larvae.Count = 200;
        play.GS.Meat.Count = 2000;

        play.Do("press BuyQtyController");
        Assert.True(Shows(play, "[Set / Custom / Qty]"));
        play.Do("press 25%");
        Assert.Equal("25%", play.Label("BuyQtyLabel"));
        Assert.Equal("+50", play.Label("BuyQuantityLabel"));
        // Picking an entry closes the radial menu.
        Assert.False(Shows(play, "Set / Custom / Qty"));

        play.Do("press BuyQtyController");
        play.Do("press Set / Custom / Qty");
        Assert.Equal("CUSTOM QTY", play.Label("PanelTitle"));
        // Typing the number closes the panel and sets a fixed quantity of 30, well under the 200
        // the resources allow.
        play.Do("type 30");
        Assert.Null(play.Label("PanelTitle"));
        Assert.Equal("30", play.Label("BuyQtyLabel"));
        Assert.Equal("+30", play.Label("BuyQuantityLabel"));

        play.Do("press hatch");
        // Index 1 is the drone row pressed above, and exactly the typed 30 were hatched.
        Assert.Equal(30, (double)play.GS.MeatUnits[1].Count);
        Assert.Equal("You own 30 Drones", play.Label("ScreenUnitCountLabel"));
    }

    [Fact]
    public void J04_TheSkinButtonStepsToTheGoldSkinOnceTenShardsAreEarned()
    {
        Play play = Play.PastTutorial();
        play.Do("press MEAT/Button");
        // The shards are set before the drone row is opened, so its panel sees ten shards once it
        // appears.
        Meat(play, MEAT_UNIT_TYPE.DRONE).Shards = 10;
        play.Do("press 001/Button");
        Assert.Equal(SKIN_TYPE.DEFAULT, Meat(play, MEAT_UNIT_TYPE.DRONE).SkinSelected);

        // With ten shards the button cycles between just two skins, default and gold, as the two
        // presses show.
        play.Do("press SkinButton");
        Assert.Equal(SKIN_TYPE.GOLD, Meat(play, MEAT_UNIT_TYPE.DRONE).SkinSelected);
        play.Do("press SkinButton");
        Assert.Equal(SKIN_TYPE.DEFAULT, Meat(play, MEAT_UNIT_TYPE.DRONE).SkinSelected);

        play.Do("press 000/Button");
        // The resource row has no skin to choose.
        Assert.False(Shows(play, "SkinButton"));
    }

    [Fact]
    public void J05_TheInfoButtonCyclesTheInfoModeAndSaysSo()
    {
        Play play = Play.PastTutorial();
        // The mode is read from the live GlobalUIController before and after one press; one press
        // is expected to move it one step along Next.
        SCREEN_INFO_MODE before = UnityEngine.Object.FindObjectOfType<GlobalUIController>().ScreenInfoMode;
        play.Do("press InfoButton");
        SCREEN_INFO_MODE after = UnityEngine.Object.FindObjectOfType<GlobalUIController>().ScreenInfoMode;
        Assert.Equal(before.Next(), after);
        // The new mode is saved to player prefs as its integer value.
        Assert.Equal((int)after, play.GS.GetIntPlayerPref(PLAYER_PREFERENCE.SCREEN_INFO_MODE));
        // The press also announces the new mode through the title label.
        Assert.StartsWith("Unit info display:", play.Label("TitleLabel"));
        // The info mode None hides the info text (at font size 0).
        while (UnityEngine.Object.FindObjectOfType<GlobalUIController>().ScreenInfoMode != SCREEN_INFO_MODE.NONE) play.Do("press InfoButton");
        // Once the loop reaches NONE, the info label is gone from the dump.
        Assert.Null(play.Label("ScreenInfoLabel"));
    }

    [Fact]
    public void J06_PanelsCloseWithTheirCloseButtonAndWithEscape()
    {
        Play play = Play.PastTutorial();
        play.Do("press MEAT/Button");
        play.Do("press 001/Button");
        play.Do("press BuyQtyController");
        play.Do("press Set / Custom / Qty");
        Assert.Equal("CUSTOM QTY", play.Label("PanelTitle"));
        // The close button removes the custom quantity panel.
        play.Do("press CloseButton");
        Assert.Null(play.Label("PanelTitle"));

        play.Do("press BuyQtyController");
        play.Do("press Set / Custom / Qty");
        // Escape removes the panel too, but the session keeps running rather than ending.
        play.Do("key Escape");
        Assert.Null(play.Label("PanelTitle"));
        Assert.False(play.Session.Ended);
    }

    [Fact]
    public void J07_HatcheriesAreBoughtWithMeat()
    {
        Play play = Play.PastTutorial();
        // 3000 meat against a first hatchery price of 300; the wait lets the cost label catch up
        // before the press.
        play.GS.Meat.Count = 3000;
        play.Do("wait 1");
        Assert.Equal("-300#meat", play.Label("CostsLabel"));
        play.Do("press HATCHERIES");
        Assert.Equal(1, play.GS.Larvae.HatcheryUpgrade.Count);
        // 3000 minus 300 leaves 2700.
        Assert.Equal(2700, (double)play.GS.Meat.Count);
        Assert.Equal("HATCHERIES 1", play.Label("TitleLabel"));
        // 2700 meat against the next level's price gives 90%, which matches a next price of 3000.
        Assert.Equal("90%", play.Label("ProgressBarLabel"));
        // One hatchery adds one larva per second to the larvae rate.
        Assert.Contains("+1/s from hatcheries", play.Label("ScreenInfoLabel"));

        // The button's title now carries its level; with 2700 meat the next level cannot be
        // afforded, so nothing changes.
        play.Do("press HATCHERIES 1");
        Assert.Equal(1, play.GS.Larvae.HatcheryUpgrade.Count);
        Assert.Equal(2700, (double)play.GS.Meat.Count);
    }

    [Fact]
    public void J07_TheFortiethHatcheryGrantsMutagenAndUnlocksTheMutationScreen()
    {
        Play play = Play.PastTutorial();
        play.GS.Larvae.HatcheryUpgrade.Count = 39;
        // The meat is set to exactly the price of the level after 39 as SBUtils.UpgradeCost
        // computes it, so the purchase just succeeds.
        play.GS.Meat.Count = SBUtils.UpgradeCost(1, 300, 39, 10);
        play.Do("wait 1");
        play.Do("press HATCHERIES 39");
        Assert.Equal(40, play.GS.Larvae.HatcheryUpgrade.Count);
        Assert.True(play.GS.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTAGEN_INACTIVE).Count > 0);
        Assert.True(play.GS.MutationScreenUnlocked);
        // The mutagen entry of the lower menu now shows a gain.
        Assert.StartsWith("(+", play.Label("MUTAGEN/SubLabel"));
    }

    [Fact]
    public void J08_ExpansionsAreBoughtWithTerritory()
    {
        Play play = Play.PastTutorial();
        play.GS.Territory.Count = 30;
        play.Do("press LARVAE/Button");
        play.Do("press EXPANSIONS");
        Assert.Equal(1, play.GS.Larvae.ExpansionUpgrade.Count);
        // 30 territory less the expansion's 10 leaves 20; the comparison allows six decimal places
        // since territory is held as a fractional count.
        Assert.Equal(20, (double)play.GS.Territory.Count, 6);
        // On a mismatch the ternary swaps in every title label on screen, so the failure message
        // shows what was there instead.
        Assert.Equal("EXPANSIONS 1", play.Label("TitleLabel") == "EXPANSIONS 1" ? "EXPANSIONS 1" : string.Join("|", play.Screen().Where(l => l.Contains("TitleLabel"))));
        Assert.Equal(1, (double)play.GS.PlayerStats[(int)PLAYER_STAT_TYPE.EXPANSIONS_BUILT]);
    }

    [Fact]
    public void J09_J10_CocooningUnlocksWithFourNexusAndMovesLarvaeIntoCocoonsAndBack()
    {
        Play play = Play.PastTutorial();
        // Four nexus are set so that cocooning is offered at all.
        play.GS.EnergyUnits.Find(i => i.UnitType == ENERGY_UNIT_TYPE.NEXUS).Count = 4;
        // 1e21 meat is not enough for the upgrade, so the first press buys nothing.
        play.GS.Meat.Count = 1e21;
        play.Do("press MEAT/Button");
        play.Do("press LARVAE/Button");
        play.Do("press Cocooning");
        Assert.Equal(0, play.GS.Larvae.CocooningUpgrade.Count);

        play.GS.Meat.Count = 4e21;
        play.Do("press Cocooning");
        Assert.Equal(1, play.GS.Larvae.CocooningUpgrade.Count);
        Assert.Equal(4e21, (double)play.GS.Meat.Count, 6);

        // Only whole larvae become cocoons, so the expected count is the floor of the larvae.
        double larvae = Math.Floor((double)play.GS.Larvae.Count);
        play.Do("press cocoon");
        Assert.Equal(larvae, (double)play.GS.Cocoons.Count);
        // On the larvae screen row 001 is the cocoon row.
        play.Do("press 001/Button");
        Assert.Equal("Cocoon", play.Label("ScreenTitleLabel"));
        play.Do("press uncocoon");
        Assert.Equal(0, (double)play.GS.Cocoons.Count);
        // Larvae keep being produced while the commands run, so at least as many come back as went
        // in.
        Assert.True((double)play.GS.Larvae.Count >= larvae);
    }

    [Fact]
    public void J11_J13_DronesThenQueensHatchAndTenQueensUnlockTerritory()
    {
        Play play = Play.PastTutorial();
        play.Do("press MEAT/Button");
        play.Do("press 001/Button");
        play.GS.Larvae.Count = 100;
        play.GS.Meat.Count = 1000;
        play.Do("press hatch");
        Assert.Equal(100, (double)Meat(play, MEAT_UNIT_TYPE.DRONE).Count);
        // All hundred larvae were spent; fewer than two are left because production goes on in the
        // meantime.
        Assert.True((double)play.GS.Larvae.Count < 2);
        Assert.NotNull(play.Label("TitleLabel"));

        play.GS.Larvae.HatcheryUpgrade.Count = 1;
        play.GS.Larvae.Count = 10;
        // Drones and meat are set to ten times the queen's UnitCost and MeatCost, with ten larvae,
        // so hatching buys exactly ten queens.
        Meat(play, MEAT_UNIT_TYPE.DRONE).Count = 10 * ((MeatUnitData)Meat(play, MEAT_UNIT_TYPE.QUEEN).UnitData).UnitCost;
        play.GS.Meat.Count = 10 * ((MeatUnitData)Meat(play, MEAT_UNIT_TYPE.QUEEN).UnitData).MeatCost;
        // The wait lets the queen row update to the new counts before it is opened.
        play.Do("wait 1");
        play.Do("press 002/Button");
        Assert.Equal("Queen", play.Label("ScreenTitleLabel"));
        play.Do("press hatch");
        Assert.Equal(10, (double)Meat(play, MEAT_UNIT_TYPE.QUEEN).Count);
        // Ten queens are the threshold that unlocks the territory screen.
        Assert.True(play.GS.TerritoryScreenUnlocked);
        play.Do("press TERRITORY/Button");
        Assert.Null(play.Label("LockScreenMessage"));
    }

    [Fact]
    public void J12_TwinsArePaidInTheParentTierAndHalveTheHatchCost()
    {
        Play play = Play.PastTutorial();
        MeatUnitItem drones = Meat(play, MEAT_UNIT_TYPE.DRONE);
        // One queen is exactly what the first twins level costs, as the count of zero afterwards
        // shows.
        Meat(play, MEAT_UNIT_TYPE.QUEEN).Count = 1;
        play.Do("press MEAT/Button");
        play.Do("press 001/Button");
        play.Do("press TWINS");
        Assert.Equal(1, drones.TwinsUpgrade.Count);
        Assert.Equal(0, (double)Meat(play, MEAT_UNIT_TYPE.QUEEN).Count, 6);
        // One twins level doubles what each hatch yields.
        Assert.Equal(2, (double)drones.TwinsMultiplier);
        Assert.True(Shows(play, "[TWINS 1]"));

        play.GS.Larvae.Count = 5;
        play.GS.Meat.Count = 50;
        // The queen made a few drones before it was spent; 5 larvae and 50 meat now hatch 10 more.
        double before = (double)drones.Count;
        play.Do("press hatch");
        Assert.Equal(before + 10, (double)drones.Count, 3);
    }

    [Fact]
    public void J13_FasterIsPaidWithTheUnitsOwnCountAndDoublesItsProduction()
    {
        Play play = Play.PastTutorial();
        play.Do("press MEAT/Button");
        MeatUnitItem drones = Meat(play, MEAT_UNIT_TYPE.DRONE);
        // A thousand drones pay for FASTER out of the unit's own count.
        drones.Count = 1000;
        play.Do("press 001/Button");
        Assert.True(Shows(play, "[FASTER]"));
        play.Do("press FASTER");
        // One press may buy more than one level, so the level count is read back afterwards.
        int levels = drones.FasterUpgrade.Count;
        Assert.True(levels >= 1);
        Assert.True((double)drones.Count < 1000);
        // Each level doubles production, so two levels would give a multiplier of 4.
        Assert.Equal(Math.Pow(2, levels), (double)drones.FasterMultiplier);
        Assert.True(Shows(play, "[FASTER " + levels + "]"));
    }

    [Fact]
    public void CustomQuantitiesReadNumbersPercentagesExponentsSuffixesAndUpTo_AndRefuseMalformedOnes()
    {
        Play play = Play.PastTutorial();
        play.Do("press MEAT/Button");
        play.Do("press 001/Button");
        play.GS.Larvae.Count = 1000;
        play.GS.Meat.Count = 1e6;

        TypeQty(play, "500");
        // 500 stays within 1000 larvae, so the whole amount is bought.
        Assert.Equal("500", play.Label("BuyQtyLabel"));
        Assert.Equal("+500", play.Label("BuyQuantityLabel"));
        TypeQty(play, "5%");
        Assert.Equal("5%", play.Label("BuyQtyLabel"));
        // 5% of the 1000 larvae affordable is 50.
        Assert.Equal("+50", play.Label("BuyQuantityLabel"));
        TypeQty(play, "3k");
        // The suffix is shown in upper case.
        Assert.Equal("3K", play.Label("BuyQtyLabel"));
        TypeQty(play, "1.5k");
        // Entry 22 of ScreenButtonsBuyQtyInfo holds the stored quantity that this and the next
        // checks read; 1.5k is stored as 1500.
        Assert.Equal(1500, (double)play.GS.ScreenButtonsBuyQtyInfo[22].SelectedQty);
        TypeQty(play, "1e30");
        Assert.Equal(BUY_QTY_PREFERENCE.CUSTOM_INTEGER, play.GS.ScreenButtonsBuyQtyInfo[22].SelectedBuyQtyPreference);
        // An exponent far beyond the resources is still stored as a custom integer.
        Assert.Equal(1e30, (double)play.GS.ScreenButtonsBuyQtyInfo[22].SelectedQty, 6);
        TypeQty(play, "@100");
        Assert.Equal("@100", play.Label("BuyQtyLabel"));
        // The @ form is shown as typed and buys +100 here.
        Assert.Equal("+100", play.Label("BuyQuantityLabel"));

        // A malformed entry falls back to 100%.
        TypeQty(play, "1,5x");
        // The comma and trailing letter make the entry unreadable.
        Assert.Equal("100%", play.Label("BuyQtyLabel"));
        Assert.Equal(BUY_QTY_PREFERENCE.CUSTOM_PERCENTAGE, play.GS.ScreenButtonsBuyQtyInfo[22].SelectedBuyQtyPreference);

        // The radial menu's last entry offers the last custom quantity.
        play.Do("press BuyQtyController");
        // The last custom entry is listed in the radial menu's text.
        Assert.True(Shows(play, "[100% | Custom: /  /]"));
    }

    [Fact]
    public void TradeQuantityIsDisabledWhileATutorialDialogRuns()
    {
        // NewGame keeps the tutorial, so after one page of its dialog the quantity menu shows a
        // disabled notice instead of its entries.
        Play play = Play.NewGame();
        play.Do("press PageButton");
        play.Do("press MEAT/Button");
        play.Do("press 001/Button");
        play.Do("press BuyQtyController");
        Assert.True(Shows(play, "Trade Quantity Disabled"));
        Assert.False(Shows(play, "Set / Custom / Qty"));
    }
}
