/*
 * Pairs a click callback with the ElixirItem that its radial button displays.
 */
using System;

public class ElixirRadialMenuActionItem : RadialMenuActionItem
{
    public ElixirItem ElixirItem;
    
    public ElixirRadialMenuActionItem(Action callback, ElixirItem elixirItem)
    {
        Callback = callback;
        ElixirItem = elixirItem;
    }
}
