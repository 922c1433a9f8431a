// The scene's inspector links for moving between screens and choosing trade quantities: the screen info group that
// a locked screen hides and the lock panel it shows, the skin and info buttons, the buy-quantity selector under each
// action button and the custom quantity panel.
using UnityEngine;

public static partial class Wiring
{
    static void WireScreens()
    {
        foreach (GlobalUIController gui in All<GlobalUIController>())
        {
            // The info labels sit in a group that a locked screen hides; the lock message sits in the lock panel.
            GameObject info = Child(gui.gameObject, "ScreenInfo");
            gui.ScreenInfoLabel.transform.parent = info.transform;
            gui.ScreenUnitCountLabel.transform.parent = info.transform;
            gui.LockScreenMessage.transform.parent = gui.LockScreenPanel.transform;
            gui.LockScreenPanel.SetActive(false);
            // The "i" button cycles the info mode; the skin selector's button steps through the unit's skins.
            Click(Ensure<UIButton>(Child(gui.gameObject, "InfoButton")), gui, "ScreenInfoToggled");
            Click(Ensure<UIButton>(Child(gui.SkinSelectorUI, "SkinButton")), gui, "ToggleUnitSkin");
        }
        foreach (BuyQtyController qty in All<BuyQtyController>())
        {
            // The selector is a button whose widget the radial menu takes over and grows while it is open.
            Ensure<UIWidget>(qty.gameObject);
            Ensure<TweenScale>(qty.gameObject).enabled = false;
            Ensure<TooltipTool>(qty.gameObject);
            Click(Ensure<UIButton>(qty.gameObject), qty, "OpenRadialMenu");
        }
    }
}
