using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pooled radial menu: takes over the trigger widget's parent while open, runs the backdrop tweens,
/// and returns its buttons and itself to the pool on close.
/// </summary>
public class RadialMenuController : PooledObject
{
    public List<RadialMenuButtonController> RadialButtonControllers;
    public TweenAlpha ShadowTweenAlpha;
    public TweenAlpha BackgroundTweenAlpha;
    public TweenScale ShadowTweenScale;
    public bool StayOpenByDefault;
    public bool StayOpenOnButtonUse;
    
    protected UIWidget widget;
    protected float delay = 0f;
    /// <summary>
    /// 0.04 s between buttons, so the fourth button starts at 0.16 s.
    /// </summary>
    protected float delayIncrement = 0.04f;
    protected Transform triggerWidgetOriginalParent;
    protected Vector3 triggerWidgetPositionOffset;
    protected Vector3 menuPositionOffset = Vector3.zero;
    protected bool menuOpen = false;
    private Action closedCallback;

    /// <summary>
    /// Both shadow tweens share a duration so the alpha tween, which signals the close, ends with
    /// the scale.
    /// </summary>
    void Awake()
    {
        //set shadow tween duration
        ShadowTweenAlpha.duration = ShadowTweenScale.duration;

        //intialize lists
        RadialButtonControllers = new List<RadialMenuButtonController>();
    }

    /// <summary>
    /// Runs on every pool reuse: the delay and the button list start empty and the menu registers
    /// as open again.
    /// </summary>
    protected override void ResetState()
    {
        //reset delay
        delay = 0f;
        
        //clear any radial button child controllers currently
        RadialButtonControllers.Clear();
        
        //add self to list of open radial menu controllers
        Singleton<GlobalUIController>.Instance.OpenRadialMenuControllers.Add(this);
    }

    /// <summary>
    /// While open, follows the widget's original parent so the menu moves with it, for example when
    /// that parent scrolls.
    /// </summary>
    private void Update()
    {
        if (triggerWidgetOriginalParent != null)
        {
            //keep within range of the widget
            transform.position = triggerWidgetOriginalParent.position + triggerWidgetPositionOffset;
            
            //add any other position offset
            transform.localPosition += menuPositionOffset;
        }
    }

    public void Init(UIWidget triggerWidget)
    {
        //reset scale of radial menu controller
        transform.localScale = Vector3.one;
        
        //set position to that of widget triggering radial menu
        transform.position = triggerWidget.worldCenter;
        
        //cache widget component
        widget = triggerWidget;
        
        //cache widget's original parent
        triggerWidgetOriginalParent = widget.transform.parent;
        // Init needs the widget to have a parent, or this line throws.
        triggerWidgetPositionOffset = widget.transform.position - triggerWidgetOriginalParent.position; //should be zero most times
        
        //position backdrop on the global overlay so it can capture all clicks -
        //to close radial upgrade menu at any point on screen
        BackgroundTweenAlpha.transform.position = Singleton<GlobalUIController>.Instance.GlobalOverlayUI.position;
    }

    //called when we want to open the radial upgrade menu
    public virtual void OpenMenu(Action callbackOnClose)
    {
        if(menuOpen)
            return;

        // Set before the work below so a second OpenMenu call returns at once.
        menuOpen = true;

        closedCallback = callbackOnClose;
        
        //need to update ourselves first here
        //otherwise there is a position pop when MarkParentAsChanged is called
        Update();
        
        //parent the widget to self
        widget.transform.parent = transform;
        // NGUI needs this after a reparent so the widget finds its new panel.
        NGUITools.MarkParentAsChanged(widget.gameObject);

        foreach (var radialUpgradeButtonController in RadialButtonControllers)
        {
            radialUpgradeButtonController.Show();
        }
        
        if (Singleton<GlobalUIController>.Instance.LowAnimationMode)
        {
            ShadowTweenAlpha.GetComponent<UISprite>().alpha = ShadowTweenAlpha.to;
            ShadowTweenScale.GetComponent<UISprite>().transform.localScale = ShadowTweenScale.to;
            BackgroundTweenAlpha.GetComponent<UISprite>().alpha = BackgroundTweenAlpha.to;
            
            // No tween runs to report the end, so the finish handler is called directly; it only
            // closes at alpha 0.
            ShadowTweenAlphaFinished();
        }
        else
        {
            ShadowTweenAlpha.PlayForward();
            BackgroundTweenAlpha.PlayForward();
            ShadowTweenScale.PlayForward();
        }

        //play sfx
        AudioController.PlaySelectSFX();
    }

    //called when we want to close the radial upgrade menu
    public virtual void CloseMenu(bool instant = false)
    {
        if(!menuOpen)
            return;

        menuOpen = false;
        
        // Buttons hide at once, before the backdrop fades.
        foreach (var radialUpgradeButtonController in RadialButtonControllers)
        {
            radialUpgradeButtonController.Hide();
        }
        
        //set back to original widget parent
        widget.transform.parent = triggerWidgetOriginalParent;
        NGUITools.MarkParentAsChanged(widget.gameObject);
        
        if (instant)
        {
            ShadowTweenScale.ResetToBeginning();
            BackgroundTweenAlpha.ResetToBeginning();
            ShadowTweenAlpha.ResetToBeginning();
            // Instant close skips the tweens and the ShadowTweenAlphaFinished path.
            CloseMe();
        }
        else if (Singleton<GlobalUIController>.Instance.LowAnimationMode)
        {
            ShadowTweenScale.ResetToBeginning();
            BackgroundTweenAlpha.ResetToBeginning();
            ShadowTweenAlpha.ResetToBeginning();
            // Delayed by 0.2 s so the close click does not fall through to whatever is under the
            // menu.
            Invoke("CloseMe", .2f);
        }
        else
        {
            // Reverse playback ends at alpha 0, and that end reaches ShadowTweenAlphaFinished,
            // which then closes.
            ShadowTweenScale.PlayReverse();
            BackgroundTweenAlpha.PlayReverse();
            ShadowTweenAlpha.PlayReverse();
        }
    }
    
    /// <summary>
    /// Tween end handler for both directions; only the faded-out (alpha 0) end closes the menu.
    /// </summary>
    public void ShadowTweenAlphaFinished()
    {
        if (ShadowTweenAlpha.value == 0f)
        {
            CloseMe();
        }
    }
    
    private void CloseMe()
    {
        foreach (var radialUpgradeButtonController in RadialButtonControllers)
        {
            radialUpgradeButtonController.ReturnToPool();
        }

        // The callback runs after the buttons are pooled and before the menu itself is pooled.
        closedCallback?.Invoke();
        
        ReturnToPool();
    }
    
    public override void ReturnToPool()
    {
        // Removed from the open-menu list so it is not counted as open while pooled.
        Singleton<GlobalUIController>.Instance.OpenRadialMenuControllers.Remove(this);
        base.ReturnToPool();
    }
}
