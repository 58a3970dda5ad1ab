// Stand-in for NGUI's interaction parts (EventDelegate, NGUITools, UIButton, UIToggle, UIInput, UIPopupList, UIDragDropItem, UIDragDropContainer, UIDragResize): they react to UICamera's OnPress/OnClick/OnDrag/OnSelect messages.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>A callback for NGUI events: a delegate, or a method name on a target script.</summary>
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	/// <summary>Runs the callback, or the target's parameterless method of that name.</summary>
	public void Execute()
	{
		if (mCallback != null) { mCallback(); return; }
		if (target == null || string.IsNullOrEmpty(methodName)) return;
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m == null) continue;
			m.Invoke(target, null);
			return;
		}
		Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName + "()");
	}

	/// <summary>Adds the callback unless the list already holds it.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		foreach (EventDelegate d in list) if (d.mCallback != null && d.mCallback.Equals(callback)) return d;
		EventDelegate ed = new EventDelegate(callback);
		list.Add(ed);
		return ed;
	}

	/// <summary>Runs each delegate in turn; a delegate may change the list while it runs.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate d = list[i];
			if (d != null) d.Execute();
			if (i < list.Count && list[i] == d) i++;
		}
	}
}

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}
}

/// <summary>A clickable button: on a click it runs onClick with itself as current.</summary>
public class UIButton : MonoBehaviour
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>False when the script or its collider is off; setting it switches the collider (or the script if there is none).</summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider c = GetComponent<Collider>();
			return c == null || c.enabled;
		}
		set
		{
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value;
			else enabled = value;
		}
	}

	void OnClick()
	{
		if (!isEnabled) return;
		UIButton prev = current;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = prev; }
	}
}

/// <summary>A checkbox or, with a group, a radio button.</summary>
public class UIToggle : MonoBehaviour
{
	static List<UIToggle> sList = new List<UIToggle>();

	public int group;
	public bool startsActive;
	public bool optionCanBeNone;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mStarted;
	bool mIsActive;

	/// <summary>Before Start the value is startsActive. Turning one on turns the others of its group off; the last one on in a group stays on unless optionCanBeNone.</summary>
	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) { startsActive = value; return; }
			if (!value && group != 0 && !optionCanBeNone && mIsActive && !OtherActiveInGroup()) return;
			Set(value);
		}
	}

	/// <summary>A local edit of this project's NGUI: sets the value (also reached by the "SetToggle" message).</summary>
	public void SetToggle(bool state) { value = state; }

	void OnEnable() { sList.Add(this); }
	void OnDisable() { sList.Remove(this); }

	void Start()
	{
		if (mStarted) return;
		mStarted = true;
		if (startsActive) Set(true);
	}

	void OnClick()
	{
		if (enabled) value = !value;
	}

	void Set(bool state)
	{
		if (mIsActive == state) return;
		mIsActive = state;
		if (state && group != 0)
		{
			sList.RemoveAll(t => t == null || t.gameObject == null);
			foreach (UIToggle t in sList.ToArray())
				if (t != this && t.group == group && t.mIsActive) t.Set(false);
		}
		EventDelegate.Execute(onChange);
	}

	bool OtherActiveInGroup()
	{
		foreach (UIToggle t in sList) if (t != this && t.group == group && t.mIsActive) return true;
		return false;
	}
}

/// <summary>A text field: selected by a tap (or isSelected), it takes text typed with Type while selected and shows it on its label.</summary>
public class UIInput : MonoBehaviour
{
	public static UIInput current;
	static UIInput sSelection;

	public UILabel label;
	public string defaultText = "";
	/// <summary>The most characters typing may add to; 0 means no limit.</summary>
	public int characterLimit;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	string mValue = "";
	bool mDefaultTaken;

	/// <summary>The text; null is taken as empty. A change runs onChange.</summary>
	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = "";
			if (value == mValue) { UpdateLabel(); return; }
			mValue = value;
			UpdateLabel();
			Raise(onChange);
		}
	}

	public bool isSelected
	{
		get { return sSelection == this; }
		set
		{
			if (value) UICamera.selectedObject = gameObject;
			else if (isSelected) UICamera.selectedObject = null;
		}
	}

	/// <summary>Typed text as from a keyboard: '\b' erases, '\n' ends the editing. Only while selected.</summary>
	public void Type(string s)
	{
		if (!enabled || !isSelected || s == null) return;
		string v = mValue;
		foreach (char c in s)
		{
			if (c == '\b') { if (v.Length > 0) v = v.Substring(0, v.Length - 1); }
			else if (c == '\n' || c == '\r')
			{
				value = v;
				OnDeselectEvent();
				return;
			}
			else if (characterLimit <= 0 || v.Length < characterLimit) v += c;
		}
		value = v;
	}

	/// <summary>Ends editing: the field is deselected and its label shows the default text if empty.</summary>
	public void OnDeselectEvent()
	{
		if (isSelected) UICamera.selectedObject = null;
		if (sSelection == this) sSelection = null;
		UpdateLabel();
	}

	void Start() { UpdateLabel(); }

	void OnSelect(bool selected)
	{
		if (selected && enabled) sSelection = this;
		else if (!selected && sSelection == this) sSelection = null;
		UpdateLabel();
	}

	void OnDisable()
	{
		if (sSelection == this) OnDeselectEvent();
	}

	void UpdateLabel()
	{
		if (label == null) label = GetComponentInChildren<UILabel>();
		if (label == null) return;
		if (!mDefaultTaken)
		{
			mDefaultTaken = true;
			if (string.IsNullOrEmpty(defaultText)) defaultText = label.text;
		}
		label.text = (mValue.Length == 0 && !isSelected) ? defaultText : mValue;
	}

	void Raise(List<EventDelegate> list)
	{
		UIInput prev = current;
		current = this;
		try { EventDelegate.Execute(list); }
		finally { current = prev; }
	}
}

/// <summary>A drop-down list: a click opens one label per item below it, named after the item; a click on one sets the value and closes the list.</summary>
public class UIPopupList : MonoBehaviour
{
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string mValue;
	GameObject mChild;

	void OnClick()
	{
		if (mChild != null) { Close(); return; }
		UIWidget own = GetComponent<UIWidget>();
		int w = own != null ? own.width : 200, h = own != null ? own.height : 50;
		mChild = new GameObject("Drop-down List");
		mChild.layer = gameObject.layer;
		mChild.transform.SetParent(transform, false);
		for (int i = 0; i < items.Count; i++)
		{
			GameObject go = new GameObject(items[i]);
			go.layer = gameObject.layer;
			go.transform.SetParent(mChild.transform, false);
			go.transform.localPosition = new Vector3(0f, -h * (i + 1), 0f);
			UILabel label = go.AddComponent<UILabel>();
			label.text = items[i];
			label.SetDimensions(w, h);
			label.depth = (own != null ? own.depth : 0) + 1;
			go.AddComponent<BoxCollider>().size = new Vector3(w, h, 1f);
			go.AddComponent<Item>().list = this;
		}
	}

	void Close()
	{
		Destroy(mChild);
		mChild = null;
	}

	class Item : MonoBehaviour
	{
		public UIPopupList list;

		void OnClick()
		{
			list.value = name;
			list.Close();
		}
	}

	/// <summary>A change runs onChange with this list as current.</summary>
	public string value
	{
		get { return mValue; }
		set
		{
			if (mValue == value) return;
			mValue = value;
			UIPopupList prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}
}

/// <summary>An item that can be dragged (or a copy of it, with cloneOnDrag) and dropped.</summary>
public class UIDragDropItem : MonoBehaviour
{
	public enum Restriction { None, Horizontal, Vertical, PressAndHold }

	public Restriction restriction = Restriction.None;
	public bool cloneOnDrag;
	/// <summary>A local edit of this project's NGUI: where the item goes back to when dropped on nothing.</summary>
	public GameObject bottomContainer;

	float mPressTime;
	bool mPressed;
	GameObject mDragged;
	Transform mParent;
	Vector3 mStart;

	void OnPress(bool pressed)
	{
		if (pressed)
		{
			mPressed = enabled;
			mPressTime = Time.time;
		}
		else
		{
			mPressed = false;
			if (mDragged != null) Release(UICamera.hoveredObject);
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (!enabled || !mPressed) return;
		if (mDragged == null)
		{
			if (restriction == Restriction.Horizontal && Mathf.Abs(delta.x) <= Mathf.Abs(delta.y)) return;
			if (restriction == Restriction.Vertical && Mathf.Abs(delta.y) <= Mathf.Abs(delta.x)) return;
			if (restriction == Restriction.PressAndHold && Time.time - mPressTime < 0.5f) return;
			StartDrag();
		}
		mDragged.transform.position += UICamera.ScreenToWorldDelta(delta);
	}

	void StartDrag()
	{
		mParent = transform.parent;
		mStart = transform.position;
		// This project's local edit: an item taken out of a container frees it, and the item's owner brings it forward.
		if (mParent != null && mParent.GetComponent<UIDragDropContainer>() != null && mParent.GetComponent<Collider>() != null)
			mParent.GetComponent<Collider>().enabled = true;
		SendMessageUpwards("BringCardForward", gameObject, SendMessageOptions.DontRequireReceiver);
		if (cloneOnDrag)
		{
			mDragged = Object.Instantiate(gameObject);
			mDragged.transform.SetParent(mParent, false);
			mDragged.transform.localPosition = transform.localPosition;
			mDragged.transform.localRotation = transform.localRotation;
			mDragged.transform.localScale = transform.localScale;
			UIDragDropItem copy = mDragged.GetComponent<UIDragDropItem>();
			if (copy != null) copy.enabled = false;
		}
		else mDragged = gameObject;
		// The dragged object lets touches through to what is under it, and the scroll view stays put.
		SetColliders(false);
		UIDragScrollView dsv = GetComponent<UIDragScrollView>();
		if (dsv != null) dsv.enabled = false;
		if (UICamera.currentTouch != null) UICamera.currentTouch.dragged = mDragged;
	}

	/// <summary>A dropped copy is removed; a dropped item goes into the container dropped on, to bottomContainer if dropped on nothing,
	/// else back under its parent, which repositions if it is a grid. This project's local edit: a container holds one item (its
	/// collider is off while it does); a drop on a drop target, a toggle (a bucket), switches it on and tells the item of the drop
	/// (AddContentFromDrag, ImITheRightCard with where it came from); its owner is asked to count the placed items (CheckPlacedCardsNumber).</summary>
	void Release(GameObject surface)
	{
		SetColliders(true);
		UIDragScrollView dsv = GetComponent<UIDragScrollView>();
		if (dsv != null) dsv.enabled = true;
		if (cloneOnDrag)
		{
			if (mDragged != gameObject) Destroy(mDragged);
		}
		else
		{
			bool intoContainer = surface != null && surface.GetComponent<UIDragDropContainer>() != null;
			Transform p = intoContainer ? surface.transform : (surface == null && bottomContainer != null) ? bottomContainer.transform : mParent;
			if (transform.parent != p) transform.SetParent(p, true);
			if (p != null && p.GetComponent<UIDragDropContainer>() != null)
			{
				transform.localPosition = Vector3.zero;
				if (p.GetComponent<Collider>() != null) p.GetComponent<Collider>().enabled = false;
			}
			UIGrid grid = p != null ? p.GetComponent<UIGrid>() : null;
			if (grid != null) grid.Reposition();
		}
		mDragged = null;
		UIToggle toggle = surface != null ? surface.GetComponent<UIToggle>() : null;
		if (toggle != null)
		{
			toggle.value = true;
			SendMessage("AddContentFromDrag", SendMessageOptions.DontRequireReceiver);
			SendMessage("ImITheRightCard", mStart, SendMessageOptions.DontRequireReceiver);
		}
		SendMessageUpwards("CheckPlacedCardsNumber", SendMessageOptions.DontRequireReceiver);
	}

	void SetColliders(bool on)
	{
		if (mDragged == null) return;
		Collider c = mDragged.GetComponent<Collider>();
		if (c != null) c.enabled = on;
	}
}

/// <summary>A place items can be dropped into: a dragged item released on it goes under it.</summary>
public class UIDragDropContainer : MonoBehaviour { }

/// <summary>A handle for resizing a widget by dragging: only its type is used.</summary>
public class UIDragResize : MonoBehaviour { }
