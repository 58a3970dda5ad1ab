// Stand-in for NGUI's UICamera: turns the first touch into OnPress, OnDrag, OnClick, OnDrop and OnSelect messages sent to the widget collider under it.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Sits on a UI camera. The first enabled UICamera reads the first touch each frame and messages the collider under it (searched through every enabled UICamera, highest camera depth first; a clipping panel's hidden part takes none).</summary>
public class UICamera : MonoBehaviour
{
	/// <summary>The state of the touch being handled.</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject pressed;
		public GameObject dragged;
		public bool dragStarted;
	}

	/// <summary>Movement (pixels) after which a press becomes a drag and gives no click.</summary>
	const float dragThreshold = 10f;

	static List<UICamera> sList = new List<UICamera>();
	static GameObject sSelected;

	public static UICamera current;
	public static Camera currentCamera;
	public static MouseOrTouch currentTouch;
	public static GameObject hoveredObject;
	public static Vector2 lastTouchPosition;

	/// <summary>The selected object (a tapped one); a change sends OnSelect(false) and OnSelect(true).</summary>
	public static GameObject selectedObject
	{
		get { return sSelected; }
		set
		{
			if (sSelected == value) return;
			GameObject old = sSelected;
			sSelected = value;
			if (old != null) old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			if (value != null && sSelected == value) value.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
		}
	}

	MouseOrTouch mTouch = new MouseOrTouch();
	bool mDown;

	void OnEnable() { sList.Add(this); }
	void OnDisable() { sList.Remove(this); mDown = false; }

	/// <summary>The camera of the first enabled UICamera, else the main camera.</summary>
	internal static Camera FindCamera()
	{
		foreach (UICamera c in sList) if (c != null && c.GetComponent<Camera>() != null) return c.GetComponent<Camera>();
		return Camera.main;
	}

	/// <summary>A screen-space move at the current touch, in world units.</summary>
	internal static Vector3 ScreenToWorldDelta(Vector2 delta)
	{
		Camera cam = currentCamera != null ? currentCamera : FindCamera();
		Vector2 p = currentTouch != null ? currentTouch.pos : Vector2.zero;
		Vector3 w = cam.ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)) - cam.ScreenToWorldPoint(new Vector3(p.x - delta.x, p.y - delta.y, 0f));
		w.z = 0f;
		return w;
	}

	void Update()
	{
		sList.RemoveAll(c => c == null || c.gameObject == null);
		if (sList.Count == 0 || sList[0] != this) return;
		if (Input.touchCount == 0)
		{
			mDown = false;
			return;
		}
		Touch touch = Input.touches[0];
		current = this;
		currentCamera = GetComponent<Camera>();
		currentTouch = mTouch;
		lastTouchPosition = touch.position;

		if (touch.phase == TouchPhase.Began)
		{
			mDown = true;
			mTouch.pos = touch.position;
			mTouch.delta = mTouch.totalDelta = Vector2.zero;
			mTouch.dragStarted = false;
			mTouch.dragged = null;
			hoveredObject = Raycast(touch.position);
			mTouch.pressed = hoveredObject;
			selectedObject = mTouch.pressed;
			Send(mTouch.pressed, "OnPress", true);
		}
		else if (!mDown) return;
		else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
		{
			Vector2 delta = touch.position - mTouch.pos;
			mTouch.pos = touch.position;
			mTouch.delta = delta;
			mTouch.totalDelta += delta;
			if (delta == Vector2.zero) return;
			if (!mTouch.dragStarted && mTouch.totalDelta.magnitude > dragThreshold)
			{
				mTouch.dragStarted = true;
				delta = mTouch.totalDelta;
			}
			if (mTouch.dragStarted) Send(mTouch.pressed, "OnDrag", delta);
		}
		else
		{
			mDown = false;
			mTouch.delta = touch.position - mTouch.pos;
			mTouch.pos = touch.position;
			GameObject pressed = mTouch.pressed;
			hoveredObject = Raycast(touch.position);
			if (mTouch.dragStarted && touch.phase == TouchPhase.Ended && hoveredObject != null && hoveredObject != pressed)
				Send(hoveredObject, "OnDrop", mTouch.dragged != null ? mTouch.dragged : pressed);
			Send(pressed, "OnPress", false);
			if (!mTouch.dragStarted && touch.phase == TouchPhase.Ended && pressed != null && hoveredObject == pressed)
				pressed.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			mTouch.pressed = mTouch.dragged = null;
		}
	}

	static void Send(GameObject go, string message, object arg)
	{
		if (go != null) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>The collider under a screen point: the hit with the highest widget depth (panel depth first), else the nearest.</summary>
	static GameObject Raycast(Vector2 screen)
	{
		List<UICamera> cams = new List<UICamera>(sList);
		cams.Sort((a, b) => b.GetComponent<Camera>().depth.CompareTo(a.GetComponent<Camera>().depth));
		foreach (UICamera uc in cams)
		{
			Camera cam = uc.GetComponent<Camera>();
			RaycastHit[] hits = Physics.RaycastAll(cam.ScreenPointToRay(new Vector3(screen.x, screen.y, 0f)), float.PositiveInfinity, cam.cullingMask);
			GameObject best = null;
			long bestDepth = long.MinValue;
			float bestDist = float.MaxValue;
			foreach (RaycastHit h in hits)
			{
				GameObject go = h.collider.gameObject;
				if (!Visible(go, h.point)) continue;
				long d = Depth(go);
				if (d > bestDepth || (d == bestDepth && h.distance < bestDist))
				{
					best = go;
					bestDepth = d;
					bestDist = h.distance;
				}
			}
			if (best != null) return best;
		}
		return null;
	}

	/// <summary>False where a clipping panel above the object cuts the point off, as NGUI skips such hits.</summary>
	static bool Visible(GameObject go, Vector3 point)
	{
		foreach (UIPanel p in go.GetComponentsInParent<UIPanel>())
		{
			Vector4 r = p.baseClipRegion;
			Vector3 local = p.transform.InverseTransformPoint(point);
			if (r.z > 0f && (Mathf.Abs(local.x - r.x) > r.z / 2f || Mathf.Abs(local.y - r.y) > r.w / 2f)) return false;
		}
		return true;
	}

	static long Depth(GameObject go)
	{
		int wd = int.MaxValue;
		UIWidget w = go.GetComponent<UIWidget>();
		if (w != null) wd = w.depth;
		else foreach (UIWidget c in go.GetComponentsInChildren<UIWidget>()) wd = Mathf.Min(wd, c.depth);
		if (wd == int.MaxValue) return long.MinValue + 1;
		UIPanel p = go.GetComponentInParent<UIPanel>();
		return (p != null ? p.depth : 0) * 100000L + wd;
	}
}
