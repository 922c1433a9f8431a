// The inspector links of the pieces the Territory and Energy screens use: the confirm panel's confirm button, the
// upgrade icon on the action buttons (UpgradeController, which opens the upgrade radial menu) and the upgrade radial
// menu's buttons. The icons carry captions naming their sprites, so that a player's commands can tell them apart.
using System.Linq;
using UnityEngine;

// The text a player reads off an icon: its sprites' names, after the title of the button it sits on.
public class IconCaption : MonoBehaviour
{
    public UILabel Label;
    public string Prefix;
    public UIWidget[] Parts;

    void Update()
    {
        var texts = Parts.Select(w => w is UILabel l ? l.text : w is UISprite s ? s.spriteName : null);
        Label.text = string.Join(" ", new[] { Prefix }.Concat(texts).Where(t => !string.IsNullOrEmpty(t)));
    }
}

public static partial class Wiring
{
    // A click added once, even if another part of the wiring added the same one.
    static void ClickOnce(UIButton button, MonoBehaviour target, string method)
    {
        if (button == null || button.onClick.Any(d => d.target == target && d.methodName == method)) return;
        Click(button, target, method);
    }

    static void Caption(GameObject icon, string prefix, params UIWidget[] parts)
    {
        IconCaption caption = Ensure<IconCaption>(Child(icon, "Caption"));
        caption.Label = Ensure<UILabel>(caption.gameObject);
        caption.Prefix = prefix;
        caption.Parts = parts;
    }

    static void WireTerritoryEnergy()
    {
        // A screen's action buttons are taken from the pool as it shows its items: none is there in the scene.
        foreach (string field in new[] { "Left", "Mid", "Right" })
            EngineHost.NoPlaceholder.Add("ScreenController." + field + "ActionButtonController");
        foreach (ScreenController screen in All<ScreenController>())
            screen.LeftActionButtonController = screen.MidActionButtonController = screen.RightActionButtonController = null;
        foreach (ConfirmActionPanel panel in All<ConfirmActionPanel>())
        {
            // The confirm button carries its label.
            GameObject confirm = Child(panel.ActionDescriptionLabel.transform.parent.gameObject, "ConfirmButton");
            panel.ConfirmButtonLabel.transform.parent = confirm.transform;
            ClickOnce(Ensure<UIButton>(confirm), panel, "ConfirmButtonPressed");
        }
        foreach (ActionButtonController button in All<ActionButtonController>())
        {
            // The button's title is written on it.
            if (button.Button != null && button.Button.gameObject != button.gameObject && button.TitleLabel.transform.parent == button.transform)
                button.TitleLabel.transform.parent = button.Button.transform;
        }
        foreach (UnitScreenUIController button in All<UnitScreenUIController>())
        {
            // (A button without an UpgradeController of its own never shows the icon.)
            if (button.UpgradeAvailableButton == null || button.UpgradeController == null || !button.UpgradeController.transform.IsChildOf(button.transform)) continue;
            // The upgrade icon is the UpgradeController's button; the icon's widget grows while its radial menu is open.
            GameObject icon = button.UpgradeAvailableButton.gameObject;
            UpgradeController upgrade = button.UpgradeController;
            if (upgrade.UpgradeAvailableButton != null && upgrade.UpgradeAvailableButton != button.UpgradeAvailableButton)
                Object.DestroyImmediate(upgrade.UpgradeAvailableButton.gameObject);
            upgrade.UpgradeAvailableButton = button.UpgradeAvailableButton;
            upgrade.StatusSprite.transform.parent = icon.transform;
            Ensure<UIWidget>(icon);
            Ensure<TweenScale>(icon).enabled = false;
            ClickOnce(button.UpgradeAvailableButton, upgrade, "OpenRadialMenu");
            Caption(icon, "upgrades:", button.TitleLabel, upgrade.StatusSprite);
        }
        foreach (UpgradeRadialMenuController menu in All<UpgradeRadialMenuController>())
        {
            // The shadow and backdrop fade in and out, the shadow grows, and the shadow's fade-out closes the menu.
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

            // A radial button grows from nothing as it moves out; it is the button the upgrade menu reads the
            // pressed option from, and its press runs its callback.
            UpgradeRadialMenuButtonController radial = menu.RadialMenuButtonControllerPrefab;
            radial.TweenScale = MoveTo(radial.TweenScale, radial.gameObject);
            radial.TweenPosition = MoveTo(radial.TweenPosition, radial.gameObject);
            radial.TweenScale.from = Vector3.zero;
            radial.TweenScale.to = Vector3.one;
            radial.TweenScale.duration = radial.TweenPosition.duration = 0.2f;
            radial.TweenScale.enabled = false;
            radial.TweenPosition.enabled = false;
            radial.Button = MoveTo(radial.Button, radial.gameObject);
            Click(radial.Button, radial, "ExecuteCallback");
            Caption(radial.gameObject, null, radial.ButtonIcon, radial.ButtonIconOverlay);
        }
    }
}
