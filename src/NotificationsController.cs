/*
 * Queues three kinds of in-game notification (achievement, generic, new unit), shows them one at a
 * time as pooled overlay panels, and schedules device-level local notifications through
 * UTNotifications. Each Add/Spawn method enqueues an item and starts _ShowNextQueuedNotification,
 * which shows only the queue head; the head stays queued while on screen and
 * NotificationDidComplete dequeues it and starts the next one. Display waits while an
 * OfflineEarningsPanel is active in the hierarchy. A game state change stops pending display
 * coroutines, returns every NotificationController to its pool and empties the queue.
 * ResetLocalNotifications cancels all scheduled local notifications and then reschedules them from
 * current production and timer values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton base that owns the single notification queue; Awake and GameStateChanged override base
/// hooks and call through to them first.
/// </summary>
public class NotificationsController : Singleton<NotificationsController>
{
    /// <summary>
    /// Public Unity fields, so these prefabs are serialized and set in the inspector; each Show
    /// method draws pooled instances from one of them.
    /// </summary>
    public AchievementNotificationController AchievementNotificationControllerPrefab;
    public GenericNotificationController GenericNotificationControllerPrefab;
    public NewUnitNotificationController NewUnitNotificationControllerPrefab;
    /// <summary>
    /// Head item is the one currently on screen (or waiting to appear); it is removed only in
    /// NotificationDidComplete, so Count &gt; 1 means something is already being shown.
    /// </summary>
    readonly Queue<Notification> notifications = new Queue<Notification>();

    protected override void Awake()
    {
        base.Awake();
        // Initializes the UTNotifications manager once at startup, before any later call to
        // ResetLocalNotifications schedules or cancels through it.
        UTNotifications.Manager.Instance.Initialize(false);
    }

    protected override void GameStateChanged(GameState gameState)
    {
        base.GameStateChanged(gameState);
        // Coroutines are stopped before the queue is cleared so that a display coroutine waiting
        // on the offline earnings panel cannot wake up and show an item from the previous state.
        StopAllCoroutines();
        // Every active NotificationController in the scene goes back to its pool, so no panel from
        // the old state stays visible after the queue is emptied.
        foreach(var ntfn in FindObjectsOfType<NotificationController>()) {
            ntfn.ReturnToPool();
        }
        notifications.Clear();
    }

    public void AddAchievementGrantedNotification(AchievementItem ai)
    {
        // Passing true means the coroutine exits at once if another item is already queued; this
        // new item is then shown later when NotificationDidComplete advances the queue.
        notifications.Enqueue(new AchievementNotification(ai));
        StartCoroutine(_ShowNextQueuedNotification(true));
    }

    public void SpawnGenericNotification(string title, string contents = "", string iconName = "", UI_ATLAS atlas = UI_ATLAS.ONE)
    {
        notifications.Enqueue(new GenericNotification(title, contents, iconName, atlas));
        StartCoroutine(_ShowNextQueuedNotification(true));
    }

    public void AddNewUnitNotification(UnitData ud, RESOURCE_TYPE rt)
    {
        notifications.Enqueue(new NewUnitNotification(ud, rt));
        StartCoroutine(_ShowNextQueuedNotification(true));
    }

    /// <summary>
    /// Shows the head of the queue without removing it. Example: with one item showing and a new
    /// one added, Count is 2 and the call with true exits; when the first completes, Count drops to
    /// 1 and the call with false shows the new head.
    /// </summary>
    IEnumerator _ShowNextQueuedNotification(bool cancelIfMoreThanOneQueued = false)
    {
        if(cancelIfMoreThanOneQueued && notifications.Count > 1) yield break;

        if(notifications.Count > 0) {
            // Notifications wait while an OfflineEarningsPanel is active, polling every 0.1
            // seconds until its GameObject leaves the hierarchy; if none is found the item shows
            // immediately.
            var oep = FindObjectOfType<OfflineEarningsPanel>();
            if(oep != null) {
                while(oep.gameObject.activeInHierarchy) {
                    yield return Yielders.WaitFor(0.1f);
                }
            }

            // During the polling above, NotificationDidComplete or other queue changes may have
            // run, so Count is checked again before calling Peek, which would otherwise fail on an
            // empty queue.
            if(notifications.Count == 0) yield break; // this can happen sometimes from the check above

            var ntfn = notifications.Peek();
            // Dispatch is by runtime type; a Notification that is none of these three subclasses
            // stays at the head and nothing is shown for it.
            if(ntfn is GenericNotification) ShowGenericNotification(ntfn);
            else if(ntfn is AchievementNotification) ShowAchievementNotification(ntfn);
            else if (ntfn is NewUnitNotification) ShowNewUnitNotification(ntfn);
        }
    }

    /// <summary>
    /// Advances the queue: drops the item that was on screen, then starts a display coroutine
    /// without the cancel flag so the next head is shown even when more items are waiting. The
    /// Count guard keeps a completion after a state-change clear from throwing.
    /// </summary>
    public void NotificationDidComplete()
    {
        if(notifications.Count > 0) notifications.Dequeue();
        StartCoroutine(_ShowNextQueuedNotification());
    }

    void ShowGenericNotification(Notification g)
    {
        // Each Show method takes a pooled instance of its own prefab parented under the global
        // overlay UI and hands it the queued item through Init.
        var gen = GenericNotificationControllerPrefab.GetPooledInstance<GenericNotificationController>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
        gen.Init(g);
    }

    void ShowAchievementNotification(Notification a)
    {
        var gen = AchievementNotificationControllerPrefab.GetPooledInstance<AchievementNotificationController>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
        gen.Init(a);
    }

    void ShowNewUnitNotification(Notification a)
    {
        var gen = NewUnitNotificationControllerPrefab.GetPooledInstance<NewUnitNotificationController>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
        gen.Init(a);
    }

    public ScrollingTextPanel AddScrollingTextPanel(string title, string contents, string iconName, string confirmButtonText = null, System.Action confirmAction = null)
    {
        // The scrolling text panel prefab comes from GlobalUIController rather than this class,
        // and the panel is parented under the same global overlay; it does not go through the
        // notification queue.
        var panel = Singleton<GlobalUIController>.Instance.ScrollingTextPanelPrefab.GetPooledInstance<ScrollingTextPanel>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
        panel.InitWithContents(title, contents, iconName, confirmButtonText, confirmAction);
        // Returned so callers such as ShowUpdateNotes can pass the panel on to their own callers.
        return panel;
    }

    // call when a new local notification should be scheduled, e.g. above abilities unlocking
    public void ResetLocalNotifications()
    {
        // All previously scheduled local notifications are cancelled first, so each call rebuilds
        // the full set rather than adding to it.
        UTNotifications.Manager.Instance.CancelAllNotifications();

        // early exit if GS has lost its data already
        if(GS == null) return;

        // energy recharge
        if(GS.Energy.TotalProductionPerSecond > 0 && GS.Energy.Count < GS.Energy.CachedUnitCap) {
            var elix = GS.Energy.ElixirItem;
            // Time to fill the energy cap in whole seconds, built up in stages: elixir-boosted
            // time, remaining time, Warper adjustment, then Chronomancy scaling.
            var secondsToFill = 0;
            var prod = GS.Energy.TotalProductionPerSecond;
            var qtyRemaining = GS.Energy.CachedUnitCap - GS.Energy.Count;

            if(elix.Duration > 0) {
                // While the elixir lasts, energy arrives at prod per second, capped at what is
                // missing. Example: prod 2, missing 1000, Duration 100, ElixirBenefit 2 gives
                // overtimeQty 200 and 100 seconds; the other 800 at rate 2/2 = 1 take 800 seconds,
                // total 900.
                var overtimeQty = Quadruple.Quad.Min(prod * elix.Duration, qtyRemaining);
                secondsToFill += (int)(overtimeQty / prod);

                qtyRemaining -= overtimeQty;
                // After the elixir ends, the rate used is prod divided by ElixirBenefit, so
                // TotalProductionPerSecond is treated as the elixir-boosted rate.
                secondsToFill += (int)(qtyRemaining / (prod / elix.ElixirData.ElixirBenefit));
            }
            else {
                // With no active elixir the remainder simply fills at prod per second, truncated
                // to whole seconds.
                secondsToFill += (int)(qtyRemaining / prod);
            }

            // find and adjust for Warper Elixir
            var warperElix = GS.ElixirItems.Find(i => i.ElixirType == ELIXIR_TYPE.WARPER);
            // The Warper duration is swapped for a shorter span. Example: Duration 60 and
            // ElixirBenefit 4 remove 60 seconds and add back 15, a net 45 seconds less.
            if(warperElix.Duration > 0) {
                secondsToFill -= (int)warperElix.Duration;
                secondsToFill += (int)(warperElix.Duration / warperElix.ElixirData.ElixirBenefit);
            }

            // factor in chronomancy
            var cmGoldBugBenefit = 1 + GS.GoldBugUpgradeBenefit(GOLD_BUG_UPGRADE.CHRONOMANCY);
            // Divides by one plus the Chronomancy upgrade benefit. Example: a benefit of 0.5 turns
            // 900 seconds into 600.
            secondsToFill = (int)(secondsToFill / cmGoldBugBenefit);

            // The energy notification is scheduled only when the cap is more than an hour (3600
            // seconds) away; shorter waits get no notification.
            if(secondsToFill > 3600) {
                ScheduleNotification("Energy Recharged", string.Format("{0} Energy available, time to unleash some awesome Abilities!", NumberFormatting.MegaFormat(GS.Energy.CachedUnitCap)), secondsToFill, NOTIFICATION_ID.ENERGY_RECHARGE);
            }
        }

        // reminders to come back in the next 1 / 3 / 7 days
        ScheduleNotificationInFuture(72000, NOTIFICATION_ID.FUTURE_1);
        // 72000, 240000 and 600000 seconds are 20 hours, about 66.7 hours and about 166.7 hours;
        // each uses its own NOTIFICATION_ID.
        ScheduleNotificationInFuture(240000, NOTIFICATION_ID.FUTURE_2);
        ScheduleNotificationInFuture(600000, NOTIFICATION_ID.FUTURE_3);

        // invasions
        if(GS.WarCryTimeRemaining > 0 && GS.ActiveInvasionUnit != null) {
            // The remaining time is cast through float to int, which drops any fractional seconds
            // before scheduling.
            ScheduleNotification("War Cry Ready", string.Format("Time to burst down more of {0}'s invaders!", GS.ActiveInvasionUnit.UnitData.Name), (int)(float)GS.WarCryTimeRemaining, NOTIFICATION_ID.WAR_CRY);
        }
        // Unlike the War Cry check, this one needs no active invasion unit, only a positive timer.
        if(GS.InvasionTimeRemaining > 0) {
            ScheduleNotification("Challenge Available", "Invasion Challenge timer up, get ready to challenge another Swarm Lord!", (int)(float)GS.InvasionTimeRemaining, NOTIFICATION_ID.INVASION_CHALLENGE_AVAILABLE);
        }
    }

    /// <summary>
    /// Picks one of two messages at random for one reminder slot. Random.value above 0.5 gives the
    /// larvae message; otherwise the territory message is used only if territory production is
    /// positive, and if it is not, nothing is scheduled for that id.
    /// </summary>
    void ScheduleNotificationInFuture(int secondsInFuture, NOTIFICATION_ID id)
    {
        // randomness
        if(Random.value > 0.5f) {
            // bonus larvae / meat / territory
            var qtyCreated = GS.Larvae.TotalProductionPerSecond * secondsInFuture;
            ScheduleNotification("Your Swarm Has Grown!", string.Format("{0} Larvae hatched since you played last, come back to manage them!", NumberFormatting.MegaFormat(qtyCreated)), secondsInFuture, id);
        }
        else if(GS.Territory.TotalProductionPerSecond > 0) {
            var qtyCreated = GS.Territory.TotalProductionPerSecond * secondsInFuture;
            ScheduleNotification("More Lands Captured!", string.Format("{0} Territory conquered since you played last, your swarm needs you!", NumberFormatting.MegaFormat(qtyCreated)), secondsInFuture, id);
        }
    }

    void ScheduleNotification(string title, string contents, int fireAfterSec, NOTIFICATION_ID id)
    {
        // The enum id is passed as an int, so the values of NOTIFICATION_ID act as the identifiers
        // the notification manager receives.
        UTNotifications.Manager.Instance.ScheduleNotification(
            fireAfterSec,
            title,
            contents,
            (int)id
        );
    }

    /// <summary>
    /// Shows release notes once per new game version and returns the panel, or null when nothing is
    /// shown.
    /// </summary>
    public ScrollingTextPanel ShowUpdateNotes(bool forceShow)
    {
        string version = Singleton<DataController>.Instance.GameVersion;
        string lastSeen = Singleton<DataController>.Instance.GS.GetStringPlayerPref(PLAYER_PREFERENCE.LAST_APP_RELEASE_NOTES_VERSION_SEEN);
        // The current version is stored as seen before the check below, so even a call that shows
        // nothing marks this version as seen for every later call.
        Singleton<DataController>.Instance.GS.SetStringPlayerPref(PLAYER_PREFERENCE.LAST_APP_RELEASE_NOTES_VERSION_SEEN, version);

        // An empty last-seen value returns null even when forceShow is true, so a first run only
        // records the version. Otherwise the panel appears when the stored version differs from
        // the current one, or when forceShow is set for an already-seen version.
        if (string.IsNullOrEmpty(lastSeen) || ((lastSeen == version) && !forceShow))
        {
            return null;
        }
        else
        {
            // The contents are one fixed verbatim string with bracketed color tags around each
            // heading; "updatenotes" is passed as the icon name, and there is no confirm button or
            // action.
            return AddScrollingTextPanel("Update Notes",
                      @"[22FF22]v1.6.5[-] - Dec. 7th
Energy bugs can now acquire Carapace Shards (and gold skins) but with a reduced benefit per Shard (1% vs. 10%). Invasion loot buffed to always include at least 1 Carapace Shard for the unit type of the Swarm Lord you're challenging.

[22FF22]v1.6.4[-] - Dec. 6th
Invaders will no longer steal resources if you're Idle. HFL buffed to work offline. Energy bugs and Abilities now have separate buy/trade defaults.

[22FF22]v1.6.3[-] - Dec. 3rd
Invasions can now be cancelled. Earnings while Idle will now only get shown if you were away for more than 30 mins. Advanced territory info will show the result of spawning additional units. Fix for Idle mode breaking 3x rewards from video ads.

[22FF22]v1.6.2[-] - Dec. 1st
Idle mode changed to allow Gold Bugs / Invaders to spawn.

[22FF22]v1.6.1[-] - Nov. 30th
You can now gain offline bonuses (including Chronomancy) without closing the game! After a few seconds of not interacting with the game it will go into an 'Idle' mode, break Idle mode to show earnings while you were away.

[22FF22]v1.6[-] - Nov. 26th
Scarab King buffed to also increase the rate at which Gold Bugs spawn. House of Mirrors fixed to not include Bats / Mutate Bats multipliers. Ability costs rebalanced to encourage more diverse use. Elixirs will no longer get used up during Swarmwarps.

[22FF22]v1.5.7[-] - Nov. 17th
Fix for game not starting if you have Elixirs active.

[22FF22]v1.5.6[-] - Nov. 17th
Notifications positioning fixed, fix for game not getting past 'Syncing with server' on load - 100 Free Crystals for everyone this could have affected!

[22FF22]v1.5.5[-] - Nov. 10th
Adds Crystal count to the global UI. Mobile version updated to include a new way to get free Crystals, check it out in the Shop!

[22FF22]v1.5.4[-] - Nov. 9th
Added some player stats for game time this Ascension / total and started playing date. Fixed Rush Mutation icon.

[22FF22]v1.5.3[-] - Nov. 8th
Fixes for Swarmwarp + Conduit Elixir not recharging the HFL, Swarmwarps lagging.

[22FF22]v1.5.2[-] - Nov. 8th
Adds a confirm panel to starting a Swarm Lord challenge, force cloud sync button on the settings panel. Fixes issue where even if HFL became Energy capped from offline time it would drain production for the entire offline duration.

[22FF22]v1.5.1[-] - Nov. 6th
Upgrade icon on action buttons now spawns a radial menu to choose how you want upgrades to be displayed (hidden / shown / only allowed if you own 2x the cost) along with a 'buy all upgrades' option.

[22FF22]v1.5[-] - Nov. 1st
The HFL is live! Activate this new unit on the Invasions screen to automatically shoot down Invaders. Challenge Crusher Pack buffed to include halving the HFL per shot cost. Scroll speed of achievements, leaderboards, swarmpedia, increased.

[22FF22]v1.4.19[-] - Oct. 19th
New notification styles, moved to the top of the screen to obscure less of the unit information.

[22FF22]v1.4.18[-] - Oct. 18th
Fix for some buttons starting off showing a buy quantity when they should be showing 0's.

[22FF22]v1.4.17[-] - Oct. 13th
Fix for Gold Bugs not spawning if a video ad fails to play. Custom trade quantity input will now clear on opening it.

[22FF22]v1.4.16[-] - Oct. 12th
UPGRADES! Rocket Fuel cost for Ascension reduced! This was done to smooth the progression between different parts of the game. Entomologist benefit now included in the buy / cost numbers on the UI. Can now use number suffixes (3k, 400Qa, etc.) and the '@' prefix (to buy UP TO a number) when setting custom trade quantities. Local storage added as another (web version only) backup for save games.

[22FF22]v1.4.15[-] - Oct. 5th
Tweaked how tutorial dialogs work so you can fast forward them. Swarmpedia entries added for user interface controls. Changed Gold Bug bonus rewards to be more rewarding / less confusing - these now grant +1 Gold Bugs instead of +2, means you can earn twice as much loot per day!

[22FF22]v1.4.14[-] - Oct. 2nd
Improved positioning for 3D content, fix for overlapping text on some screens.

[22FF22]v1.4.13[-] - Sep. 28th
Fix for device sleep losing offline time.

[22FF22]v1.4.12[-] - Sep. 25th
Fix for some buttons not disabling if resource requirements not met.

[22FF22]v1.4.11[-] - Sep. 24th
New fonts for legibility and in preparation for localization. New buy qty selectors now work per-button.

[22FF22]v1.4.10[-] - Aug. 9th
Rocket Fuel requirement to Ascend reduced. Updated fonts to support accented characters and localization (coming soon!). Offline earnings will now be applied when loading cloud or imported game saves. Game can now be muted before tutorial start. Fixed army size for some of the later Swarm Lords.

[22FF22]v1.4.9[-] - Jul. 31st
Shop items will now show Crystal costs more clearly, reworked button UI for landscape versions.

[22FF22]v1.4.8[-] - Jul. 10th
Fix for loading ancient game saves.

[22FF22]v1.4.7[-] - Jul. 10th
Fix for Energy recharged notification to factor in Chronomancy. Adds a 'report issue' button if game save fails to load.

[22FF22]v1.4.5[-] - Jul. 6th
Trade Qty preference (and Custom Qty) will now save per-screen instead of globally. Fix for double-entry of top 3 positions if you can already see the top rankings.

[22FF22]v1.4.4[-] - Jul. 4th
New leaderboards with more accurate ranking, top 3 players included as well as ones around you. Leaderboards are effectively reset from the switchover. Updated ads support to (hopefully!) fix issues with some ads not giving rewards correctly.

[22FF22]v1.4.3[-] - Jun. 25th
You can now spend Energy to speed up the War Cry Invasion timer. New Challenge Crusher pack to make defeating Invasions easier. New notifications for War Cry and Invasion Challenges coming off of cooldown. Fix for particle system scaling.

[22FF22]v1.4.2[-] - Jun. 13th
Swarm Lords will now grant permanent bonuses to Larvae/Meat/Territory production and Energy storage the first time they're defeated. Re-challenging Swarm Lords will now grant them larger armies. Swarm Lord skins will now count towards skin achieves. Invasions info added to Swarmpedia. Fix for Energy unit skins reverting to defaults.

[22FF22]v1.4.1[-] - Jun. 2nd
Higher guaranteed loot from Swarm Lords and notifications when they give Crystals. Fix for War Cry not working in some circumstances.

[22FF22]v1.4[-] - May. 30th
Swarm Lord Invasions! Ascend twice to unlock this new timed event feature. Added a new UI button to switch between unlocked skins, much improved golden skins for all gildable units. Fix for Warper Elixirs taking more than a minute when Alchemy has been upgraded.

[22FF22]v1.3.9[-] - May. 16th
Adds analytics / ads opt-in for GDPR compliance. Achievements completed state will now persist through Ascensions. Fix for Crystal rewards from Gold Bugs incorrectly being multiplied.

[22FF22]v1.3.8[-] - May. 15th
3x loot will now be rewarded as 3 separate drops. Energy recharge notifications will now factor in remaining Elixir durations. Fix for missing video ads on iOS.

[22FF22]v1.3.7[-] - May. 9th
Fix for missing Trade Qty selector.

[22FF22]v1.3.6[-] - May. 8th
Gold Bug changes: watching a video ad will now grant 2 Gold Bugs instead of 1 (to make it faster to collect the daily limit), spawn rates increased. Rocket Fuel requirements for Ascension reduced.

[22FF22]v1.3.4[-] - May. 4th
Fixes for app not starting up in rare circumstances, Swarmwarp not calculating some unit production correctly.

[22FF22]v1.3.3[-] - May. 1st
Adds another number formatting option (Two Letter), several small bug fixes to improve stability.

[22FF22]v1.3.2[-] - Apr. 27th
Offline earnings and Swarmwarps will now accurately calculate the changes for all your Meat production units. Minor performance improvements.

[22FF22]v1.3.1[-] - Apr. 24th
Gold Bugs / 2x offline earnings can now work even if the game can't find a video ad to play.

[22FF22]v1.3[-] - Apr. 24th
Adds the stats game menu option to see your totals for many different game aspects. 'Buy Qty' changed to 'Trade Qty' to make it more obvious what the button changes. Info text size reduced to prevent overlapping. Gold Bug spawn speed lowered.

[22FF22]v1.2.3[-] - Apr. 19th
Each Crystal Fused now grants double the benefit (+10 > +20) to Energy storage capacity. Import / Export of game saves updated to use the device clipboard. UI reworked to give more space for info text.

[22FF22]v1.2.2[-] - Apr. 16th
Fix for offline time sometimes getting lost when reopening the game.

[22FF22]v1.2.1[-] - Apr. 15th
Gold Bug changes: No more forced ads to gain loot! Every bug can now either grant normal loot, without watching an ad, OR allow you to watch an ad for triple the reward. The no-ads pack will automatically give the 3x loot, pack cost increased as it now grants massively more value! Gold Bug upgrades respec cost raised to 100 to stop respec cycling exploit.

[22FF22]v1.1.3[-] - Apr. 12th
Changed the maximum possible upgrades to buy at once to 1000 (from 100).

[22FF22]v1.1.2[-] - Apr. 11th
The No Ads Pack automatic 2x offline earnings bonus will now also work while playing the game, fix for Energy recharged notifications timing if this pack is owned.

[22FF22]v1.1.1[-] - Apr. 10th
Toggling the unit info mode between advanced / etc. will now stop producing notifications after a few uses. Fixes for buttons sometimes showing as actionable before they should be, Warper Elixir causing Swarmwarp to lag.

[22FF22]v1.1.0[-] - Apr. 8th
Ascensions reworked to make the unlocking easier to understand. Instead of using Abilities to lower the Energy cost now you collect Rocket Fuel from Ability uses (and Gold Bugs) in order to power your rocket ship. Gold Bug upgrades respec cost raised to 50 to prevent a respec cycle exploit.

[22FF22]v1.0.1[-] - Mar. 28th
Minor fixes for skinny aspect ratio devices, elixirs not getting removed on importing a game save, elixirs not showing up when buying a pack with them in.

[22FF22]v1[-] - Mar. 27th
Global launch! Free crystals for all the beta testers! Love the game? Please take a minute to rate it on the app store!",
                      "updatenotes");
        }
    }
}
