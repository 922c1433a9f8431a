/*
 * Settings panel that copies stored preferences and global UI flags into its labels, checkmarks
 * and sliders, and writes user changes back. ResetState re-reads everything when the panel opens.
 * Each UI callback changes one setting through player prefs or a global controller, then calls the
 * matching Set... method, so the control is re-read from the stored value instead of being updated
 * locally. Number format and language cycle through their enums and announce the change through
 * events on the global UI controller. The label setters share one StringBuilder and clear it
 * before each use.
 */
using System;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using I2.Loc;
using UnityEngine;

public class SettingsPanelController : CloseablePanel
{
    public ImportExportPanelController ImportExportPanelControllerPrefab;
    public ImportExportPanelControllerClipboard ImportExportPanelControllerClipboardPrefab;
    public UILabel SelectedNumberFormatLabel;
    public UILabel SelectedLanguageLabel;
    public UILabel VersionLabel;
    public UILabel FPSLabel;
    public UILabel CloudStatusLabel;
    public UILabel CloudButtonLabel;
    public UISprite RevealAllUnitsCheckmark;
    public UISprite ShadowsAndLightsCheckmark;
    public UISprite EnableBackgroundsCheckmark;
    public UISprite TooltipsCheckmark;
    public UISprite High3DQualityCheckmark;
    public UISlider MusicSlider;
    public UISlider SFXSlider;
    public UIButton RestorePurchasesButton;
    public UIButton CloudButton;
    public UIGrid SmallButtonsGrid;

    /// <summary>
    /// Reused buffer for label text; SetNumberFormatNotation and SetLanguage clear it by setting
    /// Length to 0 before appending, while AddPlayerStatItem appends to it without clearing.
    /// </summary>
    readonly StringBuilder sb = new StringBuilder();
    /// <summary>
    /// Seconds accumulated since the FPS label last changed; Update resets it to 0 rather than
    /// subtracting 0.5, so any overshoot past the threshold is dropped.
    /// </summary>
    float timeSinceFPSUpdate;

    #region Monobehaviour callbacks

    void Update()
    {
        timeSinceFPSUpdate += Time.deltaTime;

        // Refreshes about twice a second: at 60 FPS each frame adds about 0.0167 s, so the test
        // first passes on the 31st frame, at about 0.517 s.
        if (timeSinceFPSUpdate > 0.5f)
        {
            timeSinceFPSUpdate = 0;
            // An average frame time of 0.016 shows "62.50 FPS". If the value is zero the label
            // shows "Infinity FPS" instead of throwing.
            FPSLabel.text = (1f / Singleton<GameController>.Instance.AverageFrameTime).ToString("F2") + " FPS";
        }
    }

    #endregion

    #region Panel management

    /// <summary>
    /// Re-syncs every control with stored state on open.
    /// </summary>
    protected override void ResetState()
    {
        base.ResetState();

        // SetNumberFormatNotation and SetLanguage throw ArgumentOutOfRangeException for a stored
        // value that has no case, which stops the rest of this reset, sliders and version label
        // included.
        SetNumberFormatNotation();
        SetLanguage();
        SetRevealAllUnitsPreference();
        SetShadowsAndLightsPreference();
        SetBackgroundsPreference();
        SetTooltipsPreference();
        SetRenderTexturePreference();
        SetCloudUIState();
        SetRestorePurchasesState();

        // Both volumes default to 0.5 when no pref exists, as in the slider callbacks, so setting
        // the sliders here counts as no change.
        MusicSlider.value = GS.GetFloatPlayerPref(PLAYER_PREFERENCE.MUSIC_VOLUME, 0.5f);
        SFXSlider.value = GS.GetFloatPlayerPref(PLAYER_PREFERENCE.SFX_VOLUME, 0.5f);
        // The version label is the game version with a "v" prefix.
        VersionLabel.text = "v" + Singleton<DataController>.Instance.GameVersion;
    }

    void SetRestorePurchasesState()
    {
        // The restore purchases button is hidden on every call, and the grid is repositioned after
        // the visibility change.
        RestorePurchasesButton.gameObject.SetActive(false);
        SmallButtonsGrid.Reposition();
    }

    void SetCloudUIState()
    {
        // Login state picks both texts: logged in shows the sync label and the save game ID,
        // otherwise the button offers to enable cloud features and the status says cloud save is
        // disabled.
        if (Singleton<PlayFabController>.Instance.LoggedIn)
        {
            CloudButtonLabel.text = "Sync\nWith\nCloud";
            CloudStatusLabel.text = "Cloud Save Game ID: " + Singleton<PlayFabController>.Instance.PlayFabId;
        }
        else
        {
            CloudButtonLabel.text = "Enable\nCloud\nFeatures";
            CloudStatusLabel.text = "Cloud save disabled, please log in to Google Play";
        }

        SmallButtonsGrid.Reposition();
    }

    void SetNumberFormatNotation()
    {
        int prefInt = GS.GetIntPlayerPref(PLAYER_PREFERENCE.NUMBER_NOTATION);
        // The int is cast without a range check; a value with no case below reaches the default
        // branch and throws.
        NUMBER_FORMAT_NOTATION format = (NUMBER_FORMAT_NOTATION) prefInt;
        sb.Length = 0;

        switch (format)
        {
            case NUMBER_FORMAT_NOTATION.ENGINEERING:
                sb.Append("Engineering");
                break;
            case NUMBER_FORMAT_NOTATION.SCIENTIFIC:
                sb.Append("Scientific");
                break;
            case NUMBER_FORMAT_NOTATION.SHORT_SCALE:
                sb.Append("Short Scale");
                break;
            case NUMBER_FORMAT_NOTATION.TWO_LETTER:
                sb.Append("Two Letters");
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        SelectedNumberFormatLabel.text = sb.ToString();
    }

    void SetLanguage()
    {
        int prefInt = GS.GetIntPlayerPref(PLAYER_PREFERENCE.LANGUAGE);
        // Same cast-and-switch as the number format: a stored value other than English, German or
        // French throws.
        LANGUAGE language = (LANGUAGE) prefInt;
        sb.Length = 0;

        switch (language)
        {
            case LANGUAGE.ENGLISH:
                sb.Append("English");
                break;
            case LANGUAGE.GERMAN:
                sb.Append("German");
                break;
            case LANGUAGE.FRENCH:
                sb.Append("French");
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        SelectedLanguageLabel.text = sb.ToString();
    }

    void SetRevealAllUnitsPreference()
    {
        // The checkmark's visibility copies the controller's flag; the other Set...Preference
        // methods follow the same pattern and are called again after each toggle.
        RevealAllUnitsCheckmark.gameObject.SetActive(Singleton<GlobalUIController>.Instance.RevealAllUnits);
    }

    void SetShadowsAndLightsPreference()
    {
        ShadowsAndLightsCheckmark.gameObject.SetActive(Singleton<GlobalUIController>.Instance.EnableShadowsParticlesAndLights);
    }

    void SetRenderTexturePreference()
    {
        High3DQualityCheckmark.gameObject.SetActive(Singleton<GlobalUIController>.Instance.UseHiResRenderTexture);
    }

    void SetBackgroundsPreference()
    {
        bool enable3DBackgrounds = Singleton<GlobalUIController>.Instance.Enable3DBackgrounds;
        EnableBackgroundsCheckmark.gameObject.SetActive(enable3DBackgrounds);
    }

    void SetTooltipsPreference()
    {
        TooltipsCheckmark.gameObject.SetActive(Singleton<GlobalUIController>.Instance.ShowTooltips);
    }

    #endregion

    #region Ui callbacks

    public void NumberFormatNotationChanged()
    {
        AudioController.PlaySelectSFX();
        int prefInt = GS.GetIntPlayerPref(PLAYER_PREFERENCE.NUMBER_NOTATION);
        // Advances the stored notation by one and wraps: the last index is the enum's name count
        // minus one, so with four names a pref of 1 becomes 2, and a pref of 3 or more becomes 0.
        int newFormatInt = prefInt < Enum.GetNames(typeof(NUMBER_FORMAT_NOTATION)).Length - 1 ? prefInt + 1 : 0;
        // The pref is written before SetNumberFormatNotation because that method reads the label
        // text back from the pref.
        GS.SetIntPlayerPref(PLAYER_PREFERENCE.NUMBER_NOTATION, newFormatInt);
        SetNumberFormatNotation();

        // NumberFormatting is updated directly, then onNumberFormatChanged is raised; the
        // null-conditional call skips the invoke when nothing has subscribed.
        NumberFormatting.NumberFormatNotation = (NUMBER_FORMAT_NOTATION) newFormatInt;
        Singleton<GlobalUIController>.Instance.onNumberFormatChanged?.Invoke();
    }

    public void LanguageChanged()
    {
        AudioController.PlaySelectSFX();

        int prefInt = GS.GetIntPlayerPref(PLAYER_PREFERENCE.LANGUAGE);
        // Same wrap-around as the number format cycle, applied to the LANGUAGE enum.
        LANGUAGE language = (LANGUAGE) (prefInt < Enum.GetNames(typeof(LANGUAGE)).Length - 1 ? prefInt + 1 : 0);

        string localeName;
        // The localisation manager takes a language name, so the enum is mapped to a name string;
        // an unmapped value throws before the locale or the pref changes.
        switch (language)
        {
            case LANGUAGE.ENGLISH:
                localeName = "English";
                break;
            case LANGUAGE.GERMAN:
                localeName = "German";
                break;
            case LANGUAGE.FRENCH:
                localeName = "French";
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // Order: locale first, then the pref, then the label (which reads the pref), then a global
        // UI refresh and onLanguageChanged, so listeners run with the new locale already set.
        LocalizationManager.CurrentLanguage = localeName;
        GS.SetIntPlayerPref(PLAYER_PREFERENCE.LANGUAGE, (int) language);
        SetLanguage();
        Singleton<GlobalUIController>.Instance.UpdateUI();
        Singleton<GlobalUIController>.Instance.onLanguageChanged?.Invoke();
    }

    public void ShadowsAndLightsToggled()
    {
        AudioController.PlaySelectSFX();
        // The global controller flips the setting; the checkmark is then re-read from the
        // controller's flag instead of being toggled here, so it shows the controller's value.
        Singleton<GlobalUIController>.Instance.ShadowsAndLightsToggled();
        SetShadowsAndLightsPreference();
    }

    public void HighQuality3DToggled()
    {
        AudioController.PlaySelectSFX();
        Singleton<GlobalUIController>.Instance.HighResolution3DToggled();
        SetRenderTexturePreference();
    }

    public void BackgroundsToggled()
    {
        AudioController.PlaySelectSFX();
        Singleton<GlobalUIController>.Instance.BackgroundsToggled();
        SetBackgroundsPreference();
    }

    public void TooltipsToggled()
    {
        AudioController.PlaySelectSFX();
        Singleton<GlobalUIController>.Instance.TooltipsToggled();
        SetTooltipsPreference();
    }

    public void ShowUpdateNotes()
    {
        Singleton<NotificationsController>.Instance.ShowUpdateNotes(true);
    }

    public void ConfirmResetGame()
    {
        // The confirmation panel comes from a pool and is parented under the global overlay UI;
        // ResetGame is passed as its callback, so this method does not reset anything itself.
        ConfirmActionPanel cap = Singleton<GlobalUIController>.Instance.ConfirmActionPanelPrefab.GetPooledInstance<ConfirmActionPanel>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
        cap.InitWithInfo("[FF5050]RESET GAME", "[FF5050]Resetting the game will wipe out ALL progress including crystals and achievements. Only reset if you're absolutely sure you want to do this!", "[FF5050]RESET ", string.Empty, ResetGame);
    }

    void ResetGame()
    {
        // Private and referenced in this class only as the confirmation panel's callback above.
        Singleton<DataController>.Instance.HardResetSaveGame();
    }

    public void ShowReddit()
    {
        Application.OpenURL("https://www.reddit.com/r/SwarmSim/");
    }

    public void CloudButtonPressed()
    {
        // When logged in, a cloud sync is started; otherwise authentication is attempted. The
        // panel closes in both cases.
        if (Singleton<PlayFabController>.Instance.LoggedIn)
            Singleton<PlayFabController>.Instance.SyncGameStateWithCloud(true);
        else
            Singleton<GameController>.Instance.AttemptPlayerAuthentication(true);

        CloseButtonPressed();
    }

    public void MusicSliderValueChanged()
    {
        // Applies the slider only when it differs from the stored volume, using 0.5 as the default
        // on both sides; the exact float comparison means any movement away from the stored value
        // counts.
        if (MusicSlider.value != GS.GetFloatPlayerPref(PLAYER_PREFERENCE.MUSIC_VOLUME, 0.5f))
        {
            Singleton<AudioController>.Instance.SetMusicVolume(MusicSlider.value);
        }
    }

    public void SFXSliderValueChanged()
    {
        if (SFXSlider.value != GS.GetFloatPlayerPref(PLAYER_PREFERENCE.SFX_VOLUME, 0.5f))
        {
            Singleton<AudioController>.Instance.SetSFXVolume(SFXSlider.value);
            // The select sound plays after SetSFXVolume, and only when the value actually changed.
            AudioController.PlaySelectSFX();
        }
    }

    /// <summary>
    /// Appends one stat line to sb: the listed switch cases add no text, then ": ", a green color
    /// tag, the value and a closing tag with a newline. Total game time and time this ascension go
    /// through the seconds-to-time formatter, and all other stats through MegaFormat. Both read
    /// PlayerStats at the enum's int value.
    /// </summary>
    void AddPlayerStatItem(PLAYER_STAT_TYPE s)
    {
        switch (s)
        {
            case PLAYER_STAT_TYPE.UNKNOWN:
                break;
            case PLAYER_STAT_TYPE.NONE:
                break;
            case PLAYER_STAT_TYPE.LARVAE_SPAWNED:
                break;
            case PLAYER_STAT_TYPE.MEAT_GENERATED:
                break;
            case PLAYER_STAT_TYPE.TERRITORY_CONQUERED:
                break;
            case PLAYER_STAT_TYPE.ENERGY_GENERATED:
                break;
            case PLAYER_STAT_TYPE.DRONES_HATCHED:
                break;
            case PLAYER_STAT_TYPE.QUEENS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.NESTS_BUILT:
                break;
            case PLAYER_STAT_TYPE.GREATER_QUEENS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.HIVES_BUILT:
                break;
            case PLAYER_STAT_TYPE.HIVE_QUEENS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.HIVE_EMPRESSS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.NEUROPROPHETS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.HIVE_NEURONS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.NEURAL_CLUSTERS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.HIVE_NETWORKS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.LESSER_HIVE_MINDS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.HIVE_MINDS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.ARCH_MINDS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.OVERMINDS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.ASCENDED_HATCHED:
                break;
            case PLAYER_STAT_TYPE.COSMIC_NETWORKS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.GALACTIC_CLUSTERS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.UNIVERSAL_CORTEX_HATCHED:
                break;
            case PLAYER_STAT_TYPE.ENDLESS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.SWARMLINGS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.STINGERS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.ARACHNOMORPHS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.CULICIMORPHS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.LOCUSTS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.ROACHS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.GIANT_ARACHNOMORPHS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.CHILOPODOMORPHS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.WASPS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.DEVOURERS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.GOONS_HATCHED:
                break;
            case PLAYER_STAT_TYPE.ACTIVE_NEXUS:
                break;
            case PLAYER_STAT_TYPE.EXPANSIONS_BUILT:
                break;
            case PLAYER_STAT_TYPE.ASCENSIONS:
                break;
            case PLAYER_STAT_TYPE.CRYSTAL_EARNED:
                break;
            case PLAYER_STAT_TYPE.NIGHTBUGS:
                break;
            case PLAYER_STAT_TYPE.LEPIDOPTERA:
                break;
            case PLAYER_STAT_TYPE.BATS:
                break;
            case PLAYER_STAT_TYPE.ACTIVE_MUTATIONS:
                break;
            case PLAYER_STAT_TYPE.TOTAL_GAME_TIME_ELAPSED:
                break;
            default:
                sb.Append("Something went wrong ... tell the lazy developer!");
                break;
        }

        sb.Append(": ");
        sb.Append("[22FF22]");

        if (s == PLAYER_STAT_TYPE.TOTAL_GAME_TIME_ELAPSED ||
            s == PLAYER_STAT_TYPE.GAME_TIME_ELAPSED_THIS_ASCENSION)
        {
            sb.Append(SBUtils.FormatSecondsAsTimeString(GS.PlayerStats[(int) s]));
        }
        else
        {
            sb.Append(NumberFormatting.MegaFormat(GS.PlayerStats[(int) s]));
        }


        sb.Append("[-]\n");
    }

    public void RestorePurchases()
    {
    }

    public void ImportExportButtonPressed()
    {
        // The clipboard import/export panel is taken from its pool under the global overlay UI.
        ImportExportPanelControllerClipboardPrefab.GetPooledInstance<ImportExportPanelControllerClipboard>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
    }

    #endregion
}
