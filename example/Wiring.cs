// The links that the scene's and prefabs' inspectors would hold and the files don't: button presses and tween
// ends wired to the game's public methods, tween values, and which object a component sits on. Each method here
// named Wire... is run once the scene's placeholders are made, before the scene wakes; clones of a wired prefab
// keep its wiring.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Wiring
{
    public static void Apply()
    {
        foreach (MethodInfo m in typeof(Wiring).GetMethods(BindingFlags.Static | BindingFlags.NonPublic))
            if (m.Name.StartsWith("Wire") && m.GetParameters().Length == 0) m.Invoke(null, null);
    }

    // Every component of that class in the scene, on inactive objects (prefabs) too.
    static List<T> All<T>() where T : Component
    {
        List<T> all = new List<T>();
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            if (t.parent == null) all.AddRange(t.GetComponentsInChildren<T>(true));
        return all;
    }

    static void Click(UIButton button, MonoBehaviour target, string method)
    {
        if (button != null) button.onClick.Add(new EventDelegate(target, method));
    }

    static void Finished(UITweener tween, MonoBehaviour target, string method)
    {
        if (tween != null) tween.onFinished.Add(new EventDelegate(target, method));
    }

    static void Fade(TweenAlpha tween, float from, float to)
    {
        tween.from = from;
        tween.to = to;
    }

    static T Ensure<T>(GameObject go) where T : Component
    {
        T c = go.GetComponent<T>();
        return c != null ? c : go.AddComponent<T>();
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    // A component moved onto another object of the prefab (its placeholder goes).
    static T MoveTo<T>(T placeholder, GameObject go) where T : Component
    {
        if (placeholder != null && placeholder.gameObject != go) UnityEngine.Object.DestroyImmediate(placeholder.gameObject);
        return Ensure<T>(go);
    }

    static void WireCore()
    {
        foreach (TweenAlpha tween in All<TweenAlpha>())
        {
            // A tween sits on the widget or panel it fades, and waits until the game plays it.
            if (tween.GetComponent<UIRect>() == null) tween.gameObject.AddComponent<UIWidget>();
            tween.enabled = false;
        }
        foreach (CloseablePanel panel in All<CloseablePanel>())
        {
            Fade(panel.PanelTweenAlpha, 0f, 1f);
            Click(panel.CloseButton, panel, "CloseButtonPressed");
            Click(panel.BackgroundButton, panel, "CloseButtonPressed");
        }
        foreach (IntroPanelController intro in All<IntroPanelController>())
        {
            // The intro's contents sit in the panel that fades out.
            GameObject fade = intro.TweenAlpha.gameObject;
            foreach (Component c in new Component[] { intro.StatusLabel, intro.VersionLabel, intro.SoundSprite })
                c.transform.parent = fade.transform;
            foreach (GameObject go in new[] { intro.AgreementUI, intro.UpdateButtonUI, intro.ReportIssueButtonUI })
                go.transform.parent = fade.transform;
            Fade(intro.TweenAlpha, 1f, 0f);
            Finished(intro.TweenAlpha, intro, "TweenAlphaCompleted");
            Click(Ensure<UIButton>(Child(intro.AgreementUI, "AgreeButton")), intro, "AgreeToTracking");
            Click(Ensure<UIButton>(Child(intro.UpdateButtonUI, "UpdateButton")), intro, "UpdateButtonPressed");
            Click(Ensure<UIButton>(Child(intro.ReportIssueButtonUI, "ReportIssueButton")), intro, "ReportIssueButtonPressed");
            intro.AgreementUI.SetActive(false);
            intro.UpdateButtonUI.SetActive(false);
            intro.ReportIssueButtonUI.SetActive(false);
        }
        foreach (DialogPanelController dialog in All<DialogPanelController>())
        {
            dialog.TypewriterEffect = MoveTo(dialog.TypewriterEffect, dialog.DialogLabel.gameObject);
            Fade(dialog.BlackoutTweenAlpha, 0f, 1f);
            Fade(dialog.DialogBoxTweenAlpha, 0f, 1f);
            Finished(dialog.BlackoutTweenAlpha, dialog, "BlackoutTweenAlphaCompleted");
            Finished(dialog.DialogBoxTweenAlpha, dialog, "DialogBoxTweenAlphaCompleted");
            dialog.TypewriterEffect.onFinished.Add(new EventDelegate(dialog, "TypeWriterCompleted"));
            Click(dialog.PageButton, dialog, "PageButtonPressed");
        }
        foreach (ScreenItemController item in All<ScreenItemController>())
            Click(item.Button, item, "ButtonPressed");
        foreach (LowerMenuButtonController button in All<LowerMenuButtonController>())
            Click(button.Button, button, "ButtonPressed");
    }
}
