/*
 * Runs the app lifecycle and the flow of game time. At launch, and again on each return from the
 * background, coroutines pass a chain of gates: loading the save, tracking consent, a version
 * check, social sign-in, a server-time sync and a one-time device probe. The chain ends in
 * ReturnToGame, which lifts PauseProgress. Update batches real frame time into ticks and hands it
 * to subscribers as clock time and as game time, scaled while idle and while the warper elixir
 * runs. AddGameTime splits long deltas at elixir, HFL and invader events. Offline and idle spans
 * are compared with a deep-copied snapshot to build an earnings summary that can be doubled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Networking;
using Random = System.Random;

/// <summary>
/// The current game state is read through GS everywhere; GameStateChanged is the override that
/// reacts when a new state is installed.
/// </summary>
public class GameController : Singleton<GameController> {
    /// <summary>
    /// Subscribers get the real seconds of each tick, with no idle or warper scaling, through
    /// AddClockTime.
    /// </summary>
    public delegate void OnProcessClockTime(float delta);

    /// <summary>
    /// Subscribers get game seconds after the idle and warper scaling; AddGameTime invokes it
    /// without a null check, so it needs a subscriber before the first tick.
    /// </summary>
    public delegate void OnProcessGameTime(float delta);

    /// <summary>
    /// Fired right after onProcessGameTime with the same delta, for work that must see the step
    /// already applied.
    /// </summary>
    public delegate void OnPostProcessGameTime(float delta);

    /// <summary>
    /// Raised on a real return from the background, before the foreground routine restarts the
    /// gates.
    /// </summary>
    public delegate void OnAppResumed();

    /// <summary>
    /// DEAD is the launch value, so the first unpause after startup is not mistaken for a return
    /// from the background.
    /// </summary>
    private enum APP_STATE {
        DEAD,
        FOREGROUNDED,
        BACKGROUNDED
    }

    public OnProcessClockTime onProcessClockTime;
    public OnProcessGameTime onProcessGameTime;
    public OnPostProcessGameTime onPostProcessGameTime;
    public OnAppResumed onAppResumed;
    /// <summary>
    /// While true, Update returns before adding tick time, so neither game time nor clock time
    /// advances; startup, pausing and resets set it, and ReturnToGame clears it.
    /// </summary>
    public bool PauseProgress;
    /// <summary>
    /// True at launch; GameStateChanged forces it false, and afterwards only SetIdleStatus changes
    /// it.
    /// </summary>
    public bool Idle;
    /// <summary>
    /// Overwritten at the start of each AddGameTime call and cleared at its end, so it is true only
    /// during a swarmwarp call.
    /// </summary>
    public bool Swarmwarping = true;
    public IntroPanelController IntroPanelController;
    /// <summary>
    /// Counts down in Update only while an invasion unit has invaders left and the value is not
    /// negative; starting at 0 makes the first such tick spawn an invader at once.
    /// </summary>
    public float TimeToNextInvaderSpawn;
    /// <summary>
    /// Seconds since the last key press or click, counted in Update; passing 60 switches on idle
    /// mode.
    /// </summary>
    public float SecondsIdle;
    /// <summary>
    /// Moving average of frame time, seeded at 0.0333 s (about 30 fps) so the device probe reads a
    /// sensible value before the average settles.
    /// </summary>
    public float AverageFrameTime = 0.0333f;

    /// <summary>
    /// Set once an offline-earnings time check finishes, or when debug offline time is used;
    /// startup waits on it, and Update's resync and idle tracking run only while it is true.
    /// </summary>
    private bool offlineTimeCheckComplete;
    /// <summary>
    /// Gates the startup and foreground routines; it stays false while the server reports a newer
    /// version, which holds the game at the intro panel.
    /// </summary>
    private bool versionCheckPassed;
    /// <summary>
    /// UTC time from the last good server reply, with DateTime.MinValue meaning unknown;
    /// CurrentServerTime adds the seconds counted since it arrived.
    /// </summary>
    private DateTime knownServerTime;
    /// <summary>
    /// Captured when the app pauses; when true, the blackout and the fade-in are skipped and
    /// ProcessOfflineTime shows no summary.
    /// </summary>
    private bool leftAppForAdsOrIAP;
    private bool leftAppForAuthentication;
    /// <summary>
    /// True while a sign-in callback is pending; startup waits on it, and pausing skips the save
    /// while it is set.
    /// </summary>
    private bool authenticatingPlayer;
    /// <summary>
    /// Reused buffer for the animated status labels and the summary texts; each user sets Length to
    /// 0 before writing.
    /// </summary>
    private readonly StringBuilder sb = new StringBuilder();
    /// <summary>
    /// The warper entry in the current state's elixir list, found again on each state change;
    /// AddGameTime and UpdateWarperBuffedBenefit read it.
    /// </summary>
    private ElixirItem warperElixir;
    /// <summary>
    /// Unit gains listed in the last summary, kept so DoubleOfflineEarningsDeltas can add them a
    /// second time.
    /// </summary>
    private readonly List<EarningDelta> deltasFromOfflineEarning = new List<EarningDelta>();
    /// <summary>
    /// The previous frame's unscaled delta; Update feeds it into the average before refreshing it,
    /// so the average lags one frame.
    /// </summary>
    private float deltaTime;
    /// <summary>
    /// Reset at the start of each _GetServerTime call; when Update finds it past 300 s, it starts a
    /// silent resync.
    /// </summary>
    private float secondsSinceSyncAttempt;
    private float secondsSinceGettingKnownTime;
    private float timeSinceTicked;
    /// <summary>
    /// Game-time multiplier while the warper lasts: elixir benefit × (1 + alchemy level × upgrade
    /// benefit).
    /// </summary>
    private float warperBuffedBenefit;
    /// <summary>
    /// Whole seconds between the saved server time and the current server time, or the debug value.
    /// </summary>
    private float secondsOffline;
    /// <summary>
    /// 1 plus the chronomancy gold bug upgrade benefit; it scales idle ticks and idle time.
    /// </summary>
    private float chronomancyBenefit;
    /// <summary>
    /// Pause between dots in the status labels and between polls of pending requests; 20 polls make
    /// the 5 s timeouts.
    /// </summary>
    private const float PIP_FREQUENCY = 0.250f;

    /// <summary>
    /// Deep copy taken when idle mode starts, used as the baseline for the idle earnings summary;
    /// kept out of serialization.
    /// </summary>
    [NonSerialized]
    private GameState idleSnapshotGS;

    private APP_STATE currentAppState = APP_STATE.DEAD;

    /// <summary>
    /// Starts paused and idle; nothing advances until the startup coroutine reaches ReturnToGame.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        PauseProgress = true;
        Idle = true;
        NumberFormatting.Init();
        IntroPanelController.Setup();

        // let Unity SDK know we will be using the Play Games platform before initializing SDK.
        GooglePlayGames.PlayGamesPlatform.Activate();

        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APPSFLYER_APP_ID");
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");

        // The startup chain runs as a coroutine so it can wait across frames on loading, sign-in
        // and web requests.
        StartCoroutine(_AppStartupRoutine());
    }

    /// <summary>
    /// The warper must be found before UpdateWarperBuffedBenefit runs, since that method reads
    /// warperElixir; leaving idle is instant and silent, so no notification or fade appears on a
    /// state swap.
    /// </summary>
    protected override void GameStateChanged(GameState gameState) {
        base.GameStateChanged(gameState);
        warperElixir = GS.ElixirItems.Find(i => i.ElixirType == ELIXIR_TYPE.WARPER);
        UpdateWarperBuffedBenefit();
        leftAppForAdsOrIAP = false;
        SecondsIdle = 0;
        SetIdleStatus(false, true, false);
    }

    /// <summary>
    /// Unity calls this with true when the app goes to the background and false when it comes back.
    /// </summary>
    public void OnApplicationPause(bool paused) {
        IntroPanelController.StatusLabel.text = string.Empty;
        if (!paused) {
            // Only a return from BACKGROUNDED counts as a resume; the first unpause after launch
            // just moves DEAD to FOREGROUNDED.
            if (currentAppState == APP_STATE.BACKGROUNDED) {
                Debug.Log("application unpaused");
                Debug.Log($"left app for auth:{leftAppForAuthentication}");
                if (onAppResumed != null) onAppResumed();
                StartCoroutine(_AppForegroundedRoutine());
            }

            currentAppState = APP_STATE.FOREGROUNDED;
        } else {
            Debug.Log("application paused");
            // Cancels this component's pending coroutines, including version and time requests;
            // the foreground routine starts them again.
            StopAllCoroutines();
            leftAppForAuthentication = authenticatingPlayer;
            Debug.Log($"left app for auth:{leftAppForAuthentication}");
            // Saves only when not signing in and when server time is known, because
            // CurrentServerTime returns DateTime.MinValue otherwise.
            if (GS != null && !authenticatingPlayer) {
                var currentTime = CurrentServerTime();
                if (currentTime != DateTime.MinValue) {
                    DataController.Instance.SaveGame();
                    Debug.Log("server time known, pause time: " + GS.LastKnownServerTime);
                }
                else {
                    Debug.Log("server time unknown, GS server time: " + GS.LastKnownServerTime);
                }
            }

            // gold bug and invasion runners on other threads - don't want bg app or pause to wreak havoc
            leftAppForAdsOrIAP = AdsController.Instance.RewardedVideoAdPlaying || IAPController.Instance.PurchasingItem;
            if (!leftAppForAdsOrIAP) {
                IntroPanelController.Blackout();
            }

            NotificationsController.Instance.ResetLocalNotifications();
            // Set last, so nothing advances until the foreground routine reaches ReturnToGame.
            PauseProgress = true;
            currentAppState = APP_STATE.BACKGROUNDED;
        }
    }

    private void OnApplicationQuit() {
        Debug.Log("application quit");
        // do final save and analytics tracking if needed here
        DataController.Instance.SaveGame();
        NotificationsController.Instance.ResetLocalNotifications();
    }

    /// <summary>
    /// Each stage waits on a flag that other code sets; loading comes first because the later
    /// stages read GS.
    /// </summary>
    private IEnumerator _AppStartupRoutine() {
        Debug.Log("startup routine");
        IntroPanelController.StatusLabel.text = "Checking game save";
        // A one-frame yield lets the status text draw before the blocking load.
        yield return null;
        DataController.Instance.LoadGameOrDefaults();
        while (GS == null) yield return null;
        while (!IntroPanelController.TrackingAgreedTo) yield return null;
        yield return null;
        GlobalUIController.Instance.OpenStartingScreen();
        // The wait below never ends while the version is out of date; failed requests retry
        // through VersionCheck.
        VersionCheck();
        while (!versionCheckPassed) yield return null;
        AttemptPlayerAuthentication();
        while (authenticatingPlayer) yield return null;
        // A debug offline time replaces the server sync and sets secondsOffline directly.
        if (!UseDebugOfflineTime()) {
            ServerTimeSyncForOfflineEarnings();
            while (!offlineTimeCheckComplete) yield return null;
        }

        // one-time setup for graphics settings based on device performance, unless the user set them before
        if (!GS.GamePreferences.ContainsKey(PLAYER_PREFERENCE.USE_HI_RES_RENDER_TEXTURE)) {
            IntroPanelController.StatusLabel.text = "Checking device ...";
            // Starting at 3 makes the first increment wrap to 0, showing the bare text; then " .",
            // " ..", " ..." follow, and the cycle repeats.
            var pipCount = 3;
            var totalTime = 0f;
            var renderTextureTestCompleted = false;
            var shadowsAndLightsTestCompleted = false;
            var fps = 0f;
            while (totalTime < 5f) // initializing graphics too fast can cause artifacting or blank space - pause a bit and just display some flair
            {
                yield return Yielders.WaitFor(PIP_FREQUENCY);
                totalTime += PIP_FREQUENCY;
                sb.Length = 0;
                sb.Append("Checking device");
                pipCount++;
                if (pipCount > 3) pipCount = 0;
                else sb.Append(" ");
                for (int a = 0; a < pipCount; a++) sb.Append(".");
                IntroPanelController.StatusLabel.text = sb.ToString();
                // Ticks come every 0.25 s, so this test runs at 2.25 s; a pass jumps to 3.75,
                // which also triggers the shadow test in the same pass; a second pass makes 5.25
                // and ends the loop, so a fast device waits about 2.25 s instead of 5.
                if (!renderTextureTestCompleted && totalTime > 2f) {
                    // 1 / 0.04 s per frame = 25 fps. The threshold
                    // passes only when the result is strictly above 25.
                    fps = 1f / AverageFrameTime;
                    Debug.Log("Average FPS for render tex test: " + fps);
                    var useHiResRT = fps > 25f;
                    GlobalUIController.Instance.UseHiResRenderTexture = useHiResRT;
                    GS.SetIntPlayerPref(PLAYER_PREFERENCE.USE_HI_RES_RENDER_TEXTURE, useHiResRT ? 1 : 0);
                    GlobalUIController.Instance.SetRenderTextureQuality();
                    renderTextureTestCompleted = true;
                    if (useHiResRT) totalTime += 1.5f;
                }

                // If the render-texture test failed, this runs at the 3.75 s tick; a pass jumps
                // past 5 and ends the wait early.
                if (!shadowsAndLightsTestCompleted && totalTime > 3.5f) {
                    fps = 1f / AverageFrameTime;
                    Debug.Log("Average FPS for shadows/lights test: " + fps);
                    var lotsOfGraphicsOptionsOK = fps > 25f;
                    GS.SetIntPlayerPref(PLAYER_PREFERENCE.ENABLE_ALL_GRAPHICS_OPTIONS, lotsOfGraphicsOptionsOK ? 1 : 0);
                    GlobalUIController.Instance.SetGraphicsQuality(lotsOfGraphicsOptionsOK ? 1 : 0);
                    shadowsAndLightsTestCompleted = true;
                    if (lotsOfGraphicsOptionsOK) totalTime += 1.5f;
                }
            }

            // The 3D background check runs once after the timed loop, on the average reached by
            // then.
            fps = 1f / AverageFrameTime;
            Debug.Log("Average FPS for 3d backgrounds test: " + fps);
            var enable3DBackgrounds = fps > 25f;
            GlobalUIController.Instance.Enable3DBackgrounds = enable3DBackgrounds;
            GS.SetIntPlayerPref(PLAYER_PREFERENCE.ENABLE_3D_BACKGROUNDS, enable3DBackgrounds ? 1 : 0);
            GlobalUIController.Instance.CurrentScreenController?.Set3DBackgrounds();
        }

        // This coroutine always ends in ReturnToGame, which lifts the pause.
        StartCoroutine(_CheckForVideoAdAvailability());
    }

    /// <summary>
    /// Repeats the startup gates except loading, sign-in and the device probe, then ends in the ad
    /// check and ReturnToGame.
    /// </summary>
    private IEnumerator _AppForegroundedRoutine() {
        if (GS == null) {
            // android can background and kill the app becuase a dialog is launched for app updates - need to restart
            StartCoroutine(_AppStartupRoutine());
            yield break;
        }
        while (!IntroPanelController.TrackingAgreedTo) yield return null;
        // A version check that already passed is not repeated on each resume.
        if (!versionCheckPassed) {
            VersionCheck();
            while (!versionCheckPassed) yield return null;
        }

        if (!UseDebugOfflineTime()) {
            ServerTimeSyncForOfflineEarnings();
            while (!offlineTimeCheckComplete) yield return null;
        }

        // The blackout was applied only when the user did not leave for an ad or purchase, so only
        // then is the intro fade reset.
        if (!leftAppForAdsOrIAP) {
            IntroPanelController.TweenAlpha.ResetToBeginning();
            yield return null;
        }

        StartCoroutine(_CheckForVideoAdAvailability());
    }

    /// <summary>
    /// Pauses, shows the intro panel again and reruns the foreground gates, while asking for a
    /// cloud sync of the state.
    /// </summary>
    private void ProcessLargeDeltaTimeTick() {
        PauseProgress = true;
        IntroPanelController.Setup();
        StartCoroutine(_AppForegroundedRoutine());
        PlayFabController.Instance.SyncGameStateWithCloud();
    }

    /// <summary>
    /// After a new state is loaded: pause, log in again, rebuild the open screen with its first
    /// item selected, recheck the screen lock, then rerun the foreground gates so ReturnToGame
    /// unpauses.
    /// </summary>
    public void GameResetWithNewGameState() {
        PauseProgress = true;
        IntroPanelController.Setup();
        PlayFabController.Instance.ReLoginAndSyncWithPlayFab();
        if (GlobalUIController.Instance.CurrentScreenController != null) {
            GlobalUIController.Instance.CurrentScreenController.ResetScreenItems();
            GlobalUIController.Instance.CurrentScreenController.SelectScreenItemController(0, false);
            GlobalUIController.Instance.CurrentScreenController.UpdateScreenUI();
        }

        GlobalUIController.Instance.CheckScreenLock();

        StartCoroutine(_AppForegroundedRoutine());
    }

    /// <summary>
    /// forceAuthAttempt clears the stored failure so a retry the user asked for goes through;
    /// otherwise one earlier failure stops every later prompt.
    /// </summary>
    public void AttemptPlayerAuthentication(bool forceAuthAttempt = false) {
        if (forceAuthAttempt) GS.FailedPlayerAuth = false;
        if (GS.FailedPlayerAuth) {
            Debug.Log("player failed social auth previously, don't bug them");
            return;
        }

        // An already signed-in user leaves authenticatingPlayer false, so the startup wait passes
        // at once.
        if (!Social.localUser.authenticated) {
            authenticatingPlayer = true;
            Debug.Log("authenticating player");
            // The callback can come frames later; only it clears authenticatingPlayer, and a
            // failure is stored in the game state so later calls skip the prompt.
            Social.localUser.Authenticate(success => {
                if (success) {
                    Debug.Log("player authenticated: " + Social.localUser.userName + " " + Social.localUser.id);
                    AchievementsController.Instance.SyncAchievements();
                    PlayFabController.Instance.LoginAndSyncWithPlayFab();
                    GameSparksController.Instance.LoginAndSyncWithGameSparks();
                }
                else {
                    Debug.Log("player authentication failed");
                    GS.FailedPlayerAuth = true;
                }

                authenticatingPlayer = false;
            });
        }
    }

    /// <summary>
    /// Waits up to 5 s for a rewarded ad to load, but only without the no-ads pack and after at
    /// least 1800 s offline, so the summary can offer doubling; if an ad is already ready, the loop
    /// is skipped and nothing is logged.
    /// </summary>
    private IEnumerator _CheckForVideoAdAvailability() {
        var noAdsPackItem = GS.PurchaseItems.Find(i => i.IAPID == "com.britelix.swarmsimulator.packnoads");
        var totalWaitTime = 0f;
        if (noAdsPackItem == null && secondsOffline >= 1800) {
            IntroPanelController.StatusLabel.text = "Offline Earning Check ...";
            var pipCount = 3;
            while (totalWaitTime < 5f && !AdsController.Instance.RewardedVideoAdAvailable) {
                yield return Yielders.WaitFor(PIP_FREQUENCY);
                totalWaitTime += PIP_FREQUENCY;
                sb.Length = 0;
                sb.Append("Offline Earning Check");
                pipCount++;
                if (pipCount > 3) pipCount = 0;
                else sb.Append(" ");
                for (int a = 0; a < pipCount; a++) sb.Append(".");
                IntroPanelController.StatusLabel.text = sb.ToString();
            }
        }

        // Only a real wait is logged, with its length in whole 0.25 s steps.
        if (totalWaitTime > 0) {
            Debug.Log("Waited " + totalWaitTime + " for offline earning check");
            AnalyticsHelper.LogEvent("AD_WAIT_TIME", "time", totalWaitTime);
        }

        ReturnToGame();
    }

    /// <summary>
    /// Clearing the flag first makes every caller's wait hold until the new request passes.
    /// </summary>
    private void VersionCheck() {
        versionCheckPassed = false;
        StartCoroutine(_VersionCheck());
    }

    /// <summary>
    /// Applies only in debug mode with a positive debug offline time; the check is then marked
    /// complete without a request.
    /// </summary>
    private bool UseDebugOfflineTime() {
        if (DataController.Instance.DebugMode && DataController.Instance.DebugOfflineTime > 0) {
            Debug.LogWarning("using debug offline time");
            secondsOffline = DataController.Instance.DebugOfflineTime;
            offlineTimeCheckComplete = true;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns any gold bug and its confirm panel to the pool, unpauses, and fades in the intro
    /// panel only if it was blacked out. Offline time runs after the update notes close, or now if
    /// the intro dialog is done; with neither, it is not processed here.
    /// </summary>
    private void ReturnToGame() {
        Debug.Log("returning to game");
        var goldBug = FindObjectOfType<GoldBugController>();
        goldBug?.ReturnToPool();
        var goldBugConfirmPanel = FindObjectOfType<GoldBugConfirmPanel>();
        goldBugConfirmPanel?.ReturnToPool();
        PauseProgress = false;
        if (!leftAppForAdsOrIAP) IntroPanelController.TweenAlpha.PlayForward();
        var scrollingTextPanel = NotificationsController.Instance.ShowUpdateNotes(false);
        if (scrollingTextPanel != null)
            scrollingTextPanel.ClosedCallback = ProcessIdleOfflineTimeAfterPatchNotes;
        else if (GS.DialogsFinished.Contains((int)DIALOG_SEQUENCE.INTRO)) ProcessOfflineTime();
        TutorialController.Instance.CheckDialogSpawnsAndTriggers();
    }

    private void Update() {
        // Exponential average with weight 0.05: from 0.0333 with a 0.05 s frame, it becomes 0.0333
        // + 0.0167 × 0.05 ≈ 0.0341.
        AverageFrameTime += (deltaTime - AverageFrameTime) * .05f;
        deltaTime = Time.unscaledDeltaTime;
        // last tick could be triggered by a research in shop so check pause state
        if (PauseProgress) return;
        timeSinceTicked += deltaTime;
        // Frame time is batched and handed out in ticks, instead of calling every subscriber every
        // frame.
        if (timeSinceTicked > Constants.PROCESS_TIME_TICK_FREQUENCY) {
            if (Idle) {
                // Idle ticks are stretched by chronomancy: a 0.5 s tick with a benefit of 1.5
                // gives 0.75 s of game time, but clock time still gets 0.5 s.
                AddGameTime(timeSinceTicked * chronomancyBenefit);
                GlobalUIController.Instance.UpdateIdleUI();
            }
            else {
                AddGameTime(timeSinceTicked);
            }

            AddClockTime(timeSinceTicked);

            // A negative timer stops the countdown; after each spawn, a new roll of 10 to 19 s
            // restarts it.
            if (TimeToNextInvaderSpawn >= 0 && GS.ActiveInvasionUnit != null &&
                GS.ActiveInvasionUnit.Count > 0)
            {
                TimeToNextInvaderSpawn -= timeSinceTicked;
                if (TimeToNextInvaderSpawn < 0) {
                    GlobalUIController.Instance.SpawnInvasionBug();
                    TimeToNextInvaderSpawn = InvaderSpawnTime();
                }
            }

            timeSinceTicked = 0;
        }

        // These counters advance only while unpaused, since the earlier return skips them.
        secondsSinceSyncAttempt += deltaTime;
        if (knownServerTime != DateTime.MinValue) secondsSinceGettingKnownTime += deltaTime;
        if (offlineTimeCheckComplete) {
            // Every 5 minutes it resyncs silently: no callbacks, no retry and no blanking, so a
            // failure keeps the last known time; the coroutine resets the counter at once, so only
            // one starts.
            if (secondsSinceSyncAttempt > 5 * 60) // 5 min
            {
                StartCoroutine(_GetServerTime(null, null, false, false));
            }

            // A key press or click leaves idle mode (showing the idle earnings) or restarts the idle counter.
            if (Input.anyKeyDown || Input.GetMouseButtonDown(0)) SetIdleStatus(false);
            // don't increment idle counter while a rewarded video ad is playing
            if (!AdsController.Instance.RewardedVideoAdPlaying) {
                SecondsIdle += deltaTime;
                // Entering idle happens once, after 60 s with no input; ad playback time does not
                // count.
                if (SecondsIdle > 60f && !Idle) SetIdleStatus(true);
            }
        }
    }

    /// <summary>
    /// IdleUI is always switched on so its alpha can be set; a call that changes nothing still
    /// restarts the counter when idle is false, which is how input keeps restarting it.
    /// </summary>
    public void SetIdleStatus(bool idle, bool instant = false, bool notifyPlayer = true) {
        GlobalUIController.Instance.IdleUI.SetActive(true);
        if (idle == Idle) {
            if (!idle) SecondsIdle = 0;
            return;
        }

        Idle = idle;
        // Recomputed before the idle time is processed and before the bonus label reads it.
        UpdateChronomancyBenefit();
        if (Idle) {
            // A JSON round trip gives an independent copy, so play during idle does not move the
            // baseline.
            var json = DataController.Instance.JsonSerializeGameState(GS);
            idleSnapshotGS = DataController.Instance.DeserializeJsonGameState(json);
            if (notifyPlayer) {
                NotificationsController.Instance.SpawnGenericNotification(
                    "Idle mode: " + (Idle ? "[22FF22]Active" : "[FF5050]Inactive"),
                    "Leaving the game idle means you can earn extra bonuses!", "offline earnings");
            }
        }
        else {
            // Runs before SecondsIdle is zeroed, because ProcessIdleTime reads it.
            ProcessIdleTime();
            SecondsIdle = 0;
        }

        // The time-bonus label appears only when the multiplier exceeds 1.
        if (chronomancyBenefit > 1) {
            GlobalUIController.Instance.ChronomancyBenefitLabel.text = NumberFormatting.MegaFormat(chronomancyBenefit) + "x Time Bonus";
            GlobalUIController.Instance.ChronomancyUI.SetActive(true);
        }
        else {
            GlobalUIController.Instance.ChronomancyUI.SetActive(false);
        }

        // Instant mode snaps both widgets to alpha 1 or 0; otherwise tweens run over 0.5 s from
        // the current alpha toward 0.7 for the background and 1 for the idle UI, or toward 0.
        if (instant) {
            var alpha3DBg = GlobalUIController.Instance.TweenAlpha3DBackground.GetComponent<UIWidget>();
            var target = Idle ? 1 : 0;
            GlobalUIController.Instance.IdleUI.GetComponent<UIWidget>().alpha = target;
            alpha3DBg.alpha = target;
        }
        else {
            var alpha3DBg = GlobalUIController.Instance.TweenAlpha3DBackground;
            var idleUITween = GlobalUIController.Instance.IdleUI.GetComponent<TweenAlpha>();
            alpha3DBg.from = alpha3DBg.value;
            idleUITween.from = idleUITween.value;
            alpha3DBg.to = Idle ? .7f : 0;
            idleUITween.to = Idle ? 1 : 0;
            alpha3DBg.duration = idleUITween.duration = instant ? 0 : .5f;
            alpha3DBg.ResetToBeginning();
            alpha3DBg.PlayForward();
            idleUITween.ResetToBeginning();
            idleUITween.PlayForward();
        }
    }

    private void UpdateChronomancyBenefit() {
        chronomancyBenefit =
            1f + GS.GoldBugUpgradeBenefit(GOLD_BUG_UPGRADE.CHRONOMANCY);
    }

    /// <summary>
    /// Example: elixir benefit 2, alchemy level 3 and upgrade benefit 0.1 give 2 × (1 + 0.3) = 2.6;
    /// warperElixir must already be set.
    /// </summary>
    public void UpdateWarperBuffedBenefit() {
        var warperUpgrade = GameData.GoldBugUpgrades.Find(i => i.UpgradeType == GOLD_BUG_UPGRADE.ALCHEMY);
        ObscuredInt alchemyLevel = DataController.Instance.GS.GoldBugUpgrades[(int)GOLD_BUG_UPGRADE.ALCHEMY];
        warperBuffedBenefit = warperElixir.ElixirData.ElixirBenefit *
                              (1f + alchemyLevel * warperUpgrade.Benefit);
    }

    /// <summary>
    /// Spaces escape as '+', so they are changed to %20, the form mailto links use, before the mail
    /// client opens.
    /// </summary>
    public void EmailNorlaFen(string subject, string body) {
        string escapedSubject = WWW.EscapeURL(subject).Replace("+", "%20");
        string escapedBody = WWW.EscapeURL(body).Replace("+", "%20");
        Application.OpenURL("mailto:contact@norlafen.com?subject=" + escapedSubject + "&body=" + escapedBody);
    }

    public void AddGameTime(float deltaTime, bool swarmwarp = false) {
        Swarmwarping = swarmwarp;
        // While the warper lasts, game time speeds up until its duration is spent. Example:
        // duration 10, benefit 2 and delta 8 give 5 real seconds of warp, 5 × 2 = 10 boosted plus
        // 3 excess, so 13 s of game time.
        if (!Swarmwarping && warperElixir.Duration > 0) {
            var existingWarperTime = warperElixir.Duration;
            var effectiveWarperTimeRemaining = existingWarperTime / warperBuffedBenefit;
            var effectiveDelta = Mathf.Min(deltaTime, effectiveWarperTimeRemaining);
            var buffedEffectiveDelta = effectiveDelta * warperBuffedBenefit;
            var excessDelta = Mathf.Max(deltaTime - effectiveWarperTimeRemaining, 0);
            deltaTime = excessDelta + buffedEffectiveDelta;
        }

        // Long normal deltas are cut into steps that end at the next elixir expiry, HFL refill or
        // HFL shot, so each event lands at its right point; the loop stops when no event is
        // pending or the time is used up.
        if (deltaTime > 60 && !Swarmwarping) {
            var activeElixirs = ActiveElixirs();
            var timeToRefillHFL = TimeToRefillHFL();
            var timeUntilHFLWillShoot = TimeUntilHFLWillShoot();
            UpdateChronomancyBenefit();
            while ((activeElixirs.Count > 0 || timeToRefillHFL != float.PositiveInfinity && timeToRefillHFL != 0 ||
                    timeUntilHFLWillShoot != float.PositiveInfinity) && deltaTime > 0) {
                var hflShotThatTick = false;
                var remainder = deltaTime;
                // find next elixir to expire
                var timeToNextElixirCheck =
                    activeElixirs.Count == 0 ? float.MaxValue : activeElixirs.Min(i => i.Duration);
                if (timeToNextElixirCheck < remainder) remainder = timeToNextElixirCheck;
                // A refill time of 0 means the HFL is full, and it does not cut the step.
                if (timeToRefillHFL > 0 && timeToRefillHFL < remainder) remainder = timeToRefillHFL;
                // The shot time is scaled by the chronomancy factor, and by the warper factor
                // while the warper lasts, before it is compared with the step.
                timeUntilHFLWillShoot *= chronomancyBenefit;
                if (warperElixir.Duration > 0) timeUntilHFLWillShoot *= warperBuffedBenefit;
                if (timeUntilHFLWillShoot < remainder) {
                    remainder = timeUntilHFLWillShoot;
                    hflShotThatTick = true;
                }

                // The step is taken off the remaining delta before the subscribers run, so
                // whatever is left is handled by the next pass or the final call.
                deltaTime -= remainder;
                // process delta
                onProcessGameTime(remainder);
                if (onPostProcessGameTime != null) onPostProcessGameTime(remainder);
                // A second shot needs the pack item, enough HFL after the first shot and an
                // invader still left.
                if (hflShotThatTick) {
                    ProcessHFLShot();
                    // autofire enabled and double time to get from 100 to 500, kill boss 2x as fast
                    if (GS.PurchaseItemOwned("com.britelix.swarmsimulator.packchallengecrusher") &&
                        GS.HFL.Count > (double)GS.CostToShootHFL && GS.ActiveInvasionUnit != null &&
                        GS.ActiveInvasionUnit.Count > 0) ProcessHFLShot();
                }

                // update time triggers for next iteration
                activeElixirs = ActiveElixirs();
                timeToRefillHFL = TimeToRefillHFL();
                timeUntilHFLWillShoot = TimeUntilHFLWillShoot();
            }
        }

        // process remainder delta or a delta less than min check time
        onProcessGameTime(deltaTime);
        if (onPostProcessGameTime != null) onPostProcessGameTime(deltaTime);
        // Reset so a later tick is never treated as a swarmwarp.
        Swarmwarping = false;
    }

    /// <summary>
    /// The warper is left out because it works as a multiplier in AddGameTime, not as a step
    /// boundary.
    /// </summary>
    private List<ElixirItem> ActiveElixirs() {
        return GS.ElixirItems.FindAll(i => i.Duration > 0 && i.ElixirType != ELIXIR_TYPE.WARPER);
    }

    /// <summary>
    /// Infinity with no invasion or no way to charge; once charged, it is a fresh spawn roll;
    /// otherwise the later of the spawn and charge times. Example: cost 100, count 40 and 6/s give
    /// 10 s to charge, so a roll of 15 returns 15.
    /// </summary>
    private float TimeUntilHFLWillShoot() {
        if (GS.ActiveInvasionUnit == null || GS.ActiveInvasionUnit.Count <= 0) return float.PositiveInfinity;
        var timeUntilNextInvaderSpawn = InvaderSpawnTime();
        if (GS.HFL.Count >= (double) GS.CostToShootHFL) return timeUntilNextInvaderSpawn;
        if (GS.HFL.TotalProductionPerSecond > 0) {
            var timeToCharge = (float) (((double) GS.CostToShootHFL - GS.HFL.Count) /
                                        GS.HFL.TotalProductionPerSecond);
            var actualTimeUntilNextFire = Mathf.Max(timeUntilNextInvaderSpawn, timeToCharge);
            return actualTimeUntilNextFire;
        }

        return float.PositiveInfinity;
    }

    private float InvaderSpawnTime() {
        // The int overload excludes its maximum, so this gives a whole number from 10 to 19.
        return UnityEngine.Random.Range(10, 20);
    }

    /// <summary>
    /// 0 when full, infinity with no production, else seconds to reach the cap with a floor of 1.
    /// Example: cap 500, count 480 and 40/s give 0.5, raised to 1.
    /// </summary>
    private float TimeToRefillHFL() {
        if (GS.HFL.CachedUnitCap == GS.HFL.Count) return 0;
        if (GS.HFL.TotalProductionPerSecond == 0) return float.PositiveInfinity;
        var secondsToWait =
            (float) ((GS.HFL.CachedUnitCap - GS.HFL.Count) / GS.HFL.TotalProductionPerSecond);
        if (secondsToWait < 1) secondsToWait = 1;
        return secondsToWait;
    }

    public override void ProcessGameTime(float deltaTime) {
        base.ProcessGameTime(deltaTime);
        GS.AdjustPlayerStat(PLAYER_STAT_TYPE.GAME_TIME_ELAPSED_THIS_ASCENSION, deltaTime);
        GS.AdjustPlayerStat(PLAYER_STAT_TYPE.TOTAL_GAME_TIME_ELAPSED, deltaTime);
    }

    /// <summary>
    /// Polls up to 5 s; on timeout or error it waits, then VersionCheck starts a fresh coroutine
    /// and this one ends, so offline devices keep retrying.
    /// </summary>
    private IEnumerator _VersionCheck() {
        using (var versionRequest = UnityWebRequest.Get("https://norlafen.com/api/version/swarmsim/google")) {
            IntroPanelController.StatusLabel.text = "Checking game version ...";
            var pipCount = 3;
            versionRequest.SendWebRequest();
            var timeout = 0f;
            while (!versionRequest.isDone) {
                yield return Yielders.WaitFor(PIP_FREQUENCY);
                sb.Length = 0;
                sb.Append("Checking game version");
                pipCount++;
                if (pipCount > 3) pipCount = 0;
                else sb.Append(" ");
                for (int a = 0; a < pipCount; a++) sb.Append(".");
                IntroPanelController.StatusLabel.text = sb.ToString();
                timeout += PIP_FREQUENCY;
                if (timeout >= 5f) break;
            }

            if (!versionRequest.isDone) {
                Debug.Log("server time request too slow");
                AnalyticsHelper.LogEvent("VERSION_SERVER_ERROR",
                    new Dictionary<string, object> {{"error", "request not fast enough"}});
                IntroPanelController.StatusLabel.text = "Server version request too slow.";
                yield return Yielders.WaitFor(1f);
                VersionCheck();
            }
            else if (versionRequest.isNetworkError || versionRequest.isHttpError ||
                     !string.IsNullOrEmpty(versionRequest.error)) {
                Debug.Log("time request error: " + versionRequest.error);
                AnalyticsHelper.LogEvent("VERSION_SERVER_ERROR",
                    new Dictionary<string, object> {{"error", versionRequest.error}});
                yield return Yielders.WaitFor(1f);
                IntroPanelController.StatusLabel.text = "Internet connection required!";
                yield return Yielders.WaitFor(1f);
                VersionCheck();
            }
            else {
                // If the server version is newer than the running one, the update button shows and
                // versionCheckPassed stays false, which holds the startup and foreground routines.
                var serverVersion = versionRequest.downloadHandler.text;
                Debug.Log("server version: " + serverVersion);
                var versionIsOutOfDate = SBUtils.VersionIsNewerThanCurrent(serverVersion);

                if (versionIsOutOfDate) {
                    IntroPanelController.StatusLabel.text = "Game version out of date, please update.";
                    IntroPanelController.UpdateButtonUI.SetActive(true);
                }
                else {
                    versionCheckPassed = true;
                }
            }
        }
    }

    public void AddGoldBugCapture() {
        // Records the current server time, which is DateTime.MinValue when unknown.
        GS.AdsWatched.Add(CurrentServerTime());
        GS.AdjustPlayerStat(PLAYER_STAT_TYPE.GOLD_BUGS_CAPTURED, 1);
        GlobalUIController.Instance.UpdateGoldBugUI();
    }

    /// <summary>
    /// Spends the shot cost, refreshes the drain, records stats, then removes one invader.
    /// </summary>
    public void ProcessHFLShot() {
        GS.HFL.Count -= GS.CostToShootHFL;
        GS.UpdateHFLDrain();
        GS.AdjustPlayerStat(PLAYER_STAT_TYPE.HFL_SHOTS_FIRED, 1);
        GS.AdjustPlayerStat(PLAYER_STAT_TYPE.HFL_ENERGY_USED, GS.CostToShootHFL);
        AddInvasionBugCapture();
    }

    public void AddInvasionBugCapture() {
        var invasionUnit = GS.ActiveInvasionUnit;
        // Does nothing without an active invasion; removing the last invader runs the defeat
        // rewards.
        if (invasionUnit == null || invasionUnit.Count <= 0) return;
        invasionUnit.Count--;
        if (invasionUnit.Count <= 0) {
            Debug.Log("completed invasion event");
            TutorialController.Instance.SpawnDialog(DIALOG_SEQUENCE.SWARM_LORD_DEFEATED);
            NotificationsController.Instance.SpawnGenericNotification("Invasion Defeated!",
                $"{invasionUnit.UnitData.Name}'s army repelled, time to collect your loot!", "treasure chest");
            invasionUnit.DefeatedOrUpgradedCount++;

            // Only the first defeat unlocks the skin.
            if (invasionUnit.DefeatedOrUpgradedCount == 1) {
                NotificationsController.Instance.SpawnGenericNotification("Skin Unlocked!",
                    $"Can now select the {invasionUnit.UnitData.Name} skin!", invasionUnit.UnitData.AssetName, UI_ATLAS.TWO);
                GlobalUIController.Instance.CurrentScreenController.UpdateSkinSelectorUI();
            }

            var invasionUnitData = (InvasionUnitData) invasionUnit.UnitData;
            // Refreshes the resource figures the defeated unit affects.
            switch (invasionUnitData.ResourceType) {
                case RESOURCE_TYPE.ENERGY:
                    GS.Energy.UpdateCachedCap();
                    break;
                case RESOURCE_TYPE.LARVAE:
                    GS.Larvae.UpdateUnitCalculations();
                    break;
                case RESOURCE_TYPE.MEAT:
                    GS.Meat.UpdateUnitCalculations();
                    break;
                case RESOURCE_TYPE.TERRITORY:
                    // don't sort on meat - defeated boss will cause other territory boss to get highest meat terr boss effect
                    for (int a = GS.TerritoryUnits.Count - 1; a >= 0; a--) GS.TerritoryUnits[a].UpdateUnitCalculations();
                    break;
            }

            GlobalUIController.Instance.UpdateUI();
            var screenController =
                (InvasionScreenController) GlobalUIController.Instance.ScreenControllers[RESOURCE_TYPE.INVASION];
            screenController.InvasionChallengeDefeated();
        }
    }

    public void GrantGoldBugReward(bool fromVideoAd) {
        var totalGoldBugsCaptured = GS.PlayerStats[(int)PLAYER_STAT_TYPE.GOLD_BUGS_CAPTURED];
        GameSparksController.Instance.UpdateLeaderboardValue(LEADERBOARD.GOLD_BUGS_CAPTURED, totalGoldBugsCaptured);
        // Three rolls from a video ad or with the no-ads pack, otherwise one.
        var numGoldBugBuckets = fromVideoAd || GS.PurchaseItemOwned("com.britelix.swarmsimulator.packnoads") ? 3 : 1;
        var labelDelay = .5f;
        for (var i = 0; i < numGoldBugBuckets; i++) {
            var type = UnityEngine.Random.value;
            int amount;
            string floatyText;
            // Roll split: under 0.025 gives rocket fuel if mutations are unlocked and fuel is
            // below the ascension cost, else a shard; to 0.05 a shard; to 0.1 an elixir; the rest
            // crystals.
            if (type < .05f) {
                if (type < .025f && GS.MutationScreenUnlocked && GS.RocketFuel < GS.AscensionCost) {
                    amount = 1;
                    GS.AdjustRocketFuel(amount, true);
                    floatyText = "rocket fuel";
                }
                else {
                    amount = 1;
                    GrantShards(amount);
                    floatyText = "shard";
                }
            }
            else if (type < .1f) {
                var elixirToBoost =
                    GS.ElixirItems[(int) (UnityEngine.Random.Range(0f, .99999f) * GS.ElixirItems.Count)];
                amount = 1;
                elixirToBoost.AdjustCountAndAcquireStat(amount, true);
                TutorialController.Instance.SpawnDialog(DIALOG_SEQUENCE.FIRST_ELIXIR);
                switch (elixirToBoost.ElixirType) {
                    case ELIXIR_TYPE.WOOHOO:
                        floatyText = "elixir woohoo";
                        break;
                    case ELIXIR_TYPE.FEAST:
                        floatyText = "elixir feast";
                        break;
                    case ELIXIR_TYPE.RAGE:
                        floatyText = "elixir rage";
                        break;
                    case ELIXIR_TYPE.CONDUIT:
                        floatyText = "elixir conduit";
                        break;
                    case ELIXIR_TYPE.WARPER:
                        floatyText = "elixir warper";
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else {
                var val = UnityEngine.Random.value;
                amount = 1;
                // Crystal amounts: 3 with 10% chance, 2 with 20%, 1 otherwise.
                if (val < .1f) amount = 3;
                else if (val < .3f) amount = 2;
                DataController.Instance.GS.Crystal.AdjustCountAndPlayerStat(amount);
                floatyText = "crystal";
            }

            // Labels go to the global overlay, except automatic grants under the no-ads pack,
            // which appear at the pressed button.
            if (fromVideoAd || !GS.PurchaseItemOwned("com.britelix.swarmsimulator.packnoads"))
                GlobalUIController.Instance.SpawnFloatingLabel("+" + amount, floatyText,
                    GlobalUIController.Instance.GlobalOverlayUI, Constants.GOLD_COLOR, delay: labelDelay);
            else
                GlobalUIController.Instance.SpawnFloatingLabel("+" + amount, floatyText,
                    UIButton.current.transform, Constants.GOLD_COLOR, delay: labelDelay);
            // Each later label waits 0.5 s more, so the rewards appear one by one.
            labelDelay += .5f;
        }
    }

    public void GrantShards(int count, UnitItem unitToGrantShardsTo = null) {
        var unitsToPickFrom = new List<UnitItem>();
        // A given unit takes every shard; otherwise larvae and unlocked meat, territory and three
        // energy unit types are drawn from, allowing repeats.
        if (unitToGrantShardsTo != null) {
            unitsToPickFrom.Add(unitToGrantShardsTo);
        }
        else {
            unitsToPickFrom.Add(GS.Larvae);
            unitsToPickFrom.AddRange(GS.MeatUnits.Where(u => u.Unlocked && u.UnitType != MEAT_UNIT_TYPE.MEAT));
            unitsToPickFrom.AddRange(GS.TerritoryUnits.Where(u =>
                u.Unlocked && u.UnitType != TERRITORY_UNIT_TYPE.TERRITORY));
            unitsToPickFrom.AddRange(GS.EnergyUnits.Where(u =>
                u.Unlocked && (u.UnitType == ENERGY_UNIT_TYPE.BAT || u.UnitType == ENERGY_UNIT_TYPE.LEPIDOPTERA ||
                               u.UnitType == ENERGY_UNIT_TYPE.NIGHTBUG)));
        }

        var unitsReceivingShard = new Dictionary<UnitItem, int>();
        var goldSkinUnlocked = false;
        var doubleShardsPack =
            GS.PurchaseItems.Find(i => i.IAPID == "com.britelix.swarmsimulator.packsharddoubler");
        var doubleShards = doubleShardsPack != null;
        for (var a = 0; a < count; a++) {
            var unit = unitsToPickFrom.Random();
            // Kept to spot the grant that crosses the gold skin threshold.
            ObscuredInt startingShardCount = unit.Shards;
            if (!unitsReceivingShard.ContainsKey(unit)) unitsReceivingShard.Add(unit, 0);
            unit.Shards++;
            unitsReceivingShard[unit]++;
            // With the doubler pack, each grant adds 2 shards.
            if (doubleShards) {
                unit.Shards++;
                unitsReceivingShard[unit]++;
            }

            // The gold skin unlocks and is selected only on the grant that first reaches the
            // threshold.
            if (startingShardCount < Constants.GOLD_SKIN_THRESHOLD && unit.Shards >= Constants.GOLD_SKIN_THRESHOLD) {
                goldSkinUnlocked = true;
                unit.SkinSelected = SKIN_TYPE.GOLD;
            }

            // A meat unit refreshes its Child's figures, other units refresh their own, and
            // territory units also refresh total territory production.
            var meat = unit as MeatUnitItem;
            if (meat != null) meat.Child.UpdateUnitCalculations();
            else unit.UpdateUnitCalculations();
            var territory = unit as TerritoryUnitItem;
            if (territory != null) GS.Territory.UpdateTotalProductionPerSecond();
        }

        sb.Length = 0;
        sb.Append($"Carapace {(count > 1 || doubleShards ? "shards" : "shard")} added to:\n");

        for (int a = 0; a < unitsReceivingShard.Keys.Count; a++) {
            var kvp = unitsReceivingShard.ElementAt(a);
            sb.Append(kvp.Key.UnitData.Name.FirstLettersOfWordsToUpperCase());
            // Per-unit amounts are listed only when more than one shard was given.
            if (count > 1 || doubleShards)
                sb.Append($" ([22FF22]+{NumberFormatting.MegaFormat(kvp.Value)}[-])");
            sb.Append(a == unitsReceivingShard.Count - 1 ? string.Empty : "\n");
        }

        if (doubleShards) sb.Append("\n[22FF22]Doubled by Super Shards![-]");

        NotificationsController.Instance.SpawnGenericNotification("Upgrades!", sb.ToString(), "shard");
        // The stat counts the shards requested, not the doubled amount.
        GS.AdjustPlayerStat(PLAYER_STAT_TYPE.SHARDS_EARNED, count);

        if (goldSkinUnlocked) {
            GlobalUIController.Instance.CurrentScreenController.SelectScreenItemController(GlobalUIController.Instance
                .CurrentScreenController.SelectedItemIndex, false);
            TutorialController.Instance.SpawnDialog(DIALOG_SEQUENCE.GOLD_SKIN_UNLOCKED);
        }

        GlobalUIController.Instance.CurrentScreenController.UpdateShardsUI();
        GlobalUIController.Instance.CurrentScreenController.UpdateScreenUI();
        if (GlobalUIController.Instance.CurrentScreenController.ScreenResourceType == RESOURCE_TYPE.ENERGY) {
            ((EnergyScreenController) GlobalUIController.Instance.CurrentScreenController).UpdateCachedBenefits();
        }

        GS.Energy.UpdateCachedCap();
        TutorialController.Instance.SpawnDialog(DIALOG_SEQUENCE.FIRST_SHARD);
        GS.UpdateSkinsUnlocked();
    }

    /// <summary>
    /// Clears the offline seconds and the completion flag, then asks for time with retry on and
    /// blanking allowed.
    /// </summary>
    public void ServerTimeSyncForOfflineEarnings() {
        secondsOffline = 0;
        IntroPanelController.StatusLabel.text = "Server sync ...";
        offlineTimeCheckComplete = false;
        Debug.Log("trying to get server time");
        StartCoroutine(_GetServerTime(GotServerTimeForOfflineEarnings, FailedToGetServerTime, true, true));
    }

    private IEnumerator _GetServerTime(Action sucessCallback, Action failureCallback, bool retry,
        bool allowTimestampBlanking) {
        // Reset at the start, so Update does not launch another resync within 5 minutes.
        secondsSinceSyncAttempt = 0;
        IntroPanelController.StatusLabel.text = "Syncing with server ...";
        var pipCount = 3;
        // send a second request if this fails
        // https://docs.unity3d.com/ScriptReference/Networking.UnityWebRequest.Get.html
        using (var timeRequest = UnityWebRequest.Get("https://norlafen.com/api/time/now")) {
            timeRequest.SendWebRequest();
            var timeout = 0f;
            while (!timeRequest.isDone) {
                yield return Yielders.WaitFor(PIP_FREQUENCY);
                sb.Length = 0;
                sb.Append("Syncing with server");
                pipCount++;
                if (pipCount > 3) pipCount = 0;
                else sb.Append(" ");
                for (int a = 0; a < pipCount; a++) sb.Append(".");
                IntroPanelController.StatusLabel.text = sb.ToString();
                timeout += PIP_FREQUENCY;
                if (timeout >= 5f) break;
            }

            if (!timeRequest.isDone) {
                Debug.Log("server time request too slow");
                AnalyticsHelper.LogEvent("TIME_SERVER_ERROR",
                    new Dictionary<string, object> {{"error", "request not fast enough"}});
                IntroPanelController.StatusLabel.text = "Server time request too slow.";
                yield return Yielders.WaitFor(1f);
                // With retry on, a new attempt starts and failureCallback never runs; only a
                // no-retry failure reaches the callback.
                ProcessServerTimeRequestFailure(sucessCallback, failureCallback, retry, allowTimestampBlanking);
            }
            else if (timeRequest.isNetworkError || timeRequest.isHttpError ||
                     !string.IsNullOrEmpty(timeRequest.error)) {
                Debug.Log("time request error: " + timeRequest.error);
                AnalyticsHelper.LogEvent("TIME_SERVER_ERROR",
                    new Dictionary<string, object> {{"error", timeRequest.error}});
                IntroPanelController.StatusLabel.text = "Internet connection required!";
                yield return Yielders.WaitFor(1f);
                ProcessServerTimeRequestFailure(sucessCallback, failureCallback, retry, allowTimestampBlanking);
            }
            else {
                var time = timeRequest.downloadHandler.text; // json ex: "1472492772000"
                Debug.Log("server time stamp: " + time);
                // A body that is not numeric reads as 0, which is refused as an invalid stamp below.
                long unixTime;
                long.TryParse(time, out unixTime);
                // long unset: 1892519071955
                if (unixTime <= 0 || unixTime == long.MaxValue) {
                    Debug.Log("invalid unix time stamp: " + unixTime);
                    yield return Yielders.WaitFor(1f);
                    IntroPanelController.StatusLabel.text = "Invalid server time stamp: " + unixTime;
                    yield return Yielders.WaitFor(1f);
                    ProcessServerTimeRequestFailure(sucessCallback, failureCallback, retry, allowTimestampBlanking);
                    AnalyticsHelper.LogEvent("TIME_SERVER_ERROR",
                        new Dictionary<string, object> {{"error", "invalid unix time stamp"}});
                }
                else {
                    var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    // More than ten digits means milliseconds, so a 13-digit stamp is divided by
                    // 1000; ten or fewer are read as seconds.
                    if (unixTime > 9999999999) knownServerTime = epoch.AddSeconds(unixTime / 1000);
                    else knownServerTime = epoch.AddSeconds(unixTime);
                    // Restarting the counter ties CurrentServerTime to this reply.
                    secondsSinceGettingKnownTime = 0;
                    Debug.Log("server time: " + knownServerTime);
                    yield return null;
                    sucessCallback?.Invoke();
                }
            }
        }

        yield return null;
    }

    private void GotServerTimeForOfflineEarnings() {
        if (GS.LastKnownServerTime != DateTime.MinValue) {
            Debug.Log("known game save time: " + GS.LastKnownServerTime);
            // The span is cut to whole seconds; it stays 0 when no saved time exists.
            secondsOffline = (int) (CurrentServerTime() - GS.LastKnownServerTime).TotalSeconds;
            if (secondsOffline > 365 * 24 * 60 * 60)
                secondsOffline = 0; // this is probably invalid server time, since it can only be this high with unset server time I think
        }

        // Set on every success, so startup and resume can move on.
        offlineTimeCheckComplete = true;
    }

    /// <summary>
    /// As the failure callback, it lets the gates move on with secondsOffline still 0, so no
    /// offline earnings are given.
    /// </summary>
    private void FailedToGetServerTime() {
        Debug.Log("failed to get server time, can't calculate offline progress");
        offlineTimeCheckComplete = true;
    }

    /// <summary>
    /// Registered as the update-notes close callback, so offline earnings show after the notes.
    /// </summary>
    public void ProcessIdleOfflineTimeAfterPatchNotes() {
        ProcessOfflineTime();
    }

    /// <summary>
    /// Idle time is already applied per tick, so this only reports. Example: 2000 s idle becomes
    /// 1940, which is over 1800, so the summary shows; with chronomancy 1.5 it reads as boosted to
    /// 2910.
    /// </summary>
    public void ProcessIdleTime() {
        if (SecondsIdle > 60) {
            SecondsIdle -= 60; // process remainder in case away/panel triggered - doubles the resources instead of reseting total time and triggering appropriate ticks
            if (DataController.Instance.DebugMode && DataController.Instance.DebugIdleTime > 0)
                SecondsIdle = DataController.Instance.DebugIdleTime;
            Debug.Log("Idle for " + SBUtils.FormatSecondsAsTimeString(SecondsIdle) + ".");
            var timeDelta = (int) SecondsIdle;
            var goldBugBuffedTimeDelta = (int) (timeDelta * chronomancyBenefit);
            if (timeDelta > 30 * 60) {
                GlobalUIController.Instance.CloseAllOpenGamePanels();
                DisplayOfflineOrIdleEarnings(timeDelta, goldBugBuffedTimeDelta, idleSnapshotGS);
            }
        }
    }

    /// <summary>
    /// Adds chronomancy-boosted game time and raw clock time, then shows the summary unless the
    /// user left for an ad or purchase or was away under 60 s. Example: 3600 s with a benefit of
    /// 0.25 adds 4500 s of game time.
    /// </summary>
    public void ProcessOfflineTime() {
        var existingPanel = FindObjectOfType<OfflineEarningsPanel>();
        if (existingPanel != null) existingPanel.ReturnToPool();
        var timeDelta = (int) secondsOffline;
        Debug.Log("Offline for " + SBUtils.FormatSecondsAsTimeString(timeDelta) + ".");
        // The copy is taken before time is added, so the difference is exactly what was earned.
        var json = DataController.Instance.JsonSerializeGameState(GS);
        var gameStateForCalculatingEarningsStats = DataController.Instance.DeserializeJsonGameState(json);
        var goldBugBuffedTimeDelta =
            (int) (timeDelta * (1f + GS.GoldBugUpgradeBenefit(GOLD_BUG_UPGRADE.CHRONOMANCY)));

        AddGameTime(goldBugBuffedTimeDelta);
        AddClockTime(timeDelta);
        if (leftAppForAdsOrIAP || timeDelta < 60) {
            return;
        }

        DisplayOfflineOrIdleEarnings(timeDelta, goldBugBuffedTimeDelta, gameStateForCalculatingEarningsStats);
    }

    /// <summary>
    /// Builds the summary from unit gains against the old state; if no unit gained at least 1, it
    /// returns without a panel.
    /// </summary>
    private void DisplayOfflineOrIdleEarnings(int timeDelta, int goldBugBuffedIdleTime, GameState oldGS) {
        deltasFromOfflineEarning.Clear();
        sb.Length = 0;
        sb.Append("You were away for: ");
        sb.Append("[22FF22]");
        sb.Append(SBUtils.FormatSecondsAsTimeString(timeDelta));
        sb.Append("[-]\n");
        // The boost line shows only when the boosted span is longer than the real one.
        if (goldBugBuffedIdleTime > timeDelta) {
            sb.Append("Boosted to ");
            sb.Append("[22FF22]");
            sb.Append(SBUtils.FormatSecondsAsTimeString(goldBugBuffedIdleTime));
            sb.Append("[-] by Gold Bug upgrade.\n");
        }

        sb.Append("\nWhile away your Swarm earned:\n");
        AddEarningInfo(GS.Larvae, oldGS.Larvae);
        foreach (var gameStateUnit in GS.MeatUnits) {
            // Only meat units with a Parent are listed.
            if (gameStateUnit.Parent != null) {
                var oldGameStateUnit = oldGS.MeatUnits.Find(i => i.UnitType == gameStateUnit.UnitType);
                AddEarningInfo(gameStateUnit, oldGameStateUnit);
            }
        }

        AddEarningInfo(GS.Territory, oldGS.Territory);
        AddEarningInfo(GS.Energy, oldGS.Energy);

        if (deltasFromOfflineEarning.Count == 0) {
            Debug.Log("No earning to report.");
            return;
        }

        if (oldGS.ActiveInvasionUnitType != INVASION_UNIT_TYPE.NONE) {
            var oldInvasionUnit =
                oldGS.InvasionUnits.Find(i => i.UnitType == oldGS.ActiveInvasionUnitType);
            // Invaders shot equals the snapshot's active unit count minus the current active
            // unit's count.
            var invasionDelta = oldInvasionUnit.Count - GS.ActiveInvasionUnit.Count;
            if (invasionDelta > 0) {
                sb.Append("\n");
                sb.Append("[22FF22]");
                sb.Append(NumberFormatting.MegaFormat(invasionDelta));
                sb.Append("[-] ");
                sb.Append(invasionDelta == 1 ? " Invader " : " Invaders ");
                sb.Append("shot down by HFL.");
                sb.Append("\n");
            }
        }

        // With the no-ads pack, earnings double with no ad; otherwise the ad offer appears only
        // past the display threshold, worded by whether the first ad dialog is done.
        if (GS.PurchaseItemOwned("com.britelix.swarmsimulator.packnoads"))
            sb.Append("\nAll earnings doubled by no ads pack!");
        else if (timeDelta >= Constants.SECONDS_OFFLINE_TO_DISPLAY_AD) {
            if (GS.DialogsFinished.Contains((int)DIALOG_SEQUENCE.FIRST_AD))
                sb.Append(
                    "\nWatch an ad to double earnings, or buy the no-ads pack to gain 2x automatically in future!");
            else
                sb.Append("\nWatch a short video ad to double earnings!");
        }

        Debug.Log(sb.ToString());
        TutorialController.Instance.SpawnDialog(DIALOG_SEQUENCE.OFFLINE_EARNING);

        GlobalUIController.Instance.CloseAllActionMenus(true);
        GlobalUIController.Instance.CloseAllOpenGamePanels();
        var offlineEarningsPanel = GlobalUIController.Instance.OfflineEarningsPanelPrefab.GetPooledInstance<OfflineEarningsPanel>(
            GlobalUIController.Instance.GlobalOverlayUI);
        offlineEarningsPanel.InitWithContents("Welcome Back!", sb.ToString(), timeDelta);
    }

    private void AddClockTime(float deltaTime) {
        if (onProcessClockTime != null) onProcessClockTime(deltaTime);
    }

    public void DoubleOfflineEarningsDeltas(bool notifyPlayer = true) {
        // The list is not cleared, so each call adds the same gains again.
        foreach (var delta in deltasFromOfflineEarning) delta.UnitItem.AdjustCountAndPlayerStat(delta.Delta);
        if (notifyPlayer)
            NotificationsController.Instance.SpawnGenericNotification("2X!", "All offline earnings doubled.",
                "offline earnings");
    }

    /// <summary>
    /// Only gains of at least 1 are listed and recorded; exactly 1 uses the singular name, anything
    /// more the plural.
    /// </summary>
    private void AddEarningInfo(UnitItem gameStateUnit, UnitItem oldGameStateUnit) {
        var delta = gameStateUnit.Count - oldGameStateUnit.Count;
        if (delta >= 1) {
            sb.Append("[22FF22]");
            sb.Append(NumberFormatting.MegaFormat(delta));
            sb.Append("[-] ");
            sb.Append(delta == 1
                ? gameStateUnit.UnitData.Name.FirstLettersOfWordsToUpperCase()
                : gameStateUnit.UnitData.Plural.FirstLettersOfWordsToUpperCase());
            sb.Append("\n");
            deltasFromOfflineEarning.Add(new EarningDelta { UnitItem = gameStateUnit, Delta = delta });
        }
    }

    private void ProcessServerTimeRequestFailure(Action sucessCallback, Action failureCallback, bool retry,
        bool allowTimestampBlanking) {
        // Retries start a fresh coroutine with the same arguments.
        if (retry)
            StartCoroutine(_GetServerTime(sucessCallback, failureCallback, retry, allowTimestampBlanking));
        else {
            // Blanking makes CurrentServerTime return DateTime.MinValue, which stops the
            // pause-time save.
            if (allowTimestampBlanking) knownServerTime = DateTime.MinValue;
            failureCallback?.Invoke();
        }
    }

    /// <summary>
    /// Adds the unpaused seconds counted since the last reply to that reply's time;
    /// DateTime.MinValue when unknown.
    /// </summary>
    public DateTime CurrentServerTime() {
        return knownServerTime != DateTime.MinValue
            ? knownServerTime.AddSeconds(secondsSinceGettingKnownTime)
            : DateTime.MinValue;
    }

    /// <summary>
    /// One unit's gain from the last summary, added again when earnings are doubled.
    /// </summary>
    private struct EarningDelta {
        public UnitItem UnitItem;
        public Quadruple.Quad Delta;
    }
}
