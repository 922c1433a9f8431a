/*
 * Base for pooled notifications shown under the screen title. Init, extended by each subclass,
 * places the widget, fades the background in, then slides and fades the contents in. It also
 * restarts the fade tweens on the screen title and description labels for the whole display time.
 * ResetState schedules Hide, which plays all of this out, and HideComplete, once the background
 * reaches alpha 0, notifies NotificationsController and pools the object.
 */
using UnityEngine;

public abstract class NotificationController : PooledObject
{
    public TweenAlpha BackgroundTweenAlpha;
    public TweenAlpha ContentsTweenAlpha;
    public TweenPosition ContentsTweenPosition;
    public UIWidget NotificationWidget;

    protected override void ResetState()
    {
        base.ResetState();
        // Invoke calls Hide by its name as a string after the delay, so the method name must stay
        // "Hide".
        Invoke("Hide", Constants.NOTIFICATION_DISPLAY_TIME);
    }

    public virtual void Init(Notification n)
    {
        var screenTitleLabel = Singleton<GlobalUIController>.Instance.ScreenTitleLabel;
        // Treats localPosition as the label's centre, so subtracting half the height gives its
        // bottom edge; the notification sits 18 units below that edge.
        var screenTitleLabelBottomY = screenTitleLabel.transform.localPosition.y - screenTitleLabel.height / 2f;
        NotificationWidget.transform.localPosition = new Vector3(0f, screenTitleLabelBottomY - 18f, 0f);
        BackgroundTweenAlpha.GetComponent<UIWidget>().alpha = 0f;
        BackgroundTweenAlpha.PlayForward();
        ContentsTweenAlpha.GetComponent<UIWidget>().alpha = 0f;
        // Delaying the contents by the background's duration makes them appear only after the
        // background has faded in.
        ContentsTweenAlpha.delay = BackgroundTweenAlpha.duration;
        ContentsTweenAlpha.PlayForward();
        ContentsTweenPosition.from = new Vector3(-40f, 0f, 0f);
        ContentsTweenPosition.to = Vector3.zero;
        ContentsTweenPosition.delay = BackgroundTweenAlpha.duration;
        ContentsTweenPosition.ResetToBeginning();
        ContentsTweenPosition.PlayForward();

        var ta = Singleton<GlobalUIController>.Instance.ScreenDescriptionLabel.GetComponent<TweenAlpha>();
        // Lasts the display time plus one background fade in each direction.
        ta.duration = Constants.NOTIFICATION_DISPLAY_TIME + BackgroundTweenAlpha.duration * 2f;
        ta.ResetToBeginning();
        ta.PlayForward();

        ta = Singleton<GlobalUIController>.Instance.ScreenTitleLabel.GetComponent<TweenAlpha>();
        ta.duration = Constants.NOTIFICATION_DISPLAY_TIME + BackgroundTweenAlpha.duration * 2f;
        ta.ResetToBeginning();
        ta.PlayForward();
    }

    public virtual void Hide()
    {
        BackgroundTweenAlpha.PlayReverse();
        // Delays are cleared so the contents leave together with the background.
        ContentsTweenAlpha.delay = 0f;
        ContentsTweenAlpha.PlayReverse();
        // The contents slide 40 units to the right, continuing the left-to-right entry.
        ContentsTweenPosition.from = Vector3.zero;
        ContentsTweenPosition.to = new Vector3(40f, 0f, 0f);
        ContentsTweenPosition.delay = 0f;
        ContentsTweenPosition.ResetToBeginning();
        ContentsTweenPosition.PlayForward();
    }

    /// <summary>
    /// Acts only once the background alpha has reached 0, that is, after the reverse fade.
    /// </summary>
    public virtual void HideComplete()
    {
        if (BackgroundTweenAlpha.value == 0f)
        {
            Singleton<NotificationsController>.Instance.NotificationDidComplete();
            ReturnToPool();
        }
    }
}
