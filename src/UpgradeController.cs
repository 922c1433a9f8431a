/*
 * Controls the options button of an upgrade. Init binds an UpgradeItem and shows its availability
 * treatment as a status sprite. OpenRadialMenu toggles a pooled radial menu of options, and no
 * menu opens while a dialog sequence runs. RadialButtonPressed either stores a new treatment and
 * notifies the player, or opens a confirmation panel for buying the upgrade on every unit of the
 * current screen. The RadialMenuClosed callback clears the menu reference, which OpenRadialMenu
 * uses to tell whether a menu is open.
 */
using System;
using UnityEngine;

public class UpgradeController : MonoBehaviour, IActionMenu
{
    public UISprite StatusSprite;
    public UIButton UpgradeAvailableButton;
    public UpgradeRadialMenuController RadialMenuPrefab;

    /// <summary>
    /// Set while a menu opened here is showing; RadialMenuClosed resets it to null.
    /// </summary>
    private UpgradeRadialMenuController radialMenuController;
    /// <summary>
    /// Set by Init; SetAvailabilityState returns early when it is null, but the other methods read
    /// it directly.
    /// </summary>
    private UpgradeItem upgradeItem;

    public void Init(UpgradeItem ui)
    {
        upgradeItem = ui;
        SetAvailabilityTreatment();
        SetTooltip();
    }

    private void SetTooltip()
    {
        TooltipTool tt = GetComponent<TooltipTool>();
        tt.TooltipText = "Options for when upgrades should be shown.";
    }

    /// <summary>
    /// Shows the availability button at full white when the upgrade is available, and at half alpha
    /// otherwise.
    /// </summary>
    public void SetAvailabilityState()
    {
        if (upgradeItem == null)
        {
            return;
        }
        if (upgradeItem.UpgradeAvailable)
        {
            SBUtils.SetDefaultButtonColors(UpgradeAvailableButton, Color.white, true);
        }
        else
        {
            SBUtils.SetDefaultButtonColors(UpgradeAvailableButton, Color.white.ChangeAlpha(0.5f), true);
        }
    }

    /// <summary>
    /// Each of the three treatments maps to a status sprite (none for SHOWN) and a notification
    /// text. The notification is sent only when notifyPlayer is true, so Init updates silently
    /// while menu choices announce the change.
    /// </summary>
    private void SetAvailabilityTreatment(bool notifyPlayer = false)
    {
        string notificationTitle, notificationContents, notificationIcon;
        switch (upgradeItem.UpgradeAvailabilityTreatment)
        {
            case UPGRADE_AVAILABILITY_TREATMENT.SHOWN:
                StatusSprite.spriteName = string.Empty;
                notificationTitle = "Upgrade Shown";
                notificationContents = "Will show when this upgrade is available on other buttons.";
                notificationIcon = "upgrade";
                break;
            case UPGRADE_AVAILABILITY_TREATMENT.HIDDEN:
                StatusSprite.spriteName = "red x";
                notificationTitle = "Upgrade Hidden";
                notificationContents = "Will hide when this upgrade is available on other buttons.";
                notificationIcon = "red x";
                break;
            case UPGRADE_AVAILABILITY_TREATMENT.AT_2X:
                StatusSprite.spriteName = "2x";
                notificationTitle = "Upgrade Shown at 2x";
                notificationContents = "Will only allow upgrade when you have twice the costs needed.";
                notificationIcon = "2x";
                break;
            default:
                // An unknown treatment throws before any notification is sent.
                throw new ArgumentOutOfRangeException();
        }
        if (notifyPlayer)
        {
            Singleton<NotificationsController>.Instance.SpawnGenericNotification(notificationTitle, notificationContents, notificationIcon, UI_ATLAS.ONE);
        }
    }

    public void RadialMenuClosed()
    {
        radialMenuController = null;
    }

    public void OpenRadialMenu()
    {
        // Any active dialog sequence blocks the menu and shows a notice instead.
        if (Singleton<TutorialController>.Instance.CurrentDialogSequence != DIALOG_SEQUENCE.NONE)
        {
            Singleton<NotificationsController>.Instance.SpawnGenericNotification("Trade Quantity Disabled", "Please try again later!", "trade", UI_ATLAS.ONE);
        }
        else
        {
            // Pressing again while the menu is open closes it instead of opening a second one.
            if (radialMenuController != null)
            {
                radialMenuController.CloseMenu(false);
            }
            else
            {
                radialMenuController = RadialMenuPrefab.GetPooledInstance<UpgradeRadialMenuController>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
                // Every upgrade type gets SHOWN and HIDDEN. FASTER adds SHOW_AT_2X and
                // UPGRADE_ALL, TWINS and EMPOWER add UPGRADE_ALL, and other types keep only the
                // two.
                var upgradeContextMenuActionItems = new System.Collections.Generic.List<UpgradeRadialMenuActionItem>
                {
                    new UpgradeRadialMenuActionItem(RadialButtonPressed, UPGRADE_OPTION.SHOWN),
                    new UpgradeRadialMenuActionItem(RadialButtonPressed, UPGRADE_OPTION.HIDDEN)
                };
                switch (upgradeItem.UpgradeType)
                {
                    case UPGRADE_TYPE.FASTER:
                        upgradeContextMenuActionItems.Add(new UpgradeRadialMenuActionItem(RadialButtonPressed, UPGRADE_OPTION.SHOW_AT_2X));
                        upgradeContextMenuActionItems.Add(new UpgradeRadialMenuActionItem(RadialButtonPressed, UPGRADE_OPTION.UPGRADE_ALL));
                        break;
                    case UPGRADE_TYPE.TWINS:
                        upgradeContextMenuActionItems.Add(new UpgradeRadialMenuActionItem(RadialButtonPressed, UPGRADE_OPTION.UPGRADE_ALL));
                        break;
                    case UPGRADE_TYPE.EMPOWER:
                        upgradeContextMenuActionItems.Add(new UpgradeRadialMenuActionItem(RadialButtonPressed, UPGRADE_OPTION.UPGRADE_ALL));
                        break;
                }
                // Anchors the menu to the widget of the button that raised this click; NGUI sets
                // UIButton.current only while a button callback runs.
                radialMenuController.Init(UIButton.current.GetComponent<UIWidget>(), upgradeContextMenuActionItems);
                // RadialMenuClosed is passed in so the field is cleared whenever the menu closes.
                radialMenuController.OpenMenu(RadialMenuClosed);
            }
        }
    }

    public void RadialButtonPressed()
    {
        // The pressed radial button gives its option through the button controller on it or its
        // parent.
        var item = UIButton.current.GetComponentInParent<UpgradeRadialMenuButtonController>().UpgradeRadialMenuActionItem;
        switch (item.UpgradeOption)
        {
            case UPGRADE_OPTION.SHOWN:
                upgradeItem.UpgradeAvailabilityTreatment = UPGRADE_AVAILABILITY_TREATMENT.SHOWN;
                SetAvailabilityTreatment(true);
                break;
            case UPGRADE_OPTION.HIDDEN:
                upgradeItem.UpgradeAvailabilityTreatment = UPGRADE_AVAILABILITY_TREATMENT.HIDDEN;
                SetAvailabilityTreatment(true);
                break;
            case UPGRADE_OPTION.SHOW_AT_2X:
                upgradeItem.UpgradeAvailabilityTreatment = UPGRADE_AVAILABILITY_TREATMENT.AT_2X;
                SetAvailabilityTreatment(true);
                break;
            case UPGRADE_OPTION.UPGRADE_ALL:
                // UPGRADE_ALL changes no treatment; it only asks for confirmation.
                ConfirmUpgradeAll();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Chooses a description and an action by upgrade type; types without an Upgrade All path log a
    /// warning and open no panel.
    /// </summary>
    private void ConfirmUpgradeAll()
    {
        string confirmDescription;
        Action confirmAction;
        switch (upgradeItem.UpgradeType)
        {
            case UPGRADE_TYPE.FASTER:
                confirmDescription = "Buy as many Faster upgrades as you can for all units on the current screen.";
                confirmAction = UpgradeAllFaster;
                break;
            case UPGRADE_TYPE.TWINS:
                confirmDescription = "Buy as many Twins upgrades as you can for all units on the current screen.";
                confirmAction = UpgradeAllTwins;
                break;
            case UPGRADE_TYPE.EMPOWER:
                confirmDescription = "Buy as many Empower upgrades as you can for all units on the current screen.";
                confirmAction = UpgradeAllEmpower;
                break;
            default:
                Debug.LogWarning("Upgrade All not implemented for this upgrade.");
                return;
        }
        // The chosen action runs only if the player confirms; no cancel action is given.
        var confirmActionPanel = Singleton<GlobalUIController>.Instance.ConfirmActionPanelPrefab.GetPooledInstance<ConfirmActionPanel>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
        confirmActionPanel.InitWithInfo("[22FF22]UPGRADE ALL", confirmDescription, "[22FF22]UPGRADE", "faster", confirmAction);
    }

    /// <summary>
    /// Requires the current screen to be a meat screen, since the cast throws otherwise.
    /// </summary>
    private void UpgradeAllFaster()
    {
        var msc = (MeatScreenController)Singleton<GlobalUIController>.Instance.CurrentScreenController;
        msc.UpgradeAllFaster();
    }

    private void UpgradeAllTwins()
    {
        // Twins is routed by the screen's resource type, meat or territory; on any other screen
        // nothing happens.
        switch (Singleton<GlobalUIController>.Instance.CurrentScreenController.ScreenResourceType)
        {
            case RESOURCE_TYPE.MEAT:
                var msc = (MeatScreenController)Singleton<GlobalUIController>.Instance.CurrentScreenController;
                msc.UpgradeAllTwins();
                break;
            case RESOURCE_TYPE.TERRITORY:
                var tsc = (TerritoryScreenController)Singleton<GlobalUIController>.Instance.CurrentScreenController;
                tsc.UpgradeAllTwins();
                break;
        }
    }

    /// <summary>
    /// Requires the current screen to be a territory screen, since the cast throws otherwise.
    /// </summary>
    private void UpgradeAllEmpower()
    {
        var tsc = (TerritoryScreenController)Singleton<GlobalUIController>.Instance.CurrentScreenController;
        tsc.UpgradeAllEmpower();
    }
}
