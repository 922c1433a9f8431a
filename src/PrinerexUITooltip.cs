using UnityEngine;

[AddComponentMenu("NGUI/UI/Tooltip")]
public class PrinerexUITooltip : UITooltip {

	/// <summary>
	/// Forces the enclosing panel fully opaque before the base setup. This requires a UIPanel among
	/// the parents.
	/// </summary>
	protected override void Awake() {
		GetComponentInParent<UIPanel>().alpha = 1;
		base.Awake();
	}

	protected override void Update()
	{
		// Drops the tooltip once its object is no longer pressed, so a tooltip lasts only while it
		// is held.
		if (mTooltip && !UICamera.IsPressed(mTooltip))
		{
			mTooltip = null;
			mTarget = 0f;
		}
		base.Update();
	}

	protected override void SetText (string tooltipText)
	{
		// Empty text or the global tooltip setting being off hides any current tooltip instead of
		// showing one.
		if (text != null
			&& !string.IsNullOrEmpty(tooltipText)
			&& Singleton<GlobalUIController>.Instance.ShowTooltips) {
			mTarget = 1f;
			mTooltip = UICamera.tooltipObject;
			text.text = tooltipText;
			mPos = Input.mousePosition;


			// Resize the background and update the anchors
			background.ResetAndUpdateAnchors();
			mSize = background.localSize;

			// Figure out the current size
			if (uiCamera != null)
			{
				// Since the screen can be of different than expected size, we want to convert
				// mouse coordinates to view space, respecting aspect ratio and keeping the window centered.
				mPos.x = Mathf.Clamp01(mPos.x / Screen.width);
				mPos.y = Mathf.Clamp01(mPos.y / Screen.height);

				// Calculate the viewport center and size
				float vs = uiCamera.orthographicSize / mTrans.parent.lossyScale.y;
				float hw = Screen.height * 0.5f / vs;
				Vector2 viewSize = new Vector2(hw * mSize.x / Screen.width, hw * mSize.y / Screen.height);

				// Update the position
				mPos = (mPos.x > 0.5f) ? new Vector2(mPos.x - viewSize.x - 0.13f, mPos.y) : new Vector2(mPos.x + 0.15f, mPos.y);

				if (mPos.y - viewSize.y < 0f) mPos.y = viewSize.y;
			    // The top is capped at 0.97 of the viewport height.
			    if (mPos.y + viewSize.y > 1f) mPos.y = Mathf.Min(0.97f, mPos.y); // keep the tooltip from going off screen

				mTrans.position = uiCamera.ViewportToWorldPoint(mPos);
				mPos = mTrans.localPosition;
				// Rounded to whole local units so the text sits on pixel boundaries.
				mPos.x = Mathf.Round(mPos.x);
				mPos.y = Mathf.Round(mPos.y);
				mTrans.localPosition = mPos;
			}
			else
			{
				if (mPos.x + mSize.x > Screen.width) mPos.x = Screen.width - mSize.x;
				if (mPos.y - mSize.y < 0f) mPos.y = mSize.y;

				// Center the tooltip
				mPos.x -= Screen.width * 0.5f;
				mPos.y -= Screen.height * 0.5f;
			}
		}
		else
		{
			mTooltip = null;
			mTarget = 0f;
		}
	}
}
