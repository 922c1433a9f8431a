/*
 * Runs rewarded video ads through Unity Ads and times the gold bug spawns. Awake sets GDPR consent
 * metadata and starts a coroutine that polls ad readiness every 0.1 seconds, raising
 * onRewardedVideoStateChanged whenever readiness changes. When a game state arrives without the
 * no-ads purchase, the ad service is initialized. Update counts TimeToNextGoldBug down in unscaled
 * time; at zero it tries to spawn a gold bug and draws a new delay. ShowRewardedVideoAd mutes
 * audio and shows the ad, and HandleShowResult restores audio and reports the outcome with the
 * stored context through onRewardedVideoCompleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

using CodeStage.AntiCheat.ObscuredTypes;

public class AdsController : Singleton<AdsController>
{
    public GoldBugController GoldBugControllerPrefab;
    public bool RewardedVideoAdPlaying = false;

    private const string REWARDED_VIDEO_AD_ID = "rewardedVideo";
    private const string GAME_ID = "YOUR_UNITY_ADS_GAME_ID";
    /// <summary>
    /// Read on every access, so it reflects the rewarded placement's readiness at that moment.
    /// </summary>
    public bool RewardedVideoAdAvailable => Advertisement.IsReady(REWARDED_VIDEO_AD_ID);

    public OnRewardedVideoStateChanged onRewardedVideoStateChanged;
    public OnRewardedVideoCompleted onRewardedVideoCompleted;
    
    /// <summary>
    /// Stored when an ad starts and handed back in the completion callback, so listeners know which
    /// offer the ad was for.
    /// </summary>
    private AD_CONTEXT currentAdContext;
    /// <summary>
    /// Last readiness value reported; it starts false, so the first poll that finds an ad ready
    /// raises a change.
    /// </summary>
    private bool cachedRewardedVideoAdAvailableState;

    protected override void Awake()
    {
        base.Awake();
        MetaData gdprMetaData = new MetaData("gdpr");
        gdprMetaData.Set("consent", "true");
        Advertisement.SetMetaData(gdprMetaData);

        RewardedVideoAdPlaying = false;

        StartCoroutine(_UpdateVideoAdStatus());

    }

    protected override void GameStateChanged(GameState gameState)
    {
        base.GameStateChanged(gameState);

        // Check to see if users paid to remove ads
        PurchaseItem pi = GS.PurchaseItems.Find(i => i.IAPID == "com.britelix.swarmsimulator.packnoads");
        // Find returns null when the no-ads pack is absent from the purchase items, and only then
        // are ads initialized, once.
        if (pi == null && !Advertisement.isInitialized) {
            LoadAds();
        }
    }

    private void UpdateGoldBugShowTime()
    {
        if (Singleton<DataController>.Instance.DebugMode && Singleton<DataController>.Instance.DebugQuickGoldBugs)
        {
            GS.TimeToNextGoldBug = 3;
        } else {
            // Random.Range with int arguments excludes the upper bound, so the base delay is 45 to
            // 134 seconds.
            GS.TimeToNextGoldBug = 45 + UnityEngine.Random.Range(0, 90);

            // Check for Gold Bug reduction upgrade
            ObscuredInt goldBugUpgradeLevels = GS.GoldBugUpgrades[(int)GOLD_BUG_UPGRADE.SCARAB_KING];
            if(goldBugUpgradeLevels > 0) {
                // Each level adds 0.1 to the divisor; for example 3 levels give 1.3, so a 90
                // second delay becomes about 69.2 seconds.
                float reduction = 1f + ((int)goldBugUpgradeLevels * 0.1f);
                GS.TimeToNextGoldBug /= reduction;
            }
        }
    }
    
    private void Update()
    {
        if(GS == null) {
            return;
        }

        // Unscaled time keeps the countdown running at real speed whatever the time scale is.
        GS.TimeToNextGoldBug -= Time.unscaledDeltaTime;
        if (GS.TimeToNextGoldBug <= 0)
        {
            // The delay is redrawn whether or not the spawn goes ahead, so a blocked spawn waits a
            // full new delay.
            AttemptGoldBugSpawn();
            UpdateGoldBugShowTime();
        }
    }

    // We check to see if the ad is available often as Unity lacks an availability changed callback
    IEnumerator _UpdateVideoAdStatus()
    {
        while(true) {
            if(RewardedVideoAdAvailable != cachedRewardedVideoAdAvailableState) {
                cachedRewardedVideoAdAvailableState = RewardedVideoAdAvailable;
                // Listeners are told only on a change, not on every poll.
                if(onRewardedVideoStateChanged != null)
                    onRewardedVideoStateChanged(cachedRewardedVideoAdAvailableState);

                Debug.Log(cachedRewardedVideoAdAvailableState ? "UA rewarded video ad available":"UA rewarded video ad NOT available");
            }
            yield return Yielders.WaitFor(0.1f);
        }
    }

    private void AttemptGoldBugSpawn()
    {
        // No gold bugs appear before the first-nexus dialog is finished.
        if (!GS.DialogsFinished.Contains((int)DIALOG_SEQUENCE.FIRST_NEXUS_BOUGHT))
            return;

        // Any open closeable panel blocks the spawn.
        CloseablePanel cp = FindObjectOfType(typeof(CloseablePanel)) as CloseablePanel;
        if (cp != null)
            return;

        if (RewardedVideoAdPlaying == true)
        {
            Debug.Log("ad playing");
            return;
        }

        // get server time from Game Controller, 
        // couldn't just use DateTime.Now as player may have changed clock on device
        DateTime serverTime = GameController.Instance.CurrentServerTime();
        // sanity check
        if(serverTime == DateTime.MinValue)
            return;

        // clean up old adsWatched entries (if it's a different day)
        for(int i = GS.AdsWatched.Count-1; i >= 0; i--) {
            // Walking backward keeps the indexes of unvisited entries valid while entries are
            // removed.
            DateTime dt = GS.AdsWatched[i];
            if (serverTime.Date != dt.Date)
            {
                GS.AdsWatched.Remove(dt);
                Debug.Log("removed old ad watched timestamp as different day");
            }
        }

        // Only ads watched on the current server day remain, so this caps gold bugs per day.
        if (GS.AdsWatched.Count >= GS.GoldBugsAllowedPerDay())
            return;

        // The gold bug comes from a pool and is placed under the global overlay UI.
        GoldBugControllerPrefab.GetPooledInstance<GoldBugController>(GlobalUIController.Instance.GlobalOverlayUI);
        Singleton<GlobalUIController>.Instance.UpdateGoldBugUI();
    }

    private void LoadAds()
    {
        if (Advertisement.isSupported && !Advertisement.isInitialized) {
            Debug.Log("UA Loading Ads");
            AnalyticsHelper.LogEvent("RewardedAdLoadRequest");
            // The second argument turns test mode off.
            Advertisement.Initialize(GAME_ID, false);
        }
    }

    #region video interaction

    public bool ShowRewardedVideoAd(AD_CONTEXT adContext)
    {
        // It's possible to hit the ShowAd function BEFORE the advertisement is loaded
        // which will hang the player for a while. Check to see if the Advertisement
        // has loaded first and prompt the player if they can view an ad.
        if (RewardedVideoAdAvailable)
        {
            // While an ad is already playing, the call returns false and leaves the stored context
            // unchanged.
            if(RewardedVideoAdPlaying == false)
            {
                // Set before Show so a second call cannot start another ad, and gold bugs stay
                // blocked until the result arrives.
                RewardedVideoAdPlaying = true;
                currentAdContext = adContext;

                // Mute saves the current volumes; HandleShowResult unmutes to restore them.
                AudioController.Instance.Mute(true);
                ShowOptions options = new ShowOptions {
                    resultCallback = HandleShowResult
                };
                Advertisement.Show(AdsController.REWARDED_VIDEO_AD_ID, options);

                AnalyticsHelper.LogEvent("RewardedAdStart");

                return true;
            }
        } else {
            Debug.Log("UA rewarded video ad not ready");
        }
        return false;
    }

    public void HandleShowResult(ShowResult result)
    {
        // Cleared for every result so gold bugs and new ads are allowed again.
        RewardedVideoAdPlaying = false;
        AudioController.Instance.Mute(false);

        switch (result)
        {
            case ShowResult.Finished:
                AnalyticsHelper.LogEvent("RewardedAdCompleted");
                AppsFlyer.trackRichEvent("ad_watched", new Dictionary<string, string>() {{"ad_provider", "unity"}});

                if(onRewardedVideoCompleted != null)
                    onRewardedVideoCompleted(true, currentAdContext);

                break;
            case ShowResult.Skipped:
            // Skipped and failed ads both report no reward.
            case ShowResult.Failed:
                if(onRewardedVideoCompleted != null)
                    onRewardedVideoCompleted(false, currentAdContext);
                
                break;
        }
    }

    #endregion

    public delegate void OnRewardedVideoStateChanged(bool available);
    public delegate void OnRewardedVideoCompleted(bool grantReward, AD_CONTEXT adContext);
}
