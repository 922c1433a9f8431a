/*
 * Drives the game's menus through Play sessions, pressing buttons by name and reading the screen
 * as text lines. The tests cover the radial menu, statistics, achievements, leaderboards,
 * settings, import and export, hard reset, the Swarmpedia, the intro, tutorial dialogs, cloud
 * saves, the rating prompt, touch blocking and tooltips. Most tests start from Play.PastTutorial,
 * while Play.NewGame and new Play start earlier. Do runs one command and returns its output lines.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class MenusTests : System.IDisposable
{
    // A session's engine and game statics are reset, so tests that run next without a session find none of this one's.
    public void Dispose() { new Session(System.IO.Path.GetTempPath(), null, _ => { }); }

    // Opens the game menu's radial and picks its entry (a radial button reads as its icon's name).
    static void Menu(Play play, string entry)
    {
        play.Do("press Menu");
        play.Do("press " + entry);
    }

    /// <summary>
    /// True if any screen line contains the text; tells whether a label or item is shown.
    /// </summary>
    static bool Shows(Play play, string text) { return play.Screen().Any(l => l.Contains(text)); }

    [Fact]
    public void TheGameMenuRadialOpensEachPanelAndCloses()
    {
        Play play = Play.PastTutorial();
        play.Do("press Menu");
        List<string> radial = play.Screen();
        foreach (string icon in new[] { "settings", "achievements", "leaderboard", "stats" })
            Assert.Contains(radial, l => l.StartsWith("button ") && l.EndsWith("[" + icon + "]"));

        play.Do("press settings");
        // The settings panel is open and the radial has closed, since its stats button is gone.
        Assert.NotNull(play.Label("SelectedNumberFormatLabel"));
        Assert.DoesNotContain(play.Screen(), l => l.EndsWith("[stats]"));
    }

    [Fact]
    public void StatisticsListTheStatsPlayedSoFar()
    {
        Play play = Play.PastTutorial();
        Menu(play, "stats");
        Assert.Equal("Statistics", play.Label("PanelTitle"));
        string text = play.Label("ContentsLabel");
        // The larvae count must be a whole number followed by a space, and the gold bugs line must
        // not be listed yet.
        Assert.Matches(@"Larvae Spawned: \d+ ", text);
        Assert.Contains("Total Game Time: ", text);
        Assert.DoesNotContain("Gold Bugs Captured", text);
    }

    [Fact]
    public void AchievementsListShowsProgressAndTheToastOpensIt()
    {
        Play play = Play.PastTutorial();
        Menu(play, "achievements");
        // A fresh game has earned none, and the first spawning achievement is listed by its title.
        Assert.StartsWith("Earned: 0 Total: ", play.Label("AchievementsPanelPrefab(Clone)/ProgressBarLabel"));
        Assert.Contains(play.Screen(), l => l.EndsWith("TitleLabel: Spawner I"));
    }

    [Fact]
    public void LeaderboardsShowThePlayersPostedValueAroundThePlayer()
    {
        Play play = Play.PastTutorial();
        // A minute of play runs first, and the player's score must then parse as above zero.
        play.Do("wait 61");
        Menu(play, "leaderboard");
        Assert.Equal("Larvae Spawned", play.Label("LeaderboardTitleLabel"));
        Assert.Equal("Local Player", play.Label("NameLabel"));
        Assert.True(double.Parse(play.Label("ScoreLabel")) > 0);
        // The gold bugs button switches the board and its title.
        play.Do("press GoldBugsLeaderboardButton");
        Assert.Equal("Gold Bugs Captured", play.Label("LeaderboardTitleLabel"));
    }

    [Fact]
    public void SettingsChangeTheNotationLanguageAndGraphicsAndAreKeptInTheSave()
    {
        Play play = Play.PastTutorial();
        // A seven-digit meat count, so scientific notation shows an e in the main label after the
        // panel closes.
        play.GS.Meat.Count = 1234567.0;
        Menu(play, "settings");
        // From the defaults, one press gives Scientific and one press of the language button gives
        // German.
        play.Do("press NumberFormatButton");
        Assert.Equal("Scientific", play.Label("SelectedNumberFormatLabel"));
        play.Do("press LanguageButton");
        Assert.Equal("German", play.Label("SelectedLanguageLabel"));
        // Whether the caption is shown is the toggle's state, and pressing must flip it.
        bool tooltips = Shows(play, "TooltipsCheckmark/Caption");
        play.Do("press TooltipsButton");
        Assert.NotEqual(tooltips, Shows(play, "TooltipsCheckmark/Caption"));
        // The music slider starts at 0.5 and is moved to 0.2.
        Assert.Contains(play.Screen(), l => l.EndsWith("/MusicSlider: 0.5"));
        play.Do("slide MusicSlider 0.2");
        play.Do("press CloseButton");
        Assert.Contains("e", play.Label("MEAT/MainLabel"));
        // Four seconds of play before the restart and twelve after it, then the saved preferences
        // are read.
        play.Do("wait 4");

        Play again = play.Restart();
        again.Do("wait 12");
        Assert.Equal((int)NUMBER_FORMAT_NOTATION.SCIENTIFIC, again.GS.GetIntPlayerPref(PLAYER_PREFERENCE.NUMBER_NOTATION));
        Assert.Equal((int)LANGUAGE.GERMAN, again.GS.GetIntPlayerPref(PLAYER_PREFERENCE.LANGUAGE));
        // Compared to 3 decimal places, with 0.5 as the default if the preference were missing.
        Assert.Equal(0.2f, again.GS.GetFloatPlayerPref(PLAYER_PREFERENCE.MUSIC_VOLUME, 0.5f), 3);
        Menu(again, "settings");
        Assert.NotEqual(tooltips, Shows(again, "TooltipsCheckmark/Caption"));
    }

    [Fact]
    public void AMuteForAnAdOrTheOfferwallGivesBackTheChosenVolumesEvenWhenCalledTwice()
    {
        Play play = Play.PastTutorial();
        AudioController audio = AudioController.Instance;
        audio.SetMusicVolume(0.2f);
        audio.SetSFXVolume(0.3f);
        // The saved preferences must still read 0.2 and 0.3 after an unmute with nothing muted,
        // two mutes in a row and a final unmute.
        audio.Mute(false);                                            // nothing muted yet
        audio.Mute(true);
        audio.Mute(true);
        audio.Mute(false);

        Assert.Equal(0.2f, play.GS.GetFloatPlayerPref(PLAYER_PREFERENCE.MUSIC_VOLUME, 0.5f));
        Assert.Equal(0.3f, play.GS.GetFloatPlayerPref(PLAYER_PREFERENCE.SFX_VOLUME, 0.5f));
    }

    [Fact]
    public void ExportThenImportRestoresTheSaveAndAMalformedStringIsRefused()
    {
        Play play = Play.PastTutorial();
        play.GS.Meat.Count = 5000.0;
        Menu(play, "settings");
        play.Do("press Import/Export");
        play.Do("press Export");
        // The clipboard command with no text returns the clipboard as one line, and Single fails
        // unless there is exactly one.
        string exported = play.Do("clipboard").Single();
        play.GS.Meat.Count = 1.0;

        // A malformed string must log an exception line and leave the meat count at 1.
        play.Do("clipboard not-a-save");
        List<string> refused = play.Do("press Import");
        Assert.Contains(refused, l => l.Contains("exception in importing game state"));
        Assert.Equal(1.0, (double)play.GS.Meat.Count, 1);

        play.Do("clipboard " + exported);
        play.Do("press Import");
        // At least 5000, as meat may grow while the game runs.
        Assert.True((double)play.GS.Meat.Count >= 5000.0);
    }

    [Fact]
    public void AnImportedSaveFromA0_xReleaseGetsTheFuelAndQuantityFixesOfTheReleasesAfterIt()
    {
        Play play = Play.PastTutorial();
        play.GS.SetPlayerStatToValue(PLAYER_STAT_TYPE.ENERGY_SPENT, 5000);
        // Marks the state as a 0.x release's save before exporting it, so the import treats it as
        // one.
        play.GS.GameSaveVersion = "0.9.20";
        play.Do("clipboard " + DataController.Instance.ExportGameString(play.GS));  // as that release exported it
        Menu(play, "settings");
        play.Do("press Import/Export");
        play.Do("press Import");

        // With 5000 energy spent, the imported save must hold 50 rocket fuel and a mutagen button
        // set to a custom 50 percent.
        Assert.Equal(50, (double)play.GS.RocketFuel);
        ScreenButtonBuyQtyInfo mutation = play.GS.ScreenButtonsBuyQtyInfo[GameState.BuyQtyKey(RESOURCE_TYPE.MUTAGEN, SCREEN_BUTTON_POSITION.MID)];
        Assert.Equal(BUY_QTY_PREFERENCE.CUSTOM_PERCENTAGE, mutation.SelectedBuyQtyPreference);
        Assert.Equal(50, (double)mutation.SelectedQty);
    }

    [Fact]
    public void HardResetStartsOverAndKeepsPurchases()
    {
        Play play = Play.PastTutorial();
        play.GS.Meat.Count = 5000.0;
        // A purchase added before the reset must still be owned after it.
        play.GS.PurchaseItems.Add(new PurchaseItem("noads", 1));
        Menu(play, "settings");
        // Reset Game opens the confirmation and RESET carries it out; meat starts again at 100.
        play.Do("press Reset Game");
        play.Do("press RESET");
        Assert.Equal(100.0, (double)play.GS.Meat.Count, 1);
        Assert.True(play.GS.PurchaseItemOwned("noads"));
    }

    [Fact]
    public void SwarmpediaHeadersCollapseAndTheChoiceIsKept()
    {
        Play play = Play.PastTutorial();
        play.Do("press Swarmpedia");
        Assert.True(Shows(play, "ItemTitleLabel: Hatcheries"));
        // Pressing the Larvae header hides its Hatcheries item. The choice survives closing and
        // reopening, and a second press shows the item again.
        play.Do("press Larvae");
        Assert.False(Shows(play, "ItemTitleLabel: Hatcheries"));
        play.Do("press CloseButton");
        play.Do("press Swarmpedia");
        Assert.False(Shows(play, "ItemTitleLabel: Hatcheries"));
        play.Do("press Larvae");
        Assert.True(Shows(play, "ItemTitleLabel: Hatcheries"));
    }

    [Fact]
    public void UpdateNotesAndLinksOpen()
    {
        Play play = Play.PastTutorial();
        Menu(play, "settings");
        // A link button's press is logged as an OpenURL line.
        Assert.Contains(play.Do("press Reddit"), l => l.StartsWith("OpenURL: https://www.reddit.com/"));
        play.Do("press Update Notes");
        Assert.Contains(play.Screen(), l => l.Contains("ScrollingTextPanelPrefab(Clone)/PanelTitle"));
    }

    [Fact]
    public void TheIntroWaitsForConsentAndOffersTheUpdateWhenTheServerIsNewer()
    {
        Play play = new Play();
        Assert.Contains(play.Do("press EULA"), l => l.StartsWith("OpenURL: "));
        // The server's latest release number is raised above the game's and restored in finally
        // even if a step throws, so later tests see the old value.
        string latest = GameServerStandIn.LatestVersion;
        GameServerStandIn.LatestVersion = "99.0.0";
        try
        {
            play.Do("press AgreeButton");
            play.Do("wait 8");
        }
        finally { GameServerStandIn.LatestVersion = latest; }
        // The update offer is shown, and the log must not contain returning to game.
        Assert.Contains(play.Screen(), l => l.EndsWith("/UpdateButton"));
        Assert.DoesNotContain("returning to game", play.Log);
        Assert.Contains(play.Do("press UpdateButton"), l => l.StartsWith("OpenURL: market://"));
    }

    [Fact]
    public void TheTutorialDialogPagesOn()
    {
        Play play = Play.NewGame();
        string first = play.Label("DialogLabel");
        play.Do("press PageButton");
        // The label is read again after three seconds of play.
        play.Do("wait 3");
        Assert.NotEqual(first, play.Label("DialogLabel"));
    }

    [Fact]
    public void ACloudSaveWithMoreProgressCanBeKeptOrLoaded()
    {
        Play play = Play.PastTutorial();
        play.GS.Crystal.Count = 50.0;
        Menu(play, "settings");
        play.Do("press Sync");
        // Sync, then a hard reset. After eight seconds the prompt reports a cloud save with more
        // progress, and Load Cloud brings back the 50 crystals.
        play.Do("wait 2");
        Menu(play, "settings");
        play.Do("press Reset Game");
        play.Do("press RESET");
        play.Do("wait 8");
        Assert.StartsWith("Hello! It looks like you might have a cloud save with more progress", play.Label("ContentsLabel"));
        play.Do("press Load Cloud");
        Assert.Equal(50.0, (double)play.GS.Crystal.Count, 1);
    }

    [Fact]
    public void TheRatingPromptOpensTheStoreOrContact()
    {
        Play play = Play.PastTutorial();
        // The prompt as the welcome-back panel opens it after a long time away.
        ReviewController review = UnityEngine.Object.FindObjectOfType<ReviewController>();
        // Shown twice: the first is answered with Contact Us, which opens a mail link, and the
        // second with the rate button, which opens the store.
        review.TryToShowReviewPrompt();
        Assert.Contains(play.Do("press Contact Us"), l => l.StartsWith("OpenURL: mailto:"));
        review.TryToShowReviewPrompt();
        Assert.Contains(play.Do("press RateButton"), l => l.StartsWith("OpenURL: market://"));
    }

    [Fact]
    public void TheIntroAPanelOrADialogTakesTheTouchesBeneathIt()
    {
        Play play = new Play();
        // No Menu button can be pressed while the intro or the tutorial's first dialog covers it.
        Assert.Contains("no button 'Menu' to press", play.Do("press Menu"));        // the intro, before consent
        play.Do("press AgreeButton");
        play.Do("wait 12");
        Assert.Contains("no button 'Menu' to press", play.Do("press Menu"));        // the tutorial's first dialog
        play.Do("press PageButton");
        play.Do("wait 3");
        play.Do("press MEAT/Button");                                               // the next one lifts it above itself
        // The press reached the meat screen's button, since that is now the current screen.
        Assert.Equal(RESOURCE_TYPE.MEAT, UnityEngine.Object.FindObjectOfType<GlobalUIController>().CurrentScreenController.ScreenResourceType);

        Play veteran = Play.PastTutorial();
        Menu(veteran, "settings");
        // With the settings panel open, the Swarmpedia button beneath it can't be pressed; once
        // the panel closes, it can.
        Assert.Contains("no button 'Swarmpedia' to press", veteran.Do("press Swarmpedia"));
        veteran.Do("press CloseButton");
        veteran.Do("press Swarmpedia");
        Assert.True(Shows(veteran, "ItemTitleLabel: Hatcheries"));
    }

    [Fact]
    public void AHeldButtonShowsItsTooltipUnlessTooltipsAreOff()
    {
        Play play = Play.PastTutorial();
        play.Do("press Menu");
        // Holding returns just the tooltip line, and the tooltip leaves the screen once the hold
        // ends.
        Assert.Equal(new[] { "tooltip Settings - adjust graphics options, number formatting, etc." }, play.Do("hold settings"));
        Assert.DoesNotContain(play.Screen(), l => l.StartsWith("tooltip "));       // gone once let go

        play.Do("press settings");
        // With tooltips turned off in settings, holding returns nothing.
        play.Do("press TooltipsButton");
        play.Do("press CloseButton");
        play.Do("press Menu");
        Assert.Empty(play.Do("hold settings"));
    }
}
