// Stand-in for NGUI's layout parts (UIGrid, UIScrollView, UIDragScrollView, UICenterOnChild, UIScrollBar, UIAnchor): real layout, scrolling and anchoring in transform space.
using UnityEngine;

/// <summary>Lays its active children out in cells, in child order.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Cells per row (Horizontal) or per column (Vertical); 0 means one line.</summary>
	public int maxPerLine;
	/// <summary>When set, the grid repositions on its next Update.</summary>
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public void Reposition()
	{
		int i = 0;
		for (int c = 0; c < transform.childCount; c++)
		{
			Transform t = transform.GetChild(c);
			if (!t.gameObject.activeSelf) continue;
			int along = maxPerLine > 0 ? i % maxPerLine : i;
			int across = maxPerLine > 0 ? i / maxPerLine : 0;
			int col = arrangement == Arrangement.Horizontal ? along : across;
			int row = arrangement == Arrangement.Horizontal ? across : along;
			t.localPosition = new Vector3(col * cellWidth, -row * cellHeight, t.localPosition.z);
			i++;
		}
	}
}

/// <summary>A scrolled area: dragging moves this object along its movement axis; content pulled past its ends springs back.</summary>
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public OnDragNotification onDragFinished;
	/// <summary>Raised when a drag ended with the content past one of its ends (a local edit of this project's NGUI).</summary>
	public OnDragNotification onDragRestricted;

	bool mDragging;
	bool mStartSet;
	Vector3 mStart;

	public bool isDragging { get { return mDragging; } }

	void Awake() { RecordStart(); }

	void RecordStart()
	{
		if (mStartSet) return;
		mStartSet = true;
		mStart = transform.localPosition;
	}

	/// <summary>The scroll position's origin, in world space: where the view's centre is.</summary>
	internal Vector3 origin
	{
		get
		{
			RecordStart();
			return transform.parent != null ? transform.parent.TransformPoint(mStart) : mStart;
		}
	}

	public void ResetPosition()
	{
		RecordStart();
		transform.localPosition = mStart;
	}

	/// <summary>A press or release forwarded by UIDragScrollView.</summary>
	public void Press(bool pressed)
	{
		if (pressed || !mDragging) return;
		mDragging = false;
		if (Restrict() && onDragRestricted != null) onDragRestricted();
		UICenterOnChild center = GetComponentInChildren<UICenterOnChild>();
		if (center != null) center.Recenter();
		if (onDragFinished != null) onDragFinished();
	}

	/// <summary>A screen-space drag forwarded by UIDragScrollView.</summary>
	public void Drag(Vector2 delta)
	{
		RecordStart();
		mDragging = true;
		Vector3 world = UICamera.ScreenToWorldDelta(delta);
		Transform space = transform.parent;
		Vector3 local = space != null ? space.InverseTransformPoint(transform.position + world) - space.InverseTransformPoint(transform.position) : world;
		if (movement == Movement.Horizontal) local.y = 0f;
		else if (movement == Movement.Vertical) local.x = 0f;
		local.z = 0f;
		transform.localPosition += local;
	}

	/// <summary>Brings the content back within [start - length, start] (horizontal) or [start, start + length] (vertical); true if it had to.</summary>
	bool Restrict()
	{
		Vector3 pos = transform.localPosition;
		bool moved = false;
		if (movement != Movement.Vertical)
		{
			float len = ContentLength(0), off = pos.x - mStart.x;
			float c = Mathf.Clamp(off, -len, 0f);
			if (c != off) { pos.x = mStart.x + c; moved = true; }
		}
		if (movement != Movement.Horizontal)
		{
			float len = ContentLength(1), off = pos.y - mStart.y;
			float c = Mathf.Clamp(off, 0f, len);
			if (c != off) { pos.y = mStart.y + c; moved = true; }
		}
		transform.localPosition = pos;
		return moved;
	}

	/// <summary>The extent of the widgets below the view on one axis, in the view's own units.</summary>
	float ContentLength(int axis)
	{
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return 0f;
		float lo = float.MaxValue, hi = float.MinValue;
		foreach (UIWidget w in widgets)
		{
			Vector2 min, max;
			w.GetRect(transform, out min, out max);
			lo = Mathf.Min(lo, axis == 0 ? min.x : min.y);
			hi = Mathf.Max(hi, axis == 0 ? max.x : max.y);
		}
		return hi - lo;
	}
}

/// <summary>Passes presses and drags on its object to the scroll view above it.</summary>
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	UIScrollView view
	{
		get
		{
			if (scrollView == null) scrollView = GetComponentInParent<UIScrollView>();
			return scrollView;
		}
	}

	void OnPress(bool pressed)
	{
		if ((enabled || !pressed) && view != null) view.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && view != null) view.Drag(delta);
	}
}

/// <summary>Centres the scroll view on one of this object's children.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public GameObject centeredObject;

	public void CenterOn(Transform target)
	{
		centeredObject = target != null ? target.gameObject : null;
		UIScrollView sv = GetComponentInParent<UIScrollView>();
		if (target == null || sv == null) return;
		Vector3 shift = sv.origin - target.position;
		shift.z = 0f;
		sv.transform.position += shift;
	}

	/// <summary>Centres on the active child nearest to the view's centre.</summary>
	internal void Recenter()
	{
		UIScrollView sv = GetComponentInParent<UIScrollView>();
		if (sv == null) return;
		Vector3 o = sv.origin;
		Transform best = null;
		float bestD = float.MaxValue;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeSelf) continue;
			Vector3 d = t.position - o;
			d.z = 0f;
			if (d.sqrMagnitude < bestD) { bestD = d.sqrMagnitude; best = t; }
		}
		if (best != null) CenterOn(best);
	}
}

/// <summary>A scroll bar: only its type is used.</summary>
public class UIScrollBar : MonoBehaviour { }

/// <summary>Keeps its object at a side or corner of the screen, plus a pixel offset.</summary>
public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Side side = Side.Center;
	public Vector2 pixelOffset;
	public bool runOnlyOnce = true;

	void Update()
	{
		Camera cam = UICamera.FindCamera();
		if (cam == null) return;
		float vx = 0.5f, vy = 0.5f;
		switch (side)
		{
			case Side.BottomLeft: vx = 0f; vy = 0f; break;
			case Side.Left: vx = 0f; break;
			case Side.TopLeft: vx = 0f; vy = 1f; break;
			case Side.Top: vy = 1f; break;
			case Side.TopRight: vx = 1f; vy = 1f; break;
			case Side.Right: vx = 1f; break;
			case Side.BottomRight: vx = 1f; vy = 0f; break;
			case Side.Bottom: vy = 0f; break;
		}
		Vector3 p = cam.ScreenToWorldPoint(new Vector3(vx * Screen.width + pixelOffset.x, vy * Screen.height + pixelOffset.y, 0f));
		p.z = transform.position.z;
		transform.position = p;
		if (runOnlyOnce) enabled = false;
	}
}
