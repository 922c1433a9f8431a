/*
 * Drives the larvae screen. It lists unlocked larvae units and builds action buttons for the
 * selected one. It buys hatchery and expansion upgrades with meat and territory, and moves whole
 * units between the larva and cocoon pools. ShowScreen caches three mutation items that the
 * mutagen roll, its probability and the info text later read, so it has to run before those.
 * Selecting an item fills selectedUnitItem and selectedUnitData, which the button handlers and UI
 * updates then read. Each upgrade purchase first rolls mutagen for every level being bought, then
 * raises the level and spends the cost.
 */
using System;
using UnityEngine;
using System.Linq;

/// <summary>
/// Result of one mutagen roll. The amount is filled whenever the level reaches the minimum, even
/// when Granted is false, so the info text can preview the next amount whatever the outcome.
/// </summary>
internal struct MutagenRoll {
    public Quadruple.Quad Mutagen;
    public bool Granted;

    public MutagenRoll(Quadruple.Quad mutagen, bool granted) {
        Mutagen = mutagen;
        Granted = granted;
    }
}

public class LarvaeScreenController : ScreenController {
    /// <summary>
    /// Prefab that AddScreenItem draws from the pool to build one list entry per larvae unit.
    /// </summary>
    public LarvaeScreenItemController ScreenItemControllerPrefab;

    /// <summary>
    /// Set by ItemSelected. Almost every method below reads it without a null check; UpdateScreenUI
    /// is the one that checks.
    /// </summary>
    LarvaeUnitItem selectedUnitItem;
    LarvaeUnitData selectedUnitData;

    /// <summary>
    /// Reassigned on every roll with a fresh seed, so it carries no state from one roll to the
    /// next.
    /// </summary>
    System.Random r;

    /// <summary>
    /// Cached by unit type in ShowScreen and null until then. The roll, the grant probability and
    /// the info text read these.
    /// </summary>
    MutationUnitItem metaMutationUnitItem;
    MutationUnitItem frequencyMutationUnitItem;
    MutationUnitItem larvaeMutationItem;

    protected override void AddScreenItems() {
        // Only unlocked units are added, and the grid is not repositioned after each one here.
        foreach (LarvaeUnitItem item in GS.LarvaeUnits) {
            if (item.Unlocked) {
                AddScreenItem(item, false);
            }
        }
        base.AddScreenItems();
    }

    public override void ShowScreen() {
        metaMutationUnitItem = GS.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTATION_META);
        frequencyMutationUnitItem = GS.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTATION_FREQUENCY);
        larvaeMutationItem = GS.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTATION_LARVA);
        base.ShowScreen();
    }

    void AddScreenItem(LarvaeUnitItem ui, bool repositionGrid = true) {
        // A unit already in the list is skipped, so calling this twice for the same item still
        // leaves one entry.
        if (ScreenItemControllers.Find(i => i.UnitItem == ui) != null) {
            return;
        }
        LarvaeScreenItemController sic = ScreenItemControllerPrefab.GetPooledInstance<LarvaeScreenItemController>(Singleton<GlobalUIController>.Instance.ScreenItemsGrid.transform);
        // The type is zero-padded to three digits, so type 7 becomes "007" and the name strings
        // sort in the same order as the type values.
        sic.gameObject.name = ((int) ui.UnitType).ToString("d3");
        sic.InitWithUnitItem(ui, this);
        ScreenItemControllers.Add(sic);
        if (repositionGrid) {
            Singleton<GlobalUIController>.Instance.ScreenItemsGrid.Reposition();
        }
    }

    protected override void ItemSelected() {
        // Both caches are filled before base.ItemSelected runs, so anything it triggers in this
        // class sees the new selection.
        selectedUnitItem = (LarvaeUnitItem) selectedScreenItemController.UnitItem;
        selectedUnitData = (LarvaeUnitData) selectedUnitItem.UnitData;
        base.ItemSelected();
    }

    protected override void SetScreenActionButtons() {
        base.SetScreenActionButtons();
        // Larvae get the hatchery, cocooning and expansion controls. Cocoons get only the middle
        // uncocoon button, and any other type throws.
        switch (selectedUnitItem.UnitType) {
            case LARVAE_UNIT_TYPE.LARVA:
                ShowHideHatcheriesButton();
                ShowHideCocooningUI();
                ShowHideExpansionsButton();
                break;
            case LARVAE_UNIT_TYPE.COCOON:
                RemoveActionButtonController(ref LeftActionButtonController);
                RemoveActionButtonController(ref RightActionButtonController);
                AddActionButtonController(ref MidActionButtonController, SCREEN_BUTTON_POSITION.MID, CocooningButtonPressed, false, true);
                MidActionButtonController.InitWithDetails(selectedUnitData.BuyVerb, null, "hatch", "Uncocoon larvae to allow them to be used in hatching other units.", GS.Larvae.UnitData.AssetName, selectedUnitItem.UnitData.AssetName, null, null);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    void ShowHideHatcheriesButton() {
        // The button stays visible once any hatchery is owned, even when none is affordable now;
        // before that it shows only when at least one level can be bought.
        if (selectedUnitItem.HatcheryUpgrade.Count > 0 || selectedUnitItem.MaxPossibleHatcheriesUpgrades() > 0) {
            AddActionButtonController(ref LeftActionButtonController, SCREEN_BUTTON_POSITION.LEFT, HatcheriesButtonPressed, true, true);
            LeftActionButtonController.InitWithDetails(HatcheriesButtonTitle(), selectedUnitItem.HatcheryUpgrade, "hatchery", "Hatcheries produce larvae, trade meat to buy more.", "hatchery", GS.Meat.UnitData.AssetName, null, null);
            // Fills in quantity, cost and progress straight away instead of waiting for the next
            // UI refresh.
            UpdateHatcheriesUI();
        }
        else {
            RemoveActionButtonController(ref LeftActionButtonController);
        }
    }

    void ShowHideCocooningUI() {
        // Once cocooning is unlocked, the progress button is swapped for the middle action button.
        if (selectedUnitItem.CocooningUpgrade.Count > 0) {
            RemoveProgressButtonController(ref this.ProgressButtonController);
            AddActionButtonController(ref MidActionButtonController, SCREEN_BUTTON_POSITION.MID, CocooningButtonPressed, false, true);
            string assetName = GS.LarvaeUnits.Find(i => i.UnitType == LARVAE_UNIT_TYPE.COCOON).UnitData.AssetName;
            MidActionButtonController.InitWithDetails(selectedUnitData.BuyVerb, null, assetName, "Cocoon larvae to keep them from being used to hatch other units.", GS.LarvaeUnits.Find(i => i.UnitType == LARVAE_UNIT_TYPE.COCOON).UnitData.AssetName, selectedUnitItem.UnitData.AssetName, null, null);
        }
        else {
            // Before unlock, the progress button appears only once at least 4 nexus units are
            // owned. Below that, no button is added or removed here.
            if (GS.EnergyUnits.Find(i => i.UnitType == ENERGY_UNIT_TYPE.NEXUS).Count >= 4) {
                AddProgressButtonController(ref this.ProgressButtonController, SCREEN_BUTTON_POSITION.MID, EnableCocooning, false);
                this.ProgressButtonController.InitWithDetails(selectedUnitItem.CocooningUpgrade, "Cocooning", "Cocooning allows you to store larvae and stops them from being used to hatch other units.", "cocoon", "meat", true, null);
            }
        }
    }

    void ShowHideExpansionsButton() {
        // Uses the same visibility rule as hatcheries, based on the expansion level and the
        // affordable expansion levels.
        if (selectedUnitItem.ExpansionUpgrade.Count > 0 || selectedUnitItem.MaxPossibleExpansionsUpgrades() > 0) {
            AddActionButtonController(ref RightActionButtonController, SCREEN_BUTTON_POSITION.RIGHT, ExpansionsButtonPressed, true, true);
            RightActionButtonController.InitWithDetails(ExpansionsButtonTitle(), selectedUnitItem.ExpansionUpgrade, "expansions", "Expansions can be bought with territory, buy more to increase larvae production.", "expansions", GS.Territory.UnitData.AssetName, null, null);
            UpdateExpansionsUI();
        }
        else {
            RemoveActionButtonController(ref RightActionButtonController);
        }
    }

    public override bool UpdateScreenUI() {
        // Returns false without touching any labels when the base update fails or nothing is
        // selected.
        if (!base.UpdateScreenUI() || selectedUnitItem == null) {
            return false;
        }
        else {
            UpdateScreenInfoLabels();
            // The hatchery and expansion buttons exist only for larvae, so only larvae refresh
            // them.
            if (selectedUnitItem.UnitType == LARVAE_UNIT_TYPE.LARVA) {
                UpdateHatcheriesUI();
                UpdateExpansionsUI();
            }
            UpdateCocooningUI();
            return true;
        }
    }

    protected override void UpdateScreenInfoLabels() {
        // sb is shared with UpdateCocooningUI, so each text starts by resetting its length to
        // zero.
        sb.Length = 0;
        // Larvae read "You own" and cocoons "You have". The count is wrapped in bracketed color
        // markup that [-] closes, and the singular name is used only for a count of exactly 1.
        if (selectedUnitItem.UnitType == LARVAE_UNIT_TYPE.LARVA) {
            sb.Append("You own ");
        }
        else {
            sb.Append("You have ");
        }
        sb.Append("[22FF22]");
        sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.Count, true, true));
        sb.Append("[-]");
        sb.Append(" ");
        sb.Append(selectedUnitItem.Count == 1 ? selectedUnitItem.UnitData.Name : selectedUnitItem.UnitData.Plural);
        Singleton<GlobalUIController>.Instance.SetScreenUnitCount(sb.ToString());
        sb.Length = 0;
        // The production breakdown is built only for larvae; for cocoons the info text is set to
        // an empty string.
        if (selectedUnitItem.UnitType == LARVAE_UNIT_TYPE.LARVA) {
            sb.Append("You earn ");
            sb.Append("[22FF22]");
            sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.TotalProductionPerSecond, false, true));
            sb.Append("[-]");
            sb.Append(" ");
            sb.Append(selectedUnitItem.TotalProductionPerSecond == 1 ? selectedUnitItem.UnitData.Name : selectedUnitItem.UnitData.Plural);
            sb.Append(" per second.");
            // The "1/s default" line appears only when total production exceeds that base rate of
            // 1.
            if (selectedUnitItem.TotalProductionPerSecond > 1) {
                sb.Append("\n    ");
                sb.Append("[22FF22]");
                sb.Append("1/s");
                sb.Append("[-]");
                sb.Append(" default");
            }
            if (selectedUnitItem.HatcheryUpgrade.Count > 0) {
                sb.Append("\n    ");
                sb.Append("[22FF22]");
                sb.Append("+");
                sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.HatcheryUpgrade.Count, true));
                sb.Append("/s");
                sb.Append("[-]");
                sb.Append(" from hatcheries");
            }
            // Each achievement point adds one percent, so 50 points show as x1.5.
            if (GS.AchievementPointsEarned > 0) {
                sb.Append("\n    ");
                sb.Append("[22FF22]");
                sb.Append("x");
                sb.Append(NumberFormatting.MegaFormat(1 + (GS.AchievementPointsEarned / 100d), false, true));
                sb.Append("[-]");
                sb.Append(" achievement points bonus");
            }
            // From here on, each line appears only when its source is present: a multiplier above
            // 1, a positive shard, mutagen or mutation count, an active elixir, an owned purchase,
            // or a defeated invasion unit.
            if (selectedUnitItem.ExpansionsMultiplier > 1) {
                sb.Append("\n    ");
                sb.Append("[22FF22]");
                sb.Append("x");
                sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.ExpansionsMultiplier, false, true));
                sb.Append("[-]");
                sb.Append(" bonus from expansions");
            }
            if (selectedUnitItem.Shards > 0) {
                sb.Append("\n    ");
                sb.Append("[22FF22]");
                sb.Append("x");
                sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.ShardBenefit, false, false));
                sb.Append("[-]");
                sb.Append(" carapace shards bonus");
            }
            if (selectedUnitItem.ElixirItem.Duration > 0f) {
                sb.Append("\n    ");
                sb.Append("[22FF22]");
                sb.Append("x");
                // The elixir benefit is appended as it is, without going through MegaFormat.
                sb.Append(selectedUnitItem.ElixirItem.ElixirData.ElixirBenefit);
                sb.Append("[-]");
                sb.Append(" bonus from ");
                sb.Append(selectedUnitItem.ElixirItem.ElixirData.ElixirName);
                sb.Append(" elixir.");
            }
            if (GS.Mutagen.Count > 0) {
                sb.Append("\n    ");
                sb.Append("[22FF22]");
                sb.Append("x");
                sb.Append(NumberFormatting.MegaFormat(GS.Mutagen.Benefit(), false, true));
                sb.Append("[-]");
                sb.Append(" bonus from mutagen");
            }
            if (larvaeMutationItem.Count > 0) {
                sb.Append("\n    ");
                sb.Append("[22FF22]");
                sb.Append("x");
                sb.Append(NumberFormatting.MegaFormat(larvaeMutationItem.Benefit(), false, true));
                sb.Append("[-]");
                sb.Append(" bonus from larvae mutation");
            }
            // Checks ownership of a store purchase by its product id; the x2 shown is fixed text.
            if (GS.PurchaseItemOwned("com.britelix.swarmsimulator.packnoads")) {
                sb.Append("\n    ");
                sb.Append("[22FF22]");
                sb.Append("x2");
                sb.Append("[-]");
                sb.Append(" from no ads pack");
            }
            if (GS.InvasionUnits.Find(i => i.UnitType == INVASION_UNIT_TYPE.LARVA).DefeatedOrUpgradedCount > 0) {
                sb.Append("\n    ");
                sb.Append("[22FF22]");
                sb.Append("x2");
                sb.Append("[-]");
                sb.Append(" from defeating Swarm Lords");
            }
            // Shown from one level below the minimum, because the preview concerns level Count +
            // 1: with a minimum of 5 it first appears at 4 expansions. The amount comes from the
            // same seeded roll the purchase will make for that level. The percentage is only the
            // random chance.
            if (selectedUnitItem.ExpansionUpgrade.Count >= Constants.MIN_EXPANSIONS_LEVEL_TO_GRANT_MUTAGEN - 1) {
                sb.Append("\n");
                sb.Append("[22FF22]");
                sb.Append(NumberFormatting.MegaFormat(MutagenGrantProbability()*100f));
                sb.Append("%");
                sb.Append("[-]");
                sb.Append(" chance to gain ");
                sb.Append("[22FF22]");
                sb.Append(NumberFormatting.MegaFormat(RollMutagenForLevel(selectedUnitItem.ExpansionUpgrade.Count + 1, Constants.MIN_EXPANSIONS_LEVEL_TO_GRANT_MUTAGEN, Constants.EXPANSIONS_MUTAGEN_FACTOR).Mutagen, false, true));
                sb.Append("[-]");
                sb.Append(" mutagen next expansion.");
            }
            // Same preview for hatcheries, using their own minimum level and quantity factor.
            if (selectedUnitItem.HatcheryUpgrade.Count >= Constants.MIN_HATCHERIES_LEVEL_TO_GRANT_MUTAGEN - 1) {
                sb.Append("\n");
                sb.Append("[22FF22]");
                sb.Append(NumberFormatting.MegaFormat(MutagenGrantProbability()*100f));
                sb.Append("%");
                sb.Append("[-]");
                sb.Append(" chance to gain ");
                sb.Append("[22FF22]");
                sb.Append(NumberFormatting.MegaFormat(RollMutagenForLevel(selectedUnitItem.HatcheryUpgrade.Count + 1, Constants.MIN_HATCHERIES_LEVEL_TO_GRANT_MUTAGEN, Constants.HATCHERIES_MUTAGEN_FACTOR).Mutagen, false, true));
                sb.Append("[-]");
                sb.Append(" mutagen next hatchery.");
            }
        }
        Singleton<GlobalUIController>.Instance.SetScreenInfo(sb.ToString());
    }

    public override void UpdateShardsUI() {
        // The shards panel appears only for larvae, and only after a first shard was earned.
        if (selectedUnitItem.UnitType == LARVAE_UNIT_TYPE.LARVA && GS.PlayerStats[(int)PLAYER_STAT_TYPE.SHARDS_EARNED] > 0) {
            Singleton<GlobalUIController>.Instance.ShardsUI.SetActive(true);
            Singleton<GlobalUIController>.Instance.ShardsCountLabel.text = NumberFormatting.MegaFormat(selectedUnitItem.Shards, true);
        }
        else {
            Singleton<GlobalUIController>.Instance.ShardsUI.SetActive(false);
        }
    }

    void GrantMutagenIfEarned(int existingCount, int desired, int minLevel, float factor) {
        Quadruple.Quad earned = 0;
        // Rolls every level being bought, from existingCount + 1 through existingCount + desired,
        // and sums only the granted amounts. With 4 owned and 3 desired it rolls levels 5, 6 and
        // 7. Callers must run this before raising the level.
        for (int level = existingCount + 1; level < existingCount + desired + 1; level++) {
            MutagenRoll mr = RollMutagenForLevel(level, minLevel, factor);
            earned += mr.Granted ? mr.Mutagen : 0;
        }
        // When no level granted anything, nothing is credited, notified or refreshed.
        if (earned > 0) {
            MutationUnitItem inactiveMutagenMui = GS.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTAGEN_INACTIVE);
            // Mutagen goes to the inactive pool. The unit then recalculates and the mutation
            // screen unlock is rechecked, all before the full UI refresh.
            inactiveMutagenMui.AdjustCountAndPlayerStat(earned, false);
            Singleton<NotificationsController>.Instance.SpawnGenericNotification("Mutagen", NumberFormatting.MegaFormat(earned, false, false) + " " + inactiveMutagenMui.UnitData.Name + " gained!", "mutagen", UI_ATLAS.ONE);
            selectedUnitItem.UpdateUnitCalculations();
            GS.CheckMutationScreenUnlock();
            Singleton<GlobalUIController>.Instance.UpdateUI();
        }
    }

    // First check is based on probability
    // Second check is for edge cases (first upgrade and every eighth upgrade)
    MutagenRoll RollMutagenForLevel(int upgradeLevel, int minLevelToGrantAt, float qtyfactor) {
        Quadruple.Quad mutagenGrant = 0;
        bool granted = false;
        // Below the minimum level the roll returns zero and not granted, without creating a
        // generator.
        if (upgradeLevel >= minLevelToGrantAt) {
            // The seed is the play start time's millisecond plus the level, so each level's roll
            // is repeatable. The info text preview and the later purchase therefore draw the same
            // two numbers, as long as the mutation benefits have not changed.
            r = new System.Random(GS.StartedPlaying.Millisecond + upgradeLevel);
            double grantRoll = r.NextDouble();
            float probability = MutagenGrantProbability();
            // The minimum level itself and every multiple of 8 always grant. With a minimum of 5,
            // levels 5, 8 and 16 grant regardless, while level 6 grants only if the draw falls
            // under the probability.
            granted = (upgradeLevel == minLevelToGrantAt || (upgradeLevel % 8 == 0) || (grantRoll < probability));
            Quadruple.Quad metaBenefit = metaMutationUnitItem.Benefit();
            // The amount grows as qtyfactor to the power of the level, scaled by the meta mutation
            // benefit. With a factor of 2 at level 3 and a benefit of 1, the base is 8.
            Quadruple.Quad base_grant = metaBenefit * BaseMutagenGrant(upgradeLevel, qtyfactor); 
            double f_r = r.NextDouble();
            // f lies in [0.9, 1.1). Continuing the example, f = 0.95 turns 8 into 7.6, which Ceil
            // rounds up to 8. This second draw happens whether or not the level is granted.
            double f = 0.9d + (f_r * (1.1d - 0.9d));
            mutagenGrant = Quadruple.Quad.Ceil(base_grant * f);
        }
        return new MutagenRoll(mutagenGrant, granted);
    }

    Quadruple.Quad BaseMutagenGrant(int upgradeLevel, float qtyfactor) {
        return Quadruple.Quad.Pow(qtyfactor, upgradeLevel);
    }

    float MutagenGrantProbability() {
        // The base chance of 0.2 is scaled by the frequency mutation benefit: a benefit of 1.5
        // gives 0.3, shown as 30%. A result of 1 or more makes every eligible level grant, since
        // NextDouble stays below 1.
        return (float) (0.2f * frequencyMutationUnitItem.Benefit());
    }

    void UpdateHatcheriesUI() {
        // Without a left button this falls back to ShowHideHatcheriesButton. That either creates
        // the button and calls back here, or leaves it absent when nothing is owned or affordable.
        if (LeftActionButtonController == null) {
            ShowHideHatcheriesButton();
        }
        else {
            int maxPossibleLevels = selectedUnitItem.MaxPossibleHatcheriesUpgrades();
            // The requested quantity is capped at MAX_POSSIBLE_UPGRADES before the cast to int.
            int desiredLevels = (int) Quadruple.Quad.Min(Constants.MAX_POSSIBLE_UPGRADES, SBUtils.DesiredGivenMaxPossible(maxPossibleLevels, LeftActionButtonController.BuyQtyController.BuyQtyInfo, selectedUnitItem.HatcheryUpgrade.Count));
            // A desired count of zero counts as unaffordable, so the button never offers an empty
            // purchase.
            bool affordable = maxPossibleLevels >= desiredLevels && desiredLevels > 0;
            Quadruple.Quad desiredCost = SBUtils.UpgradeCost(desiredLevels, LarvaeUnitItem.HATCHERY_STARTING_COST, selectedUnitItem.HatcheryUpgrade.Count, LarvaeUnitItem.HATCHERY_RATIO, 0, 1d);
            LeftActionButtonController.UpdateUI(new AffordableQty(desiredLevels, affordable, AFFORDABLE_PREFIX_TYPE.PLUS), new AffordableQty(desiredCost, affordable, AFFORDABLE_PREFIX_TYPE.PLUS));
            // progress
            Quadruple.Quad thisLevelCost = SBUtils.UpgradeCost(1, LarvaeUnitItem.HATCHERY_STARTING_COST, selectedUnitItem.HatcheryUpgrade.Count, LarvaeUnitItem.HATCHERY_RATIO, maxPossibleLevels, 1d);
            // Progress compares the meat left after buying every affordable level against
            // thisLevelCost, together with meat income per second.
            Quadruple.Quad maxPossibleCost = SBUtils.UpgradeCost(maxPossibleLevels, LarvaeUnitItem.HATCHERY_STARTING_COST, selectedUnitItem.HatcheryUpgrade.Count, LarvaeUnitItem.HATCHERY_RATIO, 0, 1d);
            LeftActionButtonController.UpdateProgress(GS.Meat.Count - maxPossibleCost, thisLevelCost, GS.Meat.TotalProductionPerSecond);
        }
    }

    public void HatcheriesButtonPressed() {
        int maxPossibleLevels = selectedUnitItem.MaxPossibleHatcheriesUpgrades();
        // Quantity and cost are recomputed at press time rather than taken from the last UI
        // update, and are checked against the levels affordable now.
        int desiredLevels = (int) Quadruple.Quad.Min(Constants.MAX_POSSIBLE_UPGRADES, SBUtils.DesiredGivenMaxPossible(maxPossibleLevels, LeftActionButtonController.BuyQtyController.BuyQtyInfo, selectedUnitItem.HatcheryUpgrade.Count));
        Quadruple.Quad desiredCost = SBUtils.UpgradeCost(desiredLevels, LarvaeUnitItem.HATCHERY_STARTING_COST, selectedUnitItem.HatcheryUpgrade.Count, LarvaeUnitItem.HATCHERY_RATIO, 0, 1d);
        if (maxPossibleLevels < desiredLevels || desiredLevels == 0) {
            AudioController.PlayErrorSFX();
        }
        else {
            AudioController.PlaySelectSFX();
            // Mutagen must be rolled before the level rises, because the rolled levels are derived
            // from the current count.
            GrantMutagenIfEarned(selectedUnitItem.HatcheryUpgrade.Count, desiredLevels, Constants.MIN_HATCHERIES_LEVEL_TO_GRANT_MUTAGEN, Constants.HATCHERIES_MUTAGEN_FACTOR);
            // purchase upgrade
            selectedUnitItem.HatcheryUpgrade.Count += desiredLevels;
            // The cost was computed from the count before the increase, so it covers exactly the
            // levels just added.
            GS.Meat.Count -= desiredCost;
            // Cached costs are reset and the title is redrawn so the button shows the new level
            // and the next prices.
            LeftActionButtonController.ResetCachedCosts();
            UpdateHatcheriesButtonTitle();
            selectedUnitItem.UpdateUnitCalculations();
            Singleton<GlobalUIController>.Instance.UpdateUI();
            LeftActionButtonController.ShowFloatingBuyQty(desiredLevels, "hatchery", true);
        }
    }

    void UpdateHatcheriesButtonTitle() {
        LeftActionButtonController.TitleText = HatcheriesButtonTitle();
    }

    string HatcheriesButtonTitle() {
        // The title shows the current level only once it is above zero, for example "HATCHERIES
        // 3".
        return "HATCHERIES" + (selectedUnitItem.HatcheryUpgrade.Count > 0 ? " " + selectedUnitItem.HatcheryUpgrade.Count : string.Empty);
    }

    void UpdateExpansionsUI() {
        if (RightActionButtonController == null) {
            ShowHideExpansionsButton();
        }
        else {
            int maxPossibleLevels = selectedUnitItem.MaxPossibleExpansionsUpgrades();
            int desiredLevels = (int) Quadruple.Quad.Min(Constants.MAX_POSSIBLE_UPGRADES, SBUtils.DesiredGivenMaxPossible(maxPossibleLevels, RightActionButtonController.BuyQtyController.BuyQtyInfo, selectedUnitItem.ExpansionUpgrade.Count));
            bool affordable = maxPossibleLevels >= desiredLevels && desiredLevels > 0;
            Quadruple.Quad desiredCost = SBUtils.UpgradeCost(desiredLevels, LarvaeUnitItem.EXPANSIONS_STARTING_COST, selectedUnitItem.ExpansionUpgrade.Count, LarvaeUnitItem.EXPANSIONS_RATIO, 0, 1d);
            RightActionButtonController.UpdateUI(new AffordableQty(desiredLevels, affordable, AFFORDABLE_PREFIX_TYPE.PLUS), new AffordableQty(desiredCost, affordable, AFFORDABLE_PREFIX_TYPE.PLUS));
            // progress
            Quadruple.Quad thisLevelCost = SBUtils.UpgradeCost(1, LarvaeUnitItem.EXPANSIONS_STARTING_COST, selectedUnitItem.ExpansionUpgrade.Count, LarvaeUnitItem.EXPANSIONS_RATIO, maxPossibleLevels, 1d);
            Quadruple.Quad maxPossibleCost = SBUtils.UpgradeCost(maxPossibleLevels, LarvaeUnitItem.EXPANSIONS_STARTING_COST, selectedUnitItem.ExpansionUpgrade.Count, LarvaeUnitItem.EXPANSIONS_RATIO, 0, 1d);
            RightActionButtonController.UpdateProgress(GS.Territory.Count - maxPossibleCost, thisLevelCost, GS.Territory.TotalProductionPerSecond);
        }
    }

    public void ExpansionsButtonPressed() {
        int maxPossibleLevels = selectedUnitItem.MaxPossibleExpansionsUpgrades();
        int desiredLevels = (int) Quadruple.Quad.Min(Constants.MAX_POSSIBLE_UPGRADES, SBUtils.DesiredGivenMaxPossible(maxPossibleLevels, RightActionButtonController.BuyQtyController.BuyQtyInfo, selectedUnitItem.ExpansionUpgrade.Count));
        Quadruple.Quad desiredCost = SBUtils.UpgradeCost(desiredLevels, LarvaeUnitItem.EXPANSIONS_STARTING_COST, selectedUnitItem.ExpansionUpgrade.Count, LarvaeUnitItem.EXPANSIONS_RATIO, 0, 1d);
        if (maxPossibleLevels < desiredLevels || desiredLevels == 0) {
            AudioController.PlayErrorSFX();
        }
        else {
            AudioController.PlaySelectSFX();
            GrantMutagenIfEarned(selectedUnitItem.ExpansionUpgrade.Count, desiredLevels, Constants.MIN_EXPANSIONS_LEVEL_TO_GRANT_MUTAGEN, Constants.EXPANSIONS_MUTAGEN_FACTOR);
            // purchase upgrade
            selectedUnitItem.ExpansionUpgrade.Count += desiredLevels;
            // Unlike hatcheries, expansions also add the bought levels to the EXPANSIONS_BUILT
            // player stat.
            GS.AdjustPlayerStat(PLAYER_STAT_TYPE.EXPANSIONS_BUILT, desiredLevels);
            GS.Territory.Count -= desiredCost;
            RightActionButtonController.ResetCachedCosts();
            UpdateExpansionsButtonTitle();
            selectedUnitItem.UpdateUnitCalculations();
            Singleton<GlobalUIController>.Instance.UpdateUI();
            RightActionButtonController.ShowFloatingBuyQty(desiredLevels, "expansions", true);
        }
    }

    void UpdateExpansionsButtonTitle() {
        RightActionButtonController.TitleText = ExpansionsButtonTitle();
    }

    string ExpansionsButtonTitle() {
        return "EXPANSIONS" + (selectedUnitItem.ExpansionUpgrade.Count > 0 ? " " + selectedUnitItem.ExpansionUpgrade.Count : string.Empty);
    }

    void UpdateCocooningUI() {
        // The progress branch covers larvae before cocooning is unlocked. Cocoons, and larvae with
        // cocooning unlocked, use the middle action button instead.
        if (selectedUnitItem.UnitType == LARVAE_UNIT_TYPE.LARVA && selectedUnitItem.CocooningUpgrade.Count == 0) {
            // The progress button may be absent when fewer than 4 nexus units are owned, so it is
            // checked first.
            if (this.ProgressButtonController != null) {
                // For example, 250 meat against a cost of 1000 gives progress 0.25 and the label
                // "250/1000 (25%)". The percentage is dropped once progress reaches 1.
                float progress = (float) (GS.Meat.Count / Constants.COCOONING_COST);
                // progress label
                sb.Length = 0;
                sb.Append(NumberFormatting.MegaFormat(GS.Meat.Count, true, false));
                sb.Append("/");
                sb.Append(NumberFormatting.MegaFormat(Constants.COCOONING_COST, true, false));
                if (progress < 1f) {
                    sb.Append(" (");
                    sb.Append(NumberFormatting.MegaFormat(progress * 100));
                    sb.Append("%) ");
                }
                this.ProgressButtonController.UpdateUI(progress, sb.ToString(), default(AffordableQty));
            }
        }
        else {
            // Main movement units can only cocoon their whole number of units e.g. 1.9 Larvae can only cocoon 1 larvae.
            Quadruple.Quad wholeSelected = Quadruple.Quad.Floor(selectedUnitItem.Count);
            // With less than one whole unit, the desired count is forced to 0 and the button shows
            // as unaffordable. The third argument is the count of the opposite pool: cocoons when
            // larvae are selected, larvae otherwise.
            Quadruple.Quad desired = wholeSelected == 0 ? 0 : SBUtils.DesiredGivenMaxPossible(wholeSelected, MidActionButtonController.BuyQtyController.BuyQtyInfo, selectedUnitItem == GS.Larvae ? GS.Cocoons.Count : GS.Larvae.Count);
            bool affordable = wholeSelected >= desired && desired > 0;
            MidActionButtonController.UpdateUI(new AffordableQty(desired, affordable, AFFORDABLE_PREFIX_TYPE.PLUS), new AffordableQty(desired, affordable, AFFORDABLE_PREFIX_TYPE.PLUS));
        }
    }

    public void EnableCocooning() {
        // Unlock needs meat at or above COCOONING_COST; only then is the upgrade set to level 1
        // and the buttons rebuilt.
        if (GS.Meat.Count < Constants.COCOONING_COST) {
            AudioController.PlayErrorSFX();
        }
        else {
            selectedUnitItem.CocooningUpgrade.Count = 1;
            // show cocooning ui
            ShowHideCocooningUI();
        }
    }

    public void CocooningButtonPressed() {
        // Any non-positive count fails here, before the flooring below.
        if (selectedUnitItem.Count <= 0) {
            AudioController.PlayErrorSFX();
        }
        else {
            Quadruple.Quad wholeSelected = Quadruple.Quad.Floor(selectedUnitItem.Count);
            Quadruple.Quad desired = SBUtils.DesiredGivenMaxPossible(wholeSelected, MidActionButtonController.BuyQtyController.BuyQtyInfo, selectedUnitItem == GS.Larvae ? GS.Cocoons.Count : GS.Larvae.Count);
            // Rejects a request larger than the whole units held, or a zero request. For example,
            // 0.5 larvae floor to 0 and always fail here.
            if (desired > wholeSelected || desired == 0) {
                AudioController.PlayErrorSFX();
            }
            else {
                AudioController.PlaySelectSFX();
                // Units move one for one between the pools, so larvae plus cocoons stay the same.
                // Cocooning 5 out of 5.7 larvae leaves 0.7 larvae and adds 5 cocoons.
                selectedUnitItem.Count -= desired;
                switch (selectedUnitItem.UnitType) {
                    case LARVAE_UNIT_TYPE.LARVA:
                        // The cocoon item is looked up by type here, while the reverse case below
                        // uses GS.Larvae directly.
                        LarvaeUnitItem cocoons = GS.LarvaeUnits.Find(i => i.UnitType == LARVAE_UNIT_TYPE.COCOON);
                        cocoons.Count += desired;
                        MidActionButtonController.ShowFloatingBuyQty(desired, cocoons.UnitData.AssetName, true);
                        break;
                    case LARVAE_UNIT_TYPE.COCOON:
                        GS.Larvae.Count += desired;
                        MidActionButtonController.ShowFloatingBuyQty(desired, GS.Larvae.UnitData.AssetName, true);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
