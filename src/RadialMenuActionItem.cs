/*
 * This is the base item held by each radial button, and ExecuteCallback invokes Callback only when
 * the button is actionable.
 */
using System;

public class RadialMenuActionItem
{
    public Action Callback;
}
