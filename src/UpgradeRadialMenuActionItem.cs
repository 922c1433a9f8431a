/*
 * Pairs a click callback with the UPGRADE_OPTION that sets the button's icons and tooltip.
 */
using System;

public class UpgradeRadialMenuActionItem : RadialMenuActionItem
{
    public UPGRADE_OPTION UpgradeOption;

    public UpgradeRadialMenuActionItem(Action callback, UPGRADE_OPTION uOption)
    {
        Callback = callback;
        UpgradeOption = uOption;
    }
}
