/*
 * Drives one button of the buy-quantity radial menu. On init it casts the generic action item to
 * BuyQtyRadialMenuActionItem, then fills the quantity label, the custom caption and the tooltip
 * from the Preference and Qty in its BuyQtyDetails. Running the callback refreshes all of these
 * after the base class has invoked the item's Callback, so a quantity changed by that callback
 * shows at once.
 */
using System;
using UnityEngine;

public class BuyQtyRadialMenuButtonController : RadialMenuButtonController
{
    public UILabel QtyLabel;
    public UILabel CustomLabel;
    public BuyQtyRadialMenuActionItem BuyQtyRadialMenuActionItem;

    public override void InitWithDetails(float delay, RadialMenuActionItem actionItem, Vector3 startPosition, Vector3 displayPosition)
    {
        base.InitWithDetails(delay, actionItem, startPosition, displayPosition);
        
        // This is a direct cast, so passing any other RadialMenuActionItem subtype throws
        // InvalidCastException here, before any label is set.
        BuyQtyRadialMenuActionItem = (BuyQtyRadialMenuActionItem) actionItem;

        UpdateButtonUI();
    }

    //called when when we want to visually update the buy qty button
    //label text, tooltip, sprites, etc
    private void UpdateButtonUI()
    {
        SetButtonLabel();
        SetTooltipDescription();
    }

    private void SetButtonLabel()
    {
        // PERCENTAGE leaves the caption empty, while the three CUSTOM_ kinds set it to "Custom:"
        // with two line breaks, and SET_CUSTOM_QTY shows caption text only. For example, Qty 50
        // with CUSTOM_PERCENTAGE gives MegaFormat of 50 followed by "%" plus the "Custom:"
        // caption.
        switch (BuyQtyRadialMenuActionItem.BuyQtyDetails.Preference)
        {
            case BUY_QTY_PREFERENCE.PERCENTAGE:
                QtyLabel.text = NumberFormatting.MegaFormat(BuyQtyRadialMenuActionItem.BuyQtyDetails.Qty) + "%";
                CustomLabel.text = string.Empty;
                break;
            case BUY_QTY_PREFERENCE.CUSTOM_PERCENTAGE:
                QtyLabel.text = NumberFormatting.MegaFormat(BuyQtyRadialMenuActionItem.BuyQtyDetails.Qty) + "%";
                CustomLabel.text = "Custom:\n\n";
                break;
            case BUY_QTY_PREFERENCE.CUSTOM_INTEGER:
                QtyLabel.text = NumberFormatting.MegaFormat(BuyQtyRadialMenuActionItem.BuyQtyDetails.Qty);
                CustomLabel.text = "Custom:\n\n";
                break;
            case BUY_QTY_PREFERENCE.CUSTOM_MAX_INTEGER:
                // Only CUSTOM_MAX_INTEGER prefixes the number with "@", which matches the "Buy up
                // to" wording of its tooltip.
                QtyLabel.text = "@" + NumberFormatting.MegaFormat(BuyQtyRadialMenuActionItem.BuyQtyDetails.Qty);
                CustomLabel.text = "Custom:\n\n";
                break;
            case BUY_QTY_PREFERENCE.SET_CUSTOM_QTY:
                QtyLabel.text = string.Empty;
                CustomLabel.text = "Set\nCustom\nQty";
                break;
            default:
                // A Preference value that is not listed throws, so a new enum member needs a case
                // both here and in SetTooltipDescription.
                throw new ArgumentOutOfRangeException();
        }
    }

    //called when we want to set the tooltip description visible text
    public override void SetTooltipDescription()
    {
        var displayText = String.Empty;

        // PERCENTAGE and CUSTOM_PERCENTAGE produce the same tooltip wording, and only their labels
        // differ.
        switch (BuyQtyRadialMenuActionItem.BuyQtyDetails.Preference)
        {
            case BUY_QTY_PREFERENCE.PERCENTAGE:
                displayText = string.Format("Buy {0}% option.", NumberFormatting.MegaFormat(BuyQtyRadialMenuActionItem.BuyQtyDetails.Qty));
                break;
            case BUY_QTY_PREFERENCE.CUSTOM_INTEGER:
                displayText = string.Format("Buy {0} option.", NumberFormatting.MegaFormat(BuyQtyRadialMenuActionItem.BuyQtyDetails.Qty));
                break;
            case BUY_QTY_PREFERENCE.CUSTOM_MAX_INTEGER:
                displayText = string.Format("Buy up to {0} option.", NumberFormatting.MegaFormat(BuyQtyRadialMenuActionItem.BuyQtyDetails.Qty));
                break;
            case BUY_QTY_PREFERENCE.CUSTOM_PERCENTAGE:
                displayText = string.Format("Buy {0}% option.", NumberFormatting.MegaFormat(BuyQtyRadialMenuActionItem.BuyQtyDetails.Qty));
                break;
            case BUY_QTY_PREFERENCE.SET_CUSTOM_QTY:
                displayText = "Change the custom quantity.";
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        
        //set description on tooltip component
        TooltipTool.TooltipText = displayText;
    }
    /// <summary>
    /// Because this is YES on every tick, the base Update colours the button with the actionable
    /// blue after each init, and ExecuteCallback never takes its error-sound branch.
    /// </summary>
    public override void CheckIfButtonActionable()
    {
        base.CheckIfButtonActionable();
        
        //i.e. always actionable
        Actionable = ACTIONABLE.YES;
    }

    //called when we execute the button's callback
    public override void ExecuteCallback()
    {
        // The base call runs the Callback and may close the parent menu, and the refresh comes
        // after it so it picks up any change the callback made to BuyQtyDetails.
        base.ExecuteCallback();
        
        //update UI
        UpdateButtonUI();
    }
}
