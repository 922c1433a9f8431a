/*
 * Runs an invading bug that appears at a random spot, wanders, and after six seconds either leaves
 * or steals a resource, unless the player taps it first. ResetState places and scales it in and
 * schedules two timed calls: an auto-fire targeting check at 1.5 s and, at 6 s, AnimateOut when
 * the game is Idle or StealResources otherwise. Once the scale-in finishes, the wander coroutine
 * starts and the bug becomes tappable. Any capture, whether by tap or by the auto-fire shot, goes
 * through AnimateOut. AnimateOut cancels every pending Invoke and coroutine, so nothing scheduled
 * fires after the bug is gone. TweenScaleCompleted returns it to the pool when the reverse scale
 * reaches zero.
 */
using System.Collections;
using UnityEngine;

public class InvasionBugController : PooledObject
{
    public UISprite BugSprite;
    public UISprite TargetSprite;
    public UIButton BugButton;
    public TweenAlpha TargetTweenAlpha;
    public TweenScale TweenScale;
    public TweenScale TargetTweenScale;
    public TweenPosition TweenPosition;
    public TweenColor TargetTweenColor;
    public TweenRotation TargetTweenRotation;
    public UIWidget BugWidget;

    private InvasionUnitData invasionUnitData;
    
    public void InitWithInvasionUnitData(InvasionUnitData data)
    {
        this.BugSprite.spriteName = data.AssetName;
        this.invasionUnitData = data;
    }
    
    protected override void ResetState()
    {
        base.ResetState();

        // Restores the target marker to its starting colour and hides it, since a reused instance
        // may have left it mid-animation.
        this.TargetSprite.color = this.TargetTweenColor.from;
        this.TargetTweenColor.enabled = false;
        this.TargetSprite.gameObject.SetActive(false);
        this.BugButton.enabled = false;

        Vector3 randomPos = new Vector3(UnityEngine.Random.Range(-480, 480), UnityEngine.Random.Range(-128, 712), 0);
        this.BugWidget.transform.localPosition = randomPos;
        // A small random tilt, from -10 to 9 degrees.
        this.BugSprite.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, UnityEngine.Random.Range(-10, 10)));
        
        this.TweenScale.from = Vector3.zero;
        this.TweenScale.to = Vector3.one;
        this.TweenScale.PlayForward();
     
        Invoke("AddHFLAnimation", 1.5f);
        // The Idle flag is read once here, so a change during the next six seconds does not change
        // which call runs.
        Invoke(Singleton<GameController>.Instance.Idle ? "AnimateOut" : "StealResources", 6f);
    }

    /// <summary>
    /// Loops until StopAllCoroutines in AnimateOut. Each pass moves to a new random point over 0.5
    /// to 1 s, then waits that duration plus a 0.5 to 2 s pause.
    /// </summary>
    private IEnumerator _RandomMovement()
    {
        while (true)
        {
            Vector3 from = this.BugWidget.transform.localPosition;
            Vector3 to = new Vector3(UnityEngine.Random.Range(-480, 480), UnityEngine.Random.Range(-128, 712), 0);

            this.BugWidget.transform.localPosition = from;
            this.TweenPosition.from = from;
            this.TweenPosition.to = to;
            this.TweenPosition.duration = UnityEngine.Random.Range(0.5f, 1f);

            this.TweenPosition.ResetToBeginning();
            this.TweenPosition.PlayForward();

            yield return Yielders.WaitFor(this.TweenPosition.duration + UnityEngine.Random.Range(0.5f, 2f));
        }
    }

    public void BugTapped()
    {
        AudioController.PlaySelectSFX();
        
        Singleton<GameController>.Instance.AddInvasionBugCapture();
        AnimateBugCapture();
    }
    
    private void AnimateBugCapture()
    {
        Singleton<GlobalUIController>.Instance.SpawnFloatingLabel("-1", this.invasionUnitData.AssetName
            , this.BugButton.transform, Constants.RED_COLOR, 0, 80, false, 0f, UI_ATLAS.TWO);
        
        AnimateOut();
    }

    // Host Fire Laser
    private void AddHFLAnimation()
    {
        // if Host Fire Laser not unlocked don't animate the HFL cursor
        GameState gameState = Singleton<DataController>.Instance.GS;
        InvasionUnitItem hostFireLaser = gameState.InvasionUnits.Find(i => i.UnitType == INVASION_UNIT_TYPE.HFL);
        // The marker is shown only if the laser is unlocked and its count already covers one shot.
        if(gameState.HFLLevel > 0 && hostFireLaser.Count >= gameState.CostToShootHFL)
        {
            this.TargetTweenRotation.enabled = true;
            this.TargetTweenScale.enabled = true;
            this.TargetSprite.alpha = 0f;
            this.TargetSprite.gameObject.SetActive(true);

            this.TargetTweenAlpha.from = 0f;
            this.TargetTweenAlpha.to = 1f;
            this.TargetTweenAlpha.ResetToBeginning();
            this.TargetTweenAlpha.PlayForward();
            
            // The shot is attempted two seconds after the marker starts to fade in.
            this.Invoke("TryToShootHFL", 2f);
        }
    }

    private void TryToShootHFL()
    {
        GameState gameState = Singleton<DataController>.Instance.GS;
        InvasionUnitItem hostFireLaser = gameState.InvasionUnits.Find(i => i.UnitType == INVASION_UNIT_TYPE.HFL);
        // The count is checked again because it may have dropped during the two-second wait.
        if (hostFireLaser.Count >= gameState.CostToShootHFL)
        {
            AudioController.PlayShootSFX();
            
            this.BugButton.enabled = false;
            this.TargetTweenRotation.enabled = false;
            this.TargetTweenColor.enabled = false;
            this.TargetTweenScale.enabled = false;
            this.TargetSprite.color = Color.white;
            
            Singleton<GameController>.Instance.ProcessHFLShot();
            Singleton<GlobalUIController>.Instance.UpdateUI();
            
            // Leads to AnimateOut, whose CancelInvoke also drops the pending six-second steal.
            AnimateBugCapture();
        }

        // Runs whether or not a shot was fired, so the marker always fades out.
        FadeTargetIconAway();
    }

    private void FadeTargetIconAway()
    {
        this.TargetTweenAlpha.from = this.TargetSprite.alpha;
        this.TargetTweenAlpha.to = 0f;
        this.TargetTweenAlpha.ResetToBeginning();
        this.TargetTweenAlpha.PlayForward();
    }

    public void TargetTweenAlphaComplete()
    {
        // The marker's colour tween runs only after a fade-in to full alpha; after a fade-out it
        // is disabled.
        this.TargetTweenColor.enabled = this.TargetSprite.alpha == 1f;
    }

    private void StealResources()
    {
        float rand = UnityEngine.Random.value;
        GameState gs = Singleton<DataController>.Instance.GS;
        UnitItem itemToSteal;
        
        // Each of the four resources is picked with probability 0.25.
        if (rand < 0.25)
        {
            itemToSteal = gs.Larvae;
        }
        else if (rand < 0.5)
        {
            itemToSteal = gs.Energy;
        }
        else if (rand < 0.75)
        {
            itemToSteal = gs.Territory;
        }
        else
        {
            itemToSteal = gs.Meat;
        }

        // Takes 1% to 5% of the count, floored. A count of 50 at 3% gives 1.5 and so loses 1,
        // while a count of 10 gives at most 0.5, which floors to 0, so nothing is stolen.
        Quadruple.Quad toSteal = Quadruple.Quad.Floor(itemToSteal.Count * UnityEngine.Random.Range(0.01f, 0.05f));
        
        if (toSteal >= 1L && itemToSteal.Count >= 1L)
        {
            itemToSteal.Count -= toSteal;
            Singleton<GlobalUIController>.Instance.SpawnFloatingLabel("-" + NumberFormatting.MegaFormat(toSteal, shouldFormatAmountUnder1000: false)
                , itemToSteal.UnitData.AssetName, BugSprite.transform, Constants.RED_COLOR);
            Singleton<NotificationsController>.Instance.SpawnGenericNotification(itemToSteal.UnitData.Name + " Stolen", string.Format("{0} invader stole {1}{2}[-] {3}!", gs.ActiveInvasionUnit.UnitData.Name
                , Constants.GREEN_TEXT, NumberFormatting.MegaFormat(toSteal, shouldFormatAmountUnder1000: false), itemToSteal.UnitData.Name)
                , itemToSteal.UnitData.AssetName, UI_ATLAS.ONE);
        }
        
        AnimateOut();
    }
    
    public void AnimateOut()
    {
        this.BugButton.enabled = false;
        // Cancels the scheduled steal, leave and auto-fire calls and stops wandering, so a bug
        // that is leaving cannot act again.
        CancelInvoke();
        StopAllCoroutines();
        this.TweenPosition.enabled = false;
        this.TweenScale.PlayReverse();
    }
    
    public void TweenScaleCompleted()
    {
        // Zero scale means the reverse run has ended; otherwise the scale-in has ended and the bug
        // starts moving.
        if (this.TweenScale.value == Vector3.zero)
        {
            // animated out
            ReturnToPool();
        }
        else
        {
            this.BugButton.enabled = true;
            StartCoroutine(_RandomMovement());
        }
    }
}
