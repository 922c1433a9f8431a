/*
 * Notification showing a title, a text and an icon from the atlas that GlobalUIController returns
 * for the notification's atlas type, then starting the shared show animation.
 */
using UnityEngine;

public class GenericNotificationController : NotificationController
{
    public UILabel TitleLabel;
    public UILabel ContentsLabel;
    public UISprite NotificationIcon;

    public override void Init(Notification n)
    {
        var genericNotification = (GenericNotification)n;
        TitleLabel.text = genericNotification.Title;
        ContentsLabel.text = genericNotification.Contents;
        NotificationIcon.spriteName = genericNotification.IconName;
        NotificationIcon.atlas = Singleton<GlobalUIController>.Instance.AtlasForUIAtlasType(genericNotification.Atlas);
        base.Init(n);
    }
}
