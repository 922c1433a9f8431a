// The inspector links of the gold bugs, the elixir menu, the shop and the offline earnings panel: the HUD buttons that
// open them, the gold bug's tap and tweens, the reward choice, the gold-bug upgrades, the elixir radial's buttons, the
// shop's area tabs, rows and offerwall button, and the welcome-back panel's buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Wiring
{
    static void WireShopGoldBugs()
    {
        foreach (GlobalUIController gui in All<GlobalUIController>())
        {
            // The gold bug HUD opens the upgrades; the crystal and shard HUDs and the shop button open the shop.
            NewButton(gui.GoldBugUI, "GoldBugUpgradesButton", null, gui, "OpenGoldBugUpgradesUI");
            IAPController iap = All<IAPController>().FirstOrDefault();
            if (iap != null)
            {
                NewButton(gui.CrystalUI, "CrystalShopButton", null, iap, "OpenCrystalShop");
                NewButton(gui.ShardsUI, "ShardShopButton", null, iap, "OpenShardShop");
                // The shop button opens the shop at its default area (the inspector passes the argument).
                if (gui.ShopButton != null) gui.ShopButton.onClick.Add(new EventDelegate(() => iap.OpenShop()));
            }
        }
        foreach (GoldBugController bug in All<GoldBugController>())
        {
            Click(bug.BugButton, bug, "BugTapped");
            Finished(bug.TweenScale, bug, "TweenScaleCompleted");
            Finished(bug.TweenPosition, bug, "TweenPositionCompleted");
        }
        foreach (GoldBugConfirmPanel panel in All<GoldBugConfirmPanel>())
        {
            NewButton(panel.gameObject, "WatchAdButton", null, panel, "WatchAdButtonPressed");
            NewButton(panel.gameObject, "GrabLootButton", null, panel, "GrabLoot");
            NewButton(panel.gameObject, "OpenShopButton", null, panel, "OpenShopButtonPressed");
        }
        foreach (GoldBugUpgradesPanel panel in All<GoldBugUpgradesPanel>())
        {
            var upgrades = new[] {
                (panel.EntomologyUpgradeButton, GOLD_BUG_UPGRADE.ENTOMOLOGIST),
                (panel.AlchemyUpgradeButton, GOLD_BUG_UPGRADE.ALCHEMY),
                (panel.ChronomancyUpgradeButton, GOLD_BUG_UPGRADE.CHRONOMANCY),
                (panel.ScarabKingUpgradeButton, GOLD_BUG_UPGRADE.SCARAB_KING),
            };
            foreach (var (button, upgrade) in upgrades)
            {
                Ensure<GoldBugUpgradeitemController>(button.gameObject).GoldBugUpgrade = upgrade;
                Click(button, panel, "ButtonSelected");
            }
            Click(panel.UpgradeButton, panel, "UpgradeButtonPressed");
            Click(panel.ResetButton, panel, "ResetButtonPressed");
        }
    }

    static void WireShopElixirs()
    {
        foreach (ElixirMenuController menu in All<ElixirMenuController>())
        {
            // The HUD button is a widget in the HUD; the radial menu opens around it.
            Ensure<UIWidget>(menu.ElixirsMenuButton);
            Click(Ensure<UIButton>(menu.ElixirsMenuButton), menu, "OpenRadialMenu");
        }
    }

    static void WireShopPanels()
    {
        foreach (ShopPanelController shop in All<ShopPanelController>())
        {
            foreach (UIButton tab in new[] { shop.CrystalButton, shop.ElixirsButton, shop.ShardsButton, shop.PacksButton })
                Click(tab, shop, "ShopAreaButtonPressed");
            Click(shop.OfferwallButton, shop, "OfferwallButtonPressed");
            // The item table fades as a widget, and scrolls with a scroll bar.
            GameObject table = shop.ShopItemsTable.gameObject;
            Ensure<UIWidget>(table);
            Ensure<TweenAlpha>(table).enabled = false;
            Ensure<UIScrollView>(table).verticalScrollBar = Child(table, "ScrollBar").AddComponent<UIProgressBar>();
        }
        foreach (ShopItemController item in All<ShopItemController>())
        {
            // A row's labels sit on what they label: the buy button's, the sticker's and the banner's.
            item.BuyButtonLabel.transform.parent = item.BuyButton.transform;
            item.StickerLabel.transform.parent = item.Sticker.transform;
            item.BannerLabel.transform.parent = item.Banner.transform;
            Click(item.BuyButton, item, "BuyButtonPressed");
        }
        foreach (OfflineEarningsPanel panel in All<OfflineEarningsPanel>())
        {
            // The 2X button (its bouncing label) and the no-ads pack button sit among the panel's buttons.
            TweenPosition bounce = panel.TwoXTweenPositionBounce;
            GameObject watch = bounce.gameObject;
            Ensure<UILabel>(watch).text = "2X";
            watch.transform.parent = panel.PanelButtons.transform;
            Click(Ensure<UIButton>(watch), panel, "WatchAdButtonPressed");
            panel.PurchaseNoAdsButton.transform.parent = panel.PanelButtons.transform;
            Click(Ensure<UIButton>(panel.PurchaseNoAdsButton), panel, "OpenShopButtonPressed");
        }
    }
}
