// Stands in for Unity Ads (UnityEngine.Advertisements: Advertisement, ShowOptions, ShowResult, MetaData). After
// Initialize, a rewarded ad is ready in every placement; Show plays a blank ad (logged) that ends after
// AdsStandIn.AdSeconds of unscaled engine time and calls ShowOptions.resultCallback with Finished. While it plays no
// other ad is ready. Show when no ad is ready calls back Failed on a later frame.
//
// Test hooks (AdsStandIn): Result (default Finished; Skipped or Failed make the ads end so); Ready (default true;
// false = no ad ready); AdSeconds (default 1); AdsShown (count of ads played); Reset() restores the defaults and
// un-initializes.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

public static class AdsStandIn
{
    public static ShowResult Result = ShowResult.Finished;
    public static bool Ready = true;
    public static float AdSeconds = 1f;
    public static int AdsShown;

    public static void Reset()
    {
        Result = ShowResult.Finished;
        Ready = true;
        AdSeconds = 1f;
        AdsShown = 0;
        Advertisement.isInitialized = false;
        Advertisement.playing = false;
        Advertisement.metaData.Clear();
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public class MetaData
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public MetaData(string category)
        {
            this.category = category;
        }

        public string category { get; private set; }

        public void Set(string key, object value)
        {
            values[key] = value;
        }

        internal IDictionary<string, object> Values { get { return values; } }
    }

    public static class Advertisement
    {
        internal static bool playing;
        internal static readonly Dictionary<string, object> metaData = new Dictionary<string, object>();

        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; internal set; }

        public static void Initialize(string gameId, bool testMode)
        {
            Debug.Log("Ads: initialized (game " + gameId + (testMode ? ", test mode)" : ")"));
            isInitialized = true;
        }

        public static void SetMetaData(MetaData metaData)
        {
            foreach (var kv in metaData.Values) Advertisement.metaData[metaData.category + "." + kv.Key] = kv.Value;
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized && AdsStandIn.Ready && !playing;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Action<ShowResult> callback = showOptions != null ? showOptions.resultCallback : null;
            if (!IsReady(placementId)) {
                Debug.Log("Ads: no ad ready in placement " + placementId);
                ServiceCalls.Later(() => { if (callback != null) callback(ShowResult.Failed); });
                return;
            }
            playing = true;
            AdsStandIn.AdsShown++;
            Debug.Log("Ads: playing a blank ad in placement " + placementId);
            ServiceCalls.After(AdsStandIn.AdSeconds, () => {
                if (!playing) return;   // reset while playing
                playing = false;
                var result = AdsStandIn.Result;
                Debug.Log("Ads: the ad in placement " + placementId + " ended: " + result);
                if (callback != null) callback(result);
            });
        }
    }
}
