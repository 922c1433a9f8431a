// Inspector links of the HUD's smaller pieces: a floating amount label fades out and goes back to its pool,
// a screen button's progress label sits in its progress bar (hidden with it), and the crystal and gold-bug HUDs hold
// their count labels and the tooltip the game writes their details into.
using UnityEngine;

public static partial class Wiring
{
    static void WirePlaythrough()
    {
        foreach (FloatingLabelController floating in All<FloatingLabelController>())
        {
            // The label and its icon sit in what fades; the fade-out returns the label to the pool.
            floating.Label.transform.parent = floating.TweenAlpha.transform;
            floating.Sprite.transform.parent = floating.TweenAlpha.transform;
            Fade(floating.TweenAlpha, 1f, 0f);
            Finished(floating.TweenAlpha, floating, "TweenAlphaCompleted");
        }
        foreach (ActionButtonController button in All<ActionButtonController>())
            button.ProgressBarLabel.transform.parent = button.ProgressBar.transform;
        foreach (WarCryButtonController button in All<WarCryButtonController>())
            button.ProgressBarLabel.transform.parent = button.ProgressBar.transform;
        foreach (GlobalUIController gui in All<GlobalUIController>())
        {
            gui.CrystalCountLabel.transform.parent = gui.CrystalUI.transform;
            Ensure<TooltipTool>(gui.CrystalUI);
            gui.GoldBugCountLabel.transform.parent = gui.GoldBugUI.transform;
            gui.GoldBugsRemainingLabel.transform.parent = gui.GoldBugUI.transform;
            Ensure<TooltipTool>(gui.GoldBugUI);
        }
    }
}
