// Stands in for NGUI's buttons and event camera: UIWidgetContainer, UIButtonColor (state colours
// and isEnabled), UIButton (the onClick list run with UIButton.current set to the button) and
// UICamera (the static press / tooltip state that the game reads). Nothing is drawn and there is
// no pointer: a press or a hold comes from the host through UIScreen, which sends OnClick (or
// OnPress and OnTooltip) to the button's object as UICamera does.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of the NGUI controls that hold widgets (buttons, grids, tables, bars).</summary>
public abstract class UIWidgetContainer : MonoBehaviour { }

/// <summary>Tints the target widget by state: default, hover, pressed or disabled colour.</summary>
public class UIButtonColor : UIWidgetContainer
{
	public enum State { Normal, Hover, Pressed, Disabled }

	/// <summary>The object whose UIWidget is tinted (this object when left empty).</summary>
	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;

	[SerializeField] bool mIsEnabled = true;
	[NonSerialized] protected Color mDefaultColor = Color.white;
	[NonSerialized] protected bool mInitDone = false;
	[NonSerialized] protected UIWidget mWidget;
	[NonSerialized] protected State mState = State.Normal;

	/// <summary>The colour of the normal state (the target widget's colour when it is first seen).</summary>
	public Color defaultColor
	{
		get
		{
			if (!mInitDone) OnInit();
			return mDefaultColor;
		}
		set
		{
			if (!mInitDone) OnInit();
			mDefaultColor = value;
			if (mState == State.Normal) ApplyColor(value);
		}
	}

	/// <summary>Whether the control takes presses; a disabled control shows disabledColor.</summary>
	public virtual bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set
		{
			if (mIsEnabled == value) return;
			mIsEnabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	protected virtual void Awake()
	{
		if (!mInitDone) OnInit();
	}

	protected virtual void OnInit()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		mWidget = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
		mDefaultColor = mWidget != null ? mWidget.color : Color.white;
		if (!mIsEnabled) mState = State.Disabled;
	}

	/// <summary>Moves to the state and shows its colour.</summary>
	public virtual void SetState(State state, bool instant)
	{
		if (!mInitDone) OnInit();
		mState = state;
		UpdateColor(instant);
	}

	/// <summary>Shows the colour of the current state.</summary>
	public void UpdateColor(bool instant)
	{
		if (!mInitDone) OnInit();
		switch (mState)
		{
			case State.Hover: ApplyColor(hover); break;
			case State.Pressed: ApplyColor(pressed); break;
			case State.Disabled: ApplyColor(disabledColor); break;
			default: ApplyColor(mDefaultColor); break;
		}
	}

	void ApplyColor(Color c)
	{
		if (mWidget != null) mWidget.color = c;
	}
}

/// <summary>A button: a press runs its onClick list with UIButton.current set to it.</summary>
public class UIButton : UIButtonColor
{
	/// <summary>The button whose onClick list is running (null otherwise).</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>Sent by UICamera (here UIScreen.Press) when the button is clicked.</summary>
	protected virtual void OnClick()
	{
		if (!isEnabled) return;
		UIButton before = current;
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = before;
		}
	}
}

/// <summary>NGUI's event camera: the static state of presses and tooltips.</summary>
public class UICamera : MonoBehaviour
{
	/// <summary>The event camera handling the current event.</summary>
	public static UICamera current;
	public static Camera currentCamera;

	/// <summary>The object under the pointer, the object pressed.</summary>
	public static GameObject hoveredObject;
	public static GameObject pressedObject;

	/// <summary>The object whose tooltip is shown (set by ShowTooltip).</summary>
	public static GameObject tooltipObject { get; private set; }

	/// <summary>True while the object (or a child of it) is held pressed.</summary>
	public static bool IsPressed(GameObject go)
	{
		if (go == null || pressedObject == null) return false;
		for (Transform t = pressedObject.transform; t != null; t = t.parent)
			if (t.gameObject == go) return true;
		return false;
	}

	/// <summary>Shows the object's tooltip: sends it OnTooltip(true) (and OnTooltip(false) to the previous one).</summary>
	public static bool ShowTooltip(GameObject go)
	{
		if (tooltipObject == go) return go != null;
		HideTooltip();
		tooltipObject = go;
		if (go == null) return false;
		NGUIMessages.Send(go, "OnTooltip", true);
		return true;
	}

	public static bool HideTooltip()
	{
		GameObject go = tooltipObject;
		if (go == null) return false;
		tooltipObject = null;
		NGUIMessages.Send(go, "OnTooltip", false);
		return true;
	}

	protected virtual void Awake()
	{
		if (current == null) current = this;
		if (currentCamera == null) currentCamera = GetComponent<Camera>();
	}

	protected virtual void OnDestroy()
	{
		if (current == this) current = null;
	}
}
