// The inspector links of what the game does by itself: the toasts (generic, achievement and new-unit notices) fade in
// and out over the game's panels and report back when hidden; the idle overlay holds the idle time and the time bonus
// and fades as a whole.
using UnityEngine;

public static partial class Wiring
{
    static void WireBackground()
    {
        foreach (NotificationController toast in All<NotificationController>())
        {
            Fade(toast.BackgroundTweenAlpha, 0f, 1f);
            Fade(toast.ContentsTweenAlpha, 0f, 1f);
            // The background's fade-out ends the notice; the next queued one shows then.
            Finished(toast.BackgroundTweenAlpha, toast, "HideComplete");
            // A notice draws in a panel over the game's panels and dialogs (the tutorial tells of its quantity reset
            // by one while its dialog is up).
            Ensure<UIPanel>(toast.gameObject).depth = 1;
        }
        foreach (GlobalUIController gui in All<GlobalUIController>())
        {
            // The idle overlay: its time label and the chronomancy bonus sit in it, and it fades in and out.
            GameObject idle = gui.IdleUI;
            gui.IdleDurationLabel.transform.parent = idle.transform;
            gui.ChronomancyUI.transform.parent = idle.transform;
            gui.ChronomancyBenefitLabel.transform.parent = gui.ChronomancyUI.transform;
            Ensure<UIWidget>(idle);
            Ensure<TweenAlpha>(idle).enabled = false;
        }
    }
}
