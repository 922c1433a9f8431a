/*
 * Pairs a click callback with the GAME_MENU_ITEM that chooses the button's icon and tooltip.
 */
using System;

public class GameMenuRadialMenuActionItem : RadialMenuActionItem
{
    public GAME_MENU_ITEM GameMenuButtonAction;

    public GameMenuRadialMenuActionItem(Action callback, GAME_MENU_ITEM gameMenuButtonAction)
    {
        Callback = callback;
        GameMenuButtonAction = gameMenuButtonAction;
    }
}
