/*
 * Base for pooled panels that fade in and out. ResetState caches the GameState, registers the
 * panel as open, closes action menus, re-enables the buttons, plays the fade-in and subscribes
 * ProcessGameTime to the game tick. Closing runs CloseButtonPressed, then AnimateClosed, which
 * disables the buttons and plays the fade in reverse. When the tween ends at alpha 0, ReturnToPool
 * unsubscribes, fires ClosedCallback once and pools the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CloseablePanel : PooledObject
{
    public UILabel PanelTitle;
    public UIButton CloseButton;
    public UIButton BackgroundButton;
    public TweenAlpha PanelTweenAlpha;
    /// <summary>
    /// Invoked once by ReturnToPool and then cleared, so a caller must set it again each time the
    /// panel is reused.
    /// </summary>
    public Action ClosedCallback;

    [NonSerialized]
    protected GameState GS;

    protected virtual void Awake()
    {
        PanelTweenAlpha.duration = 0.1f;
        // The same handler runs when both the fade-in and the fade-out finish;
        // PanelTweenAlphaCompleted tells them apart by the tween's final value.
        PanelTweenAlpha.onFinished = new List<EventDelegate> { new EventDelegate(PanelTweenAlphaCompleted) };
        SetCloseButtonAnchors();
    }

    protected virtual void SetCloseButtonAnchors()
    {
        var cb = CloseButton.GetComponent<UISprite>();
        // Pins the close button near the top-right of its left anchor's target with fixed pixel
        // offsets; relative values of 1 make the left and bottom edges measure from the target's
        // right and top edges.
        cb.SetAnchor(cb.leftAnchor.target.gameObject, -92, -98, 28, 22);
        cb.leftAnchor.relative = 1f;
        cb.bottomAnchor.relative = 1f;
        cb.ResetAndUpdateAnchors();
    }

    protected override void ResetState()
    {
        GS = Singleton<DataController>.Instance.GS;
        Singleton<GlobalUIController>.Instance.OpenGamePanels.Add(this);
        Singleton<GlobalUIController>.Instance.CloseAllActionMenus(false);
        CloseButton.isEnabled = true;
        if (BackgroundButton != null)
        {
            BackgroundButton.isEnabled = true;
        }
        PanelTweenAlpha.PlayForward();
        AudioController.PlaySelectSFX();
        // Paired with the removal in ReturnToPool, so a reused panel holds only one subscription.
        Singleton<GameController>.Instance.onProcessGameTime += ProcessGameTime;
    }

    protected virtual void ProcessGameTime(float deltaTime)
    {
    }
    
    public virtual void CloseButtonPressed()
    {
        // PrepForClosePanel disables the button, so repeated presses during the fade-out are
        // ignored.
        if (CloseButton.isEnabled)
        {
            AudioController.PlaySelectSFX();
            AnimateClosed();
        }
    }

    public virtual void PrepForClosePanel()
    {
        Singleton<GlobalUIController>.Instance.OpenGamePanels.Remove(this);
        CloseButton.isEnabled = false;
        if (BackgroundButton != null)
        {
            BackgroundButton.isEnabled = false;
        }
    }

    public virtual void AnimateClosed()
    {
        PrepForClosePanel();
        PanelTweenAlpha.PlayReverse();
    }

    public virtual void PanelTweenAlphaCompleted()
    {
        // Only the reverse fade ends at alpha 0; when the fade-in completes, the value is at full
        // alpha and nothing happens.
        if (PanelTweenAlpha.value == 0f)
        {
            ReturnToPool();
        }
    }

    public override void ReturnToPool()
    {
        Singleton<GameController>.Instance.onProcessGameTime -= ProcessGameTime;
        // Removing the panel a second time is harmless after PrepForClosePanel; it covers panels
        // that are pooled without going through AnimateClosed.
        Singleton<GlobalUIController>.Instance.OpenGamePanels.Remove(this);
        if (ClosedCallback != null)
        {
            ClosedCallback();
        }
        ClosedCallback = null;
        base.ReturnToPool();
    }
}
