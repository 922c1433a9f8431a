// The inspector links of the pieces the Territory and Energy screens use: the upgrade icon on the action buttons
// (UpgradeController, which opens the upgrade radial menu) and the captions of that menu's buttons. The icons carry
// captions naming their sprites, so that a player's commands can tell them apart.
using UnityEngine;

public static partial class Wiring
{
    static void WireTerritoryEnergy()
    {
        foreach (UnitScreenUIController button in All<UnitScreenUIController>())
        {
            if (button.UpgradeAvailableButton == null || button.UpgradeController == null) continue;
            // The upgrade icon is the UpgradeController's button; the icon's widget grows while its radial menu is open.
            GameObject icon = button.UpgradeAvailableButton.gameObject;
            UpgradeController upgrade = button.UpgradeController;
            if (upgrade.UpgradeAvailableButton != null && upgrade.UpgradeAvailableButton != button.UpgradeAvailableButton)
                Object.DestroyImmediate(upgrade.UpgradeAvailableButton.gameObject);
            upgrade.UpgradeAvailableButton = button.UpgradeAvailableButton;
            upgrade.StatusSprite.transform.parent = icon.transform;
            Ensure<UIWidget>(icon);
            Ensure<TweenScale>(icon).enabled = false;
            Click(button.UpgradeAvailableButton, upgrade, "OpenRadialMenu");
            Caption(icon, "upgrades:", button.TitleLabel, upgrade.StatusSprite);
        }
        foreach (UpgradeRadialMenuController menu in All<UpgradeRadialMenuController>())
        {
            UpgradeRadialMenuButtonController radial = menu.RadialMenuButtonControllerPrefab;
            Caption(radial.gameObject, null, radial.ButtonIcon, radial.ButtonIconOverlay);
        }
    }
}
