/*
 * Runs the invasion screen. It lists one pooled item for each unlocked invasion unit, and it
 * chooses the pooled action buttons from the selected unit and the invasion state. ItemSelected
 * caches the selected item and its data. SetScreenActionButtons removes and adds buttons to match
 * the state, and UpdateScreenUI refreshes labels and button progress on every update. Each button
 * press opens a confirm panel, and the panel's callback changes crystal, energy, counts or timers,
 * then usually calls SetScreenActionButtons again. The button fields are shared state: Remove*
 * methods pool and null them, and Add* methods create them only when null.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;


#pragma warning disable 0108

/// <summary>
/// The five button fields below are created lazily by the Add* methods and cleared by the Remove*
/// methods, so a null field means that button is not on screen and the next Add* call will create a
/// fresh one.
/// </summary>
public class InvasionScreenController : ScreenController {

    /// <summary>
    /// Prefab pooled once for each unlocked unit entry, parented under the global screen items
    /// grid.
    /// </summary>
    public InvasionScreenItemController ScreenItemControllerPrefab;

    /// <summary>
    /// Pooled into the global overlay only when a war cry is started, no matching purchase is owned
    /// and a rewarded video ad is available.
    /// </summary>
    public WarCryConfirmPanel WarCryConfirmPanelPrefab;

    /// <summary>
    /// Cached by ItemSelected. Most methods below use this without a null check; only
    /// UpdateScreenUI and TidyUpInvasionUI test it first.
    /// </summary>
    private InvasionUnitItem selectedUnitItem;
    /// <summary>
    /// Cast from selectedUnitItem.UnitData at selection time; used for names and asset names in
    /// panels and labels.
    /// </summary>
    private InvasionUnitData selectedUnitData;

    /// <summary>
    /// DesiredEnergySpend reads this button's BuyQtyController, so it must be non-null whenever
    /// that method runs.
    /// </summary>
    private WarCryButtonController warCryButtonController;

    /// <summary>
    /// Shown in the middle slot when no invasion is active; its subtitle shows the invasion timer.
    /// </summary>
    private ImageButtonController challengeButtonController;
    /// <summary>
    /// Shown in the middle slot once the active invasion's Count reaches zero.
    /// </summary>
    private ImageButtonController lootButtonController;
    /// <summary>
    /// Retreat button, shown on the right while an invasion has time left.
    /// </summary>
    private ImageButtonController cancelInvasionButtonController;
    /// <summary>
    /// Shown for the HFL entry at every level. It activates at level 0 and upgrades afterwards.
    /// </summary>
    private HFLButtonController hflButtonController;


    // our game state changed
    protected override void GameStateChanged(GameState gameState) {

        // do the base stuff
        base.GameStateChanged (gameState);

        // tidy up any UI artifacts
        TidyUpInvasionUI ();
    }

    // add all the screen items 
    protected override void AddScreenItems() {

        // add them
        foreach (var invasionUnitItem in GS.InvasionUnits) {
            // Locked units get no screen item; they are skipped on this pass.
            if (invasionUnitItem.Unlocked) {
                // Passes false so the grid is not repositioned once per item; AddScreenItem
                // repositions only when called with the default.
                AddScreenItem(invasionUnitItem, false);
            }
        }

        // and the rest
        base.AddScreenItems();
    }

    // add one screen item
    private void AddScreenItem(InvasionUnitItem ui, bool repositionGrid=true) {

        // is there already one?
        if (ScreenItemControllers.Find(i => i.UnitItem == ui) != null) {
            // Matching is by reference on UnitItem, so adding the same entry twice is a no-op.
            return;
        }

        // add and init how many?
        InvasionScreenItemController item = ScreenItemControllerPrefab.GetPooledInstance<InvasionScreenItemController>(Singleton<GlobalUIController>.Instance.ScreenItemsGrid.transform);

        // The game object name comes from the unit type. HFL gets "0", and every other type gets
        // its enum value padded to three digits, so 7 becomes "007" and the names compare in enum
        // order as strings.
        if (ui.UnitType == INVASION_UNIT_TYPE.HFL) {
            item.gameObject.name = "0";
        }
        else {
            // The "d3" format pads with leading zeros to at least three digits; a value over 999
            // keeps all its digits.
            item.gameObject.name = "" + ((int)ui.UnitType).ToString("d3");
        }

        // Added to the list before InitWithUnitItem, so the Find check above sees this item on any
        // later call.
        ScreenItemControllers.Add(item);

        // Hands this controller to the item so the item can refer back to the screen.
        item.InitWithUnitItem(ui, this);
      
        // True by default, so a single later addition repositions the grid at once.
        if (repositionGrid) {
            Singleton<GlobalUIController>.Instance.ScreenItemsGrid.Reposition();
        }
    }

    // updated for auto-selection of victory item, etc
    protected override void ItemSelected() {
        // When nothing is selected, the cached item and data keep their previous values.
        if (selectedScreenItemController != null) {
            // These casts assume every screen item on this screen wraps an InvasionUnitItem whose
            // UnitData is InvasionUnitData; anything else throws InvalidCastException.
            selectedUnitItem = (InvasionUnitItem) selectedScreenItemController.UnitItem;
            selectedUnitData = (InvasionUnitData)selectedUnitItem.UnitData;
        }

        // do the rest
        base.ItemSelected();
    }

    // add the buttons
    protected override void SetScreenActionButtons() {
        // do the reset for the back button
        base.SetScreenActionButtons();

        // While the screen is locked, only the buttons set by the base call remain.
        if (GS.InvasionScreenUnlocked) {
            // HFL confirm and booster for upgrade
            if (selectedUnitItem.UnitType == INVASION_UNIT_TYPE.HFL) {
                // The HFL entry never shows the challenge, retreat, war cry or loot buttons, so
                // all four are cleared first.
                RemoveChallengeButton();
                RemoveCancelChallengeButton();
                RemoveWarCryButton();
                RemoveLootButton();

                // With the HFL active, the HFL button sits between the thaw button on the right
                // and the fuse button on the left. At level 0, only the HFL button is shown, for
                // activation.
                if (GS.HFLLevel > 0) {
                    
                    // show the confirm and booster on left and right                     
                    AddActionButtonController(ref RightActionButtonController, SCREEN_BUTTON_POSITION.RIGHT, ConfirmThawCrystal, false, true);
                    // The right button is set up with energy as the gained resource and crystal as
                    // the cost; UpdateFuseAndThawUI fills in the amounts on each update.
                    RightActionButtonController.InitWithDetails(GS.Energy.UnitData.BuyVerb, null, GS.Energy.UnitData.AssetName, "Thaw crystals to instantly recharge the HFL.", GS.Energy.UnitData.AssetName, GS.Crystal.UnitData.AssetName);

                    // the hfl button offset to make room
                    AddHFLButtonController();

                    // The left button spends crystals to raise the HFL energy cap. Its amounts
                    // come from the crystal count and the button's buy quantity selection.
                    AddActionButtonController(ref LeftActionButtonController, SCREEN_BUTTON_POSITION.LEFT, ConfirmFuseCrystal, false, true);
                    LeftActionButtonController.InitWithDetails("Fuse", null, GS.Energy.UnitData.AssetName, "Fuse crystals to permanently raise the HFL Energy capacity.", null, GS.Crystal.UnitData.AssetName);
                }
                else {
                    AddHFLButtonController();
                }


            }
            else {
                // Leaving the HFL entry clears the HFL button and both currency buttons before the
                // invasion buttons are chosen.
                RemoveHFLButton();
                RemoveActionButtonController(ref LeftActionButtonController);
                RemoveActionButtonController(ref RightActionButtonController);

                // The branches give four states: no active invasion shows challenge; an active
                // invasion with Count zero shows loot; one with time left shows war cry and
                // retreat; otherwise only the challenge button is removed.
                if (GS.ActiveInvasionUnit == null) {

                    RemoveWarCryButton();
                    RemoveLootButton();
                    RemoveCancelChallengeButton();

                    AddChallengeButtonController();
                }
                else if (GS.ActiveInvasionUnit != null && GS.ActiveInvasionUnit.Count == 0) {

                    RemoveChallengeButton();
                    RemoveCancelChallengeButton();
                    RemoveWarCryButton();

                    AddLootButtonController();
                }
                else if ((float) GS.InvasionTimeRemaining > 0) {   // asked to guard against timing issues as the invasion ends

                    // The invasion is still running, so the challenge and loot buttons give way to
                    // war cry in the middle and retreat on the right.
                    RemoveChallengeButton();
                    RemoveLootButton();

                    AddWarCryButtonController();
                    AddCancelChallengeButtonController();
                }
                else {
                    // timer expired but count not zero, TidyupUI will handle this
                    RemoveChallengeButton();
                }

            }
        }
    }

    // tweaked
    public override void SetScreenTitleAndDescription() {
        // A locked screen shows a fixed title with an empty description instead of the base title
        // and description.
        if (!GS.InvasionScreenUnlocked) {
            Singleton<GlobalUIController>.Instance.SetScreenTitleAndDescription("Invasions", string.Empty);
        }
        else {
            base.SetScreenTitleAndDescription();
        }
    }

    // called on every update to get the screen updated
    public override bool UpdateScreenUI() {

        // standard stuff
        if (!base.UpdateScreenUI()) {
            // A false result from the base stops all invasion-specific refreshing for this update.
            return false;
        }

        // any ?
        if (selectedUnitItem == null) {
            // With no selection there is nothing to describe, so the caller also receives false.
            return false;
        }

        // the labels
        UpdateScreenInfoLabels();

        // updates the confirm button and booster label, so must be after we update info labels
        if (selectedUnitItem.UnitType == INVASION_UNIT_TYPE.HFL) {

            // The HFL button is refreshed at every level. The fuse and thaw buttons exist only
            // once the level is above zero, so they are refreshed only then.
            UpdateHFLButtonUI();

            if (GS.HFLLevel > 0) {
                UpdateFuseAndThawUI();
            }
        }
        else {
            // Both methods null-check their own button, so calling both is harmless whichever
            // invasion state is showing.
            UpdateWarCryButtonUI();
            UpdateChallengeButtonUI();
        }

        // done
        return true;
    }

    // our currency action buttons
    private void UpdateFuseAndThawUI() {

        // thaw crystal
        if (RightActionButtonController != null) {

            // CALC
            Quadruple.Quad[] ctci = CalcThawCrystalInfo();
            // ctci[0] is the number of crystals to thaw and ctci[1] is the energy that gives;
            // enough compares the cost with the crystals held.
            bool enough = ctci[0] <= GS.Crystal.Count;

            // The main amount is the energy gained and the secondary amount is the crystal cost.
            // The gain counts as affordable only when it is also positive, so a full HFL, which
            // yields zero gain, shows as unaffordable.
            RightActionButtonController.UpdateUI(new AffordableQty(ctci[1], (enough && ctci[1] > 0), AFFORDABLE_PREFIX_TYPE.PLUS), new AffordableQty(ctci[0], enough, AFFORDABLE_PREFIX_TYPE.PLUS));
        }

        // fuse crystal
        if (LeftActionButtonController != null) {

            // CALC
            Quadruple.Quad desiredQty = SBUtils.DesiredGivenMaxPossible(GS.Crystal.Count, LeftActionButtonController.BuyQtyController.BuyQtyInfo);
            // The cap raise scales linearly: fusing 3 crystals raises the cap by three times
            // ENERGY_CAP_RAISE_PER_FUSED_CRYSTAL.
            Quadruple.Quad cap = desiredQty * Constants.ENERGY_CAP_RAISE_PER_FUSED_CRYSTAL;
            // Both amounts share this flag, so the whole button reads affordable or not together.
            bool enough = desiredQty <= GS.Crystal.Count;

            // Cap raise is the main amount and crystal cost is the secondary one, mirroring the
            // thaw button's layout.
            LeftActionButtonController.UpdateUI(new AffordableQty(cap, enough, AFFORDABLE_PREFIX_TYPE.PLUS), new AffordableQty(desiredQty, enough, AFFORDABLE_PREFIX_TYPE.PLUS));
        }
    }

    // update screen info labels
    protected override void UpdateScreenInfoLabels() {

        // sb is reused for the unit count line and then for the info text, so it is cleared
        // between the two uses.
        if (GS.InvasionScreenUnlocked) {
            // just make sure first
            sb.Length = 0;

            // The HFL branch writes the unit count itself and leaves the info text in sb for the
            // shared SetScreenInfo call at the end.
            if (selectedUnitItem.UnitType == INVASION_UNIT_TYPE.HFL) {
                sb.Length = 0;
                if (GS.HFLLevel > 0) {
                    sb.Append("HFL: ");
                    sb.Append("[22FF22]ONLINE");

                    // The ONLINE status goes to the unit count line; sb is then emptied and
                    // refilled with the capacity, charge and shot details.
                    Singleton<GlobalUIController>.Instance.SetScreenUnitCount(sb.ToString());

                    sb.Length = 0;
                    // CachedUnitCap is the capacity shown here; FuseCrystal refreshes it through
                    // UpdateCachedCap after each fusion.
                    sb.Append("HFL capacity " + "[22FF22]" + NumberFormatting.MegaFormat(selectedUnitItem.CachedUnitCap, abbreviate:false) + "[-].\n");
                    sb.Append("[22FF22]" + NumberFormatting.MegaFormat(selectedUnitItem.Count, abbreviate:false) + "[-] energy stored.");
                    // The capacity breakdown appears only in advanced info mode and only once the
                    // cap exceeds DEFAULT_MAX_HFL_ENERGY. It lists the default and the
                    // fused-crystal share.
                    if (selectedUnitItem.CachedUnitCap > Constants.DEFAULT_MAX_HFL_ENERGY && (Singleton<GlobalUIController>.Instance.ScreenInfoMode == SCREEN_INFO_MODE.ADVANCED)) {
                        sb.Append("\n    [22FF22]" + NumberFormatting.MegaFormat(Constants.DEFAULT_MAX_HFL_ENERGY, abbreviate:false) + "[-] default");
                        // The fused share is the HFL_CRYSTALS_FUSED player stat times the
                        // per-crystal raise, the same stat that FuseCrystal increases.
                        sb.Append("\n    [22FF22]+" + NumberFormatting.MegaFormat(GS.PlayerStats[(int) PLAYER_STAT_TYPE.HFL_CRYSTALS_FUSED] * Constants.ENERGY_CAP_RAISE_PER_FUSED_CRYSTAL, abbreviate:false) + "[-] from fusing crystals");
                    }
                    sb.Append("\n");
                    // The recharge rate is the item's TotalProductionPerSecond, formatted with a
                    // per-second suffix.
                    sb.Append("Recharging at " + "[22FF22]" + NumberFormatting.MegaFormat(selectedUnitItem.TotalProductionPerSecond, shouldFormatAmountUnder1000: false) + "/s[-].");

                    sb.Append("\n");
                    // Shots available is Count divided by the per-shot cost, floored: 250 energy
                    // at 100 per shot reads 2 times.
                    sb.Append("Can shoot " + "[22FF22]" + NumberFormatting.MegaFormat(Quadruple.Quad.Floor(selectedUnitItem.Count / GS.CostToShootHFL), forceUpdate: true, abbreviate:false) + "[-] times at " + "[22FF22]" + NumberFormatting.MegaFormat(GS.CostToShootHFL) + "[-] energy per shot.");

                    if (Singleton<GlobalUIController>.Instance.ScreenInfoMode == SCREEN_INFO_MODE.ADVANCED) {
                        // Per-crystal rates for fusing and thawing are shown only in advanced
                        // mode.
                        sb.Append("\nFusing " + "[22FF22]" + 1 + "[-] " + GS.Crystal.UnitData.Name + " will raise the energy cap by " + "[22FF22]" + Constants.ENERGY_CAP_RAISE_PER_FUSED_CRYSTAL + "[-].\n");
                        sb.Append("Thawing " + "[22FF22]" + 1 + "[-] " + GS.Crystal.UnitData.Name + " will recharge " + "[22FF22]" + Constants.ENERGY_FROM_THAWING + "[-] " + GS.Energy.UnitData.Name + ".");
                    }
                } else {
                    // At HFL level 0, the count line reads OFFLINE and the info text only prompts
                    // activation.
                    sb.Append("HFL: ");
                    sb.Append("[FF5050]OFFLINE");

                    Singleton<GlobalUIController>.Instance.SetScreenUnitCount(sb.ToString());

                    sb.Length = 0;

                    // This short prompt is the whole info text for an inactive HFL.
                    sb.Append("Activate HFL to auto-shoot down Invaders!");

                }
            }
            else {
                // the count on the selected item
                if (GS.ActiveInvasionUnit == selectedUnitItem) {
                    // When the selected unit is the one being fought, the count line shows
                    // remaining invaders over the full army size. It switches to a zero-only form
                    // once Count drops to zero.
                    if (GS.ActiveInvasionUnit.Count > 0) {
                        Singleton<GlobalUIController>.Instance.SetScreenUnitCount(string.Format("{0}{1}[-]/{2}{3}[-] invaders remaining", "[22FF22]", GS.ActiveInvasionUnit.Count, "[22FF22]", selectedUnitItem.ArmySize()));
                    }
                    else {
                        Singleton<GlobalUIController>.Instance.SetScreenUnitCount(string.Format("{0}{1}[-] invaders remaining", "[22FF22]", 0));
                    }
                }
                else {
                    // A unit that is not being fought shows its full army size, abbreviated.
                    Singleton<GlobalUIController>.Instance.SetScreenUnitCount(string.Format("{0} controls {1}{2}[-] invaders", selectedUnitData.Name, "[22FF22]", NumberFormatting.MegaFormat(selectedUnitItem.ArmySize(), abbreviate:true)));
                }

                // the info text
                sb.Append("You've defeated " + selectedUnitData.Name + " " + "[22FF22]" + selectedUnitItem.DefeatedOrUpgradedCount + "[-] time(s).");

                // super bonus
                sb.Append("\nSwarm Lord bonus: " + "[22FF22]");
                // Resource types not listed in the switch append nothing, which leaves only the
                // label followed by ": ".
                switch (selectedUnitData.ResourceType) {
                    case RESOURCE_TYPE.LARVAE:
                        sb.Append("2x[-] Larvae production");
                        break;
                    case RESOURCE_TYPE.MEAT:
                        sb.Append("2x[-] Meat production");
                        break;
                    case RESOURCE_TYPE.TERRITORY:
                        sb.Append("2x[-] Territory production");
                        break;
                    case RESOURCE_TYPE.ENERGY:
                        sb.Append(string.Format("+{0}[-] Energy capacity", Constants.ENERGY_STORAGE_PER_ENERGY_SWARM_LORD_DEFEATED));
                        break;
                }
                sb.Append(": ");

                // The bonus counts as earned after at least one defeat or upgrade.
                if (selectedUnitItem.DefeatedOrUpgradedCount > 0) {
                    sb.Append("[22FF22]Earned");
                }
                else {
                    sb.Append("[FF5050]Unearned");
                }
                sb.Append("[-].");
            }


            // Both branches end here, so the HFL text and the invasion text are pushed through the
            // same call.
            Singleton<GlobalUIController>.Instance.SetScreenInfo(sb.ToString());
        }
    }


    // tweaked
    private void UpdateChallengeButtonUI() {
        // challenge UI
        if (challengeButtonController != null) {
            // the time
            challengeButtonController.UpdateSubTitleLabel((float)GS.InvasionTimeRemaining <= 0 ? string.Empty : SBUtils.FormatSecondsAsTimeString((float)GS.InvasionTimeRemaining));

            // color it
            SBUtils.SetDefaultButtonColors(challengeButtonController.Button, (float) GS.InvasionTimeRemaining <= 0 ? Constants.TRANSPARENT_BLUE_COLOR : Constants.TRANSPARENT_GREY_COLOR);
        }
    }


    // update war cry UI
    private void UpdateWarCryButtonUI() {
        // WarCry UI 
        if (warCryButtonController != null) {
            // calc the progress nomatter what we do
            ObscuredFloat timeRemaining = GS.WarCryTimeRemaining;
            // Progress rises from 0 toward 1 as the timer runs down. If WAR_CRY_DEFAULT_TIME were
            // 60 and 45 seconds remained, progress would be 0.25; a remaining time above the
            // default gives a negative value.
            float progress = (Constants.WAR_CRY_DEFAULT_TIME - timeRemaining) / Constants.WAR_CRY_DEFAULT_TIME;

            // title
            string topLabel = timeRemaining > 0 ? SBUtils.FormatSecondsAsTimeString(timeRemaining) : string.Empty;

            // amount so we can show the cost
            int amount = DesiredEnergySpend();

            // The cost label shows the energy the next press would spend, with a leading minus.
            sb.Length = 0;
            sb.Append("[FF5050]");
            sb.Append("-");
            sb.Append(NumberFormatting.MegaFormat(amount, abbreviate:false));
            string cost = sb.ToString();

            // The second label shows how much the spend would take off the war cry timer; 10
            // energy shows as 5 seconds.
            sb.Length = 0;
            sb.Append("[22FF22]");
            sb.Append("-");
            sb.Append(SBUtils.FormatSecondsAsTimeString(TimeGainedForEnergy(amount)));

            // Both labels are computed even when the timer is zero; DesiredEnergySpend then
            // returns 0.
            string bottomLabel = sb.ToString();

            // update
            warCryButtonController.UpdateUI(progress, topLabel, cost, bottomLabel);
        }
    }

    // update UI
    private void UpdateHFLButtonUI() {
        // we just want to use the hflbuttonprefab here
        if (hflButtonController != null) {

            // Crystal progress toward the next activation or upgrade cost. It exceeds 1 when more
            // crystals are held than needed.
            double progress = (double) (GS.Crystal.Count / GS.CostToUpgradeHFL);

            sb.Length = 0;
            sb.Append(NumberFormatting.MegaFormat(GS.Crystal.Count, forceUpdate: true, abbreviate:false));
            sb.Append("/");
            sb.Append(NumberFormatting.MegaFormat(GS.CostToUpgradeHFL, forceUpdate: true));
            string topLabel = sb.ToString();

            // At level 0 the lower bar stays at zero with an empty label, because there is no
            // energy store to show yet.
            double bottomProgress = 0;
            sb.Length = 0;
            if (GS.HFLLevel > 0) {
                // The lower bar is energy fill: 400 stored of a 1000 cap gives 0.4.
                bottomProgress = (double) (selectedUnitItem.Count / selectedUnitItem.CachedUnitCap);
                sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.Count, forceUpdate: false, abbreviate:false));
                sb.Append("/");
                sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.CachedUnitCap, forceUpdate: false, abbreviate:false));
            }
            string bottomLabel = sb.ToString();

            // Crystal progress is the top bar and energy fill is the bottom bar.
            hflButtonController.UpdateUI(progress, topLabel, bottomProgress, bottomLabel);
        }
    }

    /// <summary>
    /// All five invasion buttons go back to the pool and their fields are nulled before the base
    /// returns its own buttons.
    /// </summary>
    protected override void ReturnScreenUIButtonsToPool() {
        // clear our buttons
        RemoveHFLButton();
        RemoveWarCryButton();
        RemoveChallengeButton();
        RemoveCancelChallengeButton();
        RemoveLootButton();

        // and those
        base.ReturnScreenUIButtonsToPool();
    }

    // confirm we want to invade
    private void ChallengeButtonPressed() {
        // Presses are only logged here; nothing changes until the confirm panel's callback runs.
        Debug.Log("challenge button pressed");

        // must not be active unit
        if (GS.ActiveInvasionUnitType != INVASION_UNIT_TYPE.NONE) {
            // A challenge can start only when no unit is active and InvasionTimeRemaining has
            // reached zero.
            Debug.Log("unit already active");
            return;
        }

        // timer up
        if ((float)GS.InvasionTimeRemaining > 0) {
            // A positive timer blocks a new challenge, and the press is only logged.
            Debug.Log("invasion not available yet");
            return;
        }

        // confirm activation of "boss" unit
        ConfirmActionPanel cap = Singleton<GlobalUIController>.Instance.ConfirmActionPanelPrefab.GetPooledInstance<ConfirmActionPanel>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
        // ChallengeConfirmed runs only when the player accepts the panel.
        cap.InitWithInfo("[22FF22]CHALLENGE " + selectedUnitData.Name, "Once started challenges run until either you defeat the Swarm Lord or time runs out, are you sure?", "[22FF22]YES!", "challenge", ChallengeConfirmed);
    }

    // called when we actually activate the invasion
    private void ChallengeConfirmed() {
        // start our army
        GS.UpdateActiveInvasionUnitAndType(selectedUnitItem.UnitType);

        // In debug mode, a positive debug army size replaces the unit's real army size.
        if (Singleton<DataController>.Instance.DebugMode && Singleton<DataController>.Instance.DebugInvasionArmySize > 0) {
            selectedUnitItem.Count = Singleton<DataController>.Instance.DebugInvasionArmySize;
        }
        else {
            // Count becomes the number of invaders left to defeat; SetScreenActionButtons and the
            // labels treat zero as defeated.
            selectedUnitItem.Count = selectedUnitItem.ArmySize();
        }

        // set up the timer for the enemy invasion
        GS.InvasionTimeRemaining = Constants.DEFAULT_INVASION_TIME;
        // The war cry timer is cleared so a new challenge starts with the war cry available.
        GS.WarCryTimeRemaining = 0;

        // start 'em coming in
        Singleton<GameController>.Instance.TimeToNextInvaderSpawn = Random.Range(2, 5);

        // reset the buttons
        SetScreenActionButtons();
    }

    // pressed the "RETREAT" button
    private void CancelInvasionButtonPressed() {
        // Retreat is only meaningful during an active invasion; the guard below logs and returns
        // otherwise.
        Debug.Log("cancel invasion button pressed");

        // must be an active unit
        if (GS.ActiveInvasionUnitType == INVASION_UNIT_TYPE.NONE) {
            // Nothing is active, so there is nothing to cancel.
            Debug.Log("no invasion active");
            return;
        }

        // confirm dialog
        ConfirmActionPanel cap = Singleton<GlobalUIController>.Instance.ConfirmActionPanelPrefab.GetPooledInstance<ConfirmActionPanel>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
        // CancelChallengeConfirmed runs only when the player accepts.
        cap.InitWithInfo("[22FF22]RUN AND HIDE!", "Retreating will stop enemy Invaders spawning so you can start another challenge, are you sure?", "[22FF22]YES!", "cancel challenge", CancelChallengeConfirmed);
    }

    // called when we actually cancel the invasion
    private void CancelChallengeConfirmed() {
        // strip them all down and make 'em go away
        InvasionBugController[] ibcs = FindObjectsOfType<InvasionBugController>();
        // Every invader in the scene animates out, not just those of the selected unit.
        foreach (InvasionBugController ibc in ibcs) {
            ibc.AnimateOut();
        }

        // deactivate 
        GS.ActiveInvasionUnit.Count = 0;
        // Count is zeroed through ActiveInvasionUnit before the active type is set to NONE; the
        // call order is required because that reference is used first.
        GS.UpdateActiveInvasionUnitAndType(INVASION_UNIT_TYPE.NONE);

        // stop timer
        GS.InvasionTimeRemaining = 0;
        // Both timers are zeroed, so the challenge button shows at once with an empty subtitle.
        GS.WarCryTimeRemaining = 0;

        // reset the buttons
        SetScreenActionButtons();
    }

    // pressed the WarCry button
    private void WarCryButtonPressed() {
        // One button serves two roles, chosen by whether the war cry timer is still running.
        Debug.Log("war cry button pressed");

        // if there's been one, consume energy confirm
        if ((float) GS.WarCryTimeRemaining > 0) {
            // While the timer runs, a press offers to spend energy to shorten it instead of
            // starting a new war cry.
            ConfirmEnergySpend();
        }
        else {
            // show video if we have ads or no-ads pack
            if (GS.PurchaseItemOwned("com.britelix.swarmsimulator.packnoads")) {
                // Owning this purchase item spawns the war cry bugs directly, with no ad panel.
                Singleton<GlobalUIController>.Instance.StartCoroutine(Singleton<GlobalUIController>.Instance._SpawnWarCryBugs());
            }
            else {
                if (Singleton<AdsController>.Instance.RewardedVideoAdAvailable) {
                    // Without the purchase, the war cry panel is shown when a rewarded video ad is
                    // available; otherwise the bugs spawn directly, as above.
                    WarCryConfirmPanelPrefab.GetPooledInstance<WarCryConfirmPanel>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
                } else {
                    Singleton<GlobalUIController>.Instance.StartCoroutine(Singleton<GlobalUIController>.Instance._SpawnWarCryBugs());                    
                }                
            }
        }
    }

    // how much to spend?
    private int DesiredEnergySpend() {
        // Each energy buys half a second, so at most twice the remaining seconds is ever needed:
        // 30 seconds left caps the spend at 60 energy.
        float maxNeedToSpendTime = 2f * ((float) GS.WarCryTimeRemaining);  // because each energy gains half a second
        // The button's buy quantity selection is applied to the energy held and then capped by the
        // energy held again.
        Quadruple.Quad desiredEnergySpend = Quadruple.Quad.Min(GS.Energy.Count, SBUtils.DesiredGivenMaxPossible(GS.Energy.Count, warCryButtonController.BuyQtyController.BuyQtyInfo));
        // The smaller of the player's choice and what the timer can still absorb is used.
        Quadruple.Quad actualEnergySpend = Quadruple.Quad.Min(desiredEnergySpend, maxNeedToSpendTime);
        // The cast to int truncates, so 12.6 becomes 12. With the timer at zero, the result is 0.
        return (int) actualEnergySpend;        
    }

    // how much time will this amt of energy give?
    private float TimeGainedForEnergy(int energy) {
        // Half a second per energy: 10 energy gives 5 seconds.
        return energy / 2f;
    }

    // confirm this energy spend
    private void ConfirmEnergySpend() {
        // The same calculation runs again in SpendEnergy, so what is actually spent reflects
        // energy and timer at confirmation time, not at this moment.
        int energySpend = DesiredEnergySpend();
        float time = TimeGainedForEnergy(energySpend);

        // The singular name is used only for exactly one energy.
        string msgTextWarCry = "Consuming [22FF22]" + NumberFormatting.MegaFormat(energySpend, abbreviate : false) + "[-] " + (energySpend == 1 ? GS.Energy.UnitData.Name : GS.Energy.UnitData.Plural) + " will reduce the War Cry timer by [22FF22]" + SBUtils.FormatSecondsAsTimeString(time) + " [-].";

        // confirm dialog
        ConfirmActionPanel cap = Singleton<GlobalUIController>.Instance.ConfirmActionPanelPrefab.GetPooledInstance<ConfirmActionPanel>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
        // SpendEnergy is the callback and runs only if the player confirms.
        cap.InitWithInfo("[22FF22]SPEED UP!", msgTextWarCry, "[22FF22]CONSUME", "war cry", SpendEnergy);
    }

    // confirmed an energy spend
    private void SpendEnergy() {
        // Recomputed on confirmation; if the timer has run down meanwhile, less energy is spent.
        int energySpend = DesiredEnergySpend();
        float time = TimeGainedForEnergy(energySpend);
        // The amount never exceeds the energy held, because DesiredEnergySpend caps it by
        // Energy.Count.
        GS.Energy.Count -= energySpend;
        // 10 energy takes 5 seconds off the timer.
        GS.WarCryTimeRemaining -= time;
    }

    // pressed the Loot button
    private void LootButtonPressed() {
        // Expected only after the active invasion's Count reaches zero, which is when
        // SetScreenActionButtons shows this button.
        Debug.Log("loot button pressed");

        // should only get pressed when count hits zero so we can skip some checks here
        if (GS.ActiveInvasionUnitType == INVASION_UNIT_TYPE.NONE) {
            // Without an active invasion there is nothing to loot, so the press is ignored.
            Debug.Log("hrm, this shouldn't have happened ... ");
            return;
        }

        // get some values, but we clear it after so this may be null and we just use it for flavor
        UnitItem unitItem = GS.AllUnitItems.Find(i => i.InvasionUnitType() == GS.ActiveInvasionUnitType);

        // update us, I think we want to do this first so the resource yield check doesn't see that we've completed the invasion yet
        GS.UpdateActiveInvasionUnitAndType(INVASION_UNIT_TYPE.NONE);

        // Each floating label starts 0.5 seconds after the previous one, so the rewards appear one
        // by one.
        float delay = 0.5f;

        // The integer overload of Random.Range excludes its maximum, so 4 or 5 rewards are rolled.
        int len = Random.Range(4, 6);
        for (int i=0; i < len; i++) {

            // pick from the random numbuckets
            float rand = Random.value;
            int amt;
            string msg;

            // first one is the "Beetle Shard"!
            if (i == 0) {
                // The first reward is always shards: 3 when rand is under 0.05 (5%), 2 under 0.2
                // (15%), otherwise 1 (80%).
                if (rand < 0.05f) {
                    amt = 3;
                }
                else if (rand < 0.2f) {
                    amt = 2;
                }
                else {
                    amt = 1;                
                }

                // msg is also the label icon name; the value "shard" is what the doubling check
                // below matches.
                msg = "shard";

                // grant the shards
                Singleton<GameController>.Instance.GrantShards(amt, unitItem);
            }
            else {
                // Later rewards split by rand: under 0.1 gives shards or rocket fuel, 0.1 to 0.25
                // gives an elixir, and the rest gives crystals.
                if (rand < 0.1f) {
                    // Rocket fuel needs rand under 0.05, an unlocked mutation screen and fuel
                    // below the ascension cost, and grants 3 or 4. Otherwise this band grants 2 to
                    // 4 shards.
                    if (rand < 0.05f && GS.MutationScreenUnlocked && GS.RocketFuel < GS.AscensionCost) {
                        amt = Random.Range(3, 5);
                        GS.AdjustRocketFuel(amt, true);
                        msg = "rocket fuel";
                    } else {
                        amt = Random.Range(2, 5);
                        // Unlike the first reward, these shards are granted without the unit item.
                        Singleton<GameController>.Instance.GrantShards(amt);
                        msg = "shard";
                    }
                }
                else if (rand < 0.25f) {
                    // which elixir
                    int index = (int)(Random.Range(0.0f, 0.99999f) * GS.ElixirItems.Count);

                    // grant
                    ElixirItem ei = GS.ElixirItems[index];
                    // 2 or 3 of the chosen elixir. The index above scales a value just under 1 by
                    // the list size, so it stays within the list.
                    amt = Random.Range(2, 4);
                    ei.AdjustCountAndAcquireStat(amt, true);
                    // The first-elixir tutorial dialog is requested on every elixir reward.
                    Singleton<TutorialController>.Instance.SpawnDialog(DIALOG_SEQUENCE.FIRST_ELIXIR);

                    // The elixir type picks the label icon name.
                    switch (ei.ElixirType) {
                        case ELIXIR_TYPE.WOOHOO:
                            msg = "elixir woohoo";
                            break;
                        case ELIXIR_TYPE.FEAST:
                            msg = "elixir feast";
                            break;
                        case ELIXIR_TYPE.RAGE:
                            msg = "elixir rage";
                            break;
                        case ELIXIR_TYPE.CONDUIT:
                            msg = "elixir conduit";
                            break;
                        case ELIXIR_TYPE.WARPER:
                            msg = "elixir warper";
                            break;
                        default:
                            throw new System.ArgumentOutOfRangeException();
                    }

                }
                else {
                    // The crystal amount uses a second roll: under 0.1 gives 9 to 11, under 0.3
                    // gives 6 or 7, otherwise 3 or 4.
                    float newRand = Random.value;
                    amt = Random.Range(3, 5);

                    if (newRand < 0.1f) {
                        amt = Random.Range(9, 12);
                    }
                    else if (newRand < 0.3f) {
                        amt = Random.Range(6, 8);
                    }                

                    // Crystals are added through the player-stat method with true, as the elixir
                    // grant passes true.
                    Singleton<DataController>.Instance.GS.Crystal.AdjustCountAndPlayerStat(amt, true);

                    msg = "crystal";
                }
            }

            // Doubling here changes only the label amount, since the grants above have already
            // been made.
            if (GS.PurchaseItemOwned("com.britelix.swarmsimulator.packsharddoubler") && msg == "shard") {
                amt *= 2;
            }

            // spawn the text and icon
            Singleton<GlobalUIController>.Instance.SpawnFloatingLabel("+" + amt, msg, UIButton.current.transform, Constants.GOLD_COLOR, 0, 80, false, delay);
            // The stagger builds up: labels appear at 0.5, 1.0, 1.5 seconds and so on.
            delay += 0.5f;
        }

        // tidyup
        SetScreenActionButtons();
        // Buttons are reset after the active unit was cleared, so the loot button gives way to the
        // challenge button.
        GS.UpdateSkinsUnlocked();
    }

    // add the controller for the "cancel challenge" button
    protected void AddCancelChallengeButtonController() {
        // we don't have one so add it
        if (cancelInvasionButtonController == null) {
            // The instance is created and shown only once while the field is null. The shared
            // delay grows by 0.1 so buttons added in the same pass slide in one after another.
            var prefab = Singleton<GlobalUIController>.Instance.ImageButtonControllerPrefab;
            cancelInvasionButtonController = prefab.GetPooledInstance<ImageButtonController>(Singleton<GlobalUIController>.Instance.SelectedItemUI);
            cancelInvasionButtonController.Init("RETREAT", "cancel challenge", Singleton<GlobalUIController>.Instance.UI2Atlas, false, false, false);
            cancelInvasionButtonController.Show(SCREEN_BUTTON_POSITION.RIGHT, delay);
            delay += 0.1f;
        }

        // always set it
        EventDelegate.Set(cancelInvasionButtonController.Button.onClick, CancelInvasionButtonPressed);
    }


    // add the controller for the "challenge" button
    protected void AddChallengeButtonController() {
        // we don't have one so add it
        if (challengeButtonController == null) {
            // Same lazy pattern as the retreat button, but shown in the middle slot with different
            // Init flags.
            var prefab = Singleton<GlobalUIController>.Instance.ImageButtonControllerPrefab;
            challengeButtonController = prefab.GetPooledInstance<ImageButtonController>(Singleton<GlobalUIController>.Instance.SelectedItemUI);
            challengeButtonController.Init("CHALLENGE!", "challenge large", Singleton<GlobalUIController>.Instance.UI2Atlas, true, false, true);
            challengeButtonController.Show(SCREEN_BUTTON_POSITION.MID, delay);
            delay += 0.1f;
        }

        // always set it
        EventDelegate.Set(challengeButtonController.Button.onClick, ChallengeButtonPressed);
    }

    // add up the WarCry button
    protected void AddWarCryButtonController() {
        // we don't have one so add it
        if (warCryButtonController == null) {
            // The war cry button needs no Init call here; its labels are filled by
            // UpdateWarCryButtonUI.
            var prefab = Singleton<GlobalUIController>.Instance.WarCryButtonControllerPrefab;
            warCryButtonController = prefab.GetPooledInstance<WarCryButtonController>(Singleton<GlobalUIController>.Instance.SelectedItemUI);
            warCryButtonController.Show(SCREEN_BUTTON_POSITION.MID, delay);
            delay += 0.1f;
        }

        // always set it
        EventDelegate.Set(warCryButtonController.Button.onClick, WarCryButtonPressed);
    }

    // add up the Loot button
    protected void AddLootButtonController() {
        // we don't have one so add it
        if (lootButtonController == null) {
            // The loot button uses the shared image button prefab with the treasure chest sprite.
            var prefab = Singleton<GlobalUIController>.Instance.ImageButtonControllerPrefab;
            lootButtonController = prefab.GetPooledInstance<ImageButtonController>(Singleton<GlobalUIController>.Instance.SelectedItemUI);
            lootButtonController.Init("LOOT!", "treasure chest large", Singleton<GlobalUIController>.Instance.UI2Atlas, false, true, false);
            lootButtonController.Show(SCREEN_BUTTON_POSITION.MID, delay);
            delay += 0.1f;
        }

        // always set it
        EventDelegate.Set(lootButtonController.Button.onClick, LootButtonPressed);
    }


    // add up the HFL button
    protected void AddHFLButtonController() {
        // we don't have one so add it
        if (hflButtonController == null) {
            // The level and message are set only when the button is created, so UpgradeHFL removes
            // it to force a rebuild with the new level.
            var prefab = Singleton<GlobalUIController>.Instance.HFLButtonControllerPrefab;
            hflButtonController = prefab.GetPooledInstance<HFLButtonController>(Singleton<GlobalUIController>.Instance.SelectedItemUI);
            string msg = GS.HFLLevel == 0 ? "Activate the HFL to automatically shoot down Invaders!" : "Upgrade the HFL to reduce the Energy cost per shot!";
            hflButtonController.InitWithDetails(GS.HFLLevel, selectedUnitData.Name, msg);
            // The buy quantity selector on this button is limited to percentage choices.
            hflButtonController.BuyQtyController.SetQtysAllowedMode(QTYS_ALLOWED_MODE.PERCENTAGES_ONLY);
            hflButtonController.Show(SCREEN_BUTTON_POSITION.MID, delay);

            delay += 0.1f;
        }

        // always set it
        EventDelegate.Set(hflButtonController.Button.onClick, ConfirmHFLUpgrade);
    }


    // remove the buttons
    private void RemoveWarCryButton() {
        // The instance returns to the pool only when it is still active and enabled. The field is
        // nulled either way, so the next Add call builds a fresh one.
        if (warCryButtonController != null && warCryButtonController.isActiveAndEnabled) {
            warCryButtonController.ReturnToPool();
        }
        warCryButtonController = null;
    }

    /// <summary>
    /// Same pattern as RemoveWarCryButton, for the challenge button.
    /// </summary>
    private void RemoveChallengeButton() {
        if (challengeButtonController != null && challengeButtonController.isActiveAndEnabled) {
            challengeButtonController.ReturnToPool();
        }
        challengeButtonController = null;
    }

    /// <summary>
    /// Same pattern, for the retreat button.
    /// </summary>
    private void RemoveCancelChallengeButton() {
        if (cancelInvasionButtonController != null && cancelInvasionButtonController.isActiveAndEnabled) {
            cancelInvasionButtonController.ReturnToPool();
        }
        cancelInvasionButtonController = null;
    }

    /// <summary>
    /// Same pattern, for the loot button.
    /// </summary>
    private void RemoveLootButton() {
        if (lootButtonController != null && lootButtonController.isActiveAndEnabled) {
            lootButtonController.ReturnToPool();
        }
        lootButtonController = null;
    }

    /// <summary>
    /// Same pattern, for the HFL button; UpgradeHFL relies on this to force a rebuild.
    /// </summary>
    private void RemoveHFLButton() {
        if (hflButtonController != null && hflButtonController.isActiveAndEnabled) {
            hflButtonController.ReturnToPool();
        }
        hflButtonController = null;
    }

    // called from attack dialog controller   
    public void InvasionChallengeDefeated() {
        // out they go
        TidyUpInvasionUI();
    }

    // called from game controller
    public void InvasionTimerUp() {
        // out they go
        TidyUpInvasionUI();
    }

    // tidy up our UI and reset the invasion screen if necessary
    public void TidyUpInvasionUI() {
        // send 'em all away
        InvasionBugController[] ibcs = FindObjectsOfType<InvasionBugController>();
        // Every invader in the scene animates out, whether or not the screen is showing.
        foreach (InvasionBugController ibc in ibcs) {
            ibc.AnimateOut();
        }

        // if we're showing, reset count on the challenge item, and cancel the unit item remaining
        if (ScreenShowing) {
            // Screen items and buttons are refreshed only while the screen is visible.
            ResetScreenItems();

            // The HFL entry's buttons do not depend on invasion state, so only invasion units get
            // their buttons and labels rebuilt.
            if (selectedUnitItem != null && selectedUnitItem.UnitType != INVASION_UNIT_TYPE.HFL) {
                SetScreenActionButtons();

                UpdateScreenUI();
            }
        }
    }

    // actual implementations of the fuse and thaw
    // CONFIRM FUSION

    private void ConfirmFuseCrystal() {
        // must have some
        if (GS.Crystal.Count == 0) {
            // With no crystals, only an error sound plays and no panel opens.
            AudioController.PlayErrorSFX();
            return;
        }

        // our string is simpler than others
        Quadruple.Quad desiredQty = SBUtils.DesiredGivenMaxPossible(GS.Crystal.Count, LeftActionButtonController.BuyQtyController.BuyQtyInfo);
        // The panel text uses the same quantity and cap math as the fuse button.
        Quadruple.Quad cap = desiredQty * Constants.ENERGY_CAP_RAISE_PER_FUSED_CRYSTAL;

        // the text
        string text = "Fusing [22FF22]" + desiredQty + "[-] " + (desiredQty == 1 ? GS.Crystal.UnitData.Name : GS.Crystal.UnitData.Plural) + " will permanently raise the amount of energy the HFL can store by [22FF22]" + NumberFormatting.MegaFormat(cap, forceUpdate : true, abbreviate:false) + " [-].";  

        // show the dialog
        ConfirmActionPanel cap2 = Singleton<GlobalUIController>.Instance.ConfirmActionPanelPrefab.GetPooledInstance<ConfirmActionPanel>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
        // FuseCrystal recalculates everything on confirmation rather than using these values.
        cap2.InitWithInfo("[22FF22]FUSE CRYSTAL", text, "[22FF22]FUSE", selectedUnitData.AssetName, FuseCrystal);
    }

    // implementation
    private void FuseCrystal() {
        // how much to consume?
        Quadruple.Quad desiredQty = SBUtils.DesiredGivenMaxPossible(GS.Crystal.Count, LeftActionButtonController.BuyQtyController.BuyQtyInfo);
        // Recomputed, because the crystal count or buy selection may have changed while the panel
        // was open.
        Quadruple.Quad cap = desiredQty * Constants.ENERGY_CAP_RAISE_PER_FUSED_CRYSTAL;

        // do we have enough?
        if (desiredQty > GS.Crystal.Count) {
            // Quits when the selection now exceeds the crystals held.
            return;
        }

        // consume crystal
        GS.Crystal.AdjustCountAndPlayerStat(-desiredQty, false);

        // stat
        GS.AdjustPlayerStat(PLAYER_STAT_TYPE.HFL_CRYSTALS_FUSED, desiredQty);

        // cache the cap
        selectedUnitItem.UpdateCachedCap();

        // The global UI refresh follows the cap update, so the new capacity shows at once.
        Singleton<GlobalUIController>.Instance.UpdateUI();

        // notification
        Singleton<NotificationsController>.Instance.SpawnGenericNotification("Crystal Fused", "HFL Energy capacity raised by [22FF22]" + NumberFormatting.MegaFormat(cap, forceUpdate : true, abbreviate:false) + "[-] from fusing " + (desiredQty > 1 ? GS.Crystal.UnitData.Plural : GS.Crystal.UnitData.Name) + ".", "energy");
    }

    // CONFIRM THAWING
    private void ConfirmThawCrystal() {

        // CALC
        Quadruple.Quad[] ctci = CalcThawCrystalInfo();
        // CalcThawCrystalInfo caps thaws at the smaller of the crystals held and the free capacity
        // divided by ENERGY_FROM_THAWING, truncated. With cap 1000, 400 stored and 100 per thaw,
        // that is 6 charges even with 10 crystals. The buy selection then picks within that.
        Quadruple.Quad desiredQty = ctci[0];
        // The gain is desiredQty times ENERGY_FROM_THAWING, so 6 thaws at 100 each gives 600.
        Quadruple.Quad gained = ctci[1];

        // must have some
        if (desiredQty == 0) {
            // Zero when there are no crystals, the HFL is nearly full or the selection rounds to
            // nothing; an error sound plays instead of a panel.
            AudioController.PlayErrorSFX();
            return;
        }

        // the text
        string text = "Thawing [22FF22]" + desiredQty + "[-] " + (desiredQty == 1 ? GS.Crystal.UnitData.Name : GS.Crystal.UnitData.Plural) + " will grant [22FF22]" + NumberFormatting.MegaFormat(gained, forceUpdate : true, abbreviate:false) + " [-] " + GS.Energy.UnitData.Name + " to recharge the HFL.";

        // show the dialog
        ConfirmActionPanel cap = Singleton<GlobalUIController>.Instance.ConfirmActionPanelPrefab.GetPooledInstance<ConfirmActionPanel>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
        // ThawCrystal recalculates on confirmation.
        cap.InitWithInfo("[22FF22]THAW CRYSTAL", text, "[22FF22]THAW", selectedUnitData.AssetName, ThawCrystal);
    }

    // implementation
    private void ThawCrystal() {
        // CALC
        Quadruple.Quad[] ctci = CalcThawCrystalInfo();
        // The recalculation reflects energy that recharged while the panel was open.
        Quadruple.Quad desiredQty = ctci[0];
        Quadruple.Quad gained = ctci[1];

        // must have some
        if (desiredQty > GS.Crystal.Count || gained == 0) {
            // Quits when crystals fall short or the HFL has filled up meanwhile.
            return;
        }

        // consume crystal
        GS.Crystal.AdjustCountAndPlayerStat(-desiredQty, false);

        // stat
        GS.AdjustPlayerStat(PLAYER_STAT_TYPE.HFL_CRYSTALS_THAWED, desiredQty);

        // add
        selectedUnitItem.Count += gained;

        // Energy is added straight to the HFL item's Count; there is no separate capacity check
        // here, because the charge cap already limits the gain.
        Singleton<NotificationsController>.Instance.SpawnGenericNotification("Crystal Thawed", "[22FF22]" + NumberFormatting.MegaFormat(gained, forceUpdate : true, abbreviate:false) + "[-] " + GS.Energy.UnitData.Name + " gained from " + (desiredQty > 1 ? GS.Crystal.UnitData.Plural : GS.Crystal.UnitData.Name) + ".", "energy");
    }

    // get our thaw data
    private Quadruple.Quad[] CalcThawCrystalInfo() {
        // what's our cap on charges
        int chargesCap = (int) Quadruple.Quad.Min(GS.Crystal.Count, (selectedUnitItem.CachedUnitCap - selectedUnitItem.Count) / Constants.ENERGY_FROM_THAWING);

        // how much to consume?
        Quadruple.Quad desiredQty = SBUtils.DesiredGivenMaxPossible(chargesCap, RightActionButtonController.BuyQtyController.BuyQtyInfo);

        // cap it off
        desiredQty = Quadruple.Quad.Min(chargesCap, desiredQty);

        // this is how much we'll get
        Quadruple.Quad gained = Constants.ENERGY_FROM_THAWING * desiredQty;

        // return it
        return new Quadruple.Quad[] {desiredQty, gained};
    }

    // CONFIRM UPGRADE
    private void ConfirmHFLUpgrade() {
        // specifics
        string actionWord = GS.HFLLevel == 0 ? "Activate" : "Upgrade";
        // The wording differs between first activation and later upgrades.
        string msg;
        if (GS.HFLLevel == 0) {
            // Activation text quotes the default per-shot cost.
            msg = (actionWord + " for [22FF22]" + GS.CostToUpgradeHFL + "[-] crystals to auto shoot down Invaders by using energy at [22FF22]" + Constants.DEFAULT_HFL_ENERGY_COST + "[-] per shot, can be upgraded to be more efficient.");
        }
        else {
            // Upgrade text compares the current per-shot cost with the cost at the next level.
            msg = actionWord + " the HFL for [22FF22]" + GS.CostToUpgradeHFL + "[-] crystals to reduce the Energy cost per shot from [22FF22]" + NumberFormatting.MegaFormat(GS.CostToShootHFL, abbreviate:false) + "[-] to [22FF22]" + NumberFormatting.MegaFormat(GS.CostToShootHFLForLevel(GS.HFLLevel + 1), abbreviate:false) + "[-] per shot.";
        }

        // UpgradeHFL runs only if the player confirms.
        ConfirmActionPanel cap = Singleton<GlobalUIController>.Instance.ConfirmActionPanelPrefab.GetPooledInstance<ConfirmActionPanel>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
        // The button text is the upper-case action word.
        cap.InitWithInfo("[22FF22]" + actionWord + " " + selectedUnitData.Name, msg, "[22FF22]" + actionWord.ToUpper(), selectedUnitData.AssetName, UpgradeHFL);
    }

    // upgrade
    private void UpgradeHFL() {
        // this'll be the cost before we increment the level
        if (GS.Crystal.Count < GS.CostToUpgradeHFL) {
            // Crystals are checked again on confirmation; a shortfall plays an error sound and
            // changes nothing.
            AudioController.PlayErrorSFX();
            return;
        }

        // The cost is read before the level update below, so the deduction matches the amount that
        // was checked.
        AudioController.PlaySelectSFX();

        // Crystals are spent with false passed to the player-stat method, as in the other crystal
        // spends.
        GS.Crystal.AdjustCountAndPlayerStat(-GS.CostToUpgradeHFL, false);

        // count this as an upgrade
        selectedUnitItem.DefeatedOrUpgradedCount++;

        // see if we need to engage the tutorial popup
        if (selectedUnitItem.DefeatedOrUpgradedCount == 1) {
            // The activation tutorial is requested only on the first upgrade, when the count
            // becomes 1.
            Singleton<TutorialController>.Instance.SpawnDialog(DIALOG_SEQUENCE.HFL_ACTIVATED);
        }

        // do this to give some feedback
        hflButtonController.ShowFloatingBuyQty(1, selectedUnitData.AssetName, true);

        // Level and costs are recalculated only after spending, and the energy drain is updated
        // next.
        GS.UpdateHFLLevelAndCosts();
        GS.UpdateHFLDrain();

        // recreate the hflButton
        RemoveHFLButton();
        // The button was removed so AddHFLButtonController rebuilds it with the new level and
        // message. Invoke by method name runs SetScreenActionButtons 0.1 seconds later.
        Invoke("SetScreenActionButtons", 0.1f);        
    }

}
