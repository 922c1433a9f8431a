/*
 * Spawns a short-lived floating text with an icon near a parent transform, then drifts it upward
 * while it fades. The caller supplies depth, colour, font size, delay and atlas through
 * InitWithInfo, which positions it and starts both tweens. TweenAlphaCompleted sends it back to
 * the pool once the fade has fully run out. SetPosition lets a caller move it afterwards and
 * retargets the upward drift from the new spot.
 */
using UnityEngine;

public class FloatingLabelController : PooledObject
{
    public UISprite Sprite;
    public UILabel Label;
    public UIPanel Panel;
    public TweenPosition TweenPosition;
    public TweenAlpha TweenAlpha;

    private float delayTweens;

    public void InitWithInfo(string text, string spriteName, Color labelColor, Transform parent, int depth, int fontSize, float delay, UI_ATLAS atlas)
    {
        Label.fontSize = fontSize;
        delayTweens = delay;
        // A non-zero depth is used as given; zero means draw 100 above the nearest parent panel,
        // and with no panel found the prefab's depth is kept.
        if (depth != 0)
        {
            Panel.depth = depth;
        }
        else
        {
            UIPanel panel = parent.GetComponent<UIPanel>() ?? parent.GetComponentInParent<UIPanel>();

            if (panel != null)
            {
                Panel.depth = panel.depth + 100;
            }
        }
        

        Label.text = text;
        Label.color = labelColor;
        Sprite.spriteName = spriteName;
        Sprite.atlas = Singleton<GlobalUIController>.Instance.AtlasForUIAtlasType(atlas);

        this.transform.localScale = parent.localScale;

        // Adds a small world-space jitter, x within ±0.05 and y from -0.08 to +0.05, so labels
        // spawned together do not overlap exactly.
        this.transform.position = new Vector3(Random.Range(parent.position.x - 0.05f, parent.position.x + 0.05f)
            , Random.Range(parent.position.y - 0.08f, parent.position.y + 0.05f), 0f);
        SetTweenPosition();

        this.TweenAlpha.ResetToBeginning();
        this.TweenAlpha.delay = delayTweens;
        this.TweenAlpha.PlayForward();
    }

    private void SetTweenPosition()
    {
        this.TweenPosition.from = this.transform.localPosition;

        UIRoot uiRoot = Singleton<GlobalUIController>.Instance.UIRoot.GetComponent<UIRoot>();
        // Rises 200 units but stops 50 below the top of the UI root. For example, with
        // manualHeight 1280 the cap is 590, so a label at y 500 rises only to 590.
        this.TweenPosition.to = new Vector3(this.transform.localPosition.x, Mathf.Min(this.transform.localPosition.y + 200f, uiRoot.manualHeight / 2 - 50), this.transform.localPosition.z);
        this.TweenPosition.ResetToBeginning();
        this.TweenPosition.delay = delayTweens;
        this.TweenPosition.PlayForward();
    }

    public void TweenAlphaCompleted()
    {
        // The alpha tween also finishes on other runs; the object is returned only when the fade
        // has reached zero.
        if (this.TweenAlpha.value == 0f)
        {
            ReturnToPool();
        }
    }

    public void SetPosition(Vector2 pos)
    {
        this.transform.localPosition = pos;
        SetTweenPosition();
    }
}
