// Stand-in for NGUI's widgets (UIRect, UIWidget, UILabel, UISprite, UIAtlas, UITexture, UIPanel, UIRoot): sizes, colours, anchors and colliders are kept and worked out; nothing is drawn.
using UnityEngine;

/// <summary>Base of widgets and panels: alpha and the four side anchors.</summary>
public abstract class UIRect : MonoBehaviour
{
	/// <summary>One side's anchor: a point between the target's edges (relative 0..1) plus pixels.</summary>
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		/// <summary>Anchors to whichever of the target's left/bottom, centre or right/top is nearest.</summary>
		public void SetToNearest(float abs0, float abs1, float abs2)
		{
			float a0 = Mathf.Abs(abs0), a1 = Mathf.Abs(abs1), a2 = Mathf.Abs(abs2);
			if (a0 <= a1 && a0 <= a2) { relative = 0f; absolute = Mathf.RoundToInt(abs0); }
			else if (a1 <= a2) { relative = 0.5f; absolute = Mathf.RoundToInt(abs1); }
			else { relative = 1f; absolute = Mathf.RoundToInt(abs2); }
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

	public abstract float alpha { get; set; }

	/// <summary>The nearest UIRect above this one.</summary>
	public UIRect parent { get { return transform.parent != null ? transform.parent.GetComponentInParent<UIRect>() : null; } }

	public void ResetAnchors() { UpdateAnchors(); }

	/// <summary>Moves and sizes the rect from its anchored sides.</summary>
	public virtual void UpdateAnchors() { }

	protected bool isAnchored { get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; } }

	protected virtual void Update()
	{
		if (isAnchored) UpdateAnchors();
	}
}

/// <summary>A rectangle of the UI (pivot at its centre) with size, colour and depth.</summary>
public class UIWidget : UIRect
{
	public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

	public Color color = Color.white;
	public int depth;
	public bool autoResizeBoxCollider;
	float mAspect = 1f;

	int mWidth = 100, mHeight = 100;
	AspectRatioSource mKeep = AspectRatioSource.Free;

	public override float alpha { get { return color.a; } set { color.a = value; } }

	public int width
	{
		get { return mWidth; }
		set
		{
			mWidth = Mathf.Max(2, value);
			if (mKeep == AspectRatioSource.BasedOnWidth) mHeight = Mathf.Max(2, Mathf.RoundToInt(mWidth / mAspect));
			ResizeCollider();
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			mHeight = Mathf.Max(2, value);
			if (mKeep == AspectRatioSource.BasedOnHeight) mWidth = Mathf.Max(2, Mathf.RoundToInt(mHeight * mAspect));
			ResizeCollider();
		}
	}

	/// <summary>Switching to a kept ratio takes the current width/height as the ratio.</summary>
	public AspectRatioSource keepAspectRatio
	{
		get { return mKeep; }
		set
		{
			if (value != AspectRatioSource.Free && mKeep != value) mAspect = (float)mWidth / mHeight;
			mKeep = value;
		}
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	/// <summary>The widget's rectangle in its own local space.</summary>
	public Bounds CalculateBounds() { return new Bounds(Vector3.zero, new Vector3(mWidth, mHeight, 0f)); }

	/// <summary>Anchors all four sides to the target's edges with the given pixel offsets.</summary>
	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		Transform t = go != null ? go.transform : null;
		leftAnchor = new AnchorPoint { target = t, relative = 0f, absolute = left };
		bottomAnchor = new AnchorPoint { target = t, relative = 0f, absolute = bottom };
		rightAnchor = new AnchorPoint { target = t, relative = 1f, absolute = right };
		topAnchor = new AnchorPoint { target = t, relative = 1f, absolute = top };
		UpdateAnchors();
	}

	/// <summary>Nothing is drawn, so there is no visibility to update.</summary>
	public void UpdateVisibility(bool visibleByAlpha, bool visibleByPanel) { }

	public override void UpdateAnchors()
	{
		Transform space = transform.parent;
		Vector3 pos = transform.localPosition;
		if (leftAnchor.target != null && rightAnchor.target != null)
		{
			float l = Edge(leftAnchor, space, 0), r = Edge(rightAnchor, space, 0);
			width = Mathf.RoundToInt(r - l);
			pos.x = (l + r) * 0.5f;
		}
		if (bottomAnchor.target != null && topAnchor.target != null)
		{
			float b = Edge(bottomAnchor, space, 1), t = Edge(topAnchor, space, 1);
			height = Mathf.RoundToInt(t - b);
			pos.y = (b + t) * 0.5f;
		}
		transform.localPosition = pos;
	}

	/// <summary>The anchored side's place on one axis (0 = x, 1 = y) in the given space.</summary>
	static float Edge(AnchorPoint a, Transform space, int axis)
	{
		Vector2 min, max;
		UIWidget w = a.target.GetComponent<UIWidget>();
		if (w != null) w.GetRect(space, out min, out max);
		else
		{
			Vector3 p = space != null ? space.InverseTransformPoint(a.target.position) : a.target.position;
			min = max = new Vector2(p.x, p.y);
		}
		return (axis == 0 ? Mathf.Lerp(min.x, max.x, a.relative) : Mathf.Lerp(min.y, max.y, a.relative)) + a.absolute;
	}

	/// <summary>The widget's corners in the given space (world space if null).</summary>
	internal void GetRect(Transform space, out Vector2 min, out Vector2 max)
	{
		Vector3 a = transform.TransformPoint(new Vector3(-mWidth * 0.5f, -mHeight * 0.5f, 0f));
		Vector3 b = transform.TransformPoint(new Vector3(mWidth * 0.5f, mHeight * 0.5f, 0f));
		if (space != null)
		{
			a = space.InverseTransformPoint(a);
			b = space.InverseTransformPoint(b);
		}
		min = new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y));
		max = new Vector2(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
	}

	void ResizeCollider()
	{
		if (!autoResizeBoxCollider) return;
		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null) box.size = new Vector3(mWidth, mHeight, box.size.z);
	}
}

/// <summary>A text label: keeps its text, font and line settings.</summary>
public class UILabel : UIWidget
{
	public string text = "";
	public Font trueTypeFont;
	public int fontSize = 16;
	public int maxLineCount;
}

/// <summary>A sprite atlas: only its material is used.</summary>
public class UIAtlas : MonoBehaviour
{
	public Material spriteMaterial;
}

/// <summary>A sprite from an atlas, optionally partly filled.</summary>
public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
	float mFill = 1f;

	public float fillAmount { get { return mFill; } set { mFill = Mathf.Clamp01(value); } }
}

/// <summary>A widget showing a whole texture.</summary>
public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

/// <summary>A panel: draw order (depth), an alpha for all it holds, and the area it clips them to.</summary>
public class UIPanel : UIRect
{
	public int depth;
	/// <summary>The clipped area: centre x, y and size z, w in the panel's units; a zero size clips nothing.</summary>
	public Vector4 baseClipRegion;
	float mAlpha = 1f;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
}

/// <summary>The root of a UI: scales itself so one unit below it is one screen pixel (for an orthographic camera of size 1).</summary>
public class UIRoot : MonoBehaviour
{
	void Awake()
	{
		float s = 2f / Screen.height;
		transform.localScale = new Vector3(s, s, s);
	}
}
