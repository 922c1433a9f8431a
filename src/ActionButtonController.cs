/*
 * Drives a unit-screen action button that shows what a purchase yields and what it costs, and
 * redraws its labels only when the shown values change. InitWithDetails resets the caches, sets
 * the title, icon, tooltip and optional upgrade control, and stores up to three cost icon names.
 * UpdateUI and UpdateProgress are then called again and again with fresh values; they compare
 * these with the cached ones before rebuilding text in the StringBuilder shared from the base
 * class. NumberFormatChanged clears the caches so that the next update rewrites the labels in the
 * new format.
 */
using System;
using UnityEngine;

/// <summary>
/// Pairs a quantity with whether the player can afford it; AffordablePrefixType picks the '+' or
/// 'x' sign placed in front of a buy quantity.
/// </summary>
public struct AffordableQty
{
    public Quadruple.Quad Qty;
    public bool Afforable;
    public AFFORDABLE_PREFIX_TYPE AffordablePrefixType;

    public AffordableQty(Quadruple.Quad qty, bool affordable,
        AFFORDABLE_PREFIX_TYPE affordablePrefixType = AFFORDABLE_PREFIX_TYPE.PLUS)
    {
        Qty = qty;
        Afforable = affordable;
        AffordablePrefixType = affordablePrefixType;
    }
}

public class ActionButtonController : UnitScreenUIController
{
    public UILabel BuyQuantityLabel;
    public UILabel CostsLabel;
    public UIProgressBar ProgressBar;
    public UILabel ProgressBarLabel;

    private string _titleText = string.Empty;
    private string[] costsIcons = new string[3];
    /// <summary>
    /// Holds the last drawn costs, one slot for each cost icon; UpdateUI indexes it by cost
    /// position, so it can hold at most three costs.
    /// </summary>
    private AffordableQty[] cachedCosts = new AffordableQty[3];
    /// <summary>
    /// -1 means nothing has been drawn yet, so the first UpdateProgress call with non-negative
    /// amounts always redraws.
    /// </summary>
    private double cachedProgress = -1f;

    public string TitleText
    {
        get => _titleText;
        set
        {
            _titleText = value;
            TitleLabel.text = value;
        }
    }

    public void InitWithDetails(string titleLabelText, UpgradeItem upgradeItem, string actionButtonIcon, string tooltipText,
        string buyQuantityIconName, string costQuantityIconName1, string costQuantityIconName2 = null, string costQuantityIconName3 = null)
    {
        ResetCachedCosts();
        TitleText = titleLabelText;
        UpgradeAvailableButton.gameObject.SetActive(upgradeItem != null);
        if (upgradeItem != null)
        {
            UpgradeController.Init(upgradeItem);
        }

        ButtonIcon.spriteName = actionButtonIcon;
        TooltipTool.TooltipText = tooltipText;

        costsIcons[0] = costQuantityIconName1;
        costsIcons[1] = costQuantityIconName2;
        costsIcons[2] = costQuantityIconName3;
    }

    /// <summary>
    /// Qty -1 with Afforable false is the unset marker; a later value with any other quantity, or
    /// with Afforable true, forces a redraw.
    /// </summary>
    public void ResetCachedCosts()
    {
        cachedBuyQty = new AffordableQty(-1, false);
        cachedCosts = new[] { new AffordableQty(-1, false), new AffordableQty(-1, false), new AffordableQty(-1, false) };
    }

    public void UpdateBuyQtyUI(AffordableQty buyQty)
    {
        // Only Qty and Afforable are compared, so a change in the prefix type alone leaves the
        // label unchanged.
        if (buyQty.Qty != cachedBuyQty.Qty || buyQty.Afforable != cachedBuyQty.Afforable)
        {
            sb.Length = 0;
            sb.Append(buyQty.Afforable ? "[22FF22]" : "[DDDDDD]");
            sb.Append(buyQty.AffordablePrefixType == AFFORDABLE_PREFIX_TYPE.PLUS ? "+" : "x");
            sb.Append(NumberFormatting.MegaFormat(buyQty.Qty));
            BuyQuantityLabel.text = sb.ToString();
            cachedBuyQty = buyQty;
            SBUtils.SetDefaultButtonColors(Button, buyQty.Afforable ? Constants.TRANSPARENT_BLUE_COLOR : Constants.TRANSPARENT_GREY_COLOR);
        }

        if (UpgradeController != null)
        {
            UpgradeController.SetAvailabilityState();
        }
    }

    public void UpdateUI(AffordableQty buyQty, params AffordableQty[] costs)
    {
        UpdateBuyQtyUI(buyQty);

        var shouldUpdateCosts = false;
        // Stops at the first cost that differs from its cache slot; if none differ, the whole
        // costs label is left as it is.
        for (var i = 0; i < costs.Length; i++)
        {
            var cost = costs[i];
            if (cost.Qty != cachedCosts[i].Qty || cost.Afforable != cachedCosts[i].Afforable)
            {
                shouldUpdateCosts = true;
                break;
            }
        }

        if (!shouldUpdateCosts)
            return;

        sb.Length = 0;
        for (var i = 0; i < costs.Length; i++)
        {
            var cost = costs[i];
            if (i > 0)
            {
                sb.Append("\n");
            }

            sb.Append(cost.Afforable ? "[22FF22]" : "[DDDDDD]");
            sb.Append("-");
            // A quantity of -1 is shown as the word All instead of a number.
            sb.Append(cost.Qty == -1 ? "All" : NumberFormatting.MegaFormat(cost.Qty, cost.Qty >= 1));
            sb.Append("#");
            // Uses the icon name stored at the same index by InitWithDetails; the second and third
            // may be null, which appends nothing.
            sb.Append(costsIcons[i]);

            cachedCosts[i] = cost;
        }

        CostsLabel.text = sb.ToString();

        if (UpgradeController != null)
        {
            UpgradeController.SetAvailabilityState();
        }
    }

    public void UpdateProgress(Quadruple.Quad current, Quadruple.Quad target, Quadruple.Quad earningRate)
    {
        // The ratio is clamped to 1. For example, current 50 of target 200 gives 0.25 and a label
        // of MegaFormat(25) plus '%'. With earningRate 10, the remaining 150 take 15 seconds, and
        // that time is appended only while the rate is positive and the ratio is below 1.
        var currentProgress = System.Math.Min(1, (double) (current / target));
        var secondsToTarget = (double) ((target - current) / earningRate);
        if (cachedProgress != currentProgress)
        {
            cachedProgress = currentProgress;
            ProgressBar.value = (float) currentProgress;
            ProgressBarLabel.text = NumberFormatting.MegaFormat(currentProgress * 100) + "%" +
                                    (earningRate > 0 && currentProgress < 1
                                        ? " " + SBUtils.FormatSecondsAsTimeString(secondsToTarget)
                                        : string.Empty);
        }
    }

    protected override void NumberFormatChanged()
    {
        cachedProgress = -1;
        // Replacing the caches with default values makes differing costs redraw in the new number
        // format; the base call then clears the buy quantity cache.
        cachedCosts[0] = cachedCosts[1] = cachedCosts[2] = new AffordableQty();
        base.NumberFormatChanged();
    }
}
