/*
 * Drives one button of the upgrade radial menu. On init it casts the action item to
 * UpgradeRadialMenuActionItem, then sets an overlay sprite, a tooltip and a base icon from its
 * UPGRADE_OPTION. The three switches over that enum each throw on a value they do not list, so a
 * new option needs a case in all three. Running the callback refreshes all three after the base
 * class has invoked the item's Callback.
 */
using System;
using UnityEngine;

public class UpgradeRadialMenuButtonController : RadialMenuButtonController
{
    public UISprite ButtonIcon;
    public UISprite ButtonIconOverlay;
    public UpgradeRadialMenuActionItem UpgradeRadialMenuActionItem;

    public override void InitWithDetails(float delay, RadialMenuActionItem actionItem, Vector3 startPosition, Vector3 displayPosition)
    {
        base.InitWithDetails(delay, actionItem, startPosition, displayPosition);

        // This is a direct cast, so passing another RadialMenuActionItem subtype throws
        // InvalidCastException before any sprite is set.
        UpgradeRadialMenuActionItem = (UpgradeRadialMenuActionItem) actionItem;

        UpdateButtonUI();
    }

    //called when when we want to visually update the upgrade radial menu button
    //label text, tooltip, sprites, etc
    private void UpdateButtonUI()
    {
        SetButtonIconOverlay();
        SetTooltipDescription();
        SetButtonIcon();
    }

    private void SetButtonIconOverlay()
    {
        switch (UpgradeRadialMenuActionItem.UpgradeOption)
        {
            // SHOWN and UPGRADE_ALL clear the overlay with an empty sprite name, so only HIDDEN
            // and SHOW_AT_2X draw a mark over the icon.
            case UPGRADE_OPTION.SHOWN:
                ButtonIconOverlay.spriteName = string.Empty;
                break;
            case UPGRADE_OPTION.HIDDEN:
                ButtonIconOverlay.spriteName = "red x";
                break;
            case UPGRADE_OPTION.SHOW_AT_2X:
                ButtonIconOverlay.spriteName = "2x";
                break;
            case UPGRADE_OPTION.UPGRADE_ALL:
                ButtonIconOverlay.spriteName = string.Empty;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    //called when we want to set the tooltip description visible text
    public override void SetTooltipDescription()
    {
        //holds the description text
        var descriptionText = "";

        //based on the upgrade option, set the description
        switch (UpgradeRadialMenuActionItem.UpgradeOption)
        {
            // The texts describe each option's effect only, since the option itself is applied by
            // the item's Callback and not by this button.
            case UPGRADE_OPTION.SHOWN:
                descriptionText = "Show the upgrade icon when this upgrade can be purchased.";
                break;
            case UPGRADE_OPTION.HIDDEN:
                descriptionText = "Hide the upgrade icon on the global UI even if this upgrade can be purchased.";
                break;
            case UPGRADE_OPTION.SHOW_AT_2X:
                descriptionText = "Only allow upgrade when you have 2x the cost.";
                break;
            case UPGRADE_OPTION.UPGRADE_ALL:
                descriptionText = "Buy all upgrades of this type, for all units of this type.";
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        
        //set description on tooltip component
        TooltipTool.TooltipText = descriptionText;
    }
    
    private void SetButtonIcon()
    {
        switch (UpgradeRadialMenuActionItem.UpgradeOption)
        {
            // Every option except UPGRADE_ALL uses the same "upgrade" icon, so SHOWN, HIDDEN and
            // SHOW_AT_2X are told apart only by the overlay and the tooltip.
            case UPGRADE_OPTION.SHOWN:
                ButtonIcon.spriteName = "upgrade";
                break;
            case UPGRADE_OPTION.HIDDEN:
                ButtonIcon.spriteName = "upgrade";
                break;
            case UPGRADE_OPTION.SHOW_AT_2X:
                ButtonIcon.spriteName = "upgrade";
                break;
            case UPGRADE_OPTION.UPGRADE_ALL:
                ButtonIcon.spriteName = "upgrade all";
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
    
    /// <summary>
    /// Because this is always YES, the button is never greyed, and a click always plays the select
    /// sound and invokes the callback.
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
        // The base call invokes the Callback and may close the parent menu, and the refresh that
        // follows re-applies the overlay, tooltip and icon for the stored option.
        base.ExecuteCallback();
        
        //update UI
        UpdateButtonUI();
    }
}
