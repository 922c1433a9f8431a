// The menus' inspector links: the game menu's button and radial, the settings panel's controls, achievements,
// leaderboards, cloud load, import/export, Swarmpedia, the rating prompt and the intro's links.
using System;
using System.Linq;
using UnityEngine;

public static partial class Wiring
{
    /// <summary>
    /// Gives the game menu a "Menu" button that calls OpenRadialMenu on its controller, and
    /// captions the radial menu's button prefab with that button's icon.
    /// </summary>
    static void WireMenus()
    {
        foreach (GameMenuController menu in All<GameMenuController>())
            NewButton(menu.gameObject, "GameMenuButton", "Menu", menu, "OpenRadialMenu");
        foreach (GameMenuRadialMenuController radial in All<GameMenuRadialMenuController>())
        {
            // The caption goes on the prefab held in the field, so copies made from it later
            // already carry it.
            GameMenuRadialMenuButtonController b = radial.RadialMenuButtonControllerPrefab;
            Caption(b.gameObject, null, b.ButtonIcon);
        }
    }

    /// <summary>
    /// Builds the settings panel's controls as buttons and sliders bound by method name, then the
    /// import/export buttons and the cloud-load choice buttons.
    /// </summary>
    static void WireSettings()
    {
        foreach (SettingsPanelController s in All<SettingsPanelController>())
        {
            GameObject go = s.gameObject;
            NewButton(go, "NumberFormatButton", null, s, "NumberFormatNotationChanged");
            // Find looks the child up by the name just passed to NewButton, so this line must come
            // after that call; with no match, Find returns null and the label would become a root
            // object.
            s.SelectedNumberFormatLabel.transform.parent = go.transform.Find("NumberFormatButton");
            NewButton(go, "LanguageButton", null, s, "LanguageChanged");
            s.SelectedLanguageLabel.transform.parent = go.transform.Find("LanguageButton");
            // Each checkmark is reparented onto the object that NewButton returns, so the mark
            // sits inside the control it toggles.
            s.ShadowsAndLightsCheckmark.transform.parent = NewButton(go, "ShadowsAndLightsButton", "Shadows and Lights", s, "ShadowsAndLightsToggled").transform;
            s.High3DQualityCheckmark.transform.parent = NewButton(go, "High3DQualityButton", "High Quality 3D", s, "HighQuality3DToggled").transform;
            s.EnableBackgroundsCheckmark.transform.parent = NewButton(go, "BackgroundsButton", "3D Backgrounds", s, "BackgroundsToggled").transform;
            s.TooltipsCheckmark.transform.parent = NewButton(go, "TooltipsButton", "Tooltips", s, "TooltipsToggled").transform;
            // RevealAllUnitsCheckmark gets an "on" caption like the other four, but no button is
            // made for it here.
            foreach (UISprite mark in new[] { s.ShadowsAndLightsCheckmark, s.High3DQualityCheckmark, s.EnableBackgroundsCheckmark, s.TooltipsCheckmark, s.RevealAllUnitsCheckmark })
                Ensure<UILabel>(Child(mark.gameObject, "Caption")).text = "on";
            // The click is added after the reassignment, so it lands on the button MoveTo returns
            // rather than on the field's old value.
            s.CloudButton = MoveTo(s.CloudButton, s.CloudButtonLabel.gameObject);
            Click(s.CloudButton, s, "CloudButtonPressed");
            Click(s.RestorePurchasesButton, s, "RestorePurchases");
            NewButton(go, "UpdateNotesButton", "Update Notes", s, "ShowUpdateNotes");
            NewButton(go, "ResetButton", "Reset Game", s, "ConfirmResetGame");
            NewButton(go, "RedditButton", "Reddit", s, "ShowReddit");
            NewButton(go, "ImportExportButton", "Import/Export", s, "ImportExportButtonPressed");
            // NGUI's EventDelegate finds the method by its name on the target, so these strings
            // must match the panel's method names exactly.
            s.MusicSlider.onChange.Add(new EventDelegate(s, "MusicSliderValueChanged"));
            s.SFXSlider.onChange.Add(new EventDelegate(s, "SFXSliderValueChanged"));
        }
        foreach (ImportExportPanelControllerClipboard ie in All<ImportExportPanelControllerClipboard>())
        {
            NewButton(ie.gameObject, "ExportButton", "Export", ie, "ExportButtonPressed");
            NewButton(ie.gameObject, "ImportButton", "Import", ie, "ImportButtonPressed");
        }
        // The cloud-load panel gets two choices: keep the local save or load the cloud save.
        foreach (ConfirmCloudLoadPanelController c in All<ConfirmCloudLoadPanelController>())
        {
            NewButton(c.gameObject, "KeepLocalButton", "Keep Local", c, "KeepLocalButtonSelected");
            NewButton(c.gameObject, "LoadCloudButton", "Load Cloud", c, "LoadCloudSaveButtonSelected");
        }
    }

    /// <summary>
    /// Wires the leaderboards, achievement notices, Swarmpedia headers and button, the rating
    /// prompt and the intro's links.
    /// </summary>
    static void WireMeta()
    {
        foreach (LeaderboardsPanelController l in All<LeaderboardsPanelController>())
        {
            // The status shows on the loading layer.
            l.StatusLabel.transform.parent = l.LoadingLayer.transform;
            l.LoadingSpinner.transform.parent = l.LoadingLayer.transform;
            // One handler serves all four leaderboard buttons.
            foreach (UIButton b in new[] { l.LarvaeLeaderboardButton, l.GoldBugsLeaderboardButton, l.EnergyLeaderboardButton, l.MutagenLeaderboardButton })
                Click(b, l, "LoadLeaderboardButtonPressed");
        }
        // Each achievement notice becomes tappable as a whole.
        foreach (AchievementNotificationController a in All<AchievementNotificationController>())
            Click(Ensure<UIButton>(a.gameObject), a, "AchievementSelected");
        foreach (SwarmpediaHeaderItemController h in All<SwarmpediaHeaderItemController>())
        {
            // The collapse icon gets a button with no click handler; the header's own button
            // carries HeaderButtonPressed.
            Ensure<UIButton>(h.CollapseIcon.gameObject);
            Click(Ensure<UIButton>(h.gameObject), h, "HeaderButtonPressed");
        }
        foreach (GlobalUIController ui in All<GlobalUIController>())
            NewButton(ui.gameObject, "SwarmpediaButton", "Swarmpedia", ui, "OpenSwarmpedia");
        foreach (RatePromptPanel r in All<RatePromptPanel>())
        {
            Click(Ensure<UIButton>(r.RateButton), r, "RateButtonPressed");
            NewButton(r.gameObject, "ContactUsButton", "Contact Us", r, "ContactUsButtonPressed");
        }
        foreach (IntroPanelController intro in All<IntroPanelController>())
        {
            // These two buttons are made under AgreementUI rather than on the intro's own object.
            NewButton(intro.AgreementUI, "EulaButton", "EULA", intro, "OpenEula");
            NewButton(intro.AgreementUI, "PrivacyPolicyButton", "Privacy Policy", intro, "OpenPrivacyPolicy");
            // The sound sprite becomes a button in place, with ToggleSound as its click.
            Click(Ensure<UIButton>(intro.SoundSprite.gameObject), intro, "ToggleSound");
        }
    }
}
