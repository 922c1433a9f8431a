// The inspector links of the panels and prefabs the mutation and invasion screens use: the confirm panel's and
// the scrolling-text panel's confirm buttons, the war-cry panel's ad and shop buttons, and the invader's tap
// and tweens.
using System.Linq;
using UnityEngine;

public static partial class Wiring
{
    // The button already runs that method of its panel (another wiring got there first).
    static bool Runs(UIButton button, string method)
    {
        return button != null && button.onClick.Any(d => d != null && d.methodName == method);
    }

    // A button of the panel with its label inside, running the panel's method; made once.
    static UIButton PanelButton(MonoBehaviour panel, string name, UILabel label, string text, string method)
    {
        if (panel.GetComponentsInChildren<UIButton>(true).Any(b => Runs(b, method))) return null;
        UIButton button = Ensure<UIButton>(Child(panel.gameObject, name));
        if (label == null) label = Ensure<UILabel>(Child(button.gameObject, name + "Label"));
        label.transform.parent = button.transform;
        if (text != null) label.text = text;
        Click(button, panel, method);
        return button;
    }

    static void WireMutationInvasion()
    {
        // (The territory wiring makes the same button; whichever runs first makes it.)
        foreach (ConfirmActionPanel panel in All<ConfirmActionPanel>())
            PanelButton(panel, "ConfirmButton", panel.ConfirmButtonLabel, null, "ConfirmButtonPressed");
        // A screen button's title is on it ("Fuse", "Thaw", "RETREAT", ...).
        foreach (UnitScreenUIController button in All<UnitScreenUIController>())
            if (button.TitleLabel != null && button.Button != null) button.TitleLabel.transform.parent = button.Button.transform;
        foreach (ScrollingTextPanel panel in All<ScrollingTextPanel>())
        {
            if (Runs(panel.ConfirmButton, "ConfirmActionButtonPressed")) continue;
            panel.ConfirmButtonLabel.transform.parent = panel.ConfirmButton.transform;
            Click(panel.ConfirmButton, panel, "ConfirmActionButtonPressed");
        }
        foreach (WarCryConfirmPanel panel in All<WarCryConfirmPanel>())
        {
            PanelButton(panel, "WatchAdButton", null, "Watch Ad", "WatchAdButtonPressed");
            PanelButton(panel, "OpenShopButton", null, "Shop", "OpenShopButtonPressed");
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
