using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Base pooled radial button: show and hide tweens, colour by actionable state, and a callback that
/// closes the parent menu.
/// </summary>
public abstract class RadialMenuButtonController : PooledObject
{
    public TweenScale TweenScale;
    public TweenPosition TweenPosition;
    public UIButton Button;
    public Vector3 ScaleSize = new Vector3(1.1f, 1.1f, 1.1f);
    public ACTIONABLE Actionable;
    public ACTIONABLE WasActionable;
    public TooltipTool TooltipTool;
    protected StringBuilder sb = new StringBuilder();
    protected RadialMenuActionItem ActionItem;

    /// <summary>
    /// Time since the last actionable check, in real (unscaled) seconds.
    /// </summary>
    private float timeSinceTick;

    protected void Update()
    {       
        //get reference to game time
        timeSinceTick += RealTime.deltaTime;

        // The actionable check runs about every 0.1 s, not every frame.
        if (!(timeSinceTick > 0.1f)) return;
        
        timeSinceTick = 0f;
                    
        //check if button is actionable
        CheckIfButtonActionable();
        // Colours are only set again when the state changes; UNKNOWN leaves the colour as it is.
        if (Actionable != WasActionable)
        {
            //update if changed
            WasActionable = Actionable;

            //set button color
            switch (Actionable)
            {
                case ACTIONABLE.YES:
                    // Alpha is forced to 1 so the transparent constants draw fully opaque.
                    SBUtils.SetDefaultButtonColors(Button, Constants.TRANSPARENT_BLUE_COLOR.ChangeAlpha(1f));
                    break;
                case ACTIONABLE.NO:
                    SBUtils.SetDefaultButtonColors(Button, Constants.TRANSPARENT_GREY_COLOR.ChangeAlpha(1f));
                    break;
                case ACTIONABLE.UNKNOWN:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
    //intialize the radial menu button with relevant details
    public virtual void InitWithDetails(float delay, RadialMenuActionItem actionItem, Vector3 startPosition, Vector3 displayPosition)
    {
        //center button
        transform.localScale = Vector3.zero;
        //position start on top of widget
        transform.localPosition = startPosition;
        
        // Scale and position tweens share the delay so each button grows while it moves out.
        TweenScale.delay = delay;
        TweenPosition.delay = delay;
        
        TweenPosition.from = startPosition;
        TweenPosition.to = displayPosition;

        // Stored for ExecuteCallback; subclasses cast it after this base call.
        ActionItem = actionItem;
        
        //reset actionable state so the button color is refreshed on the next tick
        WasActionable = ACTIONABLE.UNKNOWN;
    }

    //called when want to play the animation to show the buton
    public void Show()
    {
        //rest position
        TweenPosition.ResetToBeginning();
        // Reset first so Show can run again after Hide or after coming back from the pool.
        TweenScale.ResetToBeginning();
        
        // Low animation mode jumps straight to the tween end values.
        if (Singleton<GlobalUIController>.Instance.LowAnimationMode)
        {
            //just finish position and scale
            transform.localScale = TweenScale.to;
            transform.localPosition = TweenPosition.to;
        }
        else
        {
            //animate to show
            transform.localScale = Vector3.zero;
            TweenScale.PlayForward();
            TweenPosition.PlayForward();
        }
    }
    
    //called when want to play the animation to hide the buton
    public void Hide()
    {
        // The tweens are stopped so a running Show does not move the button back into view.
        TweenScale.enabled = false;
        TweenPosition.enabled = false;
        
        transform.localScale = Vector3.zero;
        // Back at the widget centre and at zero scale so the next Show starts from there.
        transform.localPosition = TweenPosition.from;
    }
    
    //called to set description in tooltip (hook method for subclasses
    public abstract void SetTooltipDescription();

    //called when settign whether the button is actionable
    public virtual void CheckIfButtonActionable()
    {
        //for example: insufficient energy - set to false
        //for example: already have selected option - set to false
    }
    
    //called when the on button up callback is executed
    public virtual void ExecuteCallback()
    {
        //NOTE this methods handles closing the radial menu, using stayOpen bool flags
        
        //only if actionable
        if (Actionable == ACTIONABLE.YES)
        {
            // The sound plays before the callback, so an exception in the callback does not stop
            // it.
            AudioController.PlaySelectSFX();
            
            //execute callback
            ActionItem?.Callback?.Invoke();

            //close the parent radial menu unless it is set to stay open
            var radialMenuController = GetComponentInParent<RadialMenuController>();

            // Closing is instant, so the menu goes back to the pool without the reverse tweens.
            if (radialMenuController != null && !radialMenuController.StayOpenByDefault && !radialMenuController.StayOpenOnButtonUse)
            {
                //close parent
                radialMenuController.CloseMenu(true);
            }
            
        }
        else
        {
            //play error sfx
            AudioController.PlayErrorSFX();
        }
    }
}
