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
    public const string GAME_VERSION = "1.0.0";

    public static void Register()
    {
        foreach (string field in EMPTY_IN_SCENE) EngineHost.NoPlaceholder.Add(field);
        EngineHost.RegisterScene(SPLASH, BuildSplash);
        EngineHost.RegisterScene(GAME, BuildGame);
    }

    static void BuildSplash()
    {
        new GameObject("Splash Screen").AddComponent<SplashScreenController>();
    }

    static void BuildGame()
    {
        Root<GameController>();
        Root<DataController>().GameVersion = GAME_VERSION;
        Root<GlobalUIController>();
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
        GameObject fade = new GameObject("TweenAlpha");
        fade.transform.parent = intro.transform;
        fade.AddComponent<UIPanel>();
        intro.TweenAlpha = fade.AddComponent<TweenAlpha>();
        intro.TweenAlpha.enabled = false;
        intro.TweenAlpha.onFinished.Add(new EventDelegate(intro, "TweenAlphaCompleted"));

        GameObject lowerMenu = new GameObject("LowerMenuController");
        lowerMenu.AddComponent<LowerMenuController>();
        foreach (RESOURCE_TYPE type in Enum.GetValues(typeof(RESOURCE_TYPE)))
        {
            GameObject button = new GameObject(type.ToString());
            button.transform.parent = lowerMenu.transform;
            button.AddComponent<LowerMenuButtonController>().ScreenResourceType = type;
        }

        new GameObject("UI Object Pools");

        EngineHost.FillPlaceholders();
        SetInspectorValues();
    }

    // References that the scene leaves empty: the game sets them while it runs.
    public static readonly string[] EMPTY_IN_SCENE = {
        "TutorialController.DialogController",
        "GoldBugConfirmPanel.GoldBugController",
    };

    // The values that the scene's and prefabs' inspectors would hold, where a job needs them.
    static void SetInspectorValues()
    {
        GlobalUIController gui = UnityEngine.Object.FindObjectOfType<GlobalUIController>();
        Ensure<UIWidget>(gui.IdleUI);
        Ensure<TweenAlpha>(gui.IdleUI);

        foreach (GameObject root in Roots())
        {
            foreach (TweenAlpha tween in root.GetComponentsInChildren<TweenAlpha>(true))
            {
                // A tween sits on the widget or panel it fades, and waits until the game plays it.
                if (tween.GetComponent<UIRect>() == null) tween.gameObject.AddComponent<UIWidget>();
                tween.enabled = false;
            }
            foreach (CloseablePanel panel in root.GetComponentsInChildren<CloseablePanel>(true))
            {
                panel.PanelTweenAlpha.from = 0f;
                panel.PanelTweenAlpha.to = 1f;
            }
        }
    }

    static T Ensure<T>(GameObject go) where T : Component
    {
        T c = go.GetComponent<T>();
        return c != null ? c : go.AddComponent<T>();
    }

    static List<GameObject> Roots()
    {
        List<GameObject> roots = new List<GameObject>();
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            if (t.parent == null) roots.Add(t.gameObject);
        return roots;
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
