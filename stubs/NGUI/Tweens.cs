// Stands in for NGUI's tweens: UITweener and TweenAlpha, TweenColor, TweenPosition, TweenRotation,
// TweenScale. A tween runs on the engine's frames (Update, Time.deltaTime, or the unscaled clock
// when ignoreTimeScale): after its delay its factor moves from 0 to 1 (forward) or 1 to 0 (reverse)
// over duration seconds, and it samples its value at each step. At the end the value is exactly
// `to` (forward) or `from` (reverse); then, with UITweener.current set to it, onFinished runs, and
// the tween disables itself unless those callbacks started it again.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }

	/// <summary>The tween whose onFinished is running.</summary>
	public static UITweener current;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted = false;
	float mDelayLeft = 0f;
	float mAmountPerDelta = 1000f;
	float mFactor = 0f;

	/// <summary>Factor change per second, signed by the direction.</summary>
	public float amountPerDelta
	{
		get
		{
			if (duration == 0f) return 1000f * Mathf.Sign(mAmountPerDelta);
			float a = 1f / duration;
			return mAmountPerDelta < 0f ? -a : a;
		}
	}

	protected virtual void Update()
	{
		Step(ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
	}

	/// <summary>Starts the wait for the delay (time counts from here).</summary>
	void Begin()
	{
		mStarted = true;
		mDelayLeft = delay;
	}

	/// <summary>Advances the tween by delta seconds (waiting out the delay first).</summary>
	void Step(float delta)
	{
		if (!mStarted) Begin();
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= delta;
			if (mDelayLeft > 0f) return;
			delta = -mDelayLeft;
			mDelayLeft = 0f;
		}

		float apd = amountPerDelta;
		mFactor += duration == 0f ? apd : apd * delta;

		if (style == Style.Loop)
		{
			if (mFactor > 1f || mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		bool finished = style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f
			|| (mFactor >= 1f && apd > 0f) || (mFactor <= 0f && apd < 0f));
		if (finished)
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			UITweener before = current;
			current = this;
			try
			{
				EventDelegate.Execute(onFinished);
			}
			finally
			{
				current = before;
			}
			// Stays on if a callback played it again.
			if (duration == 0f || (mFactor == 1f && mAmountPerDelta > 0f) || (mFactor == 0f && mAmountPerDelta < 0f))
				enabled = false;
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	/// <summary>Sets the value for the factor (0..1) through the easing method.</summary>
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		if (val > 0f && val < 1f)
		{
			switch (method)
			{
				case Method.EaseIn:
					val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
					break;
				case Method.EaseOut:
					val = Mathf.Sin(0.5f * Mathf.PI * val);
					break;
				case Method.EaseInOut:
					val = 0.5f - 0.5f * Mathf.Cos(Mathf.PI * val);
					break;
				case Method.BounceIn:
					val = Bounce(val);
					break;
				case Method.BounceOut:
					val = 1f - Bounce(1f - val);
					break;
			}
		}
		OnUpdate(val, isFinished);
	}

	static float Bounce(float val)
	{
		if (val < 0.363636f) return 7.5685f * val * val;
		if (val < 0.727272f) { val -= 0.545454f; return 7.5625f * val * val + 0.75f; }
		if (val < 0.90909f) { val -= 0.818181f; return 7.5625f * val * val + 0.9375f; }
		val -= 0.9545454f;
		return 7.5625f * val * val + 0.984375f;
	}

	/// <summary>Sets the tween's value for an eased factor; factor 0 must give exactly `from` and 1 exactly `to`.</summary>
	protected abstract void OnUpdate(float factor, bool isFinished);

	public void Play() { Play(true); }

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	/// <summary>Runs the tween toward `to` (forward) or `from` (reverse) from where it is now.</summary>
	public virtual void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(mAmountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		if (!enabled)
		{
			enabled = true;
			mStarted = false;
		}
		if (!mStarted) Begin();
	}

	/// <summary>Back to the start for the current direction (`from` when forward, `to` when reverse), the delay to wait again.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mAmountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}
}

/// <summary>Fades the alpha of the UIWidget or UIPanel on its object (else the first one below it).</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	[NonSerialized] UIRect mRect;
	[NonSerialized] float mValue = 1f;

	UIRect cachedRect
	{
		get
		{
			if (mRect == null)
			{
				mRect = GetComponent<UIRect>();
				if (mRect == null) mRect = GetComponentInChildren<UIRect>();
			}
			return mRect;
		}
	}

	/// <summary>The alpha of its widget or panel (the last alpha it set when it has none).</summary>
	public float value
	{
		get
		{
			UIRect r = cachedRect;
			return r != null ? r.alpha : mValue;
		}
		set
		{
			mValue = value;
			UIRect r = cachedRect;
			if (r != null) r.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = factor <= 0f ? from : factor >= 1f ? to : Mathf.Lerp(from, to, factor);
	}
}

/// <summary>Tints the UIWidget on its object.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	[NonSerialized] UIWidget mWidget;
	[NonSerialized] Color mValue = Color.white;

	UIWidget cachedWidget
	{
		get
		{
			if (mWidget == null) mWidget = GetComponent<UIWidget>();
			return mWidget;
		}
	}

	public Color value
	{
		get
		{
			UIWidget w = cachedWidget;
			return w != null ? w.color : mValue;
		}
		set
		{
			mValue = value;
			UIWidget w = cachedWidget;
			if (w != null) w.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = factor <= 0f ? from : factor >= 1f ? to : Color.Lerp(from, to, factor);
	}
}

/// <summary>Moves its object's local position (or world position when worldSpace).</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace = false;

	public Vector3 value
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set
		{
			if (worldSpace) transform.position = value;
			else transform.localPosition = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = factor <= 0f ? from : factor >= 1f ? to : from * (1f - factor) + to * factor;
	}
}

/// <summary>Turns its object (from/to are Euler angles).</summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion value
	{
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		Vector3 e = factor <= 0f ? from : factor >= 1f ? to
			: new Vector3(Mathf.Lerp(from.x, to.x, factor), Mathf.Lerp(from.y, to.y, factor), Mathf.Lerp(from.z, to.z, factor));
		value = Quaternion.Euler(e);
	}
}

/// <summary>Scales its object (local scale).</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = factor <= 0f ? from : factor >= 1f ? to : from * (1f - factor) + to * factor;
	}
}
