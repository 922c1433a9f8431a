/*
 * Runs a tappable gold bug that flies across the screen from one side to the other. ResetState
 * picks random start and end points on opposite sides and orients the sprite along that path. It
 * then scales the bug in, and TweenScaleCompleted starts the flight and enables the button once
 * that scale-in finishes. A tap records the capture, shows "+1", and grants the reward or opens an
 * ad confirmation panel. Both a tap and the end of the flight call AnimateOut, which scales the
 * bug down. The same completion handler then returns it to the pool when the scale reaches zero.
 */
using System;
using UnityEngine;

public class GoldBugController : PooledObject
{
    public GoldBugConfirmPanel GoldBugConfirmPanelPrefab;
    public UISprite BugSprite;
    public UIButton BugButton;
    public TweenScale TweenScale;
    public TweenPosition TweenPosition;
    public UIWidget BugWidget;

    protected override void ResetState()
    {
        base.ResetState();

        // The bug cannot be tapped until the scale-in completes.
        BugButton.enabled = false;
        this.TweenPosition.ResetToBeginning();

        // The start x is 300..479 on the chosen side and the end x is on the other side; y is
        // anywhere from -128 to 711.
        int leftRightScreenMultiplier = UnityEngine.Random.value > 0.5f ? 1 : -1;
        Vector3 startPos = new Vector3(UnityEngine.Random.Range(300, 480) * leftRightScreenMultiplier, UnityEngine.Random.Range(-128, 712), 0);
        Vector3 endPos = new Vector3(UnityEngine.Random.Range(300, 480) * leftRightScreenMultiplier * -1, UnityEngine.Random.Range(-128, 712), 0);
        TweenPosition.duration = 6f;

        // The angle is that of the end-to-start vector. For example, a start at (400,0) and an end
        // at (-400,0) give atan2(0,800) = 0 degrees.
        var xDiff = startPos.x - endPos.x;
        var yDiff = startPos.y - endPos.y;
        var angle = (float)Math.Atan2(yDiff, xDiff);
        var angleDegrees = angle * (180 / Math.PI);
        this.BugWidget.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, (float)angleDegrees));

        this.TweenPosition.from = startPos;
        this.TweenPosition.to = endPos;

        this.BugWidget.transform.localPosition = startPos;
        // The sprite gets a fixed tilt and a horizontal flip depending on whether the bug travels
        // right or left.
        this.BugSprite.transform.localRotation = Quaternion.Euler(startPos.x < endPos.x ? new Vector3(0f, 0f, 140f) : new Vector3(0f, 0f, 40f));
        this.BugSprite.flip = startPos.x < endPos.x ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing;

        this.TweenScale.from = Vector3.zero;
        this.TweenScale.to = Vector3.one;
        this.TweenScale.PlayForward();
    }

    public void BugTapped()
    {
        AudioController.PlaySelectSFX();

        BugButton.enabled = false;
        GameState gameState = Singleton<DataController>.Instance.GS;
        // Read before AddGoldBugCapture so the first-capture check sees the count before this tap.
        bool isFirstBug = gameState.PlayerStats[(int)PLAYER_STAT_TYPE.GOLD_BUGS_CAPTURED] == 0;

        Singleton<GameController>.Instance.AddGoldBugCapture();
        // Anchored to UIButton.current, so BugTapped must be invoked by the bug's button event.
        Singleton<GlobalUIController>.Instance.SpawnFloatingLabel("+1", Constants.ICON_GOLD_BUG
            , UIButton.current.transform, Constants.GOLD_COLOR);

        // grant reward OR show ad
        if (isFirstBug)
        {
            // single free reward to show how fun the feature is 
            Singleton<TutorialController>.Instance.SpawnDialog(DIALOG_SEQUENCE.FIRST_GOLD_BUG);
            Singleton<GameController>.Instance.GrantGoldBugReward(false);
        }
        else
        {
            // If player does not own pack no ads then watch an ad for reward
            PurchaseItem noAdsPurchaseItem =  gameState.PurchaseItems.Find(i => i.IAPID == "com.britelix.swarmsimulator.packnoads");
            if (noAdsPurchaseItem == null)
            {
                if (Singleton<AdsController>.Instance.RewardedVideoAdAvailable)
                {
                    GoldBugConfirmPanel goldPanel = GoldBugConfirmPanelPrefab.GetPooledInstance<GoldBugConfirmPanel>(
                        Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
                    // The panel is given this controller so it can act on it once the player
                    // responds.
                    goldPanel.GoldBugController = this;
                }
                else
                {
                    Singleton<GameController>.Instance.GrantGoldBugReward(false);
                }
            }
            else
            {
                Singleton<GameController>.Instance.GrantGoldBugReward(false);
            }
        }
        
        AnimateOut();
    }

    public void AnimateOut()
    {
        // Stopping the position tween keeps the bug in place while it shrinks away.
        this.TweenPosition.enabled = false;
        this.TweenScale.PlayReverse();
    }
    
    public void TweenPositionCompleted()
    {
        AnimateOut();
    }
    
    public void TweenScaleCompleted()
    {
        // The scale tween also completes after scaling in; only a value of zero means the reverse
        // run finished.
        if (this.TweenScale.value == Vector3.zero)
        {
            // animated out
            ReturnToPool();
        }
        else
        {
            this.TweenPosition.PlayForward();
            BugButton.enabled = true;
        }
    }
}
