// Stands in for NGUI's value controls and text effects: UIProgressBar and UISlider (value and
// onChange), UIInput (value, onChange, onSubmit), TypewriterEffect (its label's text
// shown a character at a time on the engine's frames) and UITooltip (the tooltip window, shown and
// hidden through static calls, its fade run on the frames).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A bar with a value from 0 to 1; changing the value runs onChange with UIProgressBar.current set.</summary>
public class UIProgressBar : UIWidgetContainer
{
	/// <summary>The bar whose onChange list is running.</summary>
	public static UIProgressBar current;

	public int numberOfSteps = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected UIWidget mFG;
	[SerializeField] protected float mValue = 1f;

	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set { Set(value, true); }
	}

	/// <summary>Sets the value (clamped to 0..1); when it changes and notify is set, runs onChange.</summary>
	public void Set(float input, bool notify)
	{
		float val = Mathf.Clamp01(input);
		if (mValue == val) return;
		float before = value;
		mValue = val;
		ForceUpdate();
		if (notify && before != value)
		{
			UIProgressBar prev = current;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = prev;
			}
		}
	}

	/// <summary>Shows the value on the foreground: a filled sprite's fillAmount.</summary>
	public virtual void ForceUpdate()
	{
		if (mFG is UIBasicSprite sprite && sprite.type == UIBasicSprite.Type.Filled)
			sprite.fillAmount = value;
	}

	protected virtual void Start()
	{
		ForceUpdate();
	}
}

/// <summary>A progress bar the player can drag.</summary>
public class UISlider : UIProgressBar
{
}

/// <summary>A text field: its value shows on its label; onChange runs on each change, onSubmit on Submit.</summary>
public class UIInput : MonoBehaviour
{
	public enum InputType { Standard, Password }

	/// <summary>The input whose onChange / onSubmit is running; the one that has the focus.</summary>
	public static UIInput current;

	public UILabel label;
	public InputType inputType = InputType.Standard;
	public int characterLimit = 0;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected string mValue;
	[NonSerialized] protected string mDefaultText = "";
	[NonSerialized] protected bool mInitDone = false;

	public string value
	{
		get { return mValue ?? ""; }
		set { Set(value, true); }
	}

	/// <summary>Sets the text (cut to characterLimit); when it changes, shows it on the label and, if notify, runs onChange.</summary>
	public void Set(string value, bool notify = true)
	{
		Init();
		value = value ?? "";
		if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
		if (value == (mValue ?? "")) return;
		mValue = value;
		UpdateLabel();
		if (notify)
		{
			UIInput prev = current;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = prev;
			}
		}
	}

	/// <summary>Runs onSubmit with UIInput.current set.</summary>
	public void Submit()
	{
		UIInput prev = current;
		current = this;
		try
		{
			EventDelegate.Execute(onSubmit);
		}
		finally
		{
			current = prev;
		}
	}

	/// <summary>Shows the value (or the default text when empty) on the label.</summary>
	public void UpdateLabel()
	{
		if (label == null) return;
		string v = mValue ?? "";
		if (v.Length == 0) label.text = mDefaultText;
		else label.text = inputType == InputType.Password ? new string('*', v.Length) : v;
	}

	protected void Init()
	{
		if (mInitDone) return;
		mInitDone = true;
		if (label != null) mDefaultText = string.IsNullOrEmpty(mValue) ? label.text : "";
	}

	protected virtual void Start()
	{
		Init();
		UpdateLabel();
	}
}

/// <summary>Shows its label's text a character at a time (charsPerSecond, on the unscaled clock). When all of it
/// shows, onFinished runs with TypewriterEffect.current set. Markup tags appear whole.</summary>
public class TypewriterEffect : MonoBehaviour
{
	public static TypewriterEffect current;

	public int charsPerSecond = 20;
	public float delayOnPeriod = 0f;
	public float delayOnNewLine = 0f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[NonSerialized] UILabel mLabel;
	[NonSerialized] string mFullText = "";
	[NonSerialized] string mShown;
	[NonSerialized] int mCurrentOffset = 0;
	[NonSerialized] float mWait = 0f;
	[NonSerialized] bool mReset = true;
	[NonSerialized] bool mActive = false;

	/// <summary>True while part of the text is still hidden.</summary>
	public bool isActive { get { return mActive; } }

	UILabel label
	{
		get
		{
			if (mLabel == null) mLabel = GetComponent<UILabel>();
			return mLabel;
		}
	}

	protected virtual void OnEnable()
	{
		mReset = true;
		mActive = label != null;
	}

	/// <summary>Stops typing without callbacks; the label gets its whole text back.</summary>
	protected virtual void OnDisable()
	{
		if (mActive && !mReset && label != null && label.text == mShown)
		{
			mCurrentOffset = mFullText.Length;
			Show();
		}
		mActive = false;
	}

	/// <summary>Starts again from an empty text with the label's current text.</summary>
	public void ResetToBeginning()
	{
		mReset = true;
		mActive = label != null;
		Capture();
	}

	/// <summary>Takes the label's text as the text to show and starts from nothing.</summary>
	void Capture()
	{
		if (!mReset || label == null) return;
		mReset = false;
		mFullText = label.text ?? "";
		mCurrentOffset = 0;
		mWait = 0f;
		Show();
		mActive = true;
	}

	void Show()
	{
		mShown = mFullText.Substring(0, mCurrentOffset);
		label.text = mShown;
	}

	protected virtual void Update()
	{
		if (!mActive || label == null) return;
		if (mReset) Capture();
		// The game set new text while it was typing: start over with it.
		else if (label.text != mShown)
		{
			mReset = true;
			Capture();
		}
		if (mCurrentOffset < mFullText.Length)
		{
			mWait += RealTime.deltaTime;
			float perChar = charsPerSecond > 0 ? 1f / charsPerSecond : 0f;
			while (mCurrentOffset < mFullText.Length && mWait >= perChar)
			{
				mWait -= perChar;
				int len = mFullText[mCurrentOffset] == '[' ? NGUIText.MarkupLengthAt(mFullText, mCurrentOffset) : 0;
				char ch = mFullText[mCurrentOffset];
				mCurrentOffset += len > 0 ? len : 1;
				if (len == 0)
				{
					if ((ch == '.' || ch == '!' || ch == '?') && delayOnPeriod > 0f) mWait -= delayOnPeriod;
					else if (ch == '\n' && delayOnNewLine > 0f) mWait -= delayOnNewLine;
				}
			}
			Show();
		}
		if (mCurrentOffset >= mFullText.Length) Finish();
	}

	/// <summary>Shows the whole text now and runs onFinished.</summary>
	public void Finish()
	{
		if (!mActive) return;
		mActive = false;
		if (label != null)
		{
			if (mReset) Capture();
			mActive = false;
			// Left alone when the game has put other text on the label since.
			if (label.text == mShown)
			{
				mCurrentOffset = mFullText.Length;
				Show();
			}
		}
		TypewriterEffect prev = current;
		current = this;
		try
		{
			EventDelegate.Execute(onFinished);
		}
		finally
		{
			current = prev;
		}
	}
}

/// <summary>The tooltip window: Show(text) puts the text in it and fades it in, Hide() fades it out.</summary>
public class UITooltip : MonoBehaviour
{
	protected static UITooltip mInstance;

	public Camera uiCamera;
	public UILabel text;
	public UISprite background;
	public float appearSpeed = 10f;

	[NonSerialized] protected GameObject mTooltip;
	[NonSerialized] protected Transform mTrans;
	[NonSerialized] protected float mTarget = 0f;
	[NonSerialized] protected float mCurrent = 0f;
	[NonSerialized] protected Vector3 mPos;
	[NonSerialized] protected Vector3 mSize = Vector3.zero;
	[NonSerialized] protected UIWidget[] mWidgets;

	/// <summary>True while a tooltip shows (or is fading in).</summary>
	public static bool isVisible { get { return mInstance != null && mInstance.mTarget == 1f; } }

	/// <summary>The text of the tooltip shown, or null.</summary>
	public static string shownText
	{
		get { return isVisible && mInstance.text != null ? mInstance.text.text : null; }
	}

	protected virtual void Awake()
	{
		mInstance = this;
		mTrans = transform;
	}

	protected virtual void OnDestroy()
	{
		if (mInstance == this) mInstance = null;
	}

	protected virtual void Start()
	{
		mTrans = transform;
		mWidgets = GetComponentsInChildren<UIWidget>();
		mPos = mTrans.localPosition;
		SetAlpha(0f);
	}

	protected virtual void Update()
	{
		if (mTooltip != UICamera.tooltipObject)
		{
			mTooltip = null;
			mTarget = 0f;
		}
		if (mCurrent != mTarget)
		{
			mCurrent = Mathf.Lerp(mCurrent, mTarget, Mathf.Clamp01(RealTime.deltaTime * appearSpeed));
			if (Mathf.Abs(mCurrent - mTarget) < 0.001f) mCurrent = mTarget;
			SetAlpha(mCurrent * mCurrent);
		}
	}

	protected virtual void SetAlpha(float val)
	{
		if (mWidgets == null) return;
		foreach (UIWidget w in mWidgets)
			if (w != null) w.alpha = val;
	}

	protected virtual void SetText(string tooltipText)
	{
		if (text != null && !string.IsNullOrEmpty(tooltipText))
		{
			mTarget = 1f;
			mTooltip = UICamera.tooltipObject;
			text.text = tooltipText;
			if (background != null) mSize = background.localSize;
		}
		else
		{
			mTooltip = null;
			mTarget = 0f;
		}
	}

	public static void Show(string text)
	{
		if (mInstance != null) mInstance.SetText(text);
	}

	public static void Hide()
	{
		if (mInstance != null)
		{
			mInstance.mTooltip = null;
			mInstance.mTarget = 0f;
		}
	}
}
