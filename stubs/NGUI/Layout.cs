// Stands in for NGUI's layout and scrolling: UIGrid and UITable (Reposition lays the children out,
// by default in the order of their names), UIScrollView, UICenterOnChild and SpringPanel (the
// scroll view's panel moves toward a target over the engine's frames). Positions only; nothing is
// drawn or clipped.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Lays its children out in cells, in name order unless told otherwise.</summary>
public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, CellSnap }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical }

	public delegate void OnReposition();

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.Alphabetic;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public OnReposition onReposition;
	public Comparison<Transform> onCustomSort;

	[NonSerialized] bool mReposition = false;

	/// <summary>The children that take part (active ones when hideInactive), in layout order.</summary>
	public List<Transform> GetChildList()
	{
		List<Transform> list = Children(transform, hideInactive);
		if (sorting != Sorting.None && arrangement != Arrangement.CellSnap)
		{
			if (sorting == Sorting.Alphabetic) Stable(list, SortByName);
			else if (sorting == Sorting.Horizontal) Stable(list, SortHorizontal);
			else if (sorting == Sorting.Vertical) Stable(list, SortVertical);
			else if (onCustomSort != null) Stable(list, onCustomSort);
		}
		return list;
	}

	// The children that take part in a layout: all, or the active ones when inactive ones are hidden.
	internal static List<Transform> Children(Transform parent, bool hideInactive)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform t = parent.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		return list;
	}

	internal static void Stable(List<Transform> list, Comparison<Transform> cmp)
	{
		List<Transform> copy = new List<Transform>(list);
		list.Sort((a, b) =>
		{
			int c = cmp(a, b);
			return c != 0 ? c : copy.IndexOf(a).CompareTo(copy.IndexOf(b));
		});
	}

	public static int SortByName(Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); }
	public static int SortHorizontal(Transform a, Transform b) { return a.localPosition.x.CompareTo(b.localPosition.x); }
	public static int SortVertical(Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); }

	protected virtual void Start()
	{
		Reposition();
	}

	protected virtual void Update()
	{
		if (mReposition) Reposition();
	}

	/// <summary>Puts each child in its cell: left to right (or top to bottom), maxPerLine per line.</summary>
	public virtual void Reposition()
	{
		mReposition = false;
		List<Transform> list = GetChildList();
		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			Vector3 pos = t.localPosition;
			float depth = pos.z;
			if (arrangement == Arrangement.CellSnap)
			{
				if (cellWidth > 0) pos.x = Mathf.Round(pos.x / cellWidth) * cellWidth;
				if (cellHeight > 0) pos.y = Mathf.Round(pos.y / cellHeight) * cellHeight;
			}
			else if (arrangement == Arrangement.Horizontal)
				pos = new Vector3(cellWidth * x, -cellHeight * y, depth);
			else
				pos = new Vector3(cellWidth * y, -cellHeight * x, depth);
			t.localPosition = pos;

			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
		onReposition?.Invoke();
	}
}

/// <summary>Stacks its children by their widget sizes, in name order unless told otherwise.</summary>
public class UITable : UIWidgetContainer
{
	public enum Direction { Down }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public delegate void OnReposition();

	public int columns = 0;
	public Direction direction = Direction.Down;
	public Sorting sorting = Sorting.Alphabetic;
	public bool hideInactive = true;
	public Vector2 padding = Vector2.zero;
	public OnReposition onReposition;
	public Comparison<Transform> onCustomSort;

	[NonSerialized] bool mReposition = false;

	public List<Transform> GetChildList()
	{
		List<Transform> list = UIGrid.Children(transform, hideInactive);
		if (sorting == Sorting.Alphabetic) UIGrid.Stable(list, UIGrid.SortByName);
		else if (sorting == Sorting.Horizontal) UIGrid.Stable(list, UIGrid.SortHorizontal);
		else if (sorting == Sorting.Vertical) UIGrid.Stable(list, UIGrid.SortVertical);
		else if (sorting == Sorting.Custom && onCustomSort != null) UIGrid.Stable(list, onCustomSort);
		return list;
	}

	protected virtual void Start()
	{
		Reposition();
	}

	protected virtual void Update()
	{
		if (mReposition) Reposition();
	}

	/// <summary>Size of a child: its widget's size, or the largest widget below it.</summary>
	static Vector2 SizeOf(Transform t)
	{
		UIWidget w = t.GetComponent<UIWidget>();
		if (w != null) return w.localSize;
		Vector2 size = Vector2.zero;
		foreach (UIWidget c in t.GetComponentsInChildren<UIWidget>())
		{
			size.x = Mathf.Max(size.x, c.width);
			size.y = Mathf.Max(size.y, c.height);
		}
		return size;
	}

	/// <summary>Puts the children in rows (columns per row, 0 = one column) one below the other.</summary>
	public virtual void Reposition()
	{
		mReposition = false;
		List<Transform> list = GetChildList();
		int cols = columns > 0 ? columns : 1;
		float y = 0f;
		for (int start = 0; start < list.Count; start += cols)
		{
			float x = 0f, rowHeight = 0f;
			for (int i = start; i < start + cols && i < list.Count; ++i)
			{
				Transform t = list[i];
				Vector2 size = SizeOf(t);
				Vector3 pos = t.localPosition;
				pos.x = x + padding.x;
				pos.y = direction == Direction.Down ? -(y + padding.y) : y + padding.y;
				t.localPosition = pos;
				x += size.x + padding.x * 2f;
				rowHeight = Mathf.Max(rowHeight, size.y);
			}
			y += rowHeight + padding.y * 2f;
		}
		onReposition?.Invoke();
	}
}

/// <summary>A scrollable area: its panel moves; the game resets it, reads its scroll bar and stops its momentum.</summary>
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }

	public Movement movement = Movement.Horizontal;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;

	[NonSerialized] public Vector3 currentMomentum = Vector3.zero;

	[NonSerialized] UIPanel mPanel;
	[NonSerialized] Vector3 mStartPos;
	[NonSerialized] bool mStartKnown;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }
	public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }

	protected virtual void Awake()
	{
		RememberStart();
	}

	void RememberStart()
	{
		if (mStartKnown) return;
		mStartKnown = true;
		mStartPos = transform.localPosition;
	}

	/// <summary>Back to the start of the content: the position it had at first, no clip offset, scroll bars at 0, no momentum.</summary>
	public void ResetPosition()
	{
		RememberStart();
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
		transform.localPosition = mStartPos;
		if (panel != null) panel.clipOffset = Vector2.zero;
		currentMomentum = Vector3.zero;
		if (horizontalScrollBar != null) horizontalScrollBar.value = 0f;
		if (verticalScrollBar != null) verticalScrollBar.value = 0f;
	}
}

/// <summary>Moves a panel's object toward a target position over the frames (spring-like), moving its clip offset the other way.</summary>
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public static SpringPanel current;

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	[NonSerialized] UIPanel mPanel;

	protected virtual void Update()
	{
		AdvanceTowardsPosition();
	}

	void AdvanceTowardsPosition()
	{
		float delta = RealTime.deltaTime;
		Transform trans = transform;
		Vector3 before = trans.localPosition;
		float k = 1f - Mathf.Exp(-strength * delta);
		Vector3 after = before + (target - before) * k;
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done) after = target;
		trans.localPosition = after;
		if (mPanel == null) mPanel = GetComponent<UIPanel>();
		if (mPanel != null)
		{
			Vector3 offset = after - before;
			Vector2 co = mPanel.clipOffset;
			co.x -= offset.x;
			co.y -= offset.y;
			mPanel.clipOffset = co;
		}
		if (done)
		{
			enabled = false;
			if (onFinished != null)
			{
				current = this;
				try { onFinished(); }
				finally { current = null; }
			}
		}
	}

	/// <summary>Starts moving the object toward pos with the given strength.</summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}

/// <summary>Centres a scroll view on one of its children (the scroll view's panel springs there).</summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;
	public SpringPanel.OnFinished onFinished;
	public OnCenterCallback onCenter;

	[NonSerialized] GameObject mCenteredObject;

	protected virtual void Start()
	{
		if (mCenteredObject == null) Recenter();
	}

	/// <summary>Centres on the child nearest to the view's centre (the first child when it cannot tell).</summary>
	public void Recenter()
	{
		Transform trans = transform;
		if (trans.childCount == 0) return;
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		Transform best = null;
		float bestDist = float.MaxValue;
		Vector3 centre = sv != null ? -sv.transform.localPosition : Vector3.zero;
		for (int i = 0; i < trans.childCount; ++i)
		{
			Transform t = trans.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			float d = (t.localPosition - centre).sqrMagnitude;
			if (d < bestDist) { bestDist = d; best = t; }
		}
		if (best != null) CenterOn(best);
	}

	/// <summary>Springs the scroll view so that the target sits at the view's centre.</summary>
	public void CenterOn(Transform target)
	{
		if (target == null) return;
		mCenteredObject = target.gameObject;
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (sv != null)
		{
			Transform panelTrans = sv.transform;
			// The target's offset inside the scroll view (this object's offset plus the child's).
			Vector3 inView = target.localPosition;
			for (Transform t = target.parent; t != null && t != panelTrans; t = t.parent) inView += t.localPosition;
			Vector4 clip = sv.panel != null ? sv.panel.baseClipRegion : Vector4.zero;
			Vector3 pos = new Vector3(clip.x - inView.x, clip.y - inView.y, panelTrans.localPosition.z);
			if (!sv.canMoveHorizontally) pos.x = panelTrans.localPosition.x;
			if (!sv.canMoveVertically) pos.y = panelTrans.localPosition.y;
			SpringPanel sp = SpringPanel.Begin(panelTrans.gameObject, pos, springStrength);
			sp.onFinished = onFinished;
		}
		onCenter?.Invoke(mCenteredObject);
	}
}
