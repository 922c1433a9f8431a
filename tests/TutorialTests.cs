using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class TutorialTests : IDisposable
{
    // A session's engine and game statics are reset, so tests that run next without a session find none of this one's.
    public void Dispose() { new Session(Path.GetTempPath(), null, _ => { }); }

    const string SAVE_KEY = Constants.LOCAL_SAVE_NAME;

    static string Dialog(Play play) { return play.Label("DialogLabel"); }

    // Pages on once the line is typed out (the page button shows only then).
    static void Page(Play play)
    {
        play.Do("press PageButton");
        play.Do("wait 2");
    }

    // The welcome dialog played through: page, open the meat screen, select the drone, hatch, page to the end.
    static void PlayWelcome(Play play)
    {
        Page(play);
        play.Do("press MEAT/Button");
        play.Do("wait 1");
        play.Do("press 001/Button");
        play.Do("wait 1");
        play.Do("press hatch");
        play.Do("wait 2");
    }

    [Fact]
    public void TheWelcomeDialogWaitsForTheMeatScreenTheDroneAndAHatchThenFinishes()
    {
        Play play = Play.NewGame();
        Page(play);
        Assert.StartsWith("Larvae hatch into every unit", Dialog(play));
        // A line that waits for an action has no page button, and pressing around it does not move it on.
        Assert.DoesNotContain(play.Screen(), l => l.EndsWith("/PageButton"));
        Assert.Contains(play.Screen(), l => l.Contains("/PanelForHighlightedGameObjects/") && l.EndsWith("/MEAT/Button"));

        play.Do("press MEAT/Button");
        play.Do("wait 1");
        Assert.Equal("Select the drone.", Dialog(play));
        play.Do("press 001/Button");
        play.Do("wait 1");
        Assert.StartsWith("Hatch drones", Dialog(play));
        double meat = (double)play.GS.Meat.Count;
        play.Do("press hatch");
        play.Do("wait 2");
        Assert.True((double)play.GS.MeatUnits[(int)MEAT_UNIT_TYPE.DRONE].Count > 0);
        Assert.True((double)play.GS.Meat.Count < meat + 20);
        Assert.StartsWith("This is how your swarm is doing", Dialog(play));

        Page(play);
        Page(play);
        Assert.Null(Dialog(play));
        Assert.Contains((int)DIALOG_SEQUENCE.WELCOME, play.GS.DialogsFinished);
        // The highlighted controls are back in their places.
        Assert.Contains(play.Screen(), l => l.StartsWith("button LowerMenuController/MEAT/Button"));

        Play again = play.Restart();
        again.Do("press AgreeButton");
        again.Do("wait 12");
        Assert.Null(Dialog(again));
    }

    [Fact]
    public void TheFirstNexusDialogSpawnsAndSelectingTheCrystalsPaysTheAchievementPointsAsCrystals()
    {
        Play play = Play.PastTutorial(DIALOG_SEQUENCE.FIRST_NEXUS_BOUGHT);
        GameState gs = play.GS;
        gs.AchievementPointsEarned = 7;
        gs.TerritoryUnits[(int)TERRITORY_UNIT_TYPE.SWARMLING].Count = 100.0;
        gs.EnergyUnits[(int)ENERGY_UNIT_TYPE.NEXUS].Count = 1.0;
        play.Do("wait 6");  // the dialog comes on the next trigger check and types its first line out
        Assert.StartsWith("Your first nexus hums", Dialog(play));
        Assert.DoesNotContain((int)DIALOG_SEQUENCE.FIRST_NEXUS_BOUGHT, gs.DialogsFinished);

        Page(play);
        Assert.Equal("Select the crystals.", Dialog(play));
        double crystals = (double)gs.Crystal.Count;
        play.Do("press 1.002/Button");
        play.Do("wait 1");
        Assert.Equal(crystals + 7, (double)gs.Crystal.Count, 3);
        Assert.StartsWith("Your achievement points", Dialog(play));

        // A press while the line is still being typed shows it whole; the next one pages on.
        play.Do("press PageButton");
        Assert.Equal("Your achievement points have been turned into crystals. Spend them in the shop.", Dialog(play));
        Page(play);
        Assert.Null(Dialog(play));
        Assert.Contains((int)DIALOG_SEQUENCE.FIRST_NEXUS_BOUGHT, gs.DialogsFinished);
        Assert.Equal(crystals + 7, (double)gs.Crystal.Count, 3);
        Assert.Contains(play.Screen(), l => l.StartsWith("button GlobalUIController/ShopButton"));
    }

    [Fact]
    public void TappingAnAchievementsToastOpensTheAchievements()
    {
        Play play = Play.NewGame();
        PlayWelcome(play);
        string toast = play.Screen().First(l => l.Contains("AchievementNotificationControllerPrefab(Clone) ["));
        Assert.Contains("Drone Keeper I", toast);
        Assert.Equal(2, play.GS.AchievementPointsEarned);
        // Points turn into crystals only once the crystals' dialog has been finished.
        Assert.Equal(0.0, (double)play.GS.Crystal.Count, 3);

        play.Do("press Drone Keeper I");
        Assert.StartsWith("Earned: 2 Total: ", play.Label("AchievementsPanelPrefab(Clone)/ProgressBarLabel"));
    }

    [Fact]
    public void ASaveThatCantBeReadHoldsTheIntroAndIsSentByTheReportButton()
    {
        string prefs = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(prefs);
        string corrupt = "{\"MeatUnits\":[{\"C\":";
        File.WriteAllText(Path.Combine(prefs, "playerprefs.json"),
            "{\"ints\":{\"TRACKING_AGREED_TO\":1},\"strings\":{\"" + SAVE_KEY + "\":" + Newtonsoft.Json.JsonConvert.ToString(corrupt) + "}}");

        Play play = new Play(prefs);
        play.Do("wait 5");
        Assert.Equal("Game save failed to load, let the developer know!", play.Label("StatusLabel"));
        Assert.DoesNotContain("returning to game", play.Log);
        string mail = play.Do("press ReportIssueButton").Single(l => l.StartsWith("OpenURL: "));
        Assert.Matches("^OpenURL: mailto:[^?]+\\?subject=Game%20save%20failed%20to%20load&body=", mail);
        Assert.Contains(Uri.EscapeDataString(corrupt), mail);

        // The save that can't be read is kept as it is for the report, not written over.
        play.Session.Quit();
        Assert.Equal(corrupt, UnityEngine.PlayerPrefs.GetString(SAVE_KEY, ""));
    }

    [Fact]
    public void TriggersSpawnTheirDialogsOneAtATimeAndABuyLineResetsTheQuantityToOne()
    {
        Play play = Play.PastTutorial(DIALOG_SEQUENCE.HATCHERY_UPGRADE_AVAILABLE, DIALOG_SEQUENCE.DRONE_FASTER_UPGRADE_AVAILABLE);
        GameState gs = play.GS;
        Assert.Null(Dialog(play));

        gs.Meat.Count = 1e6;
        play.Do("wait 5");
        // The first line waits for the larvae screen, which is open, so it moves on by itself.
        Assert.Equal("Buy a hatchery with meat.", Dialog(play));
        Assert.Equal("Qty reset to allow the tutorial to continue!", play.Label("GenericNotificationControllerPrefab(Clone)/ContentsLabel"));
        Assert.Equal("+1", play.Label("BuyQuantityLabel"));
        Assert.Equal("1", play.Label("BuyQtyLabel"));
        // On another screen the line leaves that screen's quantities alone.
        play.Do("press MEAT/Button");
        play.Do("wait 1");
        Assert.Equal(100, (double)gs.ScreenButtonsBuyQtyInfo[GameState.BuyQtyKey(RESOURCE_TYPE.MEAT, SCREEN_BUTTON_POSITION.LEFT)].SelectedQty);
        play.Do("press LARVAE/Button");
        // Another trigger met meanwhile waits in the queue.
        gs.MeatUnits[(int)MEAT_UNIT_TYPE.DRONE].Count = 1000.0;
        play.Do("wait 2");
        Assert.Equal("Buy a hatchery with meat.", Dialog(play));

        play.Do("press HATCHERIES");
        play.Do("wait 2");
        Assert.Equal(1, (int)gs.Larvae.HatcheryUpgrade.Count);
        Assert.Equal("More larvae, more swarm.", Dialog(play));
        Page(play);
        Assert.Contains((int)DIALOG_SEQUENCE.HATCHERY_UPGRADE_AVAILABLE, gs.DialogsFinished);

        play.Do("wait 2");
        Assert.StartsWith("Your drones", Dialog(play));
        Assert.Equal(1, (int)gs.Larvae.HatcheryUpgrade.Count);
    }
}
