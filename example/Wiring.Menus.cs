// The menus' inspector links: the game menu's button and radial, the settings panel's controls, achievements,
// leaderboards, cloud load, import/export, Swarmpedia, the rating prompt, the intro's links and the confirm panels.
using System;
using System.Linq;
using UnityEngine;

public static partial class Wiring
{
    // A click added once: another area's wiring of the same shared prefab may add it too.
    static void ClickOnce(UIButton button, MonoBehaviour target, string method)
    {
        if (button != null && !button.onClick.Any(d => d.target == target && d.methodName == method)) Click(button, target, method);
    }

    // A button object under the parent, with its caption as a child label.
    static UIButton MenuButton(GameObject parent, string name, string caption, MonoBehaviour target, string method)
    {
        GameObject go = Child(parent, name);
        UIButton button = Ensure<UIButton>(go);
        Ensure<UIWidget>(go);
        if (caption != null) Ensure<UILabel>(Child(go, "Label")).text = caption;
        Click(button, target, method);
        return button;
    }

    static void WireMenus()
    {
        foreach (GameMenuController menu in All<GameMenuController>())
            MenuButton(menu.gameObject, "GameMenuButton", "Menu", menu, "OpenRadialMenu");
        foreach (GameMenuRadialMenuController radial in All<GameMenuRadialMenuController>())
        {
            if (!radial.ShadowTweenAlpha.onFinished.Any(d => d.methodName == "ShadowTweenAlphaFinished"))
            {
                Fade(radial.ShadowTweenAlpha, 0f, 1f);
                Fade(radial.BackgroundTweenAlpha, 0f, 1f);
                radial.ShadowTweenScale.from = Vector3.zero;
                radial.ShadowTweenScale.duration = radial.BackgroundTweenAlpha.duration = 0.3f;
                Finished(radial.ShadowTweenAlpha, radial, "ShadowTweenAlphaFinished");
            }
            GameMenuRadialMenuButtonController b = radial.RadialMenuButtonControllerPrefab;
            b.Button = MoveTo(b.Button, b.gameObject);
            b.TweenScale.from = Vector3.zero;
            // The icon, read as its sprite's name.
            Ensure<SpriteCaption>(Child(b.ButtonIcon.gameObject, "Caption"));
            ClickOnce(b.Button, b, "ExecuteCallback");
        }
    }

    static void WireSettings()
    {
        foreach (SettingsPanelController s in All<SettingsPanelController>())
        {
            GameObject go = s.gameObject;
            MenuButton(go, "NumberFormatButton", null, s, "NumberFormatNotationChanged");
            s.SelectedNumberFormatLabel.transform.parent = go.transform.Find("NumberFormatButton");
            MenuButton(go, "LanguageButton", null, s, "LanguageChanged");
            s.SelectedLanguageLabel.transform.parent = go.transform.Find("LanguageButton");
            s.ShadowsAndLightsCheckmark.transform.parent = MenuButton(go, "ShadowsAndLightsButton", "Shadows and Lights", s, "ShadowsAndLightsToggled").transform;
            s.High3DQualityCheckmark.transform.parent = MenuButton(go, "High3DQualityButton", "High Quality 3D", s, "HighQuality3DToggled").transform;
            s.EnableBackgroundsCheckmark.transform.parent = MenuButton(go, "BackgroundsButton", "3D Backgrounds", s, "BackgroundsToggled").transform;
            s.TooltipsCheckmark.transform.parent = MenuButton(go, "TooltipsButton", "Tooltips", s, "TooltipsToggled").transform;
            foreach (UISprite mark in new[] { s.ShadowsAndLightsCheckmark, s.High3DQualityCheckmark, s.EnableBackgroundsCheckmark, s.TooltipsCheckmark, s.RevealAllUnitsCheckmark })
                Ensure<UILabel>(Child(mark.gameObject, "Caption")).text = "on";
            s.CloudButton = MoveTo(s.CloudButton, s.CloudButtonLabel.gameObject);
            Click(s.CloudButton, s, "CloudButtonPressed");
            Click(s.RestorePurchasesButton, s, "RestorePurchases");
            MenuButton(go, "UpdateNotesButton", "Update Notes", s, "ShowUpdateNotes");
            MenuButton(go, "ResetButton", "Reset Game", s, "ConfirmResetGame");
            MenuButton(go, "RedditButton", "Reddit", s, "ShowReddit");
            MenuButton(go, "ImportExportButton", "Import/Export", s, "ImportExportButtonPressed");
            s.MusicSlider.onChange.Add(new EventDelegate(s, "MusicSliderValueChanged"));
            s.SFXSlider.onChange.Add(new EventDelegate(s, "SFXSliderValueChanged"));
        }
        foreach (ImportExportPanelControllerClipboard ie in All<ImportExportPanelControllerClipboard>())
        {
            MenuButton(ie.gameObject, "ExportButton", "Export", ie, "ExportButtonPressed");
            MenuButton(ie.gameObject, "ImportButton", "Import", ie, "ImportButtonPressed");
        }
        foreach (ConfirmCloudLoadPanelController c in All<ConfirmCloudLoadPanelController>())
        {
            MenuButton(c.gameObject, "KeepLocalButton", "Keep Local", c, "KeepLocalButtonSelected");
            MenuButton(c.gameObject, "LoadCloudButton", "Load Cloud", c, "LoadCloudSaveButtonSelected");
        }
        foreach (ConfirmActionPanel cap in All<ConfirmActionPanel>())
            ClickOnce(Ensure<UIButton>(cap.ConfirmButtonLabel.gameObject), cap, "ConfirmButtonPressed");
        foreach (ScrollingTextPanel stp in All<ScrollingTextPanel>())
        {
            stp.ConfirmButtonLabel.transform.parent = stp.ConfirmButton.transform;
            ClickOnce(stp.ConfirmButton, stp, "ConfirmActionButtonPressed");
        }
    }

    static void WireMeta()
    {
        foreach (LeaderboardsPanelController l in All<LeaderboardsPanelController>())
        {
            // The status shows on the loading layer.
            l.StatusLabel.transform.parent = l.LoadingLayer.transform;
            l.LoadingSpinner.transform.parent = l.LoadingLayer.transform;
            foreach (UIButton b in new[] { l.LarvaeLeaderboardButton, l.GoldBugsLeaderboardButton, l.EnergyLeaderboardButton, l.MutagenLeaderboardButton })
                Click(b, l, "LoadLeaderboardButtonPressed");
        }
        foreach (AchievementNotificationController a in All<AchievementNotificationController>())
            ClickOnce(Ensure<UIButton>(a.gameObject), a, "AchievementSelected");
        foreach (SwarmpediaHeaderItemController h in All<SwarmpediaHeaderItemController>())
        {
            Ensure<UIButton>(h.CollapseIcon.gameObject);
            Click(Ensure<UIButton>(h.gameObject), h, "HeaderButtonPressed");
        }
        foreach (GlobalUIController ui in All<GlobalUIController>())
            MenuButton(ui.gameObject, "SwarmpediaButton", "Swarmpedia", ui, "OpenSwarmpedia");
        foreach (RatePromptPanel r in All<RatePromptPanel>())
        {
            Click(Ensure<UIButton>(r.RateButton), r, "RateButtonPressed");
            MenuButton(r.gameObject, "ContactUsButton", "Contact Us", r, "ContactUsButtonPressed");
        }
        foreach (IntroPanelController intro in All<IntroPanelController>())
        {
            MenuButton(intro.AgreementUI, "EulaButton", "EULA", intro, "OpenEula");
            MenuButton(intro.AgreementUI, "PrivacyPolicyButton", "Privacy Policy", intro, "OpenPrivacyPolicy");
            Click(Ensure<UIButton>(intro.SoundSprite.gameObject), intro, "ToggleSound");
        }
    }
}

// The engine draws a sprite; here its name shows as a label on the child this sits on.
public class SpriteCaption : MonoBehaviour
{
    void Update()
    {
        UISprite sprite = transform.parent != null ? transform.parent.GetComponent<UISprite>() : null;
        UILabel label = Ensure();
        label.text = sprite == null ? "" : sprite.spriteName ?? "";
    }

    UILabel Ensure()
    {
        UILabel l = GetComponent<UILabel>();
        return l != null ? l : gameObject.AddComponent<UILabel>();
    }
}
