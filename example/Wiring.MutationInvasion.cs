// The inspector links of the prefabs the invasion screen uses: the war-cry panel's ad and shop buttons, the
// invader's tap and tweens, and the screen buttons' own trade-quantity selectors.
using UnityEngine;

public static partial class Wiring
{
    static void WireMutationInvasion()
    {
        // Each screen button prefab carries its own quantity selector (the HFL's sets its drain); the placeholders
        // gave them all the action button's.
        foreach (UnitScreenUIController button in All<UnitScreenUIController>())
        {
            if (button.BuyQtyController == null || button.BuyQtyController.transform.IsChildOf(button.transform)) continue;
            button.BuyQtyController = Object.Instantiate(button.BuyQtyController, button.transform);
            button.BuyQtyController.name = "BuyQtyController";
        }
        foreach (WarCryConfirmPanel panel in All<WarCryConfirmPanel>())
        {
            NewButton(panel.gameObject, "WatchAdButton", "Watch Ad", panel, "WatchAdButtonPressed");
            NewButton(panel.gameObject, "OpenShopButton", "Shop", panel, "OpenShopButtonPressed");
        }
        foreach (InvasionBugController bug in All<InvasionBugController>())
        {
            // The bug scales in and out, its target icon fades; the tap lands on the bug.
            bug.TweenScale = MoveTo(bug.TweenScale, bug.BugWidget.gameObject);
            bug.TargetTweenAlpha = MoveTo(bug.TargetTweenAlpha, bug.TargetSprite.gameObject);
            bug.BugButton.transform.parent = bug.BugWidget.transform;
            Click(bug.BugButton, bug, "BugTapped");
            Finished(bug.TweenScale, bug, "TweenScaleCompleted");
            Finished(bug.TargetTweenAlpha, bug, "TargetTweenAlphaComplete");
            bug.TweenScale.enabled = false;
            bug.TargetTweenAlpha.enabled = false;
        }
    }
}
