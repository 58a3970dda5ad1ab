// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour and Transform,
// keeping the engine's rules (lifetime messages, deferred Destroy, Instantiate of whole trees, messages by name).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }

	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		internal bool destroyed;
		string _name = "";

		public string name
		{
			get { return this is Component c && c.gameObject != null ? c.gameObject.name : _name; }
			set { if (this is Component c && c.gameObject != null) c.gameObject.name = value; else _name = value; }
		}

		public int GetInstanceID() { return id; }
		/// <summary>
		/// This prints the bare type name, giving "Cube (GameObject)". Unity prints its own types
		/// with their namespace, as in "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
		public override int GetHashCode() { return id; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object o) { Destroy(o, 0f); }
		public static void Destroy(Object o, float t) { if (!IsNull(o)) Engine.destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }
		public static void DestroyImmediate(Object o) { if (!IsNull(o)) Engine.DestroyNow(o); }
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.persistent = true;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, null); }

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type t)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.Live())
			{
				if (!go.activeInHierarchy) continue;
				if (t.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components) if (t.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			}
			return found.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool persistent, isPrefab;
		bool _active = true;
		/// <summary>
		/// This stub stores any string as a tag. Unity throws when a tag that is not defined in the
		/// project is assigned.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// This stub keeps any int as the layer. Unity rejects values outside 0..31 with an error
		/// and leaves the layer unchanged.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) { this.name = name; Add(typeof(Transform)); Engine.all.Add(this); }

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy { get { return _active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (_active == value) return;
			bool was = activeInHierarchy;
			_active = value;
			if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
		}

		internal Component Add(Type t)
		{
			Component c = (Component)Activator.CreateInstance(t, true);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type t)
		{
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (need != null && GetComponent(need) == null) AddComponent(need);
			Component c = Add(t);
			if (activeInHierarchy) Engine.Wake(c);
			return c;
		}

		public Component GetComponent(Type t) { return components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.destroyed); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type t) { return components.Where(c => t.IsInstanceOfType(c) && !c.destroyed).ToArray(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false)
		{
			List<Component> found = new List<Component>();
			Collect(t, includeInactive, found);
			return found.ToArray();
		}
		void Collect(Type t, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !activeInHierarchy) return;
			found.AddRange(GetComponents(t));
			foreach (Transform child in transform.children.ToArray()) child.gameObject.Collect(t, includeInactive, found);
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type t)
		{
			for (Transform p = transform; p != null; p = p.parent)
				if (p.gameObject.activeInHierarchy && p.gameObject.GetComponent(t) != null) return p.gameObject.GetComponent(t);
			return null;
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			for (Transform p = transform; p != null; p = p.parent)
				if (includeInactive || p.gameObject.activeInHierarchy) found.AddRange(p.gameObject.GetComponents<T>());
			return found.ToArray();
		}

		public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Engine.Send(this, method, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}
		public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
		public void SendMessageUpwards(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool got = false;
			for (Transform p = transform; p != null; p = p.parent) got |= Engine.Send(p.gameObject, method, value);
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
		}
		public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool got = false;
			foreach (Transform t in transform.GetComponentsInChildren<Transform>()) got |= Engine.Send(t.gameObject, method, value);
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + method + " has no receiver!");
		}
		public void BroadcastMessage(string method, SendMessageOptions options) { BroadcastMessage(method, null, options); }

		public static GameObject Find(string name)
		{
			string[] path = name.TrimStart('/').Split('/');
			foreach (GameObject go in Engine.Live())
			{
				if (go.transform.parent != null || go.name != path[0] || !go.activeInHierarchy) continue;
				Transform t = path.Length == 1 ? go.transform : go.transform.Find(string.Join("/", path.Skip(1)));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			if (path.Length > 1 || name.StartsWith("/")) return null;
			return Engine.Live().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		/// <summary>
		/// In this stub, a tag that is not defined gives an empty array here, and null from
		/// FindWithTag and FindGameObjectWithTag. Unity throws for such a tag.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.Live().Where(go => go.tag == tag && go.activeInHierarchy).ToArray(); }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject _gameObject;
		public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public bool CompareTag(string t) { return gameObject.tag == t; }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

		public void SendMessage(string m, object v = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(m, v, o); }
		public void SendMessage(string m, SendMessageOptions o) { gameObject.SendMessage(m, null, o); }
		public void SendMessageUpwards(string m, object v = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) { gameObject.SendMessageUpwards(m, v, o); }
		public void SendMessageUpwards(string m, SendMessageOptions o) { gameObject.SendMessageUpwards(m, null, o); }
		public void BroadcastMessage(string m, object v = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) { gameObject.BroadcastMessage(m, v, o); }
		public void BroadcastMessage(string m, SendMessageOptions o) { gameObject.BroadcastMessage(m, null, o); }

		public Renderer renderer { get { return gameObject.renderer; } }
		public Collider collider { get { return gameObject.collider; } }
		public Collider2D collider2D { get { return gameObject.collider2D; } }
		public Rigidbody2D rigidbody2D { get { return gameObject.rigidbody2D; } }
		public AudioSource audio { get { return gameObject.audio; } }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		[NonSerialized] internal bool awake, started;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (awake && gameObject.activeInHierarchy) Engine.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal List<Coroutine> routines = new List<Coroutine>();
		[NonSerialized] internal List<Engine.Invocation> invokes = new List<Engine.Invocation>();

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.Run(this, routine, null); }
		public Coroutine StartCoroutine(string method, object value = null)
		{
			MethodInfo m = Engine.Method(GetType(), method, value != null);
			if (m == null) { Debug.LogError("Coroutine '" + method + "' couldn't be started!"); return null; }
			object r = m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
			return r is IEnumerator e ? Engine.Run(this, e, method) : null;
		}
		public void StopCoroutine(string method) { foreach (Coroutine c in routines.ToArray()) if (c.method == method) c.Stop(); }
		public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in routines.ToArray()) if (c.stack.Contains(routine)) c.Stop(); }

		public void Invoke(string method, float time) { invokes.Add(new Engine.Invocation { method = method, at = Time.time + time }); }
		public void CancelInvoke(string method) { invokes.RemoveAll(i => i.method == method); }
		public bool IsInvoking(string method) { return invokes.Any(i => i.method == method); }

	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return _parent; } set { SetParent(value, true); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			// This stub refuses only the transform itself as its parent. A descendant is accepted,
			// which makes a loop that the while in root never leaves, whereas Unity refuses a
			// parent that would create a cycle.
			if (p == this) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool was = gameObject.activeInHierarchy;
			_parent?.children.Remove(this);
			_parent = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				rotation = rot;
				position = pos;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (was != gameObject.activeInHierarchy) Engine.ActiveChanged(gameObject, !was);
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int i) { return children[i]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
		public void SetSiblingIndex(int i) { if (_parent != null) { _parent.children.Remove(this); _parent.children.Insert(Mathf.Clamp(i, 0, _parent.children.Count), this); } }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localRotation * Vector3.Scale(localScale, p) + localPosition;
			return _parent == null ? v : _parent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(localRotation) * ((_parent == null ? p : _parent.InverseTransformPoint(p)) - localPosition);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}

		public void Translate(Vector3 d, Space space = Space.Self) { position += space == Space.Self ? rotation * d : d; }
		public void Translate(float x, float y, float z, Space space = Space.Self) { Translate(new Vector3(x, y, z), space); }
		public void Rotate(Vector3 euler, Space space = Space.Self)
		{
			Quaternion q = Quaternion.Euler(euler);
			if (space == Space.Self) localRotation = localRotation * q; else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z, Space space = Space.Self) { Rotate(new Vector3(x, y, z), space); }
	}
}
