// The scene's inspector links for moving between screens and choosing trade quantities: the screen info group that
// a locked screen hides and the lock panel it shows, the skin and info buttons, the buy-quantity selector under each
// action button, its radial menu and the custom quantity panel.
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
        // A screen button's title is on it ("HATCHERIES", "hatch", "TWINS 2", ...).
        foreach (UnitScreenUIController button in All<UnitScreenUIController>())
            if (button.TitleLabel != null && button.Button != null) button.TitleLabel.transform.parent = button.Button.transform;
        foreach (BuyQtyController qty in All<BuyQtyController>())
        {
            // The selector is a button whose widget the radial menu takes over and grows while it is open.
            Ensure<UIWidget>(qty.gameObject);
            Ensure<TweenScale>(qty.gameObject).enabled = false;
            Ensure<TooltipTool>(qty.gameObject);
            Click(Ensure<UIButton>(qty.gameObject), qty, "OpenRadialMenu");
        }
        foreach (BuyQtyRadialMenuController menu in All<BuyQtyRadialMenuController>())
        {
            WireRadialMenu(menu);
            WireRadialMenuButton(menu.RadialMenuButtonControllerPrefab);
        }
    }

    // The base radial menu: the shadow and backdrop fade in and out, the shadow grows, and the shadow's fade-out closes it.
    static void WireRadialMenu(RadialMenuController menu)
    {
        foreach (TweenAlpha fade in new[] { menu.ShadowTweenAlpha, menu.BackgroundTweenAlpha })
        {
            Ensure<UISprite>(fade.gameObject);
            Fade(fade, 0f, 1f);
            fade.duration = 0.2f;
        }
        menu.ShadowTweenScale = MoveTo(menu.ShadowTweenScale, menu.ShadowTweenAlpha.gameObject);
        menu.ShadowTweenScale.from = Vector3.zero;
        menu.ShadowTweenScale.to = Vector3.one;
        menu.ShadowTweenScale.duration = 0.2f;
        menu.ShadowTweenScale.enabled = false;
        Finished(menu.ShadowTweenAlpha, menu, "ShadowTweenAlphaFinished");
    }

    // The base radial button: it grows from nothing as it moves out, and its press runs its callback. Its labels sit on it.
    static void WireRadialMenuButton(RadialMenuButtonController button)
    {
        button.TweenScale = MoveTo(button.TweenScale, button.gameObject);
        button.TweenPosition = MoveTo(button.TweenPosition, button.gameObject);
        button.TweenScale.from = Vector3.zero;
        button.TweenScale.to = Vector3.one;
        button.TweenScale.duration = button.TweenPosition.duration = 0.2f;
        button.TweenScale.enabled = false;
        button.TweenPosition.enabled = false;
        button.Button = MoveTo(button.Button, button.gameObject);
        Click(button.Button, button, "ExecuteCallback");
    }
}
