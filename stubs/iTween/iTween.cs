// Stand-in for iTween: each call adds an iTween component to the target that runs one real tween (move, scale, rotate, value, fade, punch, shake) over frames.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInSine, easeOutSine, easeInOutSine, easeInQuad, easeOutQuad, easeInOutQuad, easeOutCubic, easeOutQuint, easeInExpo, easeOutExpo, easeInOutExpo, easeOutBounce, easeOutElastic, easeInBack }
	public enum LoopType { none, loop, pingPong }

	enum Kind { MoveTo, MoveBy, ScaleTo, ScaleBy, RotateTo, RotateBy, ValueTo, FadeTo, PunchPosition, PunchScale, ShakePosition, ShakeRotation, ShakeScale }

	Kind kind;
	Hashtable args;
	string tweenName;
	float time, delay, waited, elapsed;
	EaseType ease;
	LoopType loop;
	bool local, running, reverse, stopped;
	// Absolute tweens go from -> to (ValueTo and FadeTo use x); offset tweens use to as their amount.
	Vector3 from, to, applied, startLocal, lastLocal;
	Quaternion startRot, lastRot;

	public static Hashtable Hash(params object[] a)
	{
		Hashtable h = new Hashtable();
		// An odd last item is dropped here; iTween's own Hash instead logs an error and returns
		// null when the count is odd.
		for (int i = 0; i + 1 < a.Length; i += 2) h[a[i]] = a[i + 1];
		return h;
	}

	public static void MoveTo(GameObject g, Hashtable a) { Launch(g, a, Kind.MoveTo); }
	public static void MoveTo(GameObject g, Vector3 position, float time) { MoveTo(g, Hash("position", position, "time", time)); }
	public static void MoveBy(GameObject g, Hashtable a) { Launch(g, a, Kind.MoveBy); }
	public static void MoveBy(GameObject g, Vector3 amount, float time) { MoveBy(g, Hash("amount", amount, "time", time)); }
	public static void ScaleTo(GameObject g, Hashtable a) { Launch(g, a, Kind.ScaleTo); }
	public static void ScaleTo(GameObject g, Vector3 scale, float time) { ScaleTo(g, Hash("scale", scale, "time", time)); }
	public static void ScaleBy(GameObject g, Hashtable a) { Launch(g, a, Kind.ScaleBy); }
	public static void RotateTo(GameObject g, Hashtable a) { Launch(g, a, Kind.RotateTo); }
	public static void RotateBy(GameObject g, Hashtable a) { Launch(g, a, Kind.RotateBy); }
	public static void ValueTo(GameObject g, Hashtable a) { Launch(g, a, Kind.ValueTo); }
	public static void FadeTo(GameObject g, Hashtable a) { Launch(g, a, Kind.FadeTo); }
	public static void PunchPosition(GameObject g, Hashtable a) { Launch(g, a, Kind.PunchPosition); }
	public static void PunchPosition(GameObject g, Vector3 amount, float time) { PunchPosition(g, Hash("amount", amount, "time", time)); }
	public static void PunchScale(GameObject g, Hashtable a) { Launch(g, a, Kind.PunchScale); }
	public static void PunchScale(GameObject g, Vector3 amount, float time) { PunchScale(g, Hash("amount", amount, "time", time)); }
	public static void ShakePosition(GameObject g, Vector3 amount, float time) { Launch(g, Hash("amount", amount, "time", time), Kind.ShakePosition); }
	public static void ShakeRotation(GameObject g, Hashtable a) { Launch(g, a, Kind.ShakeRotation); }
	public static void ShakeRotation(GameObject g, Vector3 amount, float time) { ShakeRotation(g, Hash("amount", amount, "time", time)); }
	public static void ShakeScale(GameObject g, Hashtable a) { Launch(g, a, Kind.ShakeScale); }
	public static void ShakeScale(GameObject g, Vector3 amount, float time) { ShakeScale(g, Hash("amount", amount, "time", time)); }

	public static void Stop(GameObject g) { foreach (iTween t in g.GetComponents<iTween>()) t.Kill(); }
	public static void StopByName(string name) { foreach (iTween t in FindObjectsOfType<iTween>()) if (t.tweenName == name) t.Kill(); }
	public static void StopByName(GameObject g, string name) { foreach (iTween t in g.GetComponents<iTween>()) if (t.tweenName == name) t.Kill(); }

	static void Launch(GameObject g, Hashtable a, Kind k)
	{
		iTween t = g.AddComponent<iTween>();
		t.kind = k;
		t.args = a;
		// Only time is read here; the speed key, which iTween uses in place of time, and keys such
		// as ignoretimescale and onstart are not read by this stub.
		t.time = t.F("time", 1f);
		t.delay = t.F("delay", 0f);
		t.ease = a.Contains("easetype") ? (EaseType)a["easetype"] : EaseType.easeOutExpo;
		t.loop = a.Contains("looptype") ? (LoopType)a["looptype"] : LoopType.none;
		t.tweenName = a["name"] as string;
		t.local = a.Contains("islocal") && (bool)a["islocal"];
	}

	void Kill()
	{
		stopped = true;
		Destroy(this);
	}

	void Update()
	{
		if (stopped) return;
		if (!running)
		{
			waited += Time.deltaTime;
			if (waited < delay) return;
			Begin();
			elapsed = waited - delay;
		}
		else elapsed += Time.deltaTime;
		if (elapsed < time)
		{
			Apply(elapsed / time);
			return;
		}
		// The end of a run lands exactly on its end value; loops go on from there.
		Apply(1f);
		if (stopped) return;
		if (loop == LoopType.none) Kill();
		else
		{
			elapsed = time > 0f ? elapsed - time : 0f;
			if (loop == LoopType.pingPong) reverse = !reverse;
		}
		Call("oncomplete", "oncompletetarget", args["oncompleteparams"]);
	}

	/// <summary>Takes the start values when the delay is over; a running tween of the same kind on the object gives way.</summary>
	void Begin()
	{
		running = true;
		if (kind != Kind.ValueTo)
			foreach (iTween o in GetComponents<iTween>())
				if (o != this && o.running && !o.stopped && o.kind == kind) o.Kill();
		Transform tr = transform;
		switch (kind)
		{
			case Kind.MoveTo:
				from = local ? tr.localPosition : tr.position;
				// Only position, x, y and z are read here; iTween's MoveTo also follows keys such
				// as path, looktarget and orienttopath.
				to = Axes(V("position", from));
				break;
			case Kind.ScaleTo:
				from = tr.localScale;
				to = Axes(V("scale", from));
				break;
			case Kind.ScaleBy:
				from = tr.localScale;
				to = Vector3.Scale(from, Axes(V("amount", Vector3.one)));
				break;
			case Kind.RotateTo:
				from = local ? tr.localEulerAngles : tr.eulerAngles;
				// Target angles come only from x, y and z in this stub, which ignores the rotation
				// key that iTween's RotateTo takes. Without x, y or z, Axes returns from
				// unchanged, so Turn gives 0 on each axis and the object does not turn.
				Vector3 r = Axes(from);
				to = from + new Vector3(Turn(from.x, r.x), Turn(from.y, r.y), Turn(from.z, r.z));
				break;
			case Kind.ValueTo:
				// ValueTo tweens only floats here; iTween's ValueTo also takes Vector2, Vector3,
				// Color and Rect values, and Convert.ToSingle here throws on those.
				from = new Vector3(F("from", 0f), 0f, 0f);
				to = new Vector3(F("to", 0f), 0f, 0f);
				break;
			case Kind.FadeTo:
				Renderer first = GetComponentInChildren<Renderer>();
				from = new Vector3(first == null ? 1f : GetAlpha(first), 0f, 0f);
				to = new Vector3(F("alpha", F("amount", 0f)), 0f, 0f);
				break;
			default:
				to = Axes(V("amount", Vector3.zero));
				if (kind == Kind.RotateBy) to *= 360f;
				startLocal = lastLocal = Channel() == 's' ? tr.localScale : tr.localPosition;
				startRot = lastRot = tr.localRotation;
				break;
		}
	}

	/// <summary>Sets the tweened property for progress t (0..1) of the current run.</summary>
	void Apply(float t)
	{
		Transform tr = transform;
		float p = reverse ? 1f - t : t;
		float e = Ease(ease, p);
		switch (kind)
		{
			case Kind.MoveTo:
				if (local) tr.localPosition = Lerp(from, to, e);
				else tr.position = Lerp(from, to, e);
				break;
			case Kind.ScaleTo:
			case Kind.ScaleBy:
				tr.localScale = Lerp(from, to, e);
				break;
			case Kind.RotateTo:
				if (local) tr.localEulerAngles = Lerp(from, to, e);
				else tr.eulerAngles = Lerp(from, to, e);
				break;
			case Kind.ValueTo:
				break;
			case Kind.FadeTo:
				foreach (Renderer rend in GetComponentsInChildren<Renderer>()) SetAlpha(rend, Lerp(from.x, to.x, e));
				break;
			case Kind.MoveBy:
			case Kind.RotateBy:
				Offset(to * e);
				break;
			case Kind.PunchPosition:
			case Kind.PunchScale:
				// A bounce that dies away and is back at zero at both ends.
				Offset(p <= 0f || p >= 1f ? Vector3.zero : to * ((float)Math.Sin(p * Math.PI * 6.0) * (1f - p) * (1f - p)));
				break;
			default:
				// Shakes: random offsets within the amount, shrinking to zero.
				Offset(p <= 0f || p >= 1f ? Vector3.zero : new Vector3(to.x * UnityEngine.Random.Range(-1f, 1f), to.y * UnityEngine.Random.Range(-1f, 1f), to.z * UnityEngine.Random.Range(-1f, 1f)) * (1f - p));
				break;
		}
		if (stopped) return;
		Call("onupdate", "onupdatetarget", kind == Kind.ValueTo ? Lerp(from.x, to.x, e) : args["onupdateparams"]);
	}

	char Channel()
	{
		if (kind == Kind.PunchScale || kind == Kind.ShakeScale) return 's';
		return kind == Kind.RotateBy || kind == Kind.ShakeRotation ? 'r' : 'p';
	}

	/// <summary>Moves the property by the change of offset since last frame, so other motion adds up;
	/// back at zero offset, an object nobody else touched gets its exact start value again.</summary>
	void Offset(Vector3 offset)
	{
		Transform tr = transform;
		Vector3 d = offset - applied;
		applied = offset;
		bool zero = offset.x == 0f && offset.y == 0f && offset.z == 0f;
		switch (Channel())
		{
			case 's':
				tr.localScale = zero && Same(tr.localScale, lastLocal) ? startLocal : tr.localScale + d;
				lastLocal = tr.localScale;
				break;
			case 'r':
				Quaternion q = tr.localRotation;
				if (zero && q.x == lastRot.x && q.y == lastRot.y && q.z == lastRot.z && q.w == lastRot.w) tr.localRotation = startRot;
				else tr.Rotate(d);
				lastRot = tr.localRotation;
				break;
			default:
				if (zero && Same(tr.localPosition, lastLocal)) tr.localPosition = startLocal;
				else tr.Translate(d);
				lastLocal = tr.localPosition;
				break;
		}
	}

	void Call(string key, string targetKey, object param)
	{
		string method = args[key] as string;
		if (method == null) return;
		GameObject target = args[targetKey] as GameObject ?? gameObject;
		if (target != null) target.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
	}

	float F(string key, float d) { return args.Contains(key) ? Convert.ToSingle(args[key]) : d; }
	Vector3 V(string key, Vector3 d) { return args[key] is Vector3 v ? v : d; }

	/// <summary>Replaces the axes given as "x", "y", "z".</summary>
	Vector3 Axes(Vector3 v)
	{
		return new Vector3(F("x", v.x), F("y", v.y), F("z", v.z));
	}

	static bool Same(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
	static float Turn(float a, float b) { return ((b - a) % 360f + 540f) % 360f - 180f; }
	static float Lerp(float a, float b, float e) { return e == 1f ? b : a + (b - a) * e; }
	static Vector3 Lerp(Vector3 a, Vector3 b, float e) { return new Vector3(Lerp(a.x, b.x, e), Lerp(a.y, b.y, e), Lerp(a.z, b.z, e)); }

	static float GetAlpha(Renderer r) { return r is SpriteRenderer s ? s.color.a : r.material.color.a; }

	static void SetAlpha(Renderer r, float a)
	{
		if (r is SpriteRenderer s)
		{
			Color c = s.color;
			c.a = a;
			s.color = c;
		}
		else
		{
			Color c = r.material.color;
			c.a = a;
			r.material.color = c;
		}
	}

	/// <summary>Eased progress: 0 at p = 0 and 1 at p = 1.</summary>
	static float Ease(EaseType type, float p)
	{
		if (p <= 0f) return 0f;
		if (p >= 1f) return 1f;
		double x = p;
		double q = 1.0 - x;
		switch (type)
		{
			case EaseType.easeInSine: return (float)(1.0 - Math.Cos(x * Math.PI / 2.0));
			case EaseType.easeOutSine: return (float)Math.Sin(x * Math.PI / 2.0);
			case EaseType.easeInOutSine: return (float)((1.0 - Math.Cos(x * Math.PI)) / 2.0);
			case EaseType.easeInQuad: return (float)(x * x);
			case EaseType.easeOutQuad: return (float)(1.0 - q * q);
			case EaseType.easeInOutQuad: return (float)(x < 0.5 ? 2.0 * x * x : 1.0 - 2.0 * q * q);
			case EaseType.easeOutCubic: return (float)(1.0 - q * q * q);
			case EaseType.easeOutQuint: return (float)(1.0 - q * q * q * q * q);
			case EaseType.easeInExpo: return (float)Math.Pow(2.0, 10.0 * x - 10.0);
			case EaseType.easeOutExpo: return (float)(1.0 - Math.Pow(2.0, -10.0 * x));
			case EaseType.easeInOutExpo: return (float)(x < 0.5 ? Math.Pow(2.0, 20.0 * x - 10.0) / 2.0 : 1.0 - Math.Pow(2.0, 10.0 - 20.0 * x) / 2.0);
			case EaseType.easeOutBounce:
				if (x < 1.0 / 2.75) return (float)(7.5625 * x * x);
				if (x < 2.0 / 2.75) { x -= 1.5 / 2.75; return (float)(7.5625 * x * x + 0.75); }
				if (x < 2.5 / 2.75) { x -= 2.25 / 2.75; return (float)(7.5625 * x * x + 0.9375); }
				x -= 2.625 / 2.75;
				return (float)(7.5625 * x * x + 0.984375);
			case EaseType.easeOutElastic: return (float)(Math.Pow(2.0, -10.0 * x) * Math.Sin((x * 10.0 - 0.75) * 2.0 * Math.PI / 3.0) + 1.0);
			case EaseType.easeInBack: return (float)(2.70158 * x * x * x - 1.70158 * x * x);
			default: return p;
		}
	}
}
