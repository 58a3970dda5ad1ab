// Stand-in for Unity's rendering, audio, animation and particle components, the on-screen keyboard, quality settings and Android Java calls: they keep their state; nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] materials = new Material[0];
		public bool enabled { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		public bool receiveShadows { get; set; } = true;
		public bool castShadows { get; set; } = true;

		public Material[] sharedMaterials
		{
			get { return (Material[])materials.Clone(); }
			set { materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		public Material sharedMaterial
		{
			get { return materials.Length > 0 ? materials[0] : null; }
			set
			{
				Material[] m = materials.Length > 0 ? (Material[])materials.Clone() : new Material[1];
				m[0] = value;
				materials = m;
			}
		}

		/// <summary>This renderer's own material: the first read copies the shared one, as in Unity.</summary>
		public Material material
		{
			get
			{
				Material m = sharedMaterial;
				if (m == null)
					return null;
				if (!ReferenceEquals(m.owner, this))
				{
					m = new Material(m) { owner = this };
					m.name += " (Instance)";
					sharedMaterial = m;
				}
				return m;
			}
			set
			{
				if (value != null)
					value.owner = this;
				sharedMaterial = value;
			}
		}

		/// <summary>Bounds in the object's own space, before its transform is applied.</summary>
		internal virtual Bounds localBounds
		{
			get
			{
				TextMesh text = GetComponent<TextMesh>();
				if (text != null)
					return text.localBounds;
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter == null || filter.sharedMesh == null || filter.sharedMesh.vertices.Length == 0)
					return new Bounds(Vector3.zero, Vector3.zero);
				Vector3 lo = filter.sharedMesh.vertices[0], hi = lo;
				foreach (Vector3 p in filter.sharedMesh.vertices)
				{
					lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
					hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
				}
				return new Bounds((lo + hi) * 0.5f, hi - lo);
			}
		}

		/// <summary>World bounds: the local bounds scaled by lossyScale and centred through the transform.</summary>
		public Bounds bounds
		{
			get
			{
				Bounds local = localBounds;
				Vector3 s = Vector3.Scale(local.size, transform.lossyScale);
				return new Bounds(transform.TransformPoint(local.center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class SpriteRenderer : Renderer
	{
		static Material defaultMaterial;
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;

		public SpriteRenderer()
		{
			sharedMaterial = defaultMaterial ?? (defaultMaterial = new Material(Shader.Find("Sprites/Default")));
		}

		internal override Bounds localBounds
		{
			get { return sprite == null ? new Bounds(Vector3.zero, Vector3.zero) : sprite.bounds; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	/// <summary>3D text. Its renderer's bounds come from the text: lines of characterSize height,
	/// characters half as wide, anchored at the upper left.</summary>
	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public float characterSize { get; set; } = 1f;

		internal Bounds localBounds
		{
			get
			{
				string[] lines = (text ?? "").Split('\n');
				int longest = 0;
				foreach (string l in lines)
					longest = Math.Max(longest, l.Length);
				float w = longest * characterSize * 0.5f, h = lines.Length * characterSize;
				return new Bounds(new Vector3(w / 2f, -h / 2f, 0f), new Vector3(w, h, 0f));
			}
		}
	}

	/// <summary>Plays nothing; isPlaying holds from Play until the clip's length has passed in Time.time (for ever when looping) or Stop.</summary>
	public class AudioSource : Behaviour
	{
		bool playing;
		float startTime;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }

		public void Play()
		{
			playing = clip != null;
			startTime = Time.time;
		}

		public void Stop() { playing = false; }

		public bool isPlaying { get { return playing && (loop || Time.time - startTime < clip.length); } }

		/// <summary>Playback position in seconds.</summary>
		public float time
		{
			get { return isPlaying ? (loop && clip.length > 0f ? (Time.time - startTime) % clip.length : Time.time - startTime) : 0f; }
			set { startTime = Time.time - value; }
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		public float length { get { return 1f; } }
		public bool IsName(string name) { return state == name; }
	}

	/// <summary>Records the state last played; every state lasts one second, then the controller is back in its unnamed
	/// default state.</summary>
	public class Animator : Behaviour
	{
		string state;
		float playedAt;

		public void Play(string stateName) { state = stateName; playedAt = Time.time; }
		public void StopPlayback() { }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { state = Time.time - playedAt < 1f ? state : null }; }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	/// <summary>The on-screen keyboard. Open makes it the current one; the player types by setting
	/// current.text and finishes with current.done = true.</summary>
	public class TouchScreenKeyboard
	{
		public static TouchScreenKeyboard current;
		public string text;
		public bool active = true;
		public bool done;

		public static bool visible { get { return current != null && current.active && !current.done; } }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert)
		{
			return current = new TouchScreenKeyboard { text = text ?? "" };
		}
	}

	public static class QualitySettings
	{
		static int level;
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
		public static int GetQualityLevel() { return level; }
	}

	/// <summary>A Java class reached through <see cref="handlers"/>: the object registered under the
	/// class name has its public fields, properties and methods read and called by name. With no
	/// handler, reads and calls give default values ("" for strings).</summary>
	public class AndroidJavaClass
	{
		public static Dictionary<string, object> handlers = new Dictionary<string, object>();
		readonly string className;

		public AndroidJavaClass(string className)
		{
			this.className = className;
		}

		object Handler { get { object h; return handlers.TryGetValue(className, out h) ? h : null; } }

		static T Convert<T>(object value)
		{
			if (value == null)
				return typeof(T) == typeof(string) ? (T)(object)"" : default(T);
			return (T)value;
		}

		public T GetStatic<T>(string fieldName)
		{
			object h = Handler;
			if (h == null)
				return Convert<T>(null);
			FieldInfo f = h.GetType().GetField(fieldName);
			if (f != null)
				return Convert<T>(f.GetValue(h));
			PropertyInfo p = h.GetType().GetProperty(fieldName);
			return Convert<T>(p == null ? null : p.GetValue(h));
		}

		object Call(string methodName, object[] args)
		{
			object h = Handler;
			if (h == null)
				return null;
			foreach (MethodInfo m in h.GetType().GetMethods())
				if (m.Name == methodName && m.GetParameters().Length == args.Length)
					return m.Invoke(h, args);
			return null;
		}

		public void CallStatic(string methodName, params object[] args) { Call(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return Convert<T>(Call(methodName, args)); }
	}
}
