/*
 * Runs the screen for meat-chain units. It lists every unlocked unit in a grid and, for the
 * selected unit, sets up up to three action buttons: a hatch button in the middle, twins on the
 * left and faster on the right. On each UI update it refreshes their quantities, costs and
 * progress, and it applies purchases by deducting larvae, meat, child units, parent units or the
 * unit itself. ItemSelected caches the selected item and its data, and every later method reads
 * those fields. UpdateHatchUI stores the desired hatch amount and its costs in fields that the
 * advanced info text reads afterwards.
 */
using System.Linq;
using System.Text;

using UnityEngine;

using Q = Quadruple;

public class MeatScreenController : ScreenController
{
    public MeatScreenItemController ScreenItemControllerPrefab;

    private MeatUnitItem selectedUnitItem;
    private MeatUnitData selectedUnitData;

    /// <summary>
    /// Written by UpdateHatchUI on each refresh and read by UpdateScreenInfoLabels in advanced
    /// mode. They are only refreshed while a hatch button exists. unitCostToHatchDesired is only
    /// refreshed for non-drone units, so for a drone it keeps its previous value.
    /// </summary>
    private Q.Quad desiredUnitsToHatch;
    private Q.Quad meatCostToHatchDesired;
    private Q.Quad larvaeCostToHatchDesired;
    private Q.Quad unitCostToHatchDesired;


    /// <summary>
    /// Passes false for each unit so the grid is not repositioned once per added item. Locked units
    /// are left out until something calls AddScreenItem for them.
    /// </summary>
    protected override void AddScreenItems()
    {
        foreach (MeatUnitItem ui in GS.MeatUnits)
        {
            if (ui.Unlocked)
                AddScreenItem(ui, false);
        }

        base.AddScreenItems();
    }
    private void AddScreenItem(MeatUnitItem ui, bool repositionGrid = true)
    {
        // A unit that already has a controller is skipped, so repeated calls never add duplicate
        // grid entries.
        if (ScreenItemControllers.Find(i => i.UnitItem == ui) != null)
            return;

        MeatScreenItemController controller = ScreenItemControllerPrefab.GetPooledInstance<MeatScreenItemController>
            (GlobalUIController.Instance.ScreenItemsGrid.transform);
        // Zero-padded to three digits so that the names sort in unit-type order as strings, e.g.
        // type 7 becomes "007", which comes before "012".
        controller.gameObject.name = ((int)ui.UnitType).ToString("d3");

        ScreenItemControllers.Add(controller);
        controller.InitWithUnitItem(ui, this);

        if (repositionGrid)
            GlobalUIController.Instance.ScreenItemsGrid.Reposition();
    }
    /// <summary>
    /// Both casts throw if the selected controller holds a non-meat item or non-meat data. The
    /// fields are set before the base call, so any override it reaches sees the new selection.
    /// </summary>
    protected override void ItemSelected()
    {
        selectedUnitItem = (MeatUnitItem)selectedScreenItemController.UnitItem;
        selectedUnitData = (MeatUnitData)selectedUnitItem.UnitData;

        base.ItemSelected();
    }


    /// <summary>
    /// The twins upgrade is paid for in parent units (see BuyTwinsUpgradesForUnit), so the button
    /// appears once any parent exists. It stays visible after the first purchase even if the parent
    /// count later drops to zero.
    /// </summary>
    private void ShowHideTwinsButton()
    {
        if (selectedUnitItem.Parent.Count > 0 || selectedUnitItem.TwinsUpgrade.Count > 0)
        {
            AddActionButtonController(ref LeftActionButtonController, SCREEN_BUTTON_POSITION.LEFT, TwinsButtonPressed, true, true);

            LeftActionButtonController.InitWithDetails(TwinsButtonTitle(), selectedUnitItem.TwinsUpgrade, "twins",
                string.Format("Each {0} twins upgrade halves the resources needed to {1} {2}.",
                    selectedUnitData.Name, selectedUnitData.BuyVerb, selectedUnitData.Plural),
                "twins", selectedUnitItem.Parent.UnitData.AssetName);
        }
        else
        {
            RemoveActionButtonController(ref LeftActionButtonController);
        }
    }
    private void ShowHideFasterButton()
    {
        // Faster upgrades are paid for in the unit itself. The button appears at a count of 67 and
        // stays once any upgrade is owned, even after the payments drop the count below that.
        if (selectedUnitItem.Count >= 67L || selectedUnitItem.FasterUpgrade.Count > 0)
        {
            AddActionButtonController(ref RightActionButtonController, SCREEN_BUTTON_POSITION.RIGHT, FasterButtonPressed, true, true);

            RightActionButtonController.InitWithDetails(FasterButtonTitle(), selectedUnitItem.FasterUpgrade, "faster",
                string.Format("Each faster upgrade will make your {0} produce twice the amount of {1}.",
                    selectedUnitData.Plural, selectedUnitItem.Child.UnitData.Plural),
                "faster", selectedUnitItem.UnitData.AssetName);

            UpdateFasterButtonTitle();
        }
        else
        {
            RemoveActionButtonController(ref RightActionButtonController);
        }
    }
    /// <summary>
    /// The base runs first, then the buttons are added or removed by unit type. Drone and other
    /// units get the same buttons here and differ only in the hatch text and icons set below.
    /// </summary>
    protected override void SetScreenActionButtons()
    {
        base.SetScreenActionButtons();

        switch (selectedUnitItem.UnitType)
        {
            // Meat and endless units cannot be hatched or upgraded. Returning here also skips
            // ShowHideFasterButton and the hatch button text below.
            case MEAT_UNIT_TYPE.MEAT:
            case MEAT_UNIT_TYPE.ENDLESS:
                RemoveActionButtonController(ref MidActionButtonController);
                RemoveActionButtonController(ref LeftActionButtonController);
                RemoveActionButtonController(ref RightActionButtonController);
                return;

            case MEAT_UNIT_TYPE.DRONE:
                ShowHideTwinsButton();
                AddActionButtonController(ref MidActionButtonController, SCREEN_BUTTON_POSITION.MID, HatchButtonPressed, false, true);
                break;

            default:
                ShowHideTwinsButton();
                AddActionButtonController(ref MidActionButtonController, SCREEN_BUTTON_POSITION.MID, HatchButtonPressed, false, true);
                break;
        }

        ShowHideFasterButton();

        if (selectedUnitItem.UnitType != MEAT_UNIT_TYPE.ENDLESS)
        {
            // Drones cost only larvae and meat. Every other hatchable unit also consumes its child
            // unit, so it gets a third cost icon and different wording.
            if (selectedUnitItem.UnitType == MEAT_UNIT_TYPE.DRONE)
            {
                MidActionButtonController.InitWithDetails(selectedUnitData.BuyVerb, null, selectedUnitData.AssetName,
                    string.Format("Trade meat and larvae to {0} more {1}.", selectedUnitData.BuyVerb, selectedUnitData.Plural),
                    selectedUnitData.AssetName, GS.Larvae.UnitData.AssetName, GS.Meat.UnitData.AssetName);
            }
            else
            {
                MidActionButtonController.InitWithDetails(selectedUnitData.BuyVerb, null, selectedUnitData.AssetName,
                    string.Format("Trade meat and larvae, and sacrifice {0}, to {1} more {2}.",
                        selectedUnitItem.Child.UnitData.Plural, selectedUnitData.BuyVerb, selectedUnitData.Plural),
                    selectedUnitData.AssetName, GS.Larvae.UnitData.AssetName, GS.Meat.UnitData.AssetName, selectedUnitItem.Child.UnitData.AssetName);
            }
        }
    }


    /// <summary>
    /// Returns false without touching labels when the base refuses or nothing is selected.
    /// UpdateHatchUI must run before UpdateScreenInfoLabels, because the advanced text reads the
    /// desired amount and costs that UpdateHatchUI stores.
    /// </summary>
    public override bool UpdateScreenUI()
    {
        if (!base.UpdateScreenUI() || selectedUnitItem == null)
            return false;

        UpdateHatchUI();
        UpdateFasterUI();
        UpdateTwinsUI();
        UpdateScreenInfoLabels();

        return true;
    }

    /// <summary>
    /// Reuses the shared builder by setting Length to 0 before each text. Numbers are wrapped in a
    /// colour tag that "[-]" closes. The owned-count line is always set; the detailed info is built
    /// only when the info mode is not NONE.
    /// </summary>
    protected override void UpdateScreenInfoLabels()
    {
        sb.Length = 0;
        sb.Append("You own ");
        sb.Append("[22FF22]");
        sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.Count, true, true));
        sb.Append("[-]");
        sb.Append(" ");
        // The singular name is used only for exactly one unit. Zero and fractional counts use the
        // plural.
        sb.Append(selectedUnitItem.Count == 1L ? selectedUnitItem.UnitData.Name : selectedUnitItem.UnitData.Plural);

        GlobalUIController.Instance.SetScreenUnitCount(sb.ToString());

        if (GlobalUIController.Instance.ScreenInfoMode != SCREEN_INFO_MODE.NONE)
        {
            sb.Length = 0;

            // Meat is a raw resource, so it only shows its own income. Every other unit shows what
            // its parent produces of it and what it produces of its child.
            if (selectedUnitItem.UnitType == MEAT_UNIT_TYPE.MEAT)
            {
                sb.Append("Earning ");
                sb.Append("[22FF22]");
                sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.TotalProductionPerSecond, true, true));
                sb.Append("[-]");
                sb.Append(" ");
                sb.Append(selectedUnitItem.UnitData.Name);
                sb.Append(" per second.");
            }
            else
            {
                if (selectedUnitItem.TotalProductionPerSecond > 0L)
                {
                    sb.Append("Earning ");
                    sb.Append("[22FF22]");
                    sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.TotalProductionPerSecond, true, true));
                    sb.Append("[-]");
                    sb.Append(" per second from your ");
                    // The parent's name is plural only for counts above one, so a count of exactly
                    // 1 reads "your drone" rather than "your drones".
                    sb.Append(selectedUnitItem.Parent.Count > 1L ? selectedUnitItem.Parent.UnitData.Plural : selectedUnitItem.Parent.UnitData.Name);
                    sb.Append(".\n");
                }

                sb.Append("Each produces ");
                sb.Append("[22FF22]");
                sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.Child.SingleProductionPerSecond, false, true));
                sb.Append("[-]");
                sb.Append(" ");
                sb.Append(selectedUnitItem.Child.SingleProductionPerSecond == 1L ?
                    selectedUnitItem.Child.UnitData.Name : selectedUnitItem.Child.UnitData.Plural);
                sb.Append(" per second.");

                // The "default" baseline line is shown whenever any multiplier listed below could
                // apply. In the condition, && binds tighter than ||, so it reads as (elixir
                // present and active) or noAds.
                bool noAds = GS.PurchaseItemOwned("com.britelix.swarmsimulator.packnoads");
                if (selectedUnitItem.Shards > 0 || selectedUnitItem.FasterMultiplier > 1L ||
                    (selectedUnitItem.ElixirItem != null && selectedUnitItem.ElixirItem.Duration > 0.0f || noAds))
                {
                    sb.Append("\n    ");
                    sb.Append("[22FF22]");
                    sb.Append(NumberFormatting.MegaFormat(selectedUnitData.UnitProduction, true));
                    sb.Append("/s");
                    sb.Append("[-]");
                    sb.Append(" default");
                }

                if (selectedUnitItem.UnitType == MEAT_UNIT_TYPE.DRONE)
                {
                    // The meat elixir bonus is listed under drones, the unit whose child is meat.
                    if (GS.Meat.ElixirItem.Duration > 0.0f)
                    {
                        sb.Append("\n    ");
                        sb.Append("[22FF22]");
                        sb.Append("x");
                        sb.Append(GS.Meat.ElixirItem.ElixirData.ElixirBenefit);
                        sb.Append("[-]");
                        sb.Append(" bonus from ");
                        sb.Append(GS.Meat.ElixirItem.ElixirData.ElixirName);
                        sb.Append(" elixir.");
                    }

                    if (selectedUnitItem.MutationMultiplier > 1L)
                    {
                        sb.Append("\n    ");
                        sb.Append("[22FF22]");
                        sb.Append("x");
                        sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.MutationMultiplier, false, false));
                        sb.Append("[-]");
                        sb.Append(" from drone mutation");
                    }

                    // Doubles once for each invasion unit that was defeated or upgraded and whose
                    // resource type is meat. For example, three such units give 2^3 = x8, and none
                    // gives 1, which hides the line.
                    double divineBenefit = System.Math.Pow(2.0, GS.InvasionUnits.Count(i => i.DefeatedOrUpgradedCount > 0 && ((InvasionUnitData)i.UnitData).ResourceType == RESOURCE_TYPE.MEAT));
                    if (divineBenefit > 1.0)
                    {
                        sb.Append("\n    ");
                        sb.Append("[22FF22]");
                        sb.Append("x");
                        sb.Append(NumberFormatting.MegaFormat(divineBenefit));
                        sb.Append("[-]");
                        sb.Append(" from defeating Swarm Lords");
                    }
                }

                if (selectedUnitItem.FasterMultiplier > 1L)
                {
                    sb.Append("\n    ");
                    sb.Append("[22FF22]");
                    sb.Append("x");
                    sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.FasterMultiplier, true, true));
                    sb.Append("[-]");
                    sb.Append(" faster bonus");
                }

                if (selectedUnitItem.Shards > 0)
                {
                    sb.Append("\n    ");
                    sb.Append("[22FF22]");
                    sb.Append("x");
                    sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.ShardBenefit, false, false));
                    sb.Append("[-]");
                    sb.Append(" carapace shards bonus");
                }

                if (noAds)
                {
                    sb.Append("\n    ");
                    sb.Append("[22FF22]");
                    sb.Append("x2");
                    sb.Append("[-]");
                    sb.Append(" from no ads pack");
                }

                if (selectedUnitItem.Child.TotalProductionPerSecond > 0L)
                {
                    sb.Append("\nIn total, they produce ");
                    sb.Append("[22FF22]");
                    sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.Child.TotalProductionPerSecond, false, true));
                    sb.Append("[-]");
                    sb.Append(" ");
                    sb.Append(selectedUnitItem.Child.TotalProductionPerSecond == 1L ?
                        selectedUnitItem.Child.UnitData.Name : selectedUnitItem.Child.UnitData.Plural);
                    sb.Append(" per second.");
                }

                // Advanced mode adds two sentences. The first gives the share of current stock
                // that the desired hatch would use. The second gives how fast hatching could be
                // sustained from production alone.
                if (GlobalUIController.Instance.ScreenInfoMode == SCREEN_INFO_MODE.ADVANCED)
                {
                    sb.Append("\n");
                    sb.Append(selectedUnitData.ProgressiveBuyVerb.FirstLetterToUpperCase());
                    sb.Append(" ");
                    sb.Append("[22FF22]");
                    sb.Append(NumberFormatting.MegaFormat(desiredUnitsToHatch, true, true));
                    sb.Append("[-]");
                    sb.Append(" ");
                    sb.Append(desiredUnitsToHatch > 1L ? selectedUnitData.Plural : selectedUnitData.Name);
                    sb.Append(" will cost ");
                    if (selectedUnitData.UnitType == MEAT_UNIT_TYPE.DRONE)
                    {
                        sb.Append("[22FF22]");
                        // The cost as a percentage of the floored stock. For example, a larvae
                        // cost of 50 with 200 larvae shows 25%.
                        sb.Append(NumberFormatting.MegaFormat(larvaeCostToHatchDesired / Q.Quad.Floor(GS.Larvae.Count) * 100L, false, false));
                        sb.Append("%");
                        sb.Append("[-]");
                        sb.Append(" of your larvae and ");
                        sb.Append("[22FF22]");
                        sb.Append(NumberFormatting.MegaFormat(meatCostToHatchDesired / Q.Quad.Floor(GS.Meat.Count) * 100L, false, false));
                        sb.Append("%");
                        sb.Append("[-]");
                        sb.Append(" of your meat.");
                    }
                    else
                    {
                        sb.Append("[22FF22]");
                        sb.Append(NumberFormatting.MegaFormat(larvaeCostToHatchDesired / Q.Quad.Floor(GS.Larvae.Count) * 100L, false, false));
                        sb.Append("%");
                        sb.Append("[-]");
                        sb.Append(" of your larvae, ");
                        sb.Append("[22FF22]");
                        sb.Append(NumberFormatting.MegaFormat(meatCostToHatchDesired / Q.Quad.Floor(GS.Meat.Count) * 100L, false, false));
                        sb.Append("%");
                        sb.Append("[-]");
                        sb.Append(" of your meat and ");
                        sb.Append("[22FF22]");
                        sb.Append(NumberFormatting.MegaFormat(unitCostToHatchDesired / Q.Quad.Floor(selectedUnitItem.Child.Count) * 100L, false, false));
                        sb.Append("%");
                        sb.Append("[-]");
                        sb.Append(" of your ");
                        sb.Append(selectedUnitItem.Child.UnitData.Plural);
                        sb.Append(".");
                    }

                    // Works from the cost of a single unit so that rates are per unit. The hatch
                    // rate is the smallest of production divided by cost across the resources. For
                    // example, 1000 meat/s at 100 meat each gives 10/s and 5 larvae/s at 1 each
                    // gives 5/s, so the rate is 5/s.
                    Q.Quad meatCost = MeatCostToHatch(1);
                    Q.Quad larvaeCost = LarvaeCostToHatch(1);
                    Q.Quad unitCost = 0;
                    Q.Quad meatHatchablePerSec = GS.Meat.TotalProductionPerSecond / meatCost;
                    Q.Quad larvaeHatchablePerSec = GS.Larvae.TotalProductionPerSecond / larvaeCost;
                    Q.Quad unitHatchablePerSec = Q.Quad.Min(larvaeHatchablePerSec, meatHatchablePerSec);

                    // Non-drone units are also limited by how fast their child unit is produced.
                    if (selectedUnitItem.UnitType != MEAT_UNIT_TYPE.DRONE)
                    {
                        unitCost = UnitCostToHatch(1);
                        Q.Quad childUnitHatchablePerSec = selectedUnitItem.Child.TotalProductionPerSecond / unitCost;
                        unitHatchablePerSec = Q.Quad.Min(childUnitHatchablePerSec, unitHatchablePerSec);
                    }

                    // At one or more units per second, the time term is just 1. Below that, it is
                    // the seconds per unit, e.g. a rate of 0.25/s gives 4 seconds. The sentence is
                    // skipped when that time is infinite.
                    Q.Quad amountTimePercent = unitHatchablePerSec >= 1L ? 1L : 1L / unitHatchablePerSec;
                    if (!Q.Quad.IsInfinity(amountTimePercent))
                    {
                        sb.Append("\nYou can ");
                        sb.Append(selectedUnitData.BuyVerb);
                        sb.Append(" ");
                        sb.Append("[22FF22]");
                        if (unitHatchablePerSec >= 1L)
                        {
                            sb.Append(NumberFormatting.MegaFormat(unitHatchablePerSec, true, true));
                            sb.Append("[-]");
                            sb.Append(" ");
                            sb.Append(selectedUnitData.Plural);
                            sb.Append(" per second using ");
                        }
                        else
                        {
                            sb.Append("1");
                            sb.Append("[-]");
                            sb.Append(" ");
                            sb.Append(selectedUnitData.Name);
                            sb.Append(" in ");
                            sb.Append("[22FF22]");
                            sb.Append(NumberFormatting.MegaFormat(amountTimePercent, false, false));
                            sb.Append("[-]");
                            sb.Append(" seconds using ");
                        }
                        sb.Append("[22FF22]");
                        // The share of each production stream used at the computed rate, cost ×
                        // rate / production × 100. The limiting resource therefore shows 100%, and
                        // the others show less.
                        sb.Append(NumberFormatting.MegaFormat(larvaeCost * unitHatchablePerSec / GS.Larvae.TotalProductionPerSecond * 100L, false, false));
                        sb.Append("%");
                        sb.Append("[-]");
                        sb.Append(" of your larvae");
                        sb.Append((selectedUnitItem.UnitType == MEAT_UNIT_TYPE.DRONE ? " and " : ", "));
                        sb.Append("[22FF22]");
                        sb.Append(NumberFormatting.MegaFormat(meatCost * unitHatchablePerSec / GS.Meat.TotalProductionPerSecond * 100L, false, false));
                        sb.Append("%");
                        sb.Append("[-]");
                        sb.Append(" of your meat");

                        if (selectedUnitItem.UnitType == MEAT_UNIT_TYPE.DRONE)
                        {
                            sb.Append(" production.");
                        }
                        else
                        {
                            sb.Append(" and ");
                            sb.Append("[22FF22]");
                            sb.Append(NumberFormatting.MegaFormat(unitCost * unitHatchablePerSec / selectedUnitItem.Child.TotalProductionPerSecond * 100L, false, false));
                            sb.Append("%");
                            sb.Append("[-]");
                            sb.Append(" of your ");
                            sb.Append(selectedUnitItem.Child.UnitData.Plural);
                            sb.Append(" production.");
                        }
                    }
                }
            }

            GlobalUIController.Instance.SetScreenInfo(sb.ToString());
        }
    }
    /// <summary>
    /// The shard counter appears only for non-endless units, and only once the player has earned
    /// any shards at all.
    /// </summary>
    public override void UpdateShardsUI()
    {
        if (selectedUnitItem.UnitType != MEAT_UNIT_TYPE.ENDLESS && GS.PlayerStats[(int)PLAYER_STAT_TYPE.SHARDS_EARNED] > 0L)
        {
            GlobalUIController.Instance.ShardsUI.SetActive(true);
            GlobalUIController.Instance.ShardsCountLabel.text = NumberFormatting.MegaFormat(selectedUnitItem.Shards, true);
        }
        else
        {
            GlobalUIController.Instance.ShardsUI.SetActive(false);
        }
    }


    /// <summary>
    /// Only runs while the faster button exists. The quantity, cost and affordability are computed
    /// exactly as FasterButtonPressed and BuyFasterUpgradesForUnit do, so the displayed cost
    /// matches what a press would deduct from the unit's own count.
    /// </summary>
    private void UpdateFasterUI()
    {
        if (RightActionButtonController == null)
            return;

        int maxPossibleFasterUpgrades = selectedUnitItem.MaxPossibleFasterUpgrades();
        // The quantity is capped by MAX_POSSIBLE_UPGRADES before the cast to int.
        int buyQtyDesired = (int)Q.Quad.Min(Constants.MAX_POSSIBLE_UPGRADES,
            SBUtils.DesiredGivenMaxPossible(maxPossibleFasterUpgrades, RightActionButtonController.BuyQtyController.BuyQtyInfo, selectedUnitItem.FasterUpgrade.Count));

        Q.Quad cost = SBUtils.UpgradeCost(buyQtyDesired, 1d, selectedUnitItem.FasterUpgrade.Count, 666d, 0, 66d);
        bool canBuy = maxPossibleFasterUpgrades >= buyQtyDesired && buyQtyDesired > 0;

        RightActionButtonController.UpdateUI(new AffordableQty(buyQtyDesired, canBuy, AFFORDABLE_PREFIX_TYPE.PLUS), new AffordableQty(cost, canBuy, AFFORDABLE_PREFIX_TYPE.PLUS));

        // costLarger is the price of every upgrade currently affordable. The count left after
        // paying it, the price of one more upgrade (computed with maxPossibleFasterUpgrades as the
        // fifth argument) and the unit's production rate feed the progress display.
        Q.Quad costLesser = SBUtils.UpgradeCost(1d, 1d, selectedUnitItem.FasterUpgrade.Count, 666d, maxPossibleFasterUpgrades, 66d);
        Q.Quad costLarger = SBUtils.UpgradeCost(maxPossibleFasterUpgrades, 1d, selectedUnitItem.FasterUpgrade.Count, 666d, 0, 66d);

        RightActionButtonController.UpdateProgress(selectedUnitItem.Count - costLarger, costLesser, selectedUnitItem.TotalProductionPerSecond);
    }
    /// <summary>
    /// Recomputes the quantity instead of trusting the displayed one. A press plays the error sound
    /// and buys nothing when the quantity is zero or more than is affordable.
    /// </summary>
    public void FasterButtonPressed()
    {
        int maxPossibleFasterUpgrades = selectedUnitItem.MaxPossibleFasterUpgrades();
        int buyQtyDesired = (int)Q.Quad.Min(Constants.MAX_POSSIBLE_UPGRADES,
            SBUtils.DesiredGivenMaxPossible(maxPossibleFasterUpgrades, RightActionButtonController.BuyQtyController.BuyQtyInfo, selectedUnitItem.FasterUpgrade.Count));

        if (maxPossibleFasterUpgrades < buyQtyDesired || buyQtyDesired == 0)
        {
            AudioController.PlayErrorSFX();
            return;
        }

        AudioController.PlaySelectSFX();
        BuyFasterUpgradesForUnit(selectedUnitItem, buyQtyDesired);
    }
    /// <summary>
    /// The cost is computed from the upgrade count before it is increased, so it prices the next
    /// `desired` levels from the current one. The child is recalculated afterwards because the
    /// faster multiplier changes the child's production. Button refreshes only apply when ui is the
    /// selected unit, because UpgradeAllFaster also passes other units.
    /// </summary>
    private void BuyFasterUpgradesForUnit(MeatUnitItem ui, int desired)
    {
        Q.Quad cost = SBUtils.UpgradeCost(desired, 1d, ui.FasterUpgrade.Count, 666d, 0, 66d);
        ui.FasterUpgrade.Count += desired;
        ui.Count -= cost;

        ui.UpdateFasterMultiplier();

        ui.Child.UpdateUnitCalculations();

        if (selectedUnitItem == ui)
        {
            RightActionButtonController.ResetCachedCosts();
            UpdateFasterButtonTitle();
            RightActionButtonController.ShowFloatingBuyQty(desired, "faster", true);
        }

        GlobalUIController.Instance.UpdateUI();
    }
    private void UpdateFasterButtonTitle()
    {
        RightActionButtonController.TitleText = FasterButtonTitle();
    }
    /// <summary>
    /// For example, "FASTER" with no upgrades and "FASTER 3" after three.
    /// </summary>
    private string FasterButtonTitle()
    {
        return "FASTER" + (selectedUnitItem.FasterUpgrade.Count > 0 ? " " + selectedUnitItem.FasterUpgrade.Count : string.Empty);
    }


    /// <summary>
    /// Mirrors UpdateFasterUI, but the cost uses the unit's TwinsCostRatio and is paid in parent
    /// units, so the progress uses the parent's count and production.
    /// </summary>
    private void UpdateTwinsUI()
    {
        if (LeftActionButtonController == null)
            return;

        int maxPossibleTwinUpgrades = selectedUnitItem.MaxPossibleTwinUpgrades();
        int buyQtyDesired = (int)Q.Quad.Min(Constants.MAX_POSSIBLE_UPGRADES,
            SBUtils.DesiredGivenMaxPossible(maxPossibleTwinUpgrades, LeftActionButtonController.BuyQtyController.BuyQtyInfo, selectedUnitItem.TwinsUpgrade.Count));

        Q.Quad cost = SBUtils.UpgradeCost(buyQtyDesired, 1d, selectedUnitItem.TwinsUpgrade.Count, selectedUnitItem.TwinsCostRatio, 0, 1d);
        Q.Quad parentCount = selectedUnitItem.Parent.Count;
        bool canBuy = maxPossibleTwinUpgrades >= buyQtyDesired && buyQtyDesired > 0;

        LeftActionButtonController.UpdateUI(new AffordableQty(buyQtyDesired, canBuy, AFFORDABLE_PREFIX_TYPE.PLUS), new AffordableQty(cost, canBuy, AFFORDABLE_PREFIX_TYPE.PLUS));

        Q.Quad costLesser = SBUtils.UpgradeCost(1d, 1d, selectedUnitItem.TwinsUpgrade.Count, selectedUnitItem.TwinsCostRatio, maxPossibleTwinUpgrades, 1d);
        Q.Quad costLarger = SBUtils.UpgradeCost(maxPossibleTwinUpgrades, 1d, selectedUnitItem.TwinsUpgrade.Count, selectedUnitItem.TwinsCostRatio, 0, 1d);

        LeftActionButtonController.UpdateProgress(parentCount - costLarger, costLesser, selectedUnitItem.Parent.TotalProductionPerSecond);
    }
    /// <summary>
    /// The same checks as FasterButtonPressed, applied to the twins quantity.
    /// </summary>
    public void TwinsButtonPressed()
    {
        int maxPossibleTwinUpgrades = selectedUnitItem.MaxPossibleTwinUpgrades();
        int buyQtyDesired = (int)Q.Quad.Min(Constants.MAX_POSSIBLE_UPGRADES,
            SBUtils.DesiredGivenMaxPossible(maxPossibleTwinUpgrades, LeftActionButtonController.BuyQtyController.BuyQtyInfo, selectedUnitItem.TwinsUpgrade.Count));

        if (maxPossibleTwinUpgrades < buyQtyDesired || buyQtyDesired == 0)
        {
            AudioController.PlayErrorSFX();
            return;
        }

        AudioController.PlaySelectSFX();
        BuyTwinsUpgradesForUnit(selectedUnitItem, buyQtyDesired);
    }
    /// <summary>
    /// Prices from the current twins level before incrementing it, then takes the cost from the
    /// parent's count. Unlike the faster purchase, no child recalculation follows here.
    /// </summary>
    private void BuyTwinsUpgradesForUnit(MeatUnitItem ui, int desired)
    {
        Q.Quad cost = SBUtils.UpgradeCost(desired, 1d, ui.TwinsUpgrade.Count, ui.TwinsCostRatio, 0, 1d);
        ui.TwinsUpgrade.Count += desired;
        ui.Parent.Count -= cost;

        ui.UpdateTwinsMultiplier();

        if (selectedUnitItem == ui)
        {
            LeftActionButtonController.ResetCachedCosts();
            UpdateTwinsButtonTitle();
            LeftActionButtonController.ShowFloatingBuyQty(desired, "twins", true);
        }

        GlobalUIController.Instance.UpdateUI();
    }
    private void UpdateTwinsButtonTitle()
    {
        LeftActionButtonController.TitleText = TwinsButtonTitle();
    }
    /// <summary>
    /// For example, "TWINS" with no upgrades and "TWINS 2" after two.
    /// </summary>
    private string TwinsButtonTitle()
    {
        return "TWINS" + (selectedUnitItem.TwinsUpgrade.Count > 0 ? " " + selectedUnitItem.TwinsUpgrade.Count : string.Empty);
    }


    /// <summary>
    /// Stores the desired amount and its costs for the info text as well as the button. Each cost
    /// is flagged affordable on its own by comparing it with the current stock of that resource.
    /// </summary>
    private void UpdateHatchUI()
    {
        if (MidActionButtonController == null)
            return;

        Q.Quad maxPossible = MaxPossibleToHatch();

        desiredUnitsToHatch = SBUtils.DesiredGivenMaxPossible(maxPossible, MidActionButtonController.BuyQtyController.BuyQtyInfo, selectedUnitItem.Count);
        bool canBuy = maxPossible >= desiredUnitsToHatch && desiredUnitsToHatch > 0;

        meatCostToHatchDesired = MeatCostToHatch(desiredUnitsToHatch);
        larvaeCostToHatchDesired = LarvaeCostToHatch(desiredUnitsToHatch);

        if (selectedUnitItem.UnitType == MEAT_UNIT_TYPE.DRONE)
        {
            MidActionButtonController.UpdateUI(new AffordableQty(desiredUnitsToHatch, canBuy, AFFORDABLE_PREFIX_TYPE.PLUS),
                new AffordableQty(larvaeCostToHatchDesired, larvaeCostToHatchDesired <= GS.Larvae.Count, AFFORDABLE_PREFIX_TYPE.PLUS),
                new AffordableQty(meatCostToHatchDesired, meatCostToHatchDesired <= GS.Meat.Count, AFFORDABLE_PREFIX_TYPE.PLUS));
        }
        else
        {
            unitCostToHatchDesired = UnitCostToHatch(desiredUnitsToHatch);
            MidActionButtonController.UpdateUI(new AffordableQty(desiredUnitsToHatch, canBuy, AFFORDABLE_PREFIX_TYPE.PLUS),
                new AffordableQty(larvaeCostToHatchDesired, larvaeCostToHatchDesired <= GS.Larvae.Count, AFFORDABLE_PREFIX_TYPE.PLUS),
                new AffordableQty(meatCostToHatchDesired, meatCostToHatchDesired <= GS.Meat.Count, AFFORDABLE_PREFIX_TYPE.PLUS),
                new AffordableQty(unitCostToHatchDesired, unitCostToHatchDesired <= selectedUnitItem.Child.Count, AFFORDABLE_PREFIX_TYPE.PLUS));
        }
    }
    /// <summary>
    /// Cost = amount ÷ entomologist bonus ÷ twins multiplier × meat cost per unit. For example, 8
    /// units with multiplier 4, meat cost 10 and no bonus cost 8 / 4 × 10 = 20 meat. A bonus of 1.0
    /// or less is ignored.
    /// </summary>
    private Q.Quad MeatCostToHatch(Q.Quad numberToBuy)
    {
        if (entomologistBonus > 1.0f)
            numberToBuy /= entomologistBonus;

        return numberToBuy / selectedUnitItem.TwinsMultiplier * selectedUnitData.MeatCost;
    }
    /// <summary>
    /// One larva per unit before discounts, so 8 units at twins multiplier 4 cost 2 larvae.
    /// </summary>
    private Q.Quad LarvaeCostToHatch(Q.Quad numberToBuy)
    {
        if (entomologistBonus > 1.0f)
            numberToBuy /= entomologistBonus;

        return numberToBuy / selectedUnitItem.TwinsMultiplier;
    }
    /// <summary>
    /// The same discounts applied to the child units consumed, priced by UnitCost.
    /// </summary>
    private Q.Quad UnitCostToHatch(Q.Quad numberToBuy)
    {
        if (entomologistBonus > 1.0f)
            numberToBuy /= entomologistBonus;

        return numberToBuy / selectedUnitItem.TwinsMultiplier * selectedUnitData.UnitCost;
    }
    /// <summary>
    /// The costs depend only on the hatched amount, not on the unit's count, so adding the units
    /// before deducting gives the same totals.
    /// </summary>
    public void HatchButtonPressed()
    {
        Q.Quad maxPossible = MaxPossibleToHatch();
        Q.Quad buyQtyDesired = SBUtils.DesiredGivenMaxPossible(maxPossible, MidActionButtonController.BuyQtyController.BuyQtyInfo, selectedUnitItem.Count);

        if (buyQtyDesired > maxPossible || buyQtyDesired == 0)
        {
            AudioController.PlayErrorSFX();
            return;
        }

        AudioController.PlaySelectSFX();
        selectedUnitItem.AdjustCountAndPlayerStat(buyQtyDesired, false);

        GS.Larvae.Count -= LarvaeCostToHatch(buyQtyDesired);
        GS.Meat.Count -= MeatCostToHatch(buyQtyDesired);

        // Drones consume no child unit; every other type pays in its child as well.
        if (selectedUnitItem.UnitType != MEAT_UNIT_TYPE.DRONE)
            selectedUnitItem.Child.Count -= UnitCostToHatch(buyQtyDesired);

        if (entomologistBonus > 1.0f)
            SpawnEntomologistFloatingLabels(MidActionButtonController, buyQtyDesired, selectedUnitData);
        else
            MidActionButtonController.ShowFloatingBuyQty(buyQtyDesired, selectedUnitData.AssetName, true);

        // Re-run because hatching can lift the count to the point where the faster button appears.
        ShowHideFasterButton();

        if (selectedUnitItem.UnitType == MEAT_UNIT_TYPE.QUEEN)
            GS.CheckTerritoryScreenUnlock();

        GlobalUIController.Instance.UpdateUI();
    }
    /// <summary>
    /// The inverse of the cost functions. For example, 100 meat at cost 10 with twins 2 affords 100
    /// / (10 / 2) = 20. 5 larvae affords 5 × 2 = 10. The minimum is 10, a bonus of 1.5 makes it 15,
    /// and the floor keeps it whole. Checking back, 15 units cost 15 / 1.5 / 2 = 5 larvae.
    /// </summary>
    private Q.Quad MaxPossibleToHatch()
    {
        Q.Quad meatCanAfford = GS.Meat.Count / (selectedUnitData.MeatCost / selectedUnitItem.TwinsMultiplier);
        Q.Quad larvaeCanAfford = GS.Larvae.Count * selectedUnitItem.TwinsMultiplier;
        Q.Quad maxPossible = Q.Quad.Min(larvaeCanAfford, meatCanAfford);

        if (selectedUnitItem.UnitType != MEAT_UNIT_TYPE.DRONE)
        {
            Q.Quad unitCanAfford = selectedUnitItem.Child.Count / (selectedUnitData.UnitCost / selectedUnitItem.TwinsMultiplier);
            maxPossible = Q.Quad.Min(unitCanAfford, maxPossible);
        }


        if (entomologistBonus > 1.0f)
            maxPossible *= entomologistBonus;

        return Q.Quad.Floor(maxPossible);
    }


    /// <summary>
    /// Tries the selected unit first, then every unlocked non-endless unit, and collects one "Name
    /// +n, " entry per purchase into a single notification.
    /// </summary>
    public void UpgradeAllFaster()
    {
        StringBuilder upgraded = new StringBuilder();

        TryToUpgradeFasterForUnitItem(selectedUnitItem, upgraded);
        foreach (MeatUnitItem ui in GS.MeatUnits)
        {
            if (!ui.Unlocked || ui.UnitType == MEAT_UNIT_TYPE.ENDLESS)
                continue;

            TryToUpgradeFasterForUnitItem(ui, upgraded);
        }

        if (upgraded.Length > 0)
        {
            // Drops the trailing ", " from the last entry and ends the list with a period. Nothing
            // is shown when no unit was upgraded.
            upgraded.Length -= 2;
            upgraded.Append(".");
            NotificationsController.Instance.SpawnGenericNotification("Upgrades!", upgraded.ToString(), "faster", UI_ATLAS.ONE);
        }
    }
    private void TryToUpgradeFasterForUnitItem(MeatUnitItem unitItem, StringBuilder upgraded)
    {
        // A fixed percentage preference of 100 replaces the button's own setting, so each unit
        // buys as many upgrades as it can afford, up to MAX_POSSIBLE_UPGRADES.
        ScreenButtonBuyQtyInfo qtyInfo = new ScreenButtonBuyQtyInfo(BUY_QTY_PREFERENCE.PERCENTAGE, BUY_QTY_PREFERENCE.CUSTOM_PERCENTAGE, 100, 100);
        int maxPossibleFasterUpgrades = unitItem.MaxPossibleFasterUpgrades();
        int buyQtyDesired = (int)Q.Quad.Min(Constants.MAX_POSSIBLE_UPGRADES,
            SBUtils.DesiredGivenMaxPossible(maxPossibleFasterUpgrades, qtyInfo, unitItem.FasterUpgrade.Count));

        bool canBuy = maxPossibleFasterUpgrades >= buyQtyDesired && buyQtyDesired > 0;
        if (canBuy)
        {
            BuyFasterUpgradesForUnit(unitItem, buyQtyDesired);
            upgraded.Append(unitItem.UnitData.Name.FirstLettersOfWordsToUpperCase());
            upgraded.Append(" +");
            upgraded.Append("[22FF22]");
            upgraded.Append(buyQtyDesired);
            upgraded.Append("[-]");
            upgraded.Append(", ");
        }
    }


    /// <summary>
    /// The twins counterpart of UpgradeAllFaster, with the same order, filter and notification
    /// format.
    /// </summary>
    public void UpgradeAllTwins()
    {
        StringBuilder upgraded = new StringBuilder();

        TryToUpgradeTwinsForUnitItem(selectedUnitItem, upgraded);
        foreach (MeatUnitItem ui in GS.MeatUnits)
        {
            if (!ui.Unlocked || ui.UnitType == MEAT_UNIT_TYPE.ENDLESS)
                continue;

            TryToUpgradeTwinsForUnitItem(ui, upgraded);
        }

        if (upgraded.Length > 0)
        {
            upgraded.Length -= 2;
            upgraded.Append(".");
            NotificationsController.Instance.SpawnGenericNotification("Upgrades!", upgraded.ToString(), "twins", UI_ATLAS.ONE);
        }
    }
    private void TryToUpgradeTwinsForUnitItem(MeatUnitItem unitItem, StringBuilder upgraded)
    {
        // The same 100 percent preference as the faster version. Twins upgrades are paid from each
        // unit's parent.
        ScreenButtonBuyQtyInfo qtyInfo = new ScreenButtonBuyQtyInfo(BUY_QTY_PREFERENCE.PERCENTAGE, BUY_QTY_PREFERENCE.CUSTOM_PERCENTAGE, 100, 100);
        int maxPossibleTwinUpgrades = unitItem.MaxPossibleTwinUpgrades();
        int buyQtyDesired = (int)Q.Quad.Min(Constants.MAX_POSSIBLE_UPGRADES,
            SBUtils.DesiredGivenMaxPossible(maxPossibleTwinUpgrades, qtyInfo, unitItem.TwinsUpgrade.Count));

        bool canBuy = maxPossibleTwinUpgrades >= buyQtyDesired && buyQtyDesired > 0;
        if (canBuy)
        {
            BuyTwinsUpgradesForUnit(unitItem, buyQtyDesired);
            upgraded.Append(unitItem.UnitData.Name.FirstLettersOfWordsToUpperCase());
            upgraded.Append(" +");
            upgraded.Append("[22FF22]");
            upgraded.Append(buyQtyDesired);
            upgraded.Append("[-]");
            upgraded.Append(", ");
        }
    }
}
