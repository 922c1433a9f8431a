/*
 * Offers a gold bug reward in one of two ways: a rewarded video ad grants the boosted reward, and
 * the shop button or a plain grab grants the normal one. The panel subscribes to the ad
 * controller's completion event in ResetState and unsubscribes in ReturnToPool, so it only hears
 * ad results while it is shown.
 */
using UnityEngine;

public class GoldBugConfirmPanel : CloseablePanel {
	public GoldBugController GoldBugController;

	protected override void ResetState() {
		base.ResetState();
		AnalyticsHelper.LogEvent("GoldBugAdOptionGiven");
		Singleton<AdsController>.Instance.onRewardedVideoCompleted += RewardedVideoCompleted;
	}

	public void WatchAdButtonPressed() {
		AudioController.PlaySelectSFX();
        
		ShowGoldBugAd();
	}
	
	public void OpenShopButtonPressed() {
		AudioController.PlaySelectSFX();
		Singleton<IAPController>.Instance.OpenShop(SHOP_ITEM_TYPE.PACKS);
		// Opening the shop still grants the normal reward before the panel closes.
		Singleton<GameController>.Instance.GrantGoldBugReward(false);
		ReturnToPool();
	}

	public void ShowGoldBugAd() {
		var didShowAd = Singleton<AdsController>.Instance.ShowRewardedVideoAd(AD_CONTEXT.GOLD_BUG);

		// If no ad was shown, the panel stays open and the outcome is only logged.
		if(!didShowAd) {
			AnalyticsHelper.LogEvent("GoldBugAdUnavailable");
		} else {
			AnalyticsHelper.LogEvent("GoldBugAdStart");
		}
	}
	
	void RewardedVideoCompleted(bool grantReward, AD_CONTEXT adContext) {
		// The completion event is shared with other ad contexts, so results for those contexts are
		// ignored.
		if (adContext != AD_CONTEXT.GOLD_BUG) return;
		
		if (grantReward) {
			AnalyticsHelper.LogEvent("GoldBugAdCompleted");
			GrantReward();
		} else {
			AnalyticsHelper.LogEvent("GoldBugAdFailed");
			ReturnToPool();
		}
	}

	public void GrabLoot() {
		Singleton<GameController>.Instance.GrantGoldBugReward(false);
		CloseButtonPressed();
	}

	void GrantReward() {
		Singleton<GameController>.Instance.GrantGoldBugReward(true);
		ReturnToPool();
	}

	public override void ReturnToPool() {
		Singleton<AdsController>.Instance.onRewardedVideoCompleted -= RewardedVideoCompleted;
		base.ReturnToPool();
	}
}
