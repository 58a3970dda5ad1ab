// The player: starts the app on its data folder with the Login scene, runs frames and carries out typed commands
// (tap, hold, drag, type, key, tilt, wait, pause, resume, list, show, quit), printing what a person would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

public class Player
{
	public readonly Settings settings;
	public bool ended;
	readonly TextWriter output;
	string shownScene = "";
	int asked, opened;
	/// <summary>The sign-in stand-in started on the users file, kept until the next player starts.</summary>
	static SignInServer signIn;

	public Player(Settings settings, TextWriter output)
	{
		this.settings = settings;
		this.output = output;
		Directory.CreateDirectory(settings.DataFolder);
		Engine.Reset(settings.DataFolder);
		ResetStatics();
		Engine.sceneBuilder = Scenes.Build;
		Engine.prefabBuilder = Scenes.Prefab;
		Application.internetReachability = settings.network;
		Application.systemLanguage = settings.language;
		MasterApp.Setup(Constant(typeof(MKBridge), "MK_JAVA_PATH"), Constant(typeof(MKBridge), "MK_APP_JAVA_PATH"),
			settings.master != "none", settings.master == "logged" ? settings.token : "", settings.avatar, settings.miniGame);
		PhotoAlbum.Setup(Constant(typeof(PromptGalleryPicture), "ALBUM_JAVA_PATH"), settings.album);
		ZoomRoomRepairScenes.tiltEngine = settings.engine == "tilt";
		signIn?.Stop();
		signIn = settings.users == "" ? null : new SignInServer(settings.users);
		string server = settings.server != "" ? settings.server.TrimEnd('/') + "/" : signIn?.url ?? "";
		PlayerPrefs.SetString(Constant(typeof(APIManager), "KEY_SERVER_URL"), server);
		// The high-resolution textures' server: a URL, or a local folder read as file:// URLs.
		string hires = settings.hires == "" || settings.hires.Contains("://") ? settings.hires : new Uri(Path.GetFullPath(settings.hires)).AbsoluteUri;
		PlayerPrefs.SetString(Constant(typeof(AdaptiveTexture), "KEY_IMAGE_REPOSITORY"), hires == "" ? "" : hires.TrimEnd('/') + "/");
		if (signIn != null) output.WriteLine("sign-in server " + signIn.url);
		Debug.output = (m, t) => { if (settings.log || t == LogType.Exception || t == LogType.Error) output.WriteLine((t == LogType.Log ? "log: " : "error: ") + m); };
		Engine.LoadScene("Login");
		Run(0.5f);
	}

	static string Constant(Type t, string name)
	{
		return (string)t.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetRawConstantValue();
	}

	/// <summary>Starts the scripts' static state afresh, as a new process would have it: fields cleared, static constructors run again.</summary>
	static void ResetStatics()
	{
		foreach (Assembly a in new[] { typeof(Registry).Assembly, typeof(UILabel).Assembly, typeof(iTween).Assembly })
			foreach (Type t in a.GetTypes().Where(t => !t.ContainsGenericParameters))
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
				if (t.TypeInitializer == null) continue;
				DynamicMethod rerun = new DynamicMethod("rerun", null, Type.EmptyTypes, t.Module, true);
				rerun.GetILGenerator().Emit(OpCodes.Call, t.TypeInitializer);
				rerun.GetILGenerator().Emit(OpCodes.Ret);
				((Action)rerun.CreateDelegate(typeof(Action)))();
			}
	}

	public string Scene { get { return Application.loadedLevelName; } }

	public void Run(float seconds)
	{
		for (int i = 0; i < Math.Max(1, (int)Math.Ceiling(seconds / Engine.step - 0.001f)); i++) Frame();
	}

	void Frame()
	{
		Engine.Frame();
		// While the app waits for the sign-in server or a WWW request, frames keep a device's pace, so answers come
		// within the frames a device would give them.
		if (APIManager.requesting || Engine.requests > 0) Thread.Sleep((int)(Engine.step * 1000f));
		while (asked < Engine.scenesAsked.Count) output.WriteLine("asked for scene " + Engine.scenesAsked[asked++]);
		if (Scene != shownScene)
		{
			shownScene = Scene;
			output.WriteLine("scene " + Scene + (Scenes.Has(Scene) ? "" : " (no builder yet)"));
		}
		if (Engine.quit && !ended) { ended = true; output.WriteLine("the app quit"); }
		if (MasterApp.opened > opened) { opened = MasterApp.opened; output.WriteLine("the master app was opened"); }
		if (Engine.openedURL != null) { output.WriteLine("opened " + Engine.openedURL); Engine.openedURL = null; }
	}

	/// <summary>Carries out one typed command; false when it could not be done.</summary>
	public bool Do(string line)
	{
		string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		string arg = words.Length > 1 ? words[1].Trim() : "";
		try
		{
			switch (words[0].ToLowerInvariant())
			{
				case "tap": return Touch(arg, arg, 0f);
				case "hold":
					string[] held = arg.Split(' ');
					return Touch(held[0], held[0], held.Length > 1 ? Number(held[1]) : 1.5f);
				case "drag":
					string[] ends = arg.Split(" to ");
					if (ends.Length != 2) return false;
					// "drag A to B SECONDS" holds the finger at B before lifting it.
					string to = ends[1].Trim();
					int last = to.LastIndexOf(' ');
					float holdAtEnd = 0f;
					if (last > 0 && Find(to) == null && float.TryParse(to.Substring(last + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out holdAtEnd))
						to = to.Substring(0, last).Trim();
					return Touch(ends[0].Trim(), to, 0f, holdAtEnd);
				case "type": if (!Keyboard.Type(arg)) return Fail("nothing takes text now"); Run(0.2f); return true;
				case "key":
					if (!Enum.TryParse(arg, true, out KeyCode key)) return Fail("no key " + arg);
					Input.Key(key, true); Frame(); Input.Key(key, false); Frame(); Run(0.2f); return true;
				case "tilt":
					float[] a = arg.Split(' ').Select(Number).ToArray();
					Input.acceleration = new Vector3(a[0], a[1], a.Length > 2 ? a[2] : -1f); Run(0.2f); return true;
				case "wait": Run(Number(arg)); return true;
				case "pause": Engine.SendToAll("OnApplicationPause", true); Run(0.2f); return true;
				case "resume": Engine.SendToAll("OnApplicationPause", false); Run(0.2f); return true;
				case "list": List(); return true;
				case "show": Show(); return true;
				case "quit": ended = true; return true;
				default: return Fail("unknown command " + words[0]);
			}
		}
		catch (FormatException) { return Fail("bad number in: " + line); }
	}

	bool Fail(string why) { output.WriteLine("! " + why); return false; }
	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>A finger down on one place, held, moved to another and lifted; a place is an object's name or path, or "x,y" on the screen.</summary>
	bool Touch(string from, string to, float hold, float holdAtEnd = 0f)
	{
		Vector2? a = Place(from), b = Place(to);
		if (a == null || b == null) return Fail("nothing shown is called " + (a == null ? from : to));
		Vector2 start = a.Value, end = b.Value;
		Set(TouchPhase.Began, start, Vector2.zero);
		for (float t = 0f; t < hold; t += Engine.step) Set(TouchPhase.Stationary, start, Vector2.zero);
		if (start != end)
		{
			const int steps = 10;
			for (int i = 1; i <= steps; i++) Set(TouchPhase.Moved, start + (end - start) * (i / (float)steps), (end - start) / steps);
		}
		for (float t = 0f; t < holdAtEnd; t += Engine.step) Set(TouchPhase.Stationary, end, Vector2.zero);
		Set(TouchPhase.Ended, end, Vector2.zero);
		Input.Set(new Touch[0]);
		Run(0.3f);
		return true;
	}

	void Set(TouchPhase phase, Vector2 position, Vector2 delta)
	{
		Input.Set(new[] { new Touch { fingerId = 0, phase = phase, position = position, deltaPosition = delta, tapCount = 1, deltaTime = Engine.step } });
		Frame();
	}

	Vector2? Place(string target)
	{
		string[] xy = target.Split(',');
		if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)) return new Vector2(x, Number(xy[1]));
		GameObject go = Find(target);
		if (go == null) return null;
		Vector3 point = go.transform.position;
		BoxCollider box = go.GetComponent<BoxCollider>();
		Collider2D c2 = go.GetComponent<Collider2D>();
		if (box != null) point = go.transform.TransformPoint(box.center);
		else if (c2 != null) point = c2.bounds.center;
		Camera cam = Object.FindObjectsOfType<Camera>().Where(k => k.enabled && (k.cullingMask & (1 << go.layer)) != 0)
			.OrderByDescending(k => k.depth).FirstOrDefault() ?? Camera.main;
		return cam == null ? null : (Vector2?)(Vector2)cam.WorldToScreenPoint(point);
	}

	/// <summary>The shown object with that name, else the one showing that picture (as `list` prints it), or the path's end
	/// ("Parent/Child"); the last made wins a tie, as it is drawn on top.</summary>
	public static GameObject Find(string target)
	{
		string[] path = target.Split('/');
		string name = path[path.Length - 1];
		return Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
			.Where(go => (go.name == name || Picture(go) == name) && Matches(go.transform.parent, path, path.Length - 2))
			.OrderByDescending(go => go.name == name).ThenByDescending(go => go.GetInstanceID()).FirstOrDefault();
	}

	static bool Matches(Transform parent, string[] path, int i)
	{
		if (i < 0) return true;
		return parent != null && parent.name == path[i] && Matches(parent.parent, path, i - 1);
	}

	/// <summary>Prints every shown object as a tree, with what its label or text mesh says.</summary>
	void List()
	{
		output.WriteLine("scene " + Scene);
		foreach (Transform root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)) List(root, 1);
	}

	void List(Transform t, int depth)
	{
		string text = Text(t.gameObject);
		UIButton button = t.GetComponent<UIButton>();
		output.WriteLine(new string(' ', depth * 2) + t.name + (text == null ? "" : ": \"" + text + "\"") + Look(t.gameObject) + (button != null && !button.isEnabled ? " (off)" : ""));
		foreach (Transform child in t) if (child.gameObject.activeSelf) List(child, depth + 1);
	}

	/// <summary>What a person sees of an object besides its text, in brackets: the picture it shows (unless it has the object's
	/// name), a colour other than white, a turn other than none.</summary>
	static string Look(GameObject go)
	{
		string picture = Picture(go);
		UIWidget widget = go.GetComponent<UIWidget>();
		SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
		Color c = widget != null ? widget.color : sprite != null ? sprite.color : Color.white;
		int turn = Mathf.RoundToInt(go.transform.localEulerAngles.z) % 360;
		string look = string.Join(", ", new[] { string.IsNullOrEmpty(picture) || picture == go.name ? null : picture,
			c.r < 1f || c.g < 1f || c.b < 1f ? "#" + Hex(c.r) + Hex(c.g) + Hex(c.b) : null, turn != 0 ? "turned " + turn : null }.Where(s => s != null));
		return look == "" ? "" : " [" + look + "]";
	}

	static string Hex(float v) { return Mathf.RoundToInt(v * 255f).ToString("X2"); }

	/// <summary>The name of the texture or sprite an object shows, or null.</summary>
	static string Picture(GameObject go)
	{
		UITexture texture = go.GetComponent<UITexture>();
		UISprite sprite = go.GetComponent<UISprite>();
		SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
		if (texture != null && texture.mainTexture != null) return texture.mainTexture.name;
		if (sprite != null) return sprite.spriteName;
		return renderer != null && renderer.sprite != null ? renderer.sprite.name : null;
	}

	/// <summary>Prints only the texts a person can read now.</summary>
	void Show()
	{
		foreach (GameObject go in Object.FindObjectsOfType<Transform>().Select(t => t.gameObject))
		{
			string text = Text(go);
			if (!string.IsNullOrEmpty(text)) output.WriteLine(go.name + ": \"" + text + "\"");
		}
	}

	static string Text(GameObject go)
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			UIPanel panel = t.GetComponent<UIPanel>();
			if (t.localScale.x == 0f || t.localScale.y == 0f || panel != null && panel.alpha < 0.01f) return null;
		}
		UILabel label = go.GetComponent<UILabel>();
		if (label != null && label.enabled && label.alpha > 0.01f) return label.text;
		TextMesh mesh = go.GetComponent<TextMesh>();
		if (mesh != null && (go.renderer == null || go.renderer.enabled)) return mesh.text;
		return null;
	}
}
