// Stands in for the Tapjoy plug-in (TapjoyUnity: Tapjoy, TJPlacement, TapjoyRuntimeCallbacks; TapjoyUnity.Internal in
// Internal.cs). Connect succeeds on a later engine frame (OnConnectSuccess). A placement's RequestContent makes its
// content ready on a later frame; ShowContent shows it (logged), and after TapjoyStandIn.OfferwallSeconds of unscaled
// engine time the player closes it: OnContentDismiss. The currency balance is held here: GetCurrencyBalance answers
// it, SpendCurrency lowers it (failing when it is too low). Answers come on a later frame; without a connection the
// balance calls fail.
//
// Test hooks (TapjoyStandIn): Balance (0; set it to give the player earned currency, e.g. while the offerwall is shown);
// CurrencyName ("Crystals"); ConnectFails (false); NoContent (false; true = placements never get content);
// OfferwallSeconds (2); Showing (the placement shown now, or null); Purchases (the TrackPurchase calls, as text);
// Reset() restores the defaults and disconnects.
using System;
using System.Collections.Generic;
using TapjoyUnity;
using UnityEngine;

public static class TapjoyStandIn
{
    public static int Balance;
    public static string CurrencyName = "Crystals";
    public static bool ConnectFails;
    public static bool NoContent;
    public static float OfferwallSeconds = 2f;
    public static readonly List<string> Purchases = new List<string>();

    public static TJPlacement Showing { get { return TJPlacement.showing; } }

    public static void Reset()
    {
        Balance = 0;
        CurrencyName = "Crystals";
        ConnectFails = false;
        NoContent = false;
        OfferwallSeconds = 2f;
        Purchases.Clear();
        Tapjoy.IsConnected = false;
        TJPlacement.showing = null;
    }
}

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public delegate void OnConnectSuccessHandler();
        public delegate void OnConnectFailureHandler();
        public delegate void OnGetCurrencyBalanceResponseHandler(string currencyName, int balance);
        public delegate void OnGetCurrencyBalanceResponseFailureHandler(string errorMessage);
        public delegate void OnSpendCurrencyResponseHandler(string currencyName, int balance);
        public delegate void OnSpendCurrencyResponseFailureHandler(string errorMessage);

        public static event OnConnectSuccessHandler OnConnectSuccess;
        public static event OnConnectFailureHandler OnConnectFailure;
        public static event OnGetCurrencyBalanceResponseHandler OnGetCurrencyBalanceResponse;
        public static event OnGetCurrencyBalanceResponseFailureHandler OnGetCurrencyBalanceResponseFailure;
        public static event OnSpendCurrencyResponseHandler OnSpendCurrencyResponse;
        public static event OnSpendCurrencyResponseFailureHandler OnSpendCurrencyResponseFailure;

        public static bool IsConnected { get; internal set; }

        public static void Connect(string sdkKey)
        {
            ServiceCalls.Later(() => {
                if (TapjoyStandIn.ConnectFails) {
                    Debug.Log("Tapjoy: connection failed");
                    if (OnConnectFailure != null) OnConnectFailure();
                    return;
                }
                IsConnected = true;
                Debug.Log("Tapjoy: connected");
                if (OnConnectSuccess != null) OnConnectSuccess();
            });
        }

        public static void GetCurrencyBalance()
        {
            ServiceCalls.Later(() => {
                if (!IsConnected) {
                    if (OnGetCurrencyBalanceResponseFailure != null) OnGetCurrencyBalanceResponseFailure("Tapjoy is not connected");
                    return;
                }
                if (OnGetCurrencyBalanceResponse != null) OnGetCurrencyBalanceResponse(TapjoyStandIn.CurrencyName, TapjoyStandIn.Balance);
            });
        }

        public static void SpendCurrency(int amount)
        {
            // The server deducts when the request arrives; the answer comes later.
            string failure = null;
            if (!IsConnected) failure = "Tapjoy is not connected";
            else if (amount < 0) failure = "Invalid amount";
            else if (amount > TapjoyStandIn.Balance) failure = "Balance too low";
            else TapjoyStandIn.Balance -= amount;
            int balance = TapjoyStandIn.Balance;
            if (failure == null) Debug.Log("Tapjoy: spent " + amount + " " + TapjoyStandIn.CurrencyName + ", balance " + balance);
            ServiceCalls.Later(() => {
                if (failure != null) {
                    if (OnSpendCurrencyResponseFailure != null) OnSpendCurrencyResponseFailure(failure);
                } else if (OnSpendCurrencyResponse != null) {
                    OnSpendCurrencyResponse(TapjoyStandIn.CurrencyName, balance);
                }
            });
        }

        public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId)
        {
            var text = productId + " " + productPrice.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + currencyCode;
            TapjoyStandIn.Purchases.Add(text);
            Debug.Log("Tapjoy: purchase tracked: " + text);
        }
    }

    public class TJPlacement
    {
        public delegate void OnContentDismissHandler(TJPlacement placement);
        public delegate void OnVideoCompleteHandler(TJPlacement placement);

        public static event OnContentDismissHandler OnContentDismiss;
        public static event OnVideoCompleteHandler OnVideoComplete;

        internal static TJPlacement showing;

        readonly string name;
        bool contentReady;
        bool requesting;

        TJPlacement(string name)
        {
            this.name = name;
        }

        public static TJPlacement CreatePlacement(string placementName)
        {
            return new TJPlacement(placementName);
        }

        public string GetName()
        {
            return name;
        }

        public bool IsContentReady()
        {
            return contentReady;
        }

        public void RequestContent()
        {
            if (requesting || contentReady) return;
            requesting = true;
            ServiceCalls.Later(() => {
                requesting = false;
                if (Tapjoy.IsConnected && !TapjoyStandIn.NoContent) contentReady = true;
            });
        }

        public void ShowContent()
        {
            if (!contentReady || showing != null) return;
            contentReady = false;
            showing = this;
            Debug.Log("Tapjoy: showing placement " + name);
            ServiceCalls.After(TapjoyStandIn.OfferwallSeconds, () => {
                if (showing != this) return;   // reset while shown
                showing = null;
                Debug.Log("Tapjoy: placement " + name + " dismissed");
                if (OnContentDismiss != null) OnContentDismiss(this);
            });
        }
    }

    /// <summary>The plug-in's hook for a publisher's own callbacks (a component in the first scene).</summary>
    public abstract class TapjoyRuntimeCallbacks : MonoBehaviour
    {
        public virtual string GetFyberUserId()
        {
            return string.Empty;
        }
    }
}
