// Gold bugs, elixirs, the shop, the store, the offerwall and doubled offline earnings, played from
// the start's scene with the player's commands on a game far along (loaded from a save made once).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

public class ShopTests
{
    const string NO_ADS = Constants.IAPID_PACK_NO_ADS;
    /// <summary>
    /// Folder of the save made by the first FarAlong call; null until then, and reused by later
    /// calls.
    /// </summary>
    static string farAlong;

    // A game past the tutorial's first nexus (gold bugs, the shop and its button), with one Woohoo elixir
    // (so the elixir button shows); saved once, then each test loads a copy of that save as a new process would.
    static Play FarAlong()
    {
        if (farAlong == null)
        {
            Play first = Play.PastTutorial();
            foreach (AchievementItem a in first.GS.AchievementItems) a.DateEarned = 1;   // no achievement's crystals in the loot
            first.GS.ElixirItems.Find(e => e.ElixirType == ELIXIR_TYPE.WOOHOO).Count = 1;
            // Quitting writes the game's state into its folder before that folder is kept as the
            // shared save.
            first.Session.Quit();
            farAlong = first.Prefs;
        }
        // Each call works on a fresh copy of the save's files, so a test's changes never reach the
        // shared folder.
        string copy = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(copy);
        foreach (string f in Directory.GetFiles(farAlong)) File.Copy(f, Path.Combine(copy, Path.GetFileName(f)));
        Play play = new Play(copy);
        // Same wait as NewGame uses, so the intro is gone before the test starts.
        play.Do("wait 12");
        // Time has passed since the save was made: the welcome-back panel may greet the player.
        if (play.Screen().Any(l => l.EndsWith("OfflineEarningsPanelPrefab(Clone)/CloseButton")))
            play.Do("press OfflineEarningsPanelPrefab(Clone)/CloseButton");
        return play;
    }

    // The gold bug's timer runs out; it flies in and the player taps it.
    static void CatchGoldBug(Play play)
    {
        // The timer is put just short of running out; two seconds of waiting let it expire and the
        // bug fly in.
        play.GS.TimeToNextGoldBug = 0.5f;
        play.Do("wait 2");
        // When no bug appears, for example once the daily cap is reached, the test fails here.
        Assert.Contains(play.Screen(), l => l.EndsWith("/BugButton"));
        play.Do("press BugButton");
    }

    // What a gold bug's loot rolls add: crystals, elixirs, shards.
    static int Loot(GameState gs)
    {
        // Adds crystals, elixir counts and shards; since a roll adds to one of these, the change
        // across a catch measures the loot, 1 to 3 for one roll and 3 to 9 for three.
        return (int)(double)gs.Crystal.Count + gs.ElixirItems.Sum(e => e.Count) + Shards(gs);
    }

    static int Shards(GameState gs)
    {
        // Shards are summed over the larvae and all three unit lists, as a shard may land on any
        // of them.
        return gs.Larvae.Shards + gs.MeatUnits.Sum(u => (int)u.Shards) + gs.TerritoryUnits.Sum(u => (int)u.Shards) + gs.EnergyUnits.Sum(u => (int)u.Shards);
    }

    static string ButtonOf(Play play, string rowName)
    {
        // The row name is matched as a path segment just before BuyButton, and the button's
        // address is returned for pressing.
        return PathOf(play.Screen().First(l => l.StartsWith("button ") && l.Contains("/" + rowName + "/BuyButton")));
    }

    static string RadialButton(Play play)
    {
        // Returns the first radial menu button in the dump, which is the first entry of the open
        // menu.
        return PathOf(play.Screen().First(l => l.StartsWith("button ") && l.Contains("RadialMenuButtonControllerPrefab(Clone)")));
    }

    static string PathOf(string line)
    {
        // Dump lines read "button <path> [<text>]"; the seven characters of "button " are dropped,
        // the text is cut off at " [", and a disabled marker without brackets, as on
        // "/UpgradeButton (disabled)", is removed.
        return line.Substring(7).Split(new[] { " [" }, StringSplitOptions.None)[0].Replace(" (disabled)", "");
    }

    /// <summary>
    /// Drops the "/s" and parses with the invariant culture, so "1.5/s" reads as 1.5 whatever the
    /// machine's locale.
    /// </summary>
    static double PerSecond(string label) { return double.Parse(label.Replace("/s", ""), System.Globalization.CultureInfo.InvariantCulture); }

    static bool Shows(Play play, string text) { return play.Screen().Any(l => l.Contains(text)); }

    [Fact]
    public void J37_CatchingAGoldBugCountsItAndPaysItsLoot()
    {
        Play play = FarAlong();
        int loot = Loot(play.GS);

        CatchGoldBug(play);

        Assert.Equal(1, (int)(double)play.GS.PlayerStats[(int)PLAYER_STAT_TYPE.GOLD_BUGS_CAPTURED]);
        // The first bug of the game grants a single roll without asking.
        Assert.InRange(Loot(play.GS) - loot, 1, 3);                  // the first bug: one free roll
        Assert.Equal("1", play.Label("GoldBugCountLabel"));
        // One of the ten bugs allowed today has been caught.
        Assert.Equal("9/10", play.Label("GoldBugsRemainingLabel"));
        Assert.DoesNotContain(play.Screen(), l => l.Contains("GoldBugConfirmPanel"));
    }

    [Fact]
    public void J38_TheRewardChoiceWatchesAnAdForTripleLootGrabsTheLootOrOpensTheShop()
    {
        Play play = FarAlong();
        CatchGoldBug(play);                                           // the first is free

        CatchGoldBug(play);
        // From the second bug on, a panel offers the ad, the loot or the shop.
        Assert.Contains(play.Screen(), l => l.EndsWith("GoldBugConfirmPanelPrefab(Clone)/WatchAdButton"));
        int loot = Loot(play.GS);
        play.Do("press WatchAdButton");
        play.Do("wait 2");
        Assert.Equal(1, AdsStandIn.AdsShown);
        Assert.InRange(Loot(play.GS) - loot, 3, 9);                   // three rolls
        Assert.DoesNotContain(play.Screen(), l => l.Contains("GoldBugConfirmPanel"));

        CatchGoldBug(play);
        loot = Loot(play.GS);
        play.Do("press GrabLootButton");
        Assert.InRange(Loot(play.GS) - loot, 1, 3);
        Assert.DoesNotContain(play.Screen(), l => l.Contains("GoldBugConfirmPanel"));

        CatchGoldBug(play);
        loot = Loot(play.GS);
        play.Do("press OpenShopButton");
        Assert.InRange(Loot(play.GS) - loot, 1, 3);
        Assert.Equal("Special Offer Packs", play.Label("PanelTitle"));
        play.Do("press CloseButton");
        // Four bugs caught today leave six of ten.
        Assert.Equal("6/10", play.Label("GoldBugsRemainingLabel"));
    }

    [Fact]
    public void ASkippedGoldBugAdClosesTheRewardChoiceWithoutLoot()
    {
        Play play = FarAlong();
        CatchGoldBug(play);                                           // the first is free
        CatchGoldBug(play);
        AdsStandIn.Result = UnityEngine.Advertisements.ShowResult.Skipped;
        int loot = Loot(play.GS);
        play.Do("press WatchAdButton");
        play.Do("wait 2");

        Assert.Equal(loot, Loot(play.GS));
        Assert.DoesNotContain(play.Screen(), l => l.Contains("GoldBugConfirmPanel"));
    }

    [Fact]
    public void J39_J40_GoldBugUpgradesCostUnspentGoldBugsAndAResetCostsCrystals()
    {
        Play play = FarAlong();
        // The stat is set to 29, so this catch makes 30 bugs to spend.
        play.GS.PlayerStats[(int)PLAYER_STAT_TYPE.GOLD_BUGS_CAPTURED] = 29;
        CatchGoldBug(play);                                           // 30 caught
        play.Do("press GrabLootButton");
        play.GS.Crystal.Count = 150;

        play.Do("press GoldBugUpgradesButton");
        play.Do("press ScarabKingUpgradeButton");
        Assert.Equal("10", play.Label("UpgradeCostLabel"));
        play.Do("press UpgradeButton");
        Assert.Equal(1, play.GS.GoldBugUpgrades[(int)GOLD_BUG_UPGRADE.SCARAB_KING]);
        // 30 caught less 10 spent leaves 20 unspent.
        Assert.Equal(20, play.GS.UnspentGoldBugs());
        Assert.Equal("Scarab King / I", play.Label("ScarabKingUpgradeButtonLabel"));
        play.Do("press CloseButton");
        Assert.Equal("20", play.Label("GoldBugCountLabel"));
        // One level of Scarab King lifts the daily cap from 10 to 11, and one bug was caught
        // today.
        Assert.Equal("10/11", play.Label("GoldBugsRemainingLabel"));
        play.Do("press GoldBugUpgradesButton");
        play.Do("press ScarabKingUpgradeButton");
        // Level II costs 20.
        Assert.Equal("20", play.Label("UpgradeCostLabel"));
        play.Do("press UpgradeButton");
        play.Do("press UpgradeButton");                               // 10 left: level III (30) is too dear
        Assert.Equal(2, play.GS.GoldBugUpgrades[(int)GOLD_BUG_UPGRADE.SCARAB_KING]);
        Assert.Contains(play.Screen(), l => l.EndsWith("/UpgradeButton (disabled)"));

        play.Do("press ResetButton");
        Assert.Equal("Regain all your spent gold bugs (30) so you can use them on different upgrades.", play.Label("ActionDescriptionLabel"));
        play.Do("press ConfirmButton");
        // 150 crystals less the reset's price leaves 50, so the reset costs 100.
        Assert.Equal(50, (int)(double)play.GS.Crystal.Count);
        Assert.All(play.GS.GoldBugUpgrades, level => Assert.Equal(0, level));
        Assert.Equal("Scarab King", play.Label("ScarabKingUpgradeButtonLabel"));
        play.Do("press CloseButton");
        // All 30 bugs are unspent again after the reset.
        Assert.Equal("30", play.Label("GoldBugCountLabel"));
    }

    [Fact]
    public void J41_DrinkingAnElixirShowsItsBuffCountingDownAndWithNoneLeftOpensTheElixirShop()
    {
        Play play = FarAlong();
        ElixirItem woohoo = play.GS.ElixirItems.Find(e => e.ElixirType == ELIXIR_TYPE.WOOHOO);
        Assert.Equal("1", play.Label("ElixirCountLabel"));
        // The larvae rate is taken before drinking, to compare once the buff is on.
        double rate = PerSecond(play.Label("SubLabel"));              // the larvae's, in the lower menu

        play.Do("press ElixirsMenuButton");
        play.Do("press " + RadialButton(play));                                   // the first is Woohoo

        Assert.Equal(0, woohoo.Count);
        Assert.Equal("0", play.Label("ElixirCountLabel"));
        // The buff's duration is in seconds, between 3000 and 3600.
        Assert.InRange(woohoo.Duration, 3000, 3600);
        Assert.Equal(SBUtils.FormatSecondsAsTimeString(woohoo.Duration), play.Label("DurationLabel"));
        float before = woohoo.Duration;
        play.Do("wait 5");
        // Five seconds of waiting count down about five, with slack for frame timing.
        Assert.InRange(before - woohoo.Duration, 4.5f, 6.5f);
        // Woohoo doubles the larvae rate, within 5% either way.
        Assert.InRange(PerSecond(play.Label("SubLabel")) / rate, 1.95, 2.05);

        play.Do("press ElixirsMenuButton");
        // With no Woohoo left, the same radial entry opens the elixir shop instead of drinking
        // one.
        play.Do("press " + RadialButton(play));
        play.Do("wait 1");
        Assert.Equal("Elixirs", play.Label("PanelTitle"));
        Assert.Equal(0, woohoo.Count);
    }

    [Fact]
    public void TheElixirRadialsButtonsEachHaveTheirOwnAddress()
    {
        Play play = FarAlong();
        ElixirItem feast = play.GS.ElixirItems.Find(e => e.ElixirType == ELIXIR_TYPE.FEAST);
        feast.Count = 1;
        play.Do("press ElixirsMenuButton");
        // A "#n" suffix tells apart buttons of the same name, as the menu holds at least five.
        Assert.Contains(play.Screen(), l => l.StartsWith("button ") && l.Contains("RadialMenuButtonControllerPrefab(Clone)#5 "));
        play.Do("press RadialMenuButtonControllerPrefab(Clone)#2");                // the second is Feast
        Assert.Equal(0, feast.Count);
        // Only the pressed entry was used; the Woohoo is untouched.
        Assert.Equal(1, play.GS.ElixirItems.Find(e => e.ElixirType == ELIXIR_TYPE.WOOHOO).Count);
    }

    [Fact]
    public void AnOpenRadialMenuTakesTheTouchesBeneathItAndItsBackdropClosesIt()
    {
        // The first elixir dialog is left unfinished, so buying an elixir starts it.
        Play play = Play.PastTutorial(DIALOG_SEQUENCE.FIRST_ELIXIR);
        play.GS.Crystal.Count = 100;
        play.Do("press ShopButton");
        play.Do("press ShopPanelPrefab(Clone)/ElixirsButton");
        // The shop's rows are named by their position and amount, here ten Woohoo.
        play.Do("press " + ButtonOf(play, "2. 0010 Woohoo"));
        play.Do("wait 3");
        Assert.Contains(play.Screen(), l => l.EndsWith("/tempParentGameObject/ElixirsMenuButton"));   // the dialog lifts it

        play.Do("press ElixirsMenuButton");
        Assert.Contains(play.Screen(), l => l.EndsWith("RadialMenuPrefab(Clone)/ElixirsMenuButton"));
        // While the radial menu is open it takes presses meant for what lies below, so the
        // dialog's page button is not found and that is all the command prints.
        Assert.Equal(new[] { "no button 'PageButton' to press" }, play.Do("press PageButton"));

        play.Do("press RadialMenuPrefab(Clone)/BackgroundTweenAlpha");
        // The backdrop closes the menu and leaves no open radial menu behind.
        Assert.Empty(GlobalUIController.Instance.OpenRadialMenuControllers);
        Assert.Contains(play.Screen(), l => l.EndsWith("/tempParentGameObject/ElixirsMenuButton"));
        play.Do("press PageButton");
        play.Do("wait 3");
        Assert.DoesNotContain(play.Screen(), l => l.Contains("DialogControllerPrefab(Clone)"));

        play.Do("press ElixirsMenuButton");
        Assert.Contains(play.Screen(), l => l.EndsWith("RadialMenuPrefab(Clone)/ElixirsMenuButton"));
        // No exception was recorded by the engine host during the run.
        Assert.Empty(UnityEngine.EngineHost.Exceptions);
    }

    [Fact]
    public void J42_J43_TheShopsAreasListTheirItemsAndElixirsAndShardsAreBoughtWithCrystals()
    {
        Play play = FarAlong();
        Assert.Contains(play.Screen(), l => l.EndsWith("/ShopButton"));
        play.Do("press ShopButton");
        play.Do("wait 1");
        Assert.Equal("Special Offer Packs", play.Label("PanelTitle"));
        Assert.True(Shows(play, "No Video Ads/BuyButton"));
        play.GS.Crystal.Count = 100;

        play.Do("press ElixirsButton");
        play.Do("wait 1");
        Assert.Equal("Elixirs", play.Label("PanelTitle"));
        ElixirItem feast = play.GS.ElixirItems.Find(e => e.ElixirType == ELIXIR_TYPE.FEAST);
        play.Do("press " + ButtonOf(play, "2. 0050 Feast"));
        // One purchase adds five Feast elixirs for 50 crystals, 100 down to 50.
        Assert.Equal(6, feast.Count);
        Assert.Equal(50, (int)(double)play.GS.Crystal.Count);

        play.Do("press ShardsButton");
        play.Do("wait 1");
        Assert.Equal("Shards", play.Label("PanelTitle"));
        int shards = Shards(play.GS);
        play.Do("press " + ButtonOf(play, "2. 0001"));
        Assert.Equal(shards + 1, Shards(play.GS));
        // One shard costs 25, leaving 25.
        Assert.Equal(25, (int)(double)play.GS.Crystal.Count);
        // Six shards would cost 125, more than the 25 left, so the button is disabled.
        Assert.Contains(play.Screen(), l => l.EndsWith("2. 0006/BuyButton [Get 6] (disabled)"));   // 125 crystals: too dear

        play.Do("press CrystalButton");
        play.Do("wait 1");
        Assert.Equal("Crystals", play.Label("PanelTitle"));
        Assert.True(Shows(play, "2. 0110/BuyButton [Get 110]"));
        // The crystal row shows its real-money price rather than a crystal cost.
        Assert.True(Shows(play, "2. 0110/ItemCostLabel: $0.99"));
        play.Do("press CloseButton");
        // One Woohoo plus six Feast make seven elixirs.
        Assert.Equal("7", play.Label("ElixirCountLabel"));
    }

    [Fact]
    public void J44_ARealMoneyPurchaseIsRefusedUnpaidAndShownToThePlayer()
    {
        Play play = FarAlong();
        play.Do("press ShopButton");
        play.Do("wait 1");
        int crystals = (int)(double)play.GS.Crystal.Count;

        play.Do("press " + ButtonOf(play, "1. 0001No Video Ads"));
        play.Do("press CrystalButton");
        play.Do("wait 1");
        play.Do("press " + ButtonOf(play, "2. 0110"));

        Assert.Contains("Store: the purchase of " + NO_ADS + " is not paid", play.Log);
        Assert.True(Shows(play, "Purchase Failure"));
        Assert.True(Shows(play, "Reason: PaymentDeclined"));
        Assert.Equal(crystals, (int)(double)play.GS.Crystal.Count);
        Assert.Empty(play.GS.PurchaseItems);
        // Nothing was recorded as purchased or delivered.
        Assert.Empty(StoreStandIn.Delivered);
    }

    [Fact]
    public void J44_PaidCrystalsAndPacksReachTheGameState()
    {
        Play play = FarAlong();
        play.Do("press ShopButton");
        play.Do("wait 1");
        var elixirs = play.GS.ElixirItems.Select(e => e.Count).ToList();

        Buy(play, "1. 0001No Video Ads", NO_ADS);
        // The no-ads pack gives 300 crystals and five of each elixir.
        Assert.Equal(300, (int)(double)play.GS.Crystal.Count);
        Assert.Equal(elixirs.Select(c => c + 5), play.GS.ElixirItems.Select(e => e.Count));
        Assert.True(play.GS.PurchaseItemOwned(NO_ADS));
        play.Do("wait 1");
        // The wait lets the shop rebuild without the no-ads row.
        Assert.False(Shows(play, "No Video Ads/BuyButton"));          // single use: gone from the shop

        Buy(play, "1. 0003Crystalline King", Constants.IAPID_PACK_CRYSTALLINE_KING);
        // The Crystalline King pack adds 750 crystals.
        Assert.Equal(1050, (int)(double)play.GS.Crystal.Count);
        Buy(play, "1. 0001Elixir Mega Pack", Constants.IAPID_PACK_ELIXIR_MEGA);
        Buy(play, "1. 0004Elixir Ultra Pack", Constants.IAPID_PACK_ELIXIR_ULTRA);
        Buy(play, "1. 0001Super Shards", Constants.IAPID_PACK_SHARD_DOUBLER);
        Buy(play, "1. 0001Arcane Amplifier", Constants.IAPID_PACK_ARCANE_AMPLIFIER);
        // The pack elixirs add up per kind: 5, 10, 60 and 20 of each.
        Assert.Equal(elixirs.Select(c => c + 5 + 10 + 60 + 20), play.GS.ElixirItems.Select(e => e.Count));
        // The remaining packs add 2000 crystals together.
        Assert.Equal(3050, (int)(double)play.GS.Crystal.Count);

        play.Do("press CrystalButton");
        play.Do("wait 1");
        Buy(play, "2. 0110", Constants.IAPID_CRYSTALS_10);
        // The bag adds 110 crystals.
        Assert.Equal(3160, (int)(double)play.GS.Crystal.Count);
        // Paid purchases are reported to Tapjoy with their price and currency.
        Assert.Contains("Tapjoy: purchase tracked: Bag of Crystals 0.99 USD", play.Log);

        // The no-ads pack's effects: a gold bug pays three rolls at once, without an ad.
        play.Do("press ShopPanelPrefab(Clone)/CloseButton");
        // The first bug is free, so the second shows what the no-ads pack changes.
        CatchGoldBug(play);
        int loot = Loot(play.GS);
        CatchGoldBug(play);
        Assert.DoesNotContain(play.Screen(), l => l.Contains("GoldBugConfirmPanel"));
        Assert.Equal(0, AdsStandIn.AdsShown);
        Assert.InRange(Loot(play.GS) - loot, 3, 9);
        // The shard doubler's: a shard bought counts twice.
        play.Do("press ShopButton");
        play.Do("press ShardsButton");
        play.Do("wait 1");
        int shards = Shards(play.GS);
        play.Do("press " + ButtonOf(play, "2. 0001"));
        Assert.Equal(shards + 2, Shards(play.GS));
    }

    static void Buy(Play play, string row, string productId)
    {
        StoreStandIn.MarkPaid(productId);
        play.Do("press " + ButtonOf(play, row));
        Assert.Contains(productId, StoreStandIn.Delivered);
    }

    [Fact]
    public void J45_TheOfferwallOpensClosesAndTurnsEarnedCurrencyIntoCrystals()
    {
        Play play = FarAlong();
        play.Do("press ShopButton");
        play.Do("wait 1");
        int crystals = (int)(double)play.GS.Crystal.Count;

        play.Do("press OfferwallButton");
        Assert.NotNull(TapjoyStandIn.Showing);
        TapjoyStandIn.Balance = 25;                                   // earned on the offerwall
        // The wait lets the offerwall close and the earned balance be collected.
        play.Do("wait 6");

        Assert.Null(TapjoyStandIn.Showing);
        // The collected balance is reset to zero once it has turned into crystals.
        Assert.Equal(0, TapjoyStandIn.Balance);
        Assert.Equal(crystals + 25, (int)(double)play.GS.Crystal.Count);
        play.Do("press CloseButton");
        // The crystal count on screen shows the 25 added.
        Assert.Equal((crystals + 25).ToString(), play.Label("CrystalCountLabel"));
    }

    [Fact]
    public void J46_WatchingAnAdOnTheWelcomeBackPanelDoublesTheOfflineEarnings()
    {
        Play play = FarAlong();
        double atPause = (double)play.GS.Larvae.Count;
        play.Do("pause");
        // The clock moves forward between pause and resume, so time passes as it would offline.
        play.Do("clock 1");
        play.Do("resume");
        // The wait lets the welcome-back panel appear with its earnings.
        play.Do("wait 8");
        // Checks that the contents label read is the one inside the welcome-back panel.
        Assert.Contains(play.Screen(), l => l.Contains("OfflineEarningsPanelPrefab(Clone)") && l.EndsWith("/ContentsLabel: " + play.Label("ContentsLabel")));
        Assert.Contains("Larvae", play.Label("ContentsLabel"));
        double larvae = (double)play.GS.Larvae.Count, offline = larvae - atPause;

        play.Do("press 2X");
        play.Do("wait 2");

        Assert.Equal(1, AdsStandIn.AdsShown);
        // The measured offline gain also holds larvae produced during the eight-second wait, so
        // doubling adds a little less than that, hence the 95% lower bound.
        Assert.InRange((double)play.GS.Larvae.Count - larvae, offline * 0.95, offline);
        Assert.True(Shows(play, "All offline earnings doubled."));
        Assert.DoesNotContain(play.Screen(), l => l.Contains("OfflineEarningsPanelPrefab(Clone)/ContentsLabel"));
    }

    // The gold bugs' rules: the loot a bug rolls and how many bugs a day may come.

    [Fact]
    public void AGoldBugsLootRollsAreMostlyOneToThreeCrystalsElseAnElixirOrAShardAndAnAdTriplesThem()
    {
        Play play = FarAlong();
        GameState gs = play.GS;
        // A fixed seed makes the 400 rolls repeat the same way on each run.
        UnityEngine.Random.InitState(37);
        int crystalRolls = 0, elixirRolls = 0, shardRolls = 0;
        for (int i = 0; i < 400; i++)
        {
            int c = (int)(double)gs.Crystal.Count, e = gs.ElixirItems.Sum(x => x.Count), sh = Shards(gs);
            // Passing false grants one roll, as for a bug without an ad.
            GameController.Instance.GrantGoldBugReward(false);
            int dc = (int)(double)gs.Crystal.Count - c, de = gs.ElixirItems.Sum(x => x.Count) - e, ds = Shards(gs) - sh;
            Assert.Equal(1, (dc > 0 ? 1 : 0) + (de > 0 ? 1 : 0) + (ds > 0 ? 1 : 0));   // one roll, one kind
            Assert.InRange(dc, 0, 3);
            Assert.InRange(de + ds, 0, 1);
            if (dc > 0) crystalRolls++;
            if (de > 0) elixirRolls++;
            if (ds > 0) shardRolls++;
        }
        // With odds of 90%, 5% and 5% the expected counts are 360, 20 and 20, and the ranges allow
        // for chance.
        Assert.InRange(crystalRolls, 330, 390);                       // 90%
        Assert.InRange(elixirRolls, 5, 40);                           // 5%
        Assert.InRange(shardRolls, 5, 40);                            // 5%

        int loot = Loot(gs);
        // Passing true grants three rolls, so the loot grows by 3 to 9.
        GameController.Instance.GrantGoldBugReward(true);
        Assert.InRange(Loot(gs) - loot, 3, 9);
    }

    [Fact]
    public void GoldBugsSpawnOnlyWithinTheDailyCapWhichResetsEachServerDayAndGrowsWithTheScarabKing()
    {
        Play play = FarAlong();
        DateTime now = GameController.Instance.CurrentServerTime();
        // Ten entries dated today fill the daily cap, since caught bugs are recorded in
        // AdsWatched.
        for (int i = 0; i < 10; i++) play.GS.AdsWatched.Add(now);
        play.GS.TimeToNextGoldBug = 0.5f;
        play.Do("wait 2");
        Assert.DoesNotContain(play.Screen(), l => l.EndsWith("/BugButton"));   // 10 caught today: none more
        // A bug that is not allowed to spawn still rolls a new delay.
        Assert.InRange(play.GS.TimeToNextGoldBug, 40, 135);          // a new delay is rolled

        // One Scarab King level lifts the cap to eleven.
        play.GS.GoldBugUpgrades[(int)GOLD_BUG_UPGRADE.SCARAB_KING] = 1;
        CatchGoldBug(play);                                           // the 11th
        Assert.Equal(11, play.GS.AdsWatched.Count);
        play.GS.TimeToNextGoldBug = 0.5f;
        play.Do("wait 2");
        Assert.DoesNotContain(play.Screen(), l => l.EndsWith("/BugButton"));

        // Dating every entry a day back puts them all before the current server day.
        for (int i = 0; i < play.GS.AdsWatched.Count; i++) play.GS.AdsWatched[i] = now.AddDays(-1);
        CatchGoldBug(play);                                           // yesterday's are forgotten
        // Entries from before today are dropped, leaving just the new catch.
        Assert.Single(play.GS.AdsWatched);
    }
}
