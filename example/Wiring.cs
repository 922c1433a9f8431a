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

    // A click added once, even if another part of the wiring added the same one.
    static void ClickOnce(UIButton button, MonoBehaviour target, string method)
    {
        if (button != null && !button.onClick.Any(d => d.target == target && d.methodName == method)) Click(button, target, method);
    }

    // A new button on a child of that parent, with its caption as a child label, pressing the target's method.
    static UIButton NewButton(GameObject parent, string name, string caption, MonoBehaviour target, string method)
    {
        UIButton button = Ensure<UIButton>(Child(parent, name));
        Ensure<UIWidget>(button.gameObject);
        if (caption != null) Ensure<UILabel>(Child(button.gameObject, "Label")).text = caption;
        Click(button, target, method);
        return button;
    }

    // An icon's caption: the text a player reads off its sprites (their names), after a prefix.
    static void Caption(GameObject icon, string prefix, params UIWidget[] parts)
    {
        IconCaption caption = Ensure<IconCaption>(Child(icon, "Caption"));
        caption.Label = Ensure<UILabel>(caption.gameObject);
        caption.Prefix = prefix;
        caption.Parts = parts;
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
            NewButton(intro.AgreementUI, "AgreeButton", null, intro, "AgreeToTracking");
            NewButton(intro.UpdateButtonUI, "UpdateButton", null, intro, "UpdateButtonPressed");
            NewButton(intro.ReportIssueButtonUI, "ReportIssueButton", null, intro, "ReportIssueButtonPressed");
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
        foreach (ConfirmActionPanel panel in All<ConfirmActionPanel>())
        {
            // The confirm button carries its label.
            UIButton confirm = Ensure<UIButton>(Child(panel.gameObject, "ConfirmButton"));
            panel.ConfirmButtonLabel.transform.parent = confirm.transform;
            Click(confirm, panel, "ConfirmButtonPressed");
        }
        foreach (ScrollingTextPanel panel in All<ScrollingTextPanel>())
        {
            panel.ConfirmButtonLabel.transform.parent = panel.ConfirmButton.transform;
            Click(panel.ConfirmButton, panel, "ConfirmActionButtonPressed");
        }
        // A screen button's title is on it ("HATCHERIES", "hatch", "Fuse", "RETREAT", ...), and so is the tooltip a hold
        // shows.
        foreach (UnitScreenUIController button in All<UnitScreenUIController>())
        {
            if (button.TitleLabel != null && button.Button != null) button.TitleLabel.transform.parent = button.Button.transform;
            if (button.Button != null) button.TooltipTool = MoveTo(button.TooltipTool, button.Button.gameObject);
        }
        foreach (RadialMenuController menu in All<RadialMenuController>())
            WireRadialMenu(menu);
        foreach (RadialMenuButtonController button in All<RadialMenuButtonController>())
            WireRadialMenuButton(button);
        foreach (ScreenItemController item in All<ScreenItemController>())
            Click(item.Button, item, "ButtonPressed");
        foreach (LowerMenuButtonController button in All<LowerMenuButtonController>())
            Click(button.Button, button, "ButtonPressed");
    }

    // The base radial menu: the shadow and backdrop fade in and out, the shadow grows, and the shadow's fade-out closes it.
    // The backdrop is a button: a touch outside the menu's buttons closes every action menu.
    static void WireRadialMenu(RadialMenuController menu)
    {
        Ensure<UIButton>(menu.BackgroundTweenAlpha.gameObject);
        Ensure<ActionMenusBackdrop>(menu.BackgroundTweenAlpha.gameObject);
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
    }

    // The base radial button: it grows from nothing as it moves out, and its press runs its callback. Its labels and
    // the tooltip a hold shows sit on it.
    static void WireRadialMenuButton(RadialMenuButtonController button)
    {
        button.TweenScale = MoveTo(button.TweenScale, button.gameObject);
        button.TweenPosition = MoveTo(button.TweenPosition, button.gameObject);
        button.TweenScale.from = Vector3.zero;
        button.TweenScale.to = Vector3.one;
        button.TweenScale.duration = button.TweenPosition.duration = 0.2f;
        button.TweenScale.enabled = false;
        button.TweenPosition.enabled = false;
        button.Button = MoveTo(button.Button, button.gameObject);
        button.TooltipTool = MoveTo(button.TooltipTool, button.gameObject);
        Click(button.Button, button, "ExecuteCallback");
    }
}

// A radial menu's backdrop: a click on it, outside the menu's buttons, closes every action menu.
public class ActionMenusBackdrop : MonoBehaviour
{
    void OnClick()
    {
        GlobalUIController.Instance.CloseAllActionMenus(true);
    }
}

// The text a player reads off an icon: its sprites' names (or its labels' texts), after a prefix.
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
