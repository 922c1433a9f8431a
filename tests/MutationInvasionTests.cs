/*
 * Plays whole game runs through the Play harness to check the mutation and invasion screens:
 * activating, upgrading and respeccing mutations, ascending, challenging invaders, war cries,
 * looting and the HFL. Each test builds its run with one of three helpers, and Challenged builds
 * on Invasions. The helpers set GameState fields directly and then open a screen by pressing its
 * button. A test then sends press, wait and type commands and reads back both GameState values and
 * screen labels. Tests often set counts, crystals or fuel mid-run to reach a case without playing
 * up to it.
 */
using System.Linq;
using Quadruple;
using Xunit;

public class MutationInvasionTests
{
    /// <summary>
    /// List.Find returns null when no entry matches, so every caller assumes the list holds an
    /// entry of that type.
    /// </summary>
    static MutationUnitItem Mutation(Play play, MUTATION_UNIT_TYPE t) { return play.GS.MutationUnits.Find(i => i.UnitType == t); }

    // A run after one ascension, with that much active mutagen, on the mutation screen.
    static Play Ascended(double mutagen)
    {
        Play play = Play.PastTutorial();
        play.GS.Mutagen.AscensionUpgrade.Count = 1;
        play.GS.Mutagen.Count = mutagen;
        // The unlock states and ascension cost are recomputed after the fields above change, so
        // the screen and cost reflect one ascension before the MUTAGEN button is pressed.
        play.GS.CheckScreenUnlockStates();
        play.GS.UpdateAscensionCost();
        play.Do("press MUTAGEN/Button");
        return play;
    }

    // A run after two ascensions, with crystals, on the invasion screen.
    static Play Invasions(double crystals = 100)
    {
        Play play = Play.PastTutorial();
        play.GS.Mutagen.AscensionUpgrade.Count = 2;
        // The unlock check runs after the ascension count is raised to two; a later test shows the
        // second ascension is what unlocks the invasion screen.
        play.GS.CheckScreenUnlockStates();
        play.GS.Crystal.Count = crystals;
        play.Do("press INVASION/Button");
        return play;
    }

    /// <summary>
    /// Starts a challenge against the 001 entry on a default invasion run and presses through the
    /// confirm panel. The next test shows this entry's active type is LARVA with 20 invaders.
    /// </summary>
    static Play Challenged()
    {
        Play play = Invasions();
        play.Do("press 001/Button");
        play.Do("press CHALLENGE!");
        play.Do("press ConfirmButton");
        return play;
    }

    [Fact]
    public void J24_ActivatingAMutationTakesItsMutagen()
    {
        // Activating with 1500 mutagen must leave 500, so the drone mutation costs 1000 here.
        Play play = Ascended(1500);
        play.Do("press 003/Button");
        Assert.Equal("Drone Mutation", play.Label("ScreenTitleLabel"));
        play.Do("press Activate");

        Assert.True(Mutation(play, MUTATION_UNIT_TYPE.MUTATION_DRONE).Active);
        Assert.Equal(500, (double)play.GS.Mutagen.Count);
        // Single throws unless exactly one screen line has a button, and after activation that
        // line offers Upgrade.
        Assert.Contains("Upgrade", play.Screen().Single(l => l.Contains("/Button [")));

        // A second activation earns no achievement; its larvae still follow the active mutagen left.
        play.GS.Mutagen.Count = 1e6;
        // Larvae production is recomputed at the raised mutagen, so the baseline read next
        // reflects 1e6 active mutagen before the second activation spends some.
        play.GS.Larvae.UpdateUnitCalculations();
        Quad larvae = play.GS.Larvae.TotalProductionPerSecond;
        play.Do("press 004/Button");
        play.Do("press Activate");
        Assert.True(play.GS.Mutagen.Count < 1e6);
        Assert.True(play.GS.Larvae.TotalProductionPerSecond < larvae);
    }

    [Fact]
    public void J25_UpgradingAMutationInvestsMutagen()
    {
        Play play = Ascended(2000);
        play.Do("press 003/Button");
        play.Do("press Activate");
        play.Do("press Upgrade");

        // The mutation's Count holds the mutagen the upgrade invested. Starting from 2000, with
        // 1000 taken by activation, what is left must be 1000 minus that amount.
        double invested = (double)Mutation(play, MUTATION_UNIT_TYPE.MUTATION_DRONE).Count;
        Assert.True(invested > 0);
        Assert.Equal(1000 - invested, (double)play.GS.Mutagen.Count);
        Assert.Contains("mutagen invested in Drone Mutation", play.Label("ScreenInfoLabel"));
    }

    [Fact]
    public void J26_RespecRefundsTheMutagenForTenCrystalsAfterTheConfirm()
    {
        Play play = Ascended(2000);
        play.Do("press 003/Button");
        play.Do("press Activate");
        play.Do("press Upgrade");
        play.Do("press 000/Button");
        // Crystals are set after the upgrade so the ten-crystal fee can be checked: 15 must become
        // 5.
        play.GS.Crystal.Count = 15;
        play.Do("press Respec");
        Assert.Equal("Respec Mutagen", play.Label("PanelTitle"));
        play.Do("press ConfirmButton");

        Assert.False(Mutation(play, MUTATION_UNIT_TYPE.MUTATION_DRONE).Active);
        // The refund covers both the activation and the upgrade, restoring all 2000 and zeroing
        // the cached spent total.
        Assert.Equal(2000, (double)play.GS.Mutagen.Count);
        Assert.Equal(5, (double)play.GS.Crystal.Count);
        Assert.Equal(0, (double)play.GS.CachedTotalMutagenSpent);

        // Without ten crystals a respec changes nothing.
        play.Do("press 003/Button");
        play.Do("press Activate");
        play.Do("press 000/Button");
        // Five is one short of the fee. The confirm is still pressed, yet the drone stays active
        // and the crystals stay at 5.
        play.GS.Crystal.Count = 5;
        play.Do("press Respec");
        play.Do("press ConfirmButton");
        Assert.True(Mutation(play, MUTATION_UNIT_TYPE.MUTATION_DRONE).Active);
        Assert.Equal(5, (double)play.GS.Crystal.Count);
    }

    [Fact]
    public void J27_AscendingActivatesTheDormantMutagenAndRestartsTheRun()
    {
        Play play = Play.PastTutorial();
        // The mutagen earned this run sits in the MUTAGEN_INACTIVE entry. It is set before the
        // unlock check so the mutagen screen can be opened.
        Mutation(play, MUTATION_UNIT_TYPE.MUTAGEN_INACTIVE).Count = 1000;
        play.GS.CheckScreenUnlockStates();
        play.Do("press MUTAGEN/Button");
        play.Do("press Ascension");
        Assert.Null(play.Label("PanelTitle"));  // not enough rocket fuel: nothing opens

        // Exactly the current ascension cost is granted as fuel, which is enough for the panel to
        // open this time.
        play.GS.AdjustRocketFuel((double)play.GS.AscensionCost);
        play.GS.SetPlayerStatToValue(PLAYER_STAT_TYPE.ENERGY_SPENT, 7500);  // the reload gives none of it back as fuel
        // Crystals and meat are set to see what the restart keeps: crystals stay at least 7, while
        // meat falls below 5000.
        play.GS.Crystal.Count = 7;
        play.GS.Meat.Count = 5000;
        play.Do("press Ascension");
        Assert.Equal("Ascension", play.Label("PanelTitle"));
        play.Do("press Ascend");
        // The wait lets the ascension and its reload finish before the state is read.
        play.Do("wait 3");

        // The 1000 dormant mutagen becomes active and the dormant entry empties. The ascension
        // count goes from 0 to 1, and the fuel is used up to 0.
        Assert.Equal(1000, (double)play.GS.Mutagen.Count);
        Assert.Equal(0, (double)Mutation(play, MUTATION_UNIT_TYPE.MUTAGEN_INACTIVE).Count);
        Assert.Equal(1, play.GS.Mutagen.AscensionUpgrade.Count);
        Assert.Equal(0, (double)play.GS.RocketFuel);
        Assert.True(play.GS.Crystal.Count >= 7);
        Assert.True(play.GS.Meat.Count < 5000);
        Assert.Contains(play.Screen(), l => l.EndsWith("/UnitNameLabel: Drone Mutation"));
        // With one ascension done, the next one is titled Ascension II, and one ascension does not
        // yet unlock invasions.
        Assert.Equal("Ascension II", play.Label("TitleLabel"));
        Assert.False(play.GS.InvasionScreenUnlocked);
    }

    [Fact]
    public void TheSecondAscensionUnlocksTheInvasionScreenAndCostsMoreFuel()
    {
        Play play = Ascended(1000);
        play.Do("press 003/Button");
        play.Do("press Activate");
        play.Do("press 000/Button");
        // The cost for zero previous ascensions is the baseline, and after one ascension the
        // current cost must be above it.
        Quad first = GameState.AscensionCostForAscensions(0);
        Assert.True(play.GS.AscensionCost > first);
        play.GS.AdjustRocketFuel((double)play.GS.AscensionCost);
        play.Do("press Ascension");
        play.Do("press Ascend");
        play.Do("wait 2");

        Assert.True(play.GS.InvasionScreenUnlocked);
        Assert.Contains(play.Screen(), l => l.EndsWith("[Respec]"));  // the mutation kept its place, so respec is offered
        play.Do("press INVASION/Button");
        // With no HFL bought, the invasion screen reports it as OFFLINE and lists Larvos among the
        // invaders.
        Assert.Equal("HFL: OFFLINE", play.Label("ScreenUnitCountLabel"));
        Assert.Contains(play.Screen(), l => l.EndsWith("/UnitNameLabel: Larvos"));
    }

    [Fact]
    public void J28_J29_AChallengeStartsTheTimerAndArmyAndARetreatClearsThem()
    {
        Play play = Challenged();

        Assert.Equal(INVASION_UNIT_TYPE.LARVA, play.GS.ActiveInvasionUnitType);
        // The challenge fields 20 invaders, matching the 20/20 label, and the timer starts above
        // 172000.
        Assert.Equal(20, (double)play.GS.ActiveInvasionUnit.Count);
        Assert.True(play.GS.InvasionTimeRemaining > 172000f);
        Assert.Equal("20/20 invaders remaining", play.Label("ScreenUnitCountLabel"));
        play.Do("wait 5");
        Assert.Contains(play.Screen(), l => l.EndsWith("/BugButton"));

        play.Do("press RETREAT");
        play.Do("press ConfirmButton");
        Assert.Equal(INVASION_UNIT_TYPE.NONE, play.GS.ActiveInvasionUnitType);
        // A retreat sets the type back to NONE and the timer to 0, and the CHALLENGE! button is
        // offered again.
        Assert.Equal(0f, (float)play.GS.InvasionTimeRemaining);
        Assert.Contains(play.Screen(), l => l.Contains("[CHALLENGE!]"));
    }

    [Fact]
    public void J30_J32_AWarCryAdBringsInvadersAndTappingTheLastDefeatsTheSwarmLord()
    {
        Play play = Challenged();
        // Leaving a single invader makes the one tap after the war cry the last one, which takes
        // the defeat path.
        play.GS.ActiveInvasionUnit.Count = 1;
        play.Do("press WarCryButtonControllerPrefab(Clone)/Button");
        play.Do("press Watch Ad");
        play.Do("wait 3");
        // A watched ad starts the war cry with more than 28000 on its timer.
        Assert.True(play.GS.WarCryTimeRemaining > 28000f);
        play.Do("press BugButton");

        InvasionUnitItem larvos = play.GS.InvasionUnits.Find(i => i.UnitType == INVASION_UNIT_TYPE.LARVA);
        Assert.Equal(0, (double)larvos.Count);
        // The defeat empties the count and raises DefeatedOrUpgradedCount to 1, which offers LOOT!
        // and earns the 2x larvae reward.
        Assert.Equal(1, larvos.DefeatedOrUpgradedCount);
        Assert.Contains(play.Screen(), l => l.Contains("[LOOT!]"));
        Assert.Contains("2x Larvae production: Earned", play.Label("ScreenInfoLabel"));
    }

    [Fact]
    public void J31_EnergyShortensTheWarCryCooldown()
    {
        Play play = Challenged();
        // A timer of 1000 puts the war cry on cooldown, so pressing its button offers the SPEED
        // UP! panel instead.
        play.GS.WarCryTimeRemaining = 1000f;
        play.GS.Energy.Count = 400;
        play.Do("wait 1");
        play.Do("press WarCryButtonControllerPrefab(Clone)/Button");
        Assert.Equal("SPEED UP!", play.Label("PanelTitle"));
        play.Do("press ConfirmButton");

        Assert.True(play.GS.Energy.Count < 400);
        double spent = 400 - (double)play.GS.Energy.Count;
        // Each spent energy cuts half a unit of cooldown. With s spent, the timer lands between
        // 990 - s/2 - 5 and 1000 - s/2, and the lower bound leaves room for the waited second.
        Assert.InRange((float)play.GS.WarCryTimeRemaining, 990f - spent / 2 - 5, 1000f - spent / 2);
    }

    [Fact]
    public void J33_LootingADefeatedSwarmLordGivesShardsAndEndsTheChallenge()
    {
        Play play = Challenged();
        play.GS.ActiveInvasionUnit.Count = 1;
        play.Do("press WarCryButtonControllerPrefab(Clone)/Button");
        play.Do("press Watch Ad");
        play.Do("wait 3");
        play.Do("press BugButton");
        // Shards are read before looting so the gain can be checked.
        double shards = play.GS.Larvae.Shards;
        play.Do("press LOOT!");

        Assert.Equal(INVASION_UNIT_TYPE.NONE, play.GS.ActiveInvasionUnitType);
        Assert.True(play.GS.Larvae.Shards > shards);
        Assert.Contains(play.Screen(), l => l.Contains("[CHALLENGE!]"));
    }

    [Fact]
    public void J34_J36_TheHFLIsActivatedWithCrystalsThenFusedAndThawed()
    {
        Play play = Invasions(300);
        // The activation cost is read before buying, so the drop from 300 crystals can be checked
        // exactly.
        int cost = play.GS.CostToUpgradeHFL;
        play.Do("press HFL");
        play.Do("press ConfirmButton");
        play.Do("wait 1");

        Assert.Equal(1, play.GS.HFLLevel);
        Assert.Equal(300 - cost, (double)play.GS.Crystal.Count);
        Assert.Equal("HFL: ONLINE", play.Label("ScreenUnitCountLabel"));

        Quad cap = play.GS.HFL.CachedUnitCap;
        double crystals = (double)play.GS.Crystal.Count;
        // Fuse takes its quantity from the LEFT button's setting and Thaw from the RIGHT one. The
        // crystals actually spent are measured afterwards.
        play.GS.ScreenButtonsBuyQtyInfo[GameState.BuyQtyKey(RESOURCE_TYPE.INVASION, SCREEN_BUTTON_POSITION.LEFT)].SelectedQty = 25;
        play.Do("press Fuse");
        play.Do("press ConfirmButton");
        double fused = crystals - (double)play.GS.Crystal.Count;
        Assert.True(fused > 0);
        // Each fused crystal adds 20 to the cap: fusing f crystals takes a cap of c to c + 20f.
        Assert.Equal((double)cap + 20 * fused, (double)play.GS.HFL.CachedUnitCap);

        crystals = (double)play.GS.Crystal.Count;
        Quad charge = play.GS.HFL.Count;
        play.GS.ScreenButtonsBuyQtyInfo[GameState.BuyQtyKey(RESOURCE_TYPE.INVASION, SCREEN_BUTTON_POSITION.RIGHT)].SelectedQty = 100;
        play.Do("press Thaw");
        play.Do("press ConfirmButton");
        double thawed = crystals - (double)play.GS.Crystal.Count;
        Assert.True(thawed > 0);
        // Each thawed crystal adds at least 500 charge.
        Assert.True(play.GS.HFL.Count >= charge + 500 * thawed);
    }

    [Fact]
    public void J35_TheHFLChargesAtTheChosenShareOfEnergyShootsInvadersAndStopsDrainingWhenFull()
    {
        Play play = Invasions(300);
        EnergyUnitItem nexus = play.GS.EnergyUnits.Find(i => i.UnitType == ENERGY_UNIT_TYPE.NEXUS);
        nexus.Count = 4000;  // 200 energy a second
        // Production is recomputed so the new nexus count is in effect before the HFL is bought.
        nexus.UpdateUnitCalculations();
        play.Do("press HFL");
        play.Do("press ConfirmButton");
        play.Do("press HFLButtonControllerPrefab(Clone)/BuyQtyController");
        play.Do("press 25%");

        // A 25% drain splits 200 energy a second into 50 for the HFL and 150 left for energy.
        Assert.Equal(0.25f, play.GS.HFLDrain);
        Assert.Equal(50, (double)play.GS.HFL.TotalProductionPerSecond, 3);
        Assert.Equal(150, (double)play.GS.Energy.TotalProductionPerSecond, 3);
        Assert.Equal("25%", play.Label("HFLButtonControllerPrefab(Clone)/BuyQtyController/BuyQtyLabel"));
        Assert.Contains("Recharging at 50/s", play.Label("ScreenInfoLabel"));
        // A custom share drains at once too.
        play.Do("press HFLButtonControllerPrefab(Clone)/BuyQtyController");
        play.Do("press Set / Custom / Qty");
        play.Do("type 30");
        // Typing 30 as a custom share sets the drain to 0.3 straight away, with no further
        // confirm.
        Assert.Equal(0.3f, play.GS.HFLDrain);
        play.Do("press HFLButtonControllerPrefab(Clone)/BuyQtyController");
        play.Do("press 25%");

        // Full, it gives the whole production back to energy.
        play.GS.HFL.Count = play.GS.HFL.CachedUnitCap - 10;
        // Ten short of the cap fills within a second at 50/s. Once full, the drain is 0 and energy
        // gets all 200.
        play.Do("wait 1");
        Assert.Equal(play.GS.HFL.CachedUnitCap, play.GS.HFL.Count);
        Assert.Equal(0f, play.GS.HFLDrain);
        Assert.Equal(200, (double)play.GS.Energy.TotalProductionPerSecond, 3);

        // Invaders come; each shot takes its energy and an invader, and the drain resumes.
        play.Do("press 001/Button");
        play.Do("press CHALLENGE!");
        play.Do("press ConfirmButton");
        play.Do("wait 10");
        // HFL_SHOTS_FIRED counts the shots, and each shot removes one of the 20 invaders, so 20
        // minus shots remain.
        double shots = (double)play.GS.PlayerStats[(int)PLAYER_STAT_TYPE.HFL_SHOTS_FIRED];
        Assert.True(shots > 0);
        Assert.Equal(20 - shots, (double)play.GS.ActiveInvasionUnit.Count);
        Assert.Equal(0.25f, play.GS.HFLDrain);

        // A rate under 1/s shows its fraction.
        nexus.Count = 2;
        nexus.UpdateUnitCalculations();
        // The drain is recomputed by hand, since the count was changed directly rather than
        // through a purchase.
        play.GS.UpdateHFLDrain();
        play.Do("press ScreenItemsGrid/0/Button");
        Assert.Contains("Recharging at 0.025/s", play.Label("ScreenInfoLabel"));
    }

    [Fact]
    public void J30_TheWarCryPanelCanOpenTheShopAndTheNoAdsPackCriesWithoutThePanel()
    {
        Play play = Challenged();
        play.Do("press WarCryButtonControllerPrefab(Clone)/Button");
        play.Do("press Shop");
        Assert.Equal("Special Offer Packs", play.Label("PanelTitle"));
        // Opening the shop from the war cry panel starts no war cry: the timer stays at 0.
        Assert.Equal(0f, (float)play.GS.WarCryTimeRemaining);
        play.Do("press ShopPanelPrefab(Clone)/CloseButton");

        play.GS.PurchaseItems.Add(new PurchaseItem(Constants.IAPID_PACK_NO_ADS, 0));  // as the store grants it
        play.Do("press WarCryButtonControllerPrefab(Clone)/Button");
        // With the no-ads pack owned, the button cries at once. No confirm panel appears and the
        // timer starts above 28000.
        Assert.DoesNotContain(play.Screen(), l => l.Contains("WarCryConfirmPanel"));
        Assert.True(play.GS.WarCryTimeRemaining > 28000f);
        play.Do("wait 2");
        // Within two seconds of the cry, invaders have arrived and a bug button is on screen.
        Assert.Contains(play.Screen(), l => l.EndsWith("/BugButton"));
    }
}
