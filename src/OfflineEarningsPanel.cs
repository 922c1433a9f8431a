/*
 * Shows what the player earned while away and, after long absences, offers a rewarded video that
 * doubles the earnings through GameController.DoubleOfflineEarningsDeltas. The panel subscribes to
 * the ad availability and completion events in ResetState and drops them in ReturnToPool. When no
 * ad is ready, a coroutine waits up to FREE_2X_TIMEOUT seconds; after that, the watch button
 * doubles the earnings without an ad. ReturnToPool also spawns any queued tutorial dialog and may
 * show a one-time review prompt.
 */
using System.Collections;
using UnityEngine;

public class OfflineEarningsPanel : CloseablePanel {
	public UILabel ContentsLabel;

	public GameObject VideoAdButtonLoadingOverlay;
	public GameObject PanelButtons;
	public GameObject PurchaseNoAdsButton;
	public TweenPosition TwoXTweenPositionBounce;

	PurchaseItem noAdsPurchaseItem;
	/// <summary>
	/// Offline seconds passed to InitWithContents, checked later by the review-prompt rule in
	/// ReturnToPool.
	/// </summary>
	float offlineTimeEarned;
	const string ALREADY_PROMPTED_TO_RATE_PREF_KEY = "alreadyPromptedToRateGame";

	const float FREE_2X_TIMEOUT = 5f;
	/// <summary>
	/// Seconds counted by _WaitForAdAvailability; reset to 0 each time the pooled panel is reused.
	/// </summary>
	float timeWaitingForAnAd;

	protected override void ResetState() {
		base.ResetState();
		Singleton<AdsController>.Instance.onRewardedVideoStateChanged += RewardedVideoStateChanged;
		Singleton<AdsController>.Instance.onRewardedVideoCompleted += RewardedVideoCompleted;
		timeWaitingForAnAd = 0;
	}

	public void InitWithContents(string title, string contents, float offlineTime) {
		PanelTitle.text = title;
		offlineTimeEarned = offlineTime;
		// A matching entry in GS.PurchaseItems hides the ad buttons; the double-earnings offer is
		// considered only when no entry is found.
		noAdsPurchaseItem = GS.PurchaseItems.Find(i => i.IAPID == "com.britelix.swarmsimulator.packnoads");
		// Cleared so that the background closes the panel only in the branches that add
		// CloseButtonPressed below.
		BackgroundButton.onClick.Clear();

		if (noAdsPurchaseItem == null) {
			// no purchase item, can play vid ad and close panel
			if (offlineTime >= Constants.SECONDS_OFFLINE_TO_DISPLAY_AD) {
				PanelButtons.SetActive(true);
				// The no-ads purchase button appears only after the offline earnings dialog
				// sequence has been finished.
				if (GS.DialogsFinished.Contains((int)DIALOG_SEQUENCE.OFFLINE_EARNING)) {
					PurchaseNoAdsButton.gameObject.SetActive(true);
				} else {
					PurchaseNoAdsButton.gameObject.SetActive(false);
				}

				// vid ad
				RewardedVideoStateChanged(Singleton<AdsController>.Instance.RewardedVideoAdAvailable);
				// RewardedVideoStateChanged was just called with the current availability so the
				// overlay and bounce start in the right state; the 2X label is moved to its
				// tween's start position.
				TwoXTweenPositionBounce.GetComponent<UILabel>().transform.localPosition =
					TwoXTweenPositionBounce.from;
				AnalyticsHelper.LogEvent("OfflineEarningsAdLoad");

				// check after x seconds to see if the ad was available, if not, just grant 2X outright
				if (!Singleton<AdsController>.Instance.RewardedVideoAdAvailable) {
					Debug.Log("start waiting on ad");
					// Started only when no ad is ready at open; an ad that becomes available later
					// is handled by RewardedVideoStateChanged.
					StartCoroutine(_WaitForAdAvailability());
				}
			} else {
				PanelButtons.SetActive(false);
				EventDelegate.Add(BackgroundButton.onClick, CloseButtonPressed);
			}

		} else {
			PanelButtons.SetActive(false);
			EventDelegate.Add(BackgroundButton.onClick, CloseButtonPressed);
		}

		ContentsLabel.GetComponentInParent<UIScrollView>().ResetPosition();
		ContentsLabel.text = contents;
		ContentsLabel.GetComponentInParent<UIScrollView>().ResetPosition();
	}

	IEnumerator _WaitForAdAvailability() {
		// Polls every 0.5 s and adds 0.5 per pass, so at most 10 passes reach the 5 s timeout.
		while (!Singleton<AdsController>.Instance.RewardedVideoAdAvailable && timeWaitingForAnAd < FREE_2X_TIMEOUT) {
			timeWaitingForAnAd += 0.5f;
			yield return Yielders.WaitFor(0.5f);
			Debug.Log("waiting on ad");
		}

		// On timeout the loading overlay is hidden and the bounce starts so the button looks
		// ready; WatchAdButtonPressed then grants the doubling for free.
		if (!Singleton<AdsController>.Instance.RewardedVideoAdAvailable) {
			Debug.Log("Couldn't get ad for player");
			AnalyticsHelper.LogEvent("OfflineEarnings2XFreeGrant");
			VideoAdButtonLoadingOverlay.gameObject.SetActive(false);
			TwoXTweenPositionBounce.enabled = true;
		}
	}

	public override void CloseButtonPressed() {
		// The ignored-ad event is logged only while the loading overlay is not visible in the
		// hierarchy.
		if (!VideoAdButtonLoadingOverlay.gameObject.activeInHierarchy) {
			AnalyticsHelper.LogEvent("OfflineEarningsAdIgnored");
		}

		base.CloseButtonPressed();
	}

	public void WatchAdButtonPressed() {
		AudioController.PlaySelectSFX();

		if (Singleton<AdsController>.Instance.RewardedVideoAdAvailable) {
			var didShowAd = Singleton<AdsController>.Instance.ShowRewardedVideoAd(AD_CONTEXT.OFFLINE_EARNING);
			AnalyticsHelper.LogEvent(didShowAd ? "OfflineEarningsAdStarted" : "OfflineEarningsAdUnavailable");
		} else if (timeWaitingForAnAd >= FREE_2X_TIMEOUT) {
			Singleton<GameController>.Instance.DoubleOfflineEarningsDeltas();
			ReturnToPool();
		}
	}

	public void OpenShopButtonPressed() {
		AudioController.PlaySelectSFX();
		Singleton<IAPController>.Instance.OpenShop(SHOP_ITEM_TYPE.PACKS);
		ReturnToPool();
	}

	/// <summary>
	/// Used by both the availability event and the direct call in InitWithContents; when an ad is
	/// available, the loading overlay is hidden and the button bounces.
	/// </summary>
	void RewardedVideoStateChanged(bool available) {
		if (available) {
			AnalyticsHelper.LogEvent("OfflineEarningsAdAvailable");
		}

		VideoAdButtonLoadingOverlay.gameObject.SetActive(!available);
		TwoXTweenPositionBounce.enabled = available;
	}

	void RewardedVideoCompleted(bool rewardGranted, AD_CONTEXT adContext) {
		// Results for other ad contexts on the shared event are ignored.
		if (adContext != AD_CONTEXT.OFFLINE_EARNING) return;

		if (rewardGranted) {
			AnalyticsHelper.LogEvent("OfflineEarningsAdCompleted");
			Singleton<GameController>.Instance.DoubleOfflineEarningsDeltas();
			ReturnToPool();
		} else {
			// A cancelled ad leaves the panel open, so the player can try again or close it.
			AnalyticsHelper.LogEvent("OfflineEarningsAdCancelled");
		}
	}

	public override void ReturnToPool() {
		Singleton<AdsController>.Instance.onRewardedVideoCompleted -= RewardedVideoCompleted;
		Singleton<AdsController>.Instance.onRewardedVideoStateChanged -= RewardedVideoStateChanged;
		
		// if the player has played a few days, and we haven't asked to rate yet, and the reward was decent, give it a shot
		Singleton<TutorialController>.Instance.SpawnDialogIfAnyQueued();
		bool alreadyPromptedForRate = PlayerPrefs.GetInt(ALREADY_PROMPTED_TO_RATE_PREF_KEY, 0) == 1;
		int[] versionNumbers = SBUtils.VersionNumbersFromString(Singleton<DataController>.Instance.GameVersion);
		double timeSinceStart = (Singleton<GameController>.Instance.CurrentServerTime() - GS.StartedPlaying).TotalSeconds;
		// With the thresholds in seconds, the prompt needs more than 48 hours since the player
		// started (172800), more than 2 hours offline (7200) and a major version of at least 1.
		if (!alreadyPromptedForRate &&timeSinceStart > 172800 && offlineTimeEarned > 7200 && versionNumbers[0] >= 1) {
			// The flag is stored before prompting, so the review prompt is attempted at most once
			// for this PlayerPrefs store.
			PlayerPrefs.SetInt(ALREADY_PROMPTED_TO_RATE_PREF_KEY, 1);
			Singleton<ReviewController>.Instance.TryToShowReviewPrompt();
		}
		
		base.ReturnToPool();
	}
}
