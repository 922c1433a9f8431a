/*
 * Dialog that offers a war cry in return for watching a rewarded ad, or a trip to the shop. It
 * subscribes to ad completion in ResetState and unsubscribes in ReturnToPool. A rewarded
 * completion starts the war cry coroutine on GlobalUIController, an unrewarded one closes the
 * panel, and an ad that cannot be shown leaves the panel open.
 */
using UnityEngine;

public class WarCryConfirmPanel : CloseablePanel
{
    protected override void ResetState()
    {
      base.ResetState();
      AnalyticsHelper.LogEvent("WarCryAdOptionGiven");
      Singleton<AdsController>.Instance.onRewardedVideoCompleted += RewardedVideoCompleted;
    }

    public void WatchAdButtonPressed()
    {
        AudioController.PlaySelectSFX();
        ShowWarCryAd();
    }

    public void OpenShopButtonPressed()
    {
        AudioController.PlaySelectSFX();
        Singleton<IAPController>.Instance.OpenShop(SHOP_ITEM_TYPE.PACKS);
        ReturnToPool();
    }

    private void ShowWarCryAd()
    {
        // When no ad can be shown, only the failure is logged and the panel stays open.
        bool success = Singleton<AdsController>.Instance.ShowRewardedVideoAd(AD_CONTEXT.WAR_CRY);
        if (!success)
        {
            AnalyticsHelper.LogEvent("WarCryAdUnavailable");
        }
        else
        {
            AnalyticsHelper.LogEvent("WarCryAdStart");
        }
    }

    private void RewardedVideoCompleted(bool grantReward, AD_CONTEXT adContext)
    {
        // Completions for other ad contexts are ignored, because the event reaches every
        // subscriber.
        if (adContext != AD_CONTEXT.WAR_CRY)
            return;
        if (grantReward)
        {
            AnalyticsHelper.LogEvent("WarCryAdCompleted");
            TriggerWarCry();
        }
        else
        {
            AnalyticsHelper.LogEvent("WarCryAdFailed");
            ReturnToPool();
        }
    }

    private void TriggerWarCry()
    {
        // The coroutine runs on GlobalUIController, so it keeps running after this panel is
        // returned to the pool.
        Singleton<GlobalUIController>.Instance.StartCoroutine(Singleton<GlobalUIController>.Instance._SpawnWarCryBugs());
        ReturnToPool();
    }

    public override void ReturnToPool()
    {
      Singleton<AdsController>.Instance.onRewardedVideoCompleted -= RewardedVideoCompleted;
      base.ReturnToPool();
    }
}
