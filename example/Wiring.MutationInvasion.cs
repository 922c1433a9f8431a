// The inspector links of the prefabs the invasion screen uses: the war-cry panel's ad and shop buttons, and the
// invader's tap and tweens.
using UnityEngine;

public static partial class Wiring
{
    static void WireMutationInvasion()
    {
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
