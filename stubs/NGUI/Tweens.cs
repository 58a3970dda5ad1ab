// Stand-in for NGUI's tweens (UITweener, TweenAlpha, TweenPosition, TweenScale, TweenColor): they run over game time in Update and run onFinished at the end.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Moves a factor between 0 and 1 over duration seconds (after delay) and applies it through animationCurve.</summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public static UITweener current;

	public Style style = Style.Once;
	public float duration = 1f;
	public float delay;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;
	float mDirection = 1f;
	bool mStarted;
	float mWait;

	public float tweenFactor { get { return mFactor; } }

	protected void Update()
	{
		if (!mStarted)
		{
			mStarted = true;
			mWait = delay;
		}
		if (mWait > 0f)
		{
			mWait -= Time.deltaTime;
			return;
		}
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		mFactor += step * mDirection;
		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
			else if (mFactor < 0f) mFactor += Mathf.Ceil(-mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 1f - (mFactor - 1f); mDirection = -mDirection; }
			else if (mFactor < 0f) { mFactor = -mFactor; mDirection = -mDirection; }
		}
		if (style == Style.Once && (duration <= 0f || (mDirection > 0f ? mFactor >= 1f : mFactor <= 0f)))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor);
			enabled = false;
			UITweener prev = current;
			current = this;
			try { EventDelegate.Execute(onFinished); }
			finally { current = prev; }
		}
		else Sample(mFactor);
	}

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	/// <summary>Goes back to the start of the current direction; the delay applies again.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor);
	}

	void Sample(float factor)
	{
		float t = Mathf.Clamp01(factor);
		OnUpdate(animationCurve != null ? animationCurve.Evaluate(t) : t);
	}

	/// <summary>Applies the curved factor: from at 0, to at 1.</summary>
	protected abstract void OnUpdate(float t);

	protected static float Lerp(float a, float b, float t) { return t == 1f ? b : a + (b - a) * t; }
}

/// <summary>Tweens the alpha of the widget or panel on its object.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	UIRect mRect;

	UIRect rect
	{
		get
		{
			if (mRect == null) mRect = GetComponent<UIRect>();
			if (mRect == null) mRect = GetComponentInChildren<UIRect>();
			return mRect;
		}
	}

	public float value { get { return rect.alpha; } set { rect.alpha = value; } }

	protected override void OnUpdate(float t) { value = Lerp(from, to, t); }
}

/// <summary>Tweens the local position.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate(float t) { value = new Vector3(Lerp(from.x, to.x, t), Lerp(from.y, to.y, t), Lerp(from.z, to.z, t)); }
}

/// <summary>Tweens the local scale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float t) { value = new Vector3(Lerp(from.x, to.x, t), Lerp(from.y, to.y, t), Lerp(from.z, to.z, t)); }
}

/// <summary>Tweens the colour of the widget on its object.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	UIWidget mWidget;

	UIWidget widget
	{
		get
		{
			if (mWidget == null) mWidget = GetComponent<UIWidget>();
			return mWidget;
		}
	}

	public Color value { get { return widget.color; } set { widget.color = value; } }

	protected override void OnUpdate(float t) { value = new Color(Lerp(from.r, to.r, t), Lerp(from.g, to.g, t), Lerp(from.b, to.b, t), Lerp(from.a, to.a, t)); }
}
