// Stand-in for Unity's math value types and statics (vectors, quaternions, colours, Mathf, Rect, Bounds, Matrix4x4, Ray, Random, AnimationCurve, LayerMask): working maths, Unity's conventions.
using System;

namespace UnityEngine
{
	public struct Vector2 : IEquatable<Vector2>
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 one { get { return new Vector2(1f, 1f); } }
		public static Vector2 up { get { return new Vector2(0f, 1f); } }

		public float sqrMagnitude { get { return x * x + y * y; } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
		public Vector2 normalized
		{
			get
			{
				float m = magnitude;
				return m > 1E-05f ? this / m : zero;
			}
		}

		public static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }
		/// <summary>Unsigned angle in degrees (0..180).</summary>
		public static float Angle(Vector2 from, Vector2 to)
		{
			Vector2 a = from.normalized, b = to.normalized;
			return (float)Math.Acos(Mathf.Clamp(a.x * b.x + a.y * b.y, -1f, 1f)) * Mathf.Rad2Deg;
		}
		public static Vector2 ClampMagnitude(Vector2 v, float max) { return v.sqrMagnitude > max * max ? v.normalized * max : v; }

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
		// Unity compares vectors approximately with ==, exactly with Equals.
		public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

		public bool Equals(Vector2 o) { return x.Equals(o.x) && y.Equals(o.y); }
		public override bool Equals(object o) { return o is Vector2 && Equals((Vector2)o); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
	}

	public struct Vector3 : IEquatable<Vector3>
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) { this.x = x; this.y = y; z = 0f; }

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public Vector3 normalized
		{
			get
			{
				float m = magnitude;
				return m > 1E-05f ? this / m : zero;
			}
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public static Vector3 ClampMagnitude(Vector3 v, float max) { return v.sqrMagnitude > max * max ? v.normalized * max : v; }
		/// <summary>Component-wise product.</summary>
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

		public bool Equals(Vector3 o) { return x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z); }
		public override bool Equals(object o) { return o is Vector3 && Equals((Vector3)o); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		/// <summary>Unity's order: rotate about Z, then X, then Y (degrees).</summary>
		public static Quaternion Euler(float x, float y, float z)
		{
			double hx = x * Math.PI / 360.0, hy = y * Math.PI / 360.0, hz = z * Math.PI / 360.0;
			Quaternion qx = new Quaternion((float)Math.Sin(hx), 0f, 0f, (float)Math.Cos(hx));
			Quaternion qy = new Quaternion(0f, (float)Math.Sin(hy), 0f, (float)Math.Cos(hy));
			Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(hz), (float)Math.Cos(hz));
			return qy * qx * qz;
		}
		public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }

		internal static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		/// <summary>Euler angles in degrees, each in 0..360, in Unity's Z-X-Y convention.</summary>
		public Vector3 eulerAngles
		{
			get
			{
				double m12 = 2.0 * (y * z - w * x), ex, ey, ez;
				if (m12 > 0.999999)
				{
					ex = -Math.PI / 2; ez = 0; ey = Math.Atan2(-2.0 * (x * z - w * y), 1.0 - 2.0 * (y * y + z * z));
				}
				else if (m12 < -0.999999)
				{
					ex = Math.PI / 2; ez = 0; ey = Math.Atan2(-2.0 * (x * z - w * y), 1.0 - 2.0 * (y * y + z * z));
				}
				else
				{
					ex = Math.Asin(-m12);
					ey = Math.Atan2(2.0 * (x * z + w * y), 1.0 - 2.0 * (x * x + y * y));
					ez = Math.Atan2(2.0 * (x * y + w * z), 1.0 - 2.0 * (x * x + z * z));
				}
				return new Vector3(Deg360(ex), Deg360(ey), Deg360(ez));
			}
		}
		static float Deg360(double rad)
		{
			double d = rad * 180.0 / Math.PI % 360.0;
			if (d < 0) d += 360.0;
			float f = (float)d + 0f;
			return f >= 360f ? 0f : f;
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			// v + 2w(q x v) + 2 q x (q x v)
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2f;
			return v + t * q.w + Vector3.Cross(u, t);
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Rad2Deg = 57.29578f;

		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int i) { return Math.Abs(i); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01(float v) { return v < 0f ? 0f : v > 1f ? 1f : v; }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		/// <summary>Nearest int; halves go to the even one (as Unity).</summary>
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		/// <summary>1 for zero or positive, -1 for negative (as Unity).</summary>
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		/// <summary>Lerp that goes the short way round 360 degrees.</summary>
		public static float LerpAngle(float a, float b, float t)
		{
			float d = (b - a) % 360f;
			if (d < 0f) d += 360f;
			if (d > 180f) d -= 360f;
			return a + d * Clamp01(t);
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Vector4
	{
		public float x, y, z, w;

		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	}

	public struct Bounds
	{
		public Vector3 center, extents;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

		public Vector3 size { get { return extents * 2f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
		public bool Contains(Vector3 p)
		{
			Vector3 lo = min, hi = max;
			return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
		}
	}

	/// <summary>4x4 matrix acting on column vectors (what Camera.cameraToWorldMatrix needs).</summary>
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

		/// <summary>Translation * rotation * scale.</summary>
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Matrix4x4 m = new Matrix4x4();
			Vector3 cx = q * new Vector3(s.x, 0f, 0f), cy = q * new Vector3(0f, s.y, 0f), cz = q * new Vector3(0f, 0f, s.z);
			m.m00 = cx.x; m.m10 = cx.y; m.m20 = cx.z;
			m.m01 = cy.x; m.m11 = cy.y; m.m21 = cy.z;
			m.m02 = cz.x; m.m12 = cz.y; m.m22 = cz.z;
			m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
			m.m33 = 1f;
			return m;
		}

		/// <summary>Transforms a point, with the projective divide.</summary>
		public Vector3 MultiplyPoint(Vector3 p)
		{
			Vector3 v = new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + m03, m10 * p.x + m11 * p.y + m12 * p.z + m13, m20 * p.x + m21 * p.y + m22 * p.z + m23);
			float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
			// When w is 0, this stub returns the point without the divide. Unity's MultiplyPoint
			// always multiplies by 1 / w, so there the result becomes infinite or NaN.
			return w == 1f || w == 0f ? v : v / w;
		}
	}

	public struct Ray
	{
		Vector3 _origin, _direction;

		public Ray(Vector3 origin, Vector3 direction) { _origin = origin; _direction = direction.normalized; }

		public Vector3 origin { get { return _origin; } }
		public Vector3 direction { get { return _direction; } }
	}

	/// <summary>Unity's Random on a System.Random; seed makes runs repeatable.</summary>
	public static class Random
	{
		/// <summary>
		/// Both Range overloads draw from this generator. NextDouble stays below 1, so the float
		/// Range never returns max itself, unlike Unity's, where max is inclusive. A given seed
		/// also yields a different sequence from Unity's generator.
		/// </summary>
		static System.Random rng = new System.Random();
		static int _seed;

		public static int seed { get { return _seed; } set { _seed = value; rng = new System.Random(value); } }
		/// <summary>Integer in [min, max) (min when the range is empty).</summary>
		public static int Range(int min, int max) { return min < max ? rng.Next(min, max) : min; }
		/// <summary>Float in [min, max].</summary>
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;

		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	/// <summary>Curve through its keys (Hermite segments from the keys' tangents, as Unity), clamped to the first and last key.</summary>
	[System.Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

		/// <summary>A straight line: both tangents are the slope.</summary>
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (time > b.time) continue;
				float dt = b.time - a.time;
				if (dt <= 0f) return b.value;
				float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
				return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt
					+ (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
			}
			return keys[keys.Length - 1].value;
		}
	}

	public struct LayerMask
	{
		// Unity's built-in layers; the host names the project's own layers with SetLayerName.
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

		public int value;

		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }

		/// <summary>Layer index of a name, or -1.</summary>
		public static int NameToLayer(string name)
		{
			if (string.IsNullOrEmpty(name)) return -1;
			return Array.IndexOf(names, name);
		}
		/// <summary>For the host: name a user layer (8..31), as the project's tag manager would.</summary>
		public static void SetLayerName(int layer, string name) { names[layer] = name; }
	}
}
