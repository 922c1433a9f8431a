// Stands in for NGUI's widgets: UIRect (alpha and the four anchors), UIWidget, UIBasicSprite,
// UISprite, UILabel, UIPanel, UIRoot and UIAtlas. They keep the state the game sets (text, sprite
// name, colour, alpha, depth, size ...) and draw nothing. Anchors keep their targets and offsets;
// ResetAndUpdateAnchors lays a widget out against targets that carry a widget and leaves it as it
// is when the targets are empty.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>One side's anchor: a target transform, the relative point on it (0 = left/bottom edge,
	/// 1 = right/top edge) and a pixel offset. An anchor whose target was left empty answers the
	/// widget's parent (or the widget itself at the root) so that code anchoring to it still works.</summary>
	[Serializable]
	public class AnchorPoint
	{
		[SerializeField] Transform mTarget;
		public float relative;
		public int absolute;
		[NonSerialized] internal UIRect owner;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }

		public Transform target
		{
			get
			{
				if (mTarget != null) return mTarget;
				if (owner == null) return null;
				Transform p = owner.transform.parent;
				return p != null ? p : owner.transform;
			}
			set { mTarget = value; }
		}

		/// <summary>The target as set (null when the scene left it empty).</summary>
		internal Transform explicitTarget { get { return mTarget != null ? mTarget : null; } }

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}

		public void Set(Transform target, float relative, float absolute)
		{
			mTarget = target;
			Set(relative, absolute);
		}

		internal void CopyFrom(AnchorPoint other)
		{
			mTarget = other.mTarget;
			relative = other.relative;
			absolute = other.absolute;
		}
	}

	[SerializeField] AnchorPoint mLeftAnchor;
	[SerializeField] AnchorPoint mRightAnchor;
	[SerializeField] AnchorPoint mBottomAnchor;
	[SerializeField] AnchorPoint mTopAnchor;

	AnchorPoint Anchor(ref AnchorPoint a, float defaultRelative)
	{
		if (a == null || !ReferenceEquals(a.owner, this))
		{
			AnchorPoint fresh = new AnchorPoint(defaultRelative);
			if (a != null) fresh.CopyFrom(a);
			fresh.owner = this;
			a = fresh;
		}
		return a;
	}

	public AnchorPoint leftAnchor { get { return Anchor(ref mLeftAnchor, 0f); } }
	public AnchorPoint rightAnchor { get { return Anchor(ref mRightAnchor, 1f); } }
	public AnchorPoint bottomAnchor { get { return Anchor(ref mBottomAnchor, 0f); } }
	public AnchorPoint topAnchor { get { return Anchor(ref mTopAnchor, 1f); } }

	public abstract float alpha { get; set; }

	/// <summary>Alpha times the alphas of the rects above it.</summary>
	public virtual float finalAlpha
	{
		get
		{
			UIRect p = parent;
			return p != null ? alpha * p.finalAlpha : alpha;
		}
	}

	/// <summary>The nearest UIRect on a parent object.</summary>
	public UIRect parent
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				UIRect r = t.GetComponent<UIRect>();
				if (r != null) return r;
			}
			return null;
		}
	}

	/// <summary>Anchors all four sides to the object, offsets in pixels from its edges.</summary>
	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		Transform t = go != null ? go.transform : null;
		leftAnchor.Set(t, 0f, left);
		rightAnchor.Set(t, 1f, right);
		bottomAnchor.Set(t, 0f, bottom);
		topAnchor.Set(t, 1f, top);
		ResetAnchors();
	}

	/// <summary>Anchors all four sides to the parent object at the given relative points and offsets.</summary>
	public void SetAnchor(float left, int leftOffset, float bottom, int bottomOffset, float right, int rightOffset, float top, int topOffset)
	{
		Transform p = transform.parent;
		leftAnchor.Set(p, left, leftOffset);
		rightAnchor.Set(p, right, rightOffset);
		bottomAnchor.Set(p, bottom, bottomOffset);
		topAnchor.Set(p, top, topOffset);
		ResetAnchors();
	}

	public virtual void ResetAnchors() { }

	/// <summary>Lays the rect out against its anchor targets now.</summary>
	public void ResetAndUpdateAnchors()
	{
		ResetAnchors();
		UpdateAnchors();
	}

	public void UpdateAnchors()
	{
		OnAnchor();
	}

	protected virtual void OnAnchor() { }

	/// <summary>The target's rectangle (left, bottom, right, top) in the local space of this rect's parent, or null.</summary>
	internal Vector4? TargetRect(AnchorPoint a)
	{
		Transform t = a.explicitTarget;
		if (t == null || t == transform) return null;
		UIWidget w = t.GetComponent<UIWidget>();
		if (w == null) return t == transform.parent ? PanelRect(t) : null;
		Vector3 pos = Vector3.zero;
		// The target's position in the space of this rect's parent: the target is the parent, a
		// sibling, or else it is left where it is (local positions compared as they are).
		if (t != transform.parent) pos = t.localPosition;
		Vector2 off = w.pivotOffset;
		float l = pos.x - off.x * w.width;
		float b = pos.y - off.y * w.height;
		return new Vector4(l, b, l + w.width, b + w.height);
	}

	/// <summary>A panel's rectangle in its own space: its clip region when it clips, else the UI root's screen
	/// (manualHeight high, as wide as the screen's aspect gives), centred.</summary>
	static Vector4? PanelRect(Transform t)
	{
		UIPanel p = t.GetComponent<UIPanel>();
		if (p == null) return null;
		if (p.clipping != UIPanel.Clipping.None)
		{
			Vector4 c = p.finalClipRegion;
			return new Vector4(c.x - c.z * 0.5f, c.y - c.w * 0.5f, c.x + c.z * 0.5f, c.y + c.w * 0.5f);
		}
		UIRoot root = NGUITools.FindInParents<UIRoot>(t.gameObject);
		if (root == null) return null;
		float h = root.manualHeight;
		float w = Screen.height > 0 ? h * Screen.width / Screen.height : root.manualWidth;
		return new Vector4(-w * 0.5f, -h * 0.5f, w * 0.5f, h * 0.5f);
	}

	public virtual void ParentHasChanged() { }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = Math.Max(value, 2); }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = Math.Max(value, 2); }
	}

	/// <summary>Where the object's position sits inside the rectangle (0..1 per axis; 0.5 = centre).</summary>
	public Vector2 pivotOffset
	{
		get
		{
			float x = 0.5f, y = 0.5f;
			switch (mPivot)
			{
				case Pivot.TopLeft: case Pivot.Left: case Pivot.BottomLeft: x = 0f; break;
				case Pivot.TopRight: case Pivot.Right: case Pivot.BottomRight: x = 1f; break;
			}
			switch (mPivot)
			{
				case Pivot.TopLeft: case Pivot.Top: case Pivot.TopRight: y = 1f; break;
				case Pivot.BottomLeft: case Pivot.Bottom: case Pivot.BottomRight: y = 0f; break;
			}
			return new Vector2(x, y);
		}
	}

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	/// <summary>The rectangle's centre relative to the object's position.</summary>
	public Vector3 localCenter
	{
		get
		{
			Vector2 off = pivotOffset;
			return new Vector3((0.5f - off.x) * mWidth, (0.5f - off.y) * mHeight, 0f);
		}
	}

	public Vector3 worldCenter
	{
		get { return transform.TransformPoint(localCenter); }
	}

	protected override void OnAnchor()
	{
		Vector4? lr = TargetRect(leftAnchor);
		Vector4? rr = TargetRect(rightAnchor);
		Vector4? br = TargetRect(bottomAnchor);
		Vector4? tr = TargetRect(topAnchor);
		Vector3 pos = transform.localPosition;
		Vector2 off = pivotOffset;
		// Two sides anchored to the same point keep the size and centre the widget on that point.
		if (lr.HasValue && rr.HasValue)
		{
			float l = Mathf.Lerp(lr.Value.x, lr.Value.z, leftAnchor.relative) + leftAnchor.absolute;
			float r = Mathf.Lerp(rr.Value.x, rr.Value.z, rightAnchor.relative) + rightAnchor.absolute;
			if (r == l) { l -= mWidth * 0.5f; r = l + mWidth; }
			width = Mathf.RoundToInt(r - l);
			pos.x = l + off.x * mWidth;
		}
		if (br.HasValue && tr.HasValue)
		{
			float b = Mathf.Lerp(br.Value.y, br.Value.w, bottomAnchor.relative) + bottomAnchor.absolute;
			float t = Mathf.Lerp(tr.Value.y, tr.Value.w, topAnchor.relative) + topAnchor.absolute;
			if (t == b) { b -= mHeight * 0.5f; t = b + mHeight; }
			height = Mathf.RoundToInt(t - b);
			pos.y = b + off.y * mHeight;
		}
		if (lr.HasValue && rr.HasValue || br.HasValue && tr.HasValue)
			transform.localPosition = pos;
	}
}

public class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Filled }
	public enum Flip { Nothing, Horizontally }

	[SerializeField] protected Type mType = Type.Simple;
	[SerializeField] protected float mFillAmount = 1f;
	[SerializeField] protected Flip mFlip = Flip.Nothing;

	public Type type { get { return mType; } set { mType = value; } }
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
	public Flip flip { get { return mFlip; } set { mFlip = value; } }
}

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = Mathf.Clamp(value, 0, 256); }
	}

	public NGUIText.Alignment alignment
	{
		get { return mAlignment; }
		set { mAlignment = value; }
	}
}

public class UIPanel : UIRect
{
	public enum Clipping { None }

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] Clipping mClipping = Clipping.None;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Clipping clipping { get { return mClipping; } set { mClipping = value; } }

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	/// <summary>Clip region: centre x, centre y, width, height.</summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector4 finalClipRegion
	{
		get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); }
	}
}

/// <summary>The UI's root: its virtual screen size.</summary>
public class UIRoot : MonoBehaviour
{
	public int manualWidth = 720;
	public int manualHeight = 1280;
}

/// <summary>A sprite atlas. Nothing is drawn.</summary>
public class UIAtlas : MonoBehaviour
{
}
