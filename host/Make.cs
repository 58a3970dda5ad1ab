// What every scene builder uses to lay out objects as a scene file would: objects, NGUI widgets and buttons wired
// to the handlers the scripts offer, cameras. The builders add no logic of their own.
using System;
using System.Linq;
using UnityEngine;

public static class Make
{
	/// <summary>Unity's "UI" layer, which the shared UI root draws.</summary>
	public const int UI = 5;

	public static GameObject Go(string name, Transform parent = null, float x = 0f, float y = 0f, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.layer = parent.gameObject.layer;
			go.transform.SetParent(parent, false);
		}
		go.transform.localPosition = new Vector3(x, y, 0f);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
	{
		T c = go.AddComponent<T>();
		set?.Invoke(c);
		return c;
	}

	public static T Widget<T>(string name, Transform parent, float x, float y, int width, int height, int depth = 1) where T : UIWidget
	{
		T w = Add<T>(Go(name, parent, x, y));
		w.SetDimensions(width, height);
		w.depth = depth;
		return w;
	}

	public static UILabel Label(string name, Transform parent, string text, float x = 0f, float y = 0f, int depth = 2)
	{
		UILabel label = Widget<UILabel>(name, parent, x, y, 400, 60, depth);
		label.text = text;
		return label;
	}

	/// <summary>A sprite with a collider and a UIButton whose click calls the target's method.</summary>
	public static UIButton Button(string name, Transform parent, MonoBehaviour target, string method, float x = 0f, float y = 0f, int width = 200, int height = 80)
	{
		UISprite sprite = Widget<UISprite>(name, parent, x, y, width, height);
		Add<BoxCollider>(sprite.gameObject, b => b.size = new Vector3(width, height, 1f));
		UIButton button = Add<UIButton>(sprite.gameObject);
		if (target != null) button.onClick.Add(new EventDelegate(target, method));
		return button;
	}

	/// <summary>A text field: a sprite with a collider and a UIInput showing its text (or the placeholder) on a label.</summary>
	public static UIInput Input(string name, Transform parent, string placeholder, float x = 0f, float y = 0f, int width = 300, int height = 80)
	{
		UISprite sprite = Widget<UISprite>(name, parent, x, y, width, height);
		Add<BoxCollider>(sprite.gameObject, b => b.size = new Vector3(width, height, 1f));
		UIInput input = Add<UIInput>(sprite.gameObject);
		input.label = Label("Text", sprite.transform, placeholder, 0f, 0f, sprite.depth + 1);
		return input;
	}

	public static TweenAlpha Fade(GameObject go, float from, float to, float duration = 0.3f)
	{
		return Add<TweenAlpha>(go, t => { t.from = from; t.to = to; t.duration = duration; t.enabled = false; });
	}

	/// <summary>An NGUI root: a UIRoot with its orthographic UI camera drawing the given layers.</summary>
	public static GameObject UIRoot(string name, int layer, int cullingMask, float cameraDepth)
	{
		GameObject root = Go(name, null, 0f, 0f, typeof(UIRoot));
		root.layer = layer;
		Camera cam = Add<Camera>(Go("Camera", root.transform), c =>
		{
			c.orthographicSize = 1f;
			c.nearClipPlane = -10f;
			c.farClipPlane = 10f;
			c.cullingMask = cullingMask;
			c.depth = cameraDepth;
		});
		Add<UICamera>(cam.gameObject);
		return root;
	}

	/// <summary>The scene's main camera, tagged as Unity tags it.</summary>
	public static Camera MainCamera(float size = 3.84f)
	{
		GameObject go = Go("Main Camera");
		go.tag = "MainCamera";
		go.transform.position = new Vector3(0f, 0f, -10f);
		return Add<Camera>(go, c => { c.orthographicSize = size; c.cullingMask = ~(1 << UI); });
	}

	/// <summary>An object under the root with that name, inactive ones too.</summary>
	public static Transform Child(GameObject root, string name)
	{
		return root.GetComponentsInChildren<Transform>(true).First(t => t.name == name);
	}
}
