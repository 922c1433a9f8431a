// What the game does by itself while it runs: production on each tick, unlocks, idle and offline earnings,
// autosave, server time and version, gold bugs, invaders, achievements, notices and services.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives Play sessions with text commands passed to Do, such as waits, pause, clock jumps, resume
/// and presses. Each test then checks the game state in GS, the log, GameController and the lines
/// that Screen reports. Most tests start from Play.PastTutorial; B05, B12 and the elixir tests
/// carry state into a new start through Restart or through a new Play built on the old Prefs.
/// Counts that grow over hours are checked within ranges rather than exactly.
/// </summary>
public class BackgroundTests
{
    /// <summary>
    /// Casts the larvae Count to double so that assertions can add to it and compare it within
    /// ranges.
    /// </summary>
    static double Larvae(Play play) { return (double)play.GS.Larvae.Count; }
    static GameController Game { get { return GameController.Instance; } }
    static ElixirItem Elixir(Play play, ELIXIR_TYPE type) { return play.GS.ElixirItems.Find(i => i.ElixirType == type); }
    // The text of the toast's label (a generic, achievement or new-unit notice) on screen.
    static string Toast(Play play, string label)
    {
        // Takes the first screen line that holds the toast prefab path followed by the label and
        // ": ".
        string line = play.Screen().FirstOrDefault(l => l.Contains("NotificationControllerPrefab(Clone)/" + label + ": "));
        // The text is everything after the first ": ", so inner colons survive: a line ending
        // "TitleLabel: Idle mode: Active" gives "Idle mode: Active", as B03 expects. No matching
        // line gives null, which tests use to check that a toast is gone.
        return line == null ? null : line.Substring(line.IndexOf(": ", StringComparison.Ordinal) + 2);
    }
    /// <summary>
    /// A label faded to alpha 0 still appears on screen but does not count as shown.
    /// </summary>
    static bool Shows(Play play, string text) { return play.Screen().Any(l => l.Contains(text) && !l.EndsWith("(alpha 0)")); }

    // Quits with an elixir running and starts again: the saved game starts with the elixir active.
    static Play RestartWithElixir(Play play, ELIXIR_TYPE type, float duration)
    {
        // Set on the running session before Restart, so the duration is part of what the next
        // start loads.
        Elixir(play, type).Duration = duration;
        Play again = play.Restart();
        again.Do("wait 12");
        return again;
    }

    [Fact]
    public void B01_EachTickProducesAndTheWarperMakesTimeRunFaster()
    {
        Play play = Play.PastTutorial();
        double before = Larvae(play);
        play.Do("wait 5");
        // With no elixir, 5 seconds add 5 larvae; precision 0 makes xUnit round both values to
        // whole numbers before comparing.
        Assert.Equal(before + 5, Larvae(play), 0);

        play = RestartWithElixir(play, ELIXIR_TYPE.WARPER, 400);
        before = Larvae(play);
        float warp = Elixir(play, ELIXIR_TYPE.WARPER).Duration;
        play.Do("wait 5");
        // With the warper on, 5 seconds bring about 20 larvae instead of 5, and the warper's
        // Duration also falls by about 20. So the warper runs game time about four times faster
        // and spends its own duration in that faster time.
        Assert.InRange(Larvae(play), before + 19, before + 21);
        Assert.InRange(Elixir(play, ELIXIR_TYPE.WARPER).Duration, warp - 21, warp - 19);
        // The on-screen count is the floor of the larvae count, written without decimals.
        Assert.Equal(Math.Floor(Larvae(play)).ToString(), play.Label("UnitCountLabel"));
    }

    [Fact]
    public void B02_AUnitUnlocksWithANewUnitNotice()
    {
        Play play = Play.PastTutorial();
        // One hatchery upgrade is enough for the Queen to unlock within 2 seconds.
        play.GS.Larvae.HatcheryUpgrade.Count = 1;
        play.Do("wait 2");
        Assert.Contains("Queen", Toast(play, "UnitUnlockedLabel"));
        Assert.True(play.GS.MeatUnits[(int)MEAT_UNIT_TYPE.QUEEN].Unlocked);
        play.Do("wait 8");
        // Eight seconds later the unlock toast has left the screen.
        Assert.Null(Toast(play, "UnitUnlockedLabel"));
    }

    [Fact]
    public void B03_AMinuteUntouchedGoesIdleAndATapEndsIt()
    {
        Play play = Play.PastTutorial();
        // Waits until about 62 seconds of no input, counting the idle time already built up; with
        // 3.5 s already idle, (int)58.5 waits 58 s.
        play.Do("wait " + (int)(62 - Game.SecondsIdle));
        Assert.True(Game.Idle);
        Assert.Equal("Idle mode: Active", Toast(play, "TitleLabel"));
        Assert.True(Shows(play, "/IdleDurationLabel: "));

        List<string> tap = play.Do("press LowerMenuController/LARVAE/Button");
        Assert.False(Game.Idle);
        // The tap that ends idle mode reports the idle length in its output lines.
        Assert.Contains(tap, l => l.StartsWith("Idle for "));
        Assert.False(Shows(play, "/IdleDurationLabel: "));
    }

    [Fact]
    public void B04_TimeAwayIsPaidOnTheWelcomeBackPanel()
    {
        Play play = Play.PastTutorial();
        play.Do("pause");
        double before = Larvae(play);
        play.Do("clock 3");
        play.Do("resume");
        play.Do("wait 6");

        Assert.Equal("Welcome Back!", play.Label("PanelTitle"));
        Assert.StartsWith("You were away for: 3h 0m", play.Label("ContentsLabel"));
        // Three hours is 10800 larvae at one per second; the range allows 60 fewer and up to 7%
        // more, so 10740 to 11556.
        Assert.InRange(Larvae(play) - before, 3 * 3600 - 60, 3 * 3600 * 1.07);
    }

    [Fact]
    public void B05_TheAutosaveIsLoadedByTheNextStart()
    {
        Play play = Play.PastTutorial();
        play.GS.AdjustPlayerStat(PLAYER_STAT_TYPE.CRYSTAL_EARNED, 1);  // the crystal and gold-bug HUDs show
        play.GS.AdjustPlayerStat(PLAYER_STAT_TYPE.GOLD_BUGS_CAPTURED, 1);
        play.GS.Crystal.Count = 7;
        play.Do("wait 10");
        double saved = Larvae(play);
        play.Do("clock 1");
        // The game is killed an hour before the next start, without quitting: that start loads the autosave of the last
        // 3 seconds and pays the hour away.
        Play again = new Play(play.Prefs);
        // The new Play built on the same prefs finds the save the killed session left.
        Assert.Contains("loaded game from player prefs", again.Log);
        // Gains for the hour away must lie between saved + 3540 and saved + 3852, which is 3600
        // less 60 and 3600 times 1.07.
        Assert.InRange(Larvae(again), saved + 3600 - 60, saved + 3600 * 1.07);
    }

    [Fact]
    public void B07_AnOutOfDateVersionShowsTheUpdateButtonAndStops()
    {
        Play play = new Play();
        // Set before AgreeButton is pressed, so this start sees a server version newer than the
        // game.
        GameServerStandIn.LatestVersion = "9.0.0";
        play.Do("press AgreeButton");
        play.Do("wait 8");
        double before = Larvae(play);
        play.Do("wait 3");

        Assert.Contains(play.Screen(), l => l.EndsWith("/UpdateButton"));
        Assert.Equal("Game version out of date, please update.", play.Label("StatusLabel"));
        // An equal count across 3 seconds shows that production has stopped.
        Assert.Equal(before, Larvae(play));
    }

    [Fact]
    public void B08_AGoldBugSpawnsWhenItsTimeComes()
    {
        Play play = Play.PastTutorial();
        // One second to go, so a wait of 2 seconds must pass the spawn.
        play.GS.TimeToNextGoldBug = 1;
        play.Do("wait 2");
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<GoldBugController>());
        // After spawning, the countdown restarts somewhere between 40 and 135 seconds.
        Assert.InRange(play.GS.TimeToNextGoldBug, 40, 135);
    }

    [Fact]
    public void B09_InvadersOfAChallengeStealAndTheHFLShootsThem()
    {
        Play play = Play.PastTutorial();
        GameState gs = play.GS;
        gs.UpdateActiveInvasionUnitAndType(INVASION_UNIT_TYPE.LARVA);
        gs.ActiveInvasionUnit.Count = 10;
        gs.InvasionTimeRemaining = 600;
        // 100000 of each resource gives the invaders something to take, so a theft shows as any
        // one resource dropping below 100000.
        gs.Larvae.Count = 100000; gs.Meat.Count = 100000; gs.Territory.Count = 100000; gs.Energy.Count = 100000;
        play.Do("wait 8");
        Assert.Contains(" Stolen", Toast(play, "TitleLabel"));
        Assert.Contains(new UnitItem[] { gs.Larvae, gs.Meat, gs.Territory, gs.Energy }, u => (double)u.Count < 100000);

        gs.HFL.DefeatedOrUpgradedCount = 1;
        gs.UpdateHFLLevelAndCosts();
        // Raises the HFL to a level with costs, then gives it enough for 100 shots at the current
        // shot cost.
        gs.HFL.Count = gs.CostToShootHFL * 100;
        play.Do("wait 20");
        // Fewer than the 10 invaders set above, together with a nonzero shots stat, show that the
        // HFL fired on its own.
        Assert.True((double)gs.ActiveInvasionUnit.Count < 10);
        Assert.True(gs.PlayerStats[(int)PLAYER_STAT_TYPE.HFL_SHOTS_FIRED] > 0);
    }

    [Fact]
    public void B10_AnAchievementCompletesWithAToastPointsAndCrystals()
    {
        Play play = Play.PastTutorial();
        double crystals = (double)play.GS.Crystal.Count;
        play.Do("pause");
        play.Do("clock 3");
        play.Do("resume");
        play.Do("wait 6");
        play.Do("press OfflineEarningsPanelPrefab(Clone)/CloseButton");

        // A nonzero DateEarned marks an earned achievement; the toast shows the first earned
        // achievement in list order.
        List<AchievementItem> earned = play.GS.AchievementItems.Where(a => a.DateEarned != 0).ToList();
        Assert.NotEmpty(earned);
        Assert.Equal(earned[0].AD.AchievementName, Toast(play, "AchievementNameLabel"));
        int points = earned.Sum(a => a.AD.AchievementPointsGranted);
        Assert.Equal(points, play.GS.AchievementPointsEarned);
        // Each achievement point is also paid as one crystal, so crystals rise by exactly the
        // points total.
        Assert.Equal(crystals + points, (double)play.GS.Crystal.Count);
    }

    [Fact]
    public void B12_UpdateNotesShowAfterAVersionChange()
    {
        Play play = Play.PastTutorial();
        // A seen-notes version older than the game makes the next start show the Update Notes
        // panel.
        play.GS.SetStringPlayerPref(PLAYER_PREFERENCE.LAST_APP_RELEASE_NOTES_VERSION_SEEN, "0.9.0");
        Play again = play.Restart();
        again.Do("wait 12");
        Assert.Equal("Update Notes", again.Label("PanelTitle"));

        Play third = again.Restart();
        third.Do("wait 12");
        // No panel on the third start shows that the second start recorded the current version as
        // seen.
        Assert.Null(third.Label("PanelTitle"));
    }

    [Fact]
    public void B13_PausingSchedulesTheLocalNotifications()
    {
        Play play = Play.PastTutorial();
        // An hour of invasion time left, so the challenge notice is expected about 3600 seconds
        // after the pause.
        play.GS.InvasionTimeRemaining = 3600;
        play.Do("pause");
        List<string> scheduled = play.Do("notifications");
        Assert.Contains(scheduled, l => l.StartsWith("#3 ") && l.Contains("Challenge Available") && l.Contains("(in 3599 s)") || l.Contains("(in 3600 s)"));
    }

    [Fact]
    public void B16_ClosingALongWelcomeBackOffersTheRatingPrompt()
    {
        Play play = Play.PastTutorial();
        play.Do("pause");
        play.Do("clock 50");
        play.Do("resume");
        play.Do("wait 6");
        Assert.Equal("Welcome Back!", play.Label("PanelTitle"));
        play.Do("press OfflineEarningsPanelPrefab(Clone)/CloseButton");
        // Closing the welcome-back panel leaves a RatePromptPanel in the scene.
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<RatePromptPanel>());
    }

    [Fact]
    public void TheServerClockKeepsUpWithTheGameInsideALongWait()
    {
        Play play = Play.PastTutorial();
        play.Do("wait 310");                                          // a server time resync falls inside it
        play.Do("pause");
        play.Do("resume");
        // The regex requires a whole number of seconds in the latest offline line after pause and
        // resume.
        Assert.Matches(@"^Offline for \d+s\.$", play.Log.Last(l => l.StartsWith("Offline for ")));
    }

    [Fact]
    public void B14to17_ServicesRunByThemselves()
    {
        Play play = Play.PastTutorial();
        Assert.Contains("updated cloud save", play.Log);
        Assert.Contains("checking inventory", play.Log);
        Assert.Contains("UA rewarded video ad available", play.Log);
        Assert.Contains("Analytics: RewardedAdLoadRequest", play.Log);
        // These lines come from start-up alone, with no command given.
        Assert.Contains(play.Log, l => l.StartsWith("TapjoyManager.HandleGetCurrencyBalanceResponse"));
        play.Do("pause");
        play.Do("resume");
        // After a pause and resume, the balance response comes again within 4 seconds.
        Assert.Contains(play.Do("wait 4"), l => l.StartsWith("TapjoyManager.HandleGetCurrencyBalanceResponse"));
    }

    [Fact]
    public void Rules_TimeAwayIsSplitAtElixirEndsAndPaidOnlyAfterTheIntro()
    {
        // An hour away with 100 s of Woohoo (2x larvae) left: 100 s at 2x, the rest at 1x.
        Play play = RestartWithElixir(Play.PastTutorial(), ELIXIR_TYPE.WOOHOO, 100);
        play.Do("pause");
        double before = Larvae(play);
        float left = Elixir(play, ELIXIR_TYPE.WOOHOO).Duration;
        play.Do("clock 1");
        play.Do("resume");
        // The hour away uses up the whole Woohoo duration.
        Assert.Equal(0, Elixir(play, ELIXIR_TYPE.WOOHOO).Duration);
        // The gain is 3600 at 1x plus one extra larva per Woohoo second left; with 100 s left that
        // is 3700, checked as 3640 to 3710.
        Assert.InRange(Larvae(play) - before, 3600 + left - 60, 3600 + left + 10);

        // Before the intro dialog is done, time away is not paid.
        Play fresh = Play.NewGame();
        fresh.Do("pause");
        before = Larvae(fresh);
        fresh.Do("clock 1");
        fresh.Do("resume");
        // At most 5 larvae across the hour means the hour was not paid.
        Assert.InRange(Larvae(fresh) - before, 0, 5);
        // No panel title means no welcome-back panel opened.
        Assert.Null(fresh.Label("PanelTitle"));
    }
}
