/*
 * Pooled unit-screen button that shows a titled image, with an optional subtitle and optional
 * position and rotation tweens.
 */
using UnityEngine;

public class ImageButtonController : UnitScreenUIController
{
    public UILabel SubTitleLabel;
    public TweenPosition ImageTweenPosition;
    public TweenRotation ImageTweenRotation;

    public void Init(string title, string imageName, UIAtlas atlas, bool subTitleLabelShown = false,
        bool imageTweenPositionActive = false, bool imageTweenRotationActive = false)
    {
        TitleLabel.text = title;
        ButtonIcon.spriteName = imageName;
        ButtonIcon.atlas = atlas;

        SubTitleLabel.gameObject.SetActive(subTitleLabelShown);

        ImageTweenPosition.enabled = imageTweenPositionActive;
        // A disabled tween leaves the image where it stopped, so the image is snapped back to the
        // tween's start position; the rotation below is handled the same way.
        if (!imageTweenPositionActive)
        {
            ImageTweenPosition.transform.localPosition = ImageTweenPosition.from;
        }

        ImageTweenRotation.enabled = imageTweenRotationActive;
        if (!imageTweenRotationActive)
        {
            ImageTweenRotation.transform.localRotation = Quaternion.Euler(ImageTweenRotation.from);
        }
    }

    public void UpdateSubTitleLabel(string labelContents)
    {
        SubTitleLabel.text = labelContents;
    }
}
