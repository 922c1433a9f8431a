/*
 * Turns Tapjoy offerwall currency into crystals and shows the offerwall on request. Once
 * connected, it creates the "Offerwall" placement, preloads content and asks for the currency
 * balance. Any positive balance is spent in full on the server, and the drop in balance reported
 * by the spend response is awarded. The balance is checked again 3.5 seconds after the offerwall
 * closes or the app resumes, and a busy flag stops overlapping balance requests. Audio is muted
 * while the offerwall shows and unmuted when it is dismissed.
 */
using System.Collections;
using TapjoyUnity;
using UnityEngine;

public class TapjoyController : Singleton<TapjoyController>
{
    public delegate void OfferwallClosed();

    public static event OfferwallClosed OnOfferwallClosed;

    public delegate void OfferwallShownDelegate(bool shown);

    private TJPlacement mOfferwallPlacement;
    private bool mCheckingTapjoyBalance;
    /// <summary>
    /// Balance seen before spending; the spend response is compared against it to work out the
    /// award.
    /// </summary>
    private int mUserBalance;
    private bool mAttemptingToShowOfferwall;
    private OfferwallShownDelegate mOnOfferwallShown;

    public bool TapjoyAvailable
    {
        // Reads the SDK's live connection state rather than a cached flag.
        get { return Tapjoy.IsConnected; }
    }

    /// <summary>
    /// These subscriptions are mirrored in OnDisable so no handler outlives the component.
    /// </summary>
    private void OnEnable()
    {
        Tapjoy.OnConnectSuccess += HandleConnectSuccess;
        Tapjoy.OnConnectFailure += HandleConnectFailure;

        Tapjoy.OnGetCurrencyBalanceResponse += HandleGetCurrencyBalanceResponse;
        Tapjoy.OnGetCurrencyBalanceResponseFailure += HandleGetCurrencyBalanceResponseFailure;

        Tapjoy.OnSpendCurrencyResponse += HandleSpendCurrencyResponse;
        Tapjoy.OnSpendCurrencyResponseFailure += HandleSpendCurrencyResponseFailure;

        TJPlacement.OnContentDismiss += HandlePlacementContentDismiss;
        TJPlacement.OnVideoComplete += HandleVideoComplete;

        Singleton<GameController>.Instance.onAppResumed += OnApplicationResumed;
    }

    private void OnDisable()
    {
        Tapjoy.OnConnectSuccess -= HandleConnectSuccess;
        Tapjoy.OnConnectFailure -= HandleConnectFailure;

        Tapjoy.OnGetCurrencyBalanceResponse -= HandleGetCurrencyBalanceResponse;
        Tapjoy.OnGetCurrencyBalanceResponseFailure -= HandleGetCurrencyBalanceResponseFailure;

        Tapjoy.OnSpendCurrencyResponse -= HandleSpendCurrencyResponse;
        Tapjoy.OnSpendCurrencyResponseFailure -= HandleSpendCurrencyResponseFailure;

        TJPlacement.OnContentDismiss -= HandlePlacementContentDismiss;
        TJPlacement.OnVideoComplete -= HandleVideoComplete;

        Singleton<GameController>.Instance.onAppResumed -= OnApplicationResumed;
    }

    /// <summary>
    /// If not yet connected, Init waits for HandleConnectSuccess; if connected with a placement
    /// already made, nothing happens.
    /// </summary>
    private void Start()
    {
        if (Tapjoy.IsConnected && mOfferwallPlacement == null)
        {
            Debug.Log("TapjoyManager.Start, creating offerwall placement");
            Init();
        }
        else if (!Tapjoy.IsConnected)
        {
            Debug.Log("TapjoyManager.Start - Tapjoy not connected, attempting to connect now");
            Tapjoy.Connect("YOUR_TAPJOY_SDK_KEY");
        }
    }

    private void HandleConnectSuccess()
    {
        Debug.Log("TapjoyManager.HandleConnectSuccess");

        Init();
    }

    private void HandleConnectFailure()
    {
        Debug.Log("TapjoyManager.HandleConnectFailure");
    }

    private void Init()
    {
        if (mOfferwallPlacement == null)
        {
            // Only one placement is created; its content is requested at once so it can be ready
            // before ShowOfferwall runs.
            mOfferwallPlacement = TJPlacement.CreatePlacement("Offerwall");
            mOfferwallPlacement.RequestContent();
        }

        CheckTapjoyBalance();
    }

    private void HandleGetCurrencyBalanceResponse(string currencyName, int balance)
    {
        Debug.Log(string.Format("TapjoyManager.HandleGetCurrencyBalanceResponse, currencyName: {0}, balance: {1}",
            currencyName, balance));

        // Cleared before spending so later checks are no longer blocked; a zero balance ends the
        // cycle with nothing spent.
        mCheckingTapjoyBalance = false;

        if (balance > 0)
        {
            mUserBalance = balance;

            Debug.Log(string.Format("TapjoyManager.HandleGetCurrencyBalanceResponse, spending {0} on server", balance));

            Tapjoy.SpendCurrency(balance);
        }
    }

    private void HandleGetCurrencyBalanceResponseFailure(string errorMessage)
    {
        Debug.Log(string.Format("TapjoyManager.HandleGetCurrencyBalanceResponseFailure, errorMessage: {0}",
            errorMessage));

        mCheckingTapjoyBalance = false;
    }

    private void HandleSpendCurrencyResponse(string currencyName, int balance)
    {
        // The award is the drop in balance: for example, 50 seen before spending and 0 returned
        // gives 50 crystals, while a non-positive difference awards nothing.
        int amountToAward = mUserBalance - balance;

        mUserBalance = balance;

        Debug.Log(
            $"TapjoyManager.HandleSpendCurrencyResponse, currencyName: {currencyName}, balance: {balance}, amount to award to player: {amountToAward}");

        if (amountToAward > 0)
        {
            Debug.Log(string.Format("TapjoyManager.HandleSpendCurrencyResponse awarding {0} to player", amountToAward));

            GS.Crystal.AdjustCountAndPlayerStat((long) amountToAward, true);
        }
    }

    private void HandleSpendCurrencyResponseFailure(string errorMessage)
    {
        Debug.Log(string.Format("TapjoyManager.HandleSpendCurrencyResponseFailure, errorMessage: {0}", errorMessage));
    }

    private void HandlePlacementContentDismiss(TJPlacement placement)
    {
        Debug.Log(string.Format("TapjoyManager.HandlePlacementContentDismiss for placement {0}",
            placement.GetName()));

        // Undoes the mute applied when the content was shown.
        Singleton<AudioController>.Instance.Mute(false);

        // Invoke finds the method by its name string, so renaming CheckTapjoyBalance would break
        // these delayed checks.
        Invoke("CheckTapjoyBalance", 3.5f);

        if (OnOfferwallClosed != null) OnOfferwallClosed();
    }

    private void HandleVideoComplete(TJPlacement placement)
    {
        Debug.Log(string.Format("TapjoyManager.HandleVideoComplete for placement {0}", placement.GetName()));
    }

    public void OnApplicationResumed()
    {
        Debug.Log("TapjoyManager.HandleApplicationResumed");

        Invoke("CheckTapjoyBalance", 3.5f);
    }

    /// <summary>
    /// Reports false right away when not connected or when no placement exists; a call made while
    /// an attempt is already running is ignored and its callback never fires.
    /// </summary>
    public void ShowOfferwall(OfferwallShownDelegate onOfferwallShownCB)
    {
        if (mAttemptingToShowOfferwall)
        {
            Debug.Log(
                "TapjoyManager.ShowOfferwall - ignoring attempt to show Tapjoy offerwall as we're already attempting to show it!");
            return;
        }

        if (Tapjoy.IsConnected)
        {
            if (mOfferwallPlacement == null)
            {
                if (onOfferwallShownCB != null) onOfferwallShownCB(false);
                return;
            }

            mAttemptingToShowOfferwall = true;
            mOnOfferwallShown = onOfferwallShownCB;
            StartCoroutine(_AttemptToShowOfferwall());
        }
        else if (onOfferwallShownCB != null) onOfferwallShownCB(false);
    }

    /// <summary>
    /// Polls every 0.1 s for ready content and gives up after a little over one second; the timer
    /// counts nominal steps rather than real time. Either way, the callback fires once and the busy
    /// flag is cleared.
    /// </summary>
    private IEnumerator _AttemptToShowOfferwall()
    {
        if (!mOfferwallPlacement.IsContentReady())
        {
            mOfferwallPlacement.RequestContent();
        }

        float timer = 0f;

        while (true)
        {
            if (mOfferwallPlacement.IsContentReady())
            {
                Singleton<AudioController>.Instance.Mute(true);

                mOfferwallPlacement.ShowContent();
                // Requests the next content right after showing, so a later call may find it
                // ready.
                mOfferwallPlacement.RequestContent();

                if (mOnOfferwallShown != null)
                {
                    mOnOfferwallShown(true);
                    mOnOfferwallShown = null;
                }

                mAttemptingToShowOfferwall = false;

                yield break;
            }

            yield return new WaitForSeconds(.1f);
            timer += .1f;

            if (timer > 1f)
            {
                Debug.Log("TapjoyManager.AttemptToShowOfferwall timed out waiting for offerwall");

                if (mOnOfferwallShown != null)
                {
                    mOnOfferwallShown(false);
                    mOnOfferwallShown = null;
                }

                mAttemptingToShowOfferwall = false;

                yield break;
            }
        }
    }

    /// <summary>
    /// Skips the request while one is pending; both the success and failure balance handlers clear
    /// the flag.
    /// </summary>
    private void CheckTapjoyBalance()
    {
        if (mCheckingTapjoyBalance)
        {
            Debug.Log("TapjoyManager.CheckTapjoyBalance ignoring call as already waiting on a call to check balance");
            return;
        }

        mCheckingTapjoyBalance = true;

        Tapjoy.GetCurrencyBalance();
    }
}
