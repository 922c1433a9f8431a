/*
 * Drives one button of the game menu. On init it casts the action item to
 * GameMenuRadialMenuActionItem, then picks an icon sprite and tooltip text from its GAME_MENU_ITEM
 * value. Each of the four handled values maps to one sprite name and one description, and any
 * other value throws.
 */
using System;
using UnityEngine;

public class GameMenuRadialMenuButtonController : RadialMenuButtonController
{
    public UISprite ButtonIcon;
    public GameMenuRadialMenuActionItem GameMenuRadialMenuActionItem;

    public override void InitWithDetails(float delay, RadialMenuActionItem actionItem, Vector3 startPosition, Vector3 displayPosition)
    {
        base.InitWithDetails(delay, actionItem, startPosition, displayPosition);
        
        // This is a direct cast, so any other RadialMenuActionItem subtype throws
        // InvalidCastException before the icon or tooltip is set.
        GameMenuRadialMenuActionItem = (GameMenuRadialMenuActionItem) actionItem;

        UpdateButtonUI();
    }

    //called when when we want to visually update the game menu button
    //label text, tooltip, sprites, etc
    private void UpdateButtonUI()
    {
        SetButtonIcon();
        SetTooltipDescription();
    }

    private void SetButtonIcon()
    {
        // This switch and the one in SetTooltipDescription must list the same values, because an
        // unmatched value throws in either one.
        switch (GameMenuRadialMenuActionItem.GameMenuButtonAction)
        {
            case GAME_MENU_ITEM.SETTINGS:
                ButtonIcon.spriteName = "settings";
                break;
            case GAME_MENU_ITEM.ACHIEVEMENTS:
                ButtonIcon.spriteName = "achievements";
                break;
            case GAME_MENU_ITEM.LEADERBOARDS:
                ButtonIcon.spriteName = "leaderboard";
                break;
            case GAME_MENU_ITEM.STATS:
                ButtonIcon.spriteName = "stats";
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    //called when we want to set the tooltip description visible text
    public override void SetTooltipDescription()
    {
        //holds the description text
        var descriptionText = string.Empty;

        switch (GameMenuRadialMenuActionItem.GameMenuButtonAction)
        {
            case GAME_MENU_ITEM.SETTINGS:
                descriptionText = "Settings - adjust graphics options, number formatting, etc.";
                break;
            case GAME_MENU_ITEM.ACHIEVEMENTS:
                descriptionText = "Achievements - see all the amazing things you've done ... and those yet to do!";
                break;
            case GAME_MENU_ITEM.LEADERBOARDS:
                descriptionText = "Leaderboards - check how you rank against all the other Swarm Sim players.";
                break;
            case GAME_MENU_ITEM.STATS:
                descriptionText = "Statistics - track Ascensions, lifetime Energy used, etc.";
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        
        //set description on tooltip component
        TooltipTool.TooltipText = descriptionText;
    }
    
    /// <summary>
    /// Because this is always YES, a click always invokes the callback and plays the select sound,
    /// and the base Update colours the button blue.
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
        // The base call runs the Callback and then closes the parent menu, unless
        // StayOpenByDefault or StayOpenOnButtonUse is set. The refresh after it reads the same
        // GAME_MENU_ITEM again.
        base.ExecuteCallback();
        
        //update UI
        UpdateButtonUI();
    }
}
