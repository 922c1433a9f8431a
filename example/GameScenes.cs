// The two scenes that the engine would load from its scene files, built here from the game's own classes:
// the splash scene, and "Game Portrait" with the root objects and inspector values that the game's jobs need.
// Every other reference is left to the engine stand-in's placeholders.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameScenes
{
    public const string SPLASH = "Splash";
    public const string GAME = "Game Portrait";
    public const string GAME_VERSION = "1.6.5";

    public static void Register()
    {
        foreach (string field in EMPTY_IN_SCENE) EngineHost.NoPlaceholder.Add(field);
        EngineHost.RegisterScene(SPLASH, BuildSplash);
        EngineHost.RegisterScene(GAME, BuildGame);
        UIScreen.Cover = TopCover;
    }

    // What a touch meets first: the intro while it shows (it lies over the whole game), else the radial menu opened
    // last (a dialog or panel closes every action menu as it opens, so an open radial menu was opened over it), else
    // the panel or tutorial dialog that the game opened last (it closes every panel before it opens a dialog, so a
    // panel open with a dialog was opened over it). Each lies on a full-screen background that takes every touch
    // beneath it.
    static GameObject TopCover()
    {
        IntroPanelController intro = UnityEngine.Object.FindObjectOfType<IntroPanelController>();
        if (intro != null && intro.TweenAlpha.gameObject.activeInHierarchy) return intro.TweenAlpha.gameObject;
        GlobalUIController gui = UnityEngine.Object.FindObjectOfType<GlobalUIController>();
        if (gui != null && gui.OpenRadialMenuControllers.Count > 0)
            return gui.OpenRadialMenuControllers[gui.OpenRadialMenuControllers.Count - 1].gameObject;
        if (gui != null && gui.OpenGamePanels.Count > 0) return gui.OpenGamePanels[gui.OpenGamePanels.Count - 1].gameObject;
        TutorialController tutorial = UnityEngine.Object.FindObjectOfType<TutorialController>();
        return tutorial != null && tutorial.DialogController != null ? tutorial.DialogController.gameObject : null;
    }

    static void BuildSplash()
    {
        new GameObject("Splash Screen").AddComponent<SplashScreenController>();
    }

    static void BuildGame()
    {
        Root<GameController>();
        Root<DataController>().GameVersion = GAME_VERSION;
        GlobalUIController gui = Root<GlobalUIController>();
        // The unit list: a grid in a scroll view that centres on the selected unit.
        GameObject scrollView = Child(gui.gameObject, "ScrollView");
        scrollView.AddComponent<UIPanel>();
        scrollView.AddComponent<UIScrollView>();
        GameObject grid = Child(scrollView, "ScreenItemsGrid");
        gui.ScreenItemsGrid = grid.AddComponent<UIGrid>();
        grid.AddComponent<UICenterOnChild>();
        AudioController audio = Root<AudioController>();
        // Blank clips stand in for the sound effects' art.
        audio.ErrorSFX = Clip("Error");
        audio.AchievementSFX = Clip("Achievement");
        audio.SelectSFX = Clip("Select");
        audio.ShootSFX = Clip("Shoot");
        Root<AdsController>();
        Root<IAPController>();
        Root<NotificationsController>();
        Root<TutorialController>();
        Root<AchievementsController>();
        Root<ActiveBuffsGridController>();
        Root<ElixirMenuController>();
        Root<GameMenuController>();
        Root<PlayFabController>();
        Root<GameSparksController>();
        Root<TapjoyController>();
        Root<ReviewController>();
        Root<KongregateAPIController>();

        Root<LarvaeScreenController>().ScreenResourceType = RESOURCE_TYPE.LARVAE;
        Root<MeatScreenController>().ScreenResourceType = RESOURCE_TYPE.MEAT;
        Root<TerritoryScreenController>().ScreenResourceType = RESOURCE_TYPE.TERRITORY;
        Root<EnergyScreenController>().ScreenResourceType = RESOURCE_TYPE.ENERGY;
        Root<MutationScreenController>().ScreenResourceType = RESOURCE_TYPE.MUTAGEN;
        Root<InvasionScreenController>().ScreenResourceType = RESOURCE_TYPE.INVASION;

        IntroPanelController intro = Root<IntroPanelController>();
        GameObject fade = Child(intro.gameObject, "TweenAlpha");
        fade.AddComponent<UIPanel>();
        intro.TweenAlpha = fade.AddComponent<TweenAlpha>();

        GameObject lowerMenu = new GameObject("LowerMenuController");
        lowerMenu.AddComponent<LowerMenuController>();
        foreach (RESOURCE_TYPE type in Enum.GetValues(typeof(RESOURCE_TYPE)))
        {
            Child(lowerMenu, type.ToString()).AddComponent<LowerMenuButtonController>().ScreenResourceType = type;
        }

        new GameObject("UI Object Pools");

        // The tooltip window in a panel of its own: the held control's text on a background.
        GameObject tooltipPanel = new GameObject("TooltipPanel");
        tooltipPanel.AddComponent<UIPanel>();
        PrinerexUITooltip tooltip = Child(tooltipPanel, "Tooltip").AddComponent<PrinerexUITooltip>();
        tooltip.text = Child(tooltip.gameObject, "Label").AddComponent<UILabel>();
        tooltip.background = Child(tooltip.gameObject, "Background").AddComponent<UISprite>();

        EngineHost.FillPlaceholders();
        Wiring.Apply();
    }

    // References that the scene leaves empty: the game sets them while it runs.
    public static readonly string[] EMPTY_IN_SCENE = {
        "TutorialController.DialogController",
        "GoldBugConfirmPanel.GoldBugController",
        // A screen's action buttons are taken from the pool as it shows its items.
        "ScreenController.LeftActionButtonController",
        "ScreenController.MidActionButtonController",
        "ScreenController.RightActionButtonController",
    };

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    static AudioClip Clip(string name)
    {
        AudioClip clip = new AudioClip();
        clip.name = name;
        return clip;
    }

    static T Root<T>() where T : Component
    {
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }
}
