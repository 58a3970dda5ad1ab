// Stand-in for Unity's physics: colliders, Rigidbody2D, and Physics/Physics2D queries tested against world-space shapes taken from transforms.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>A 3D collider; subclasses give the shape.</summary>
	public class Collider : Component
	{
		public bool enabled = true;
		internal virtual bool Cast(Ray ray, float maxDistance, out RaycastHit hit) { hit = default(RaycastHit); return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		// The ray is taken into the box's local space, where the box is axis-aligned; the ray parameter is kept by the affine map.
		internal override bool Cast(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			// A box scaled to nothing across the screen has no face to hit.
			Vector3 scale = transform.lossyScale;
			if (scale.x == 0f || scale.y == 0f) return false;
			Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			float t;
			if (!PhysicsShapes.Slab(o, d, center - size * 0.5f, center + size * 0.5f, 3, maxDistance, out t)) return false;
			hit = new RaycastHit(this, ray.origin + ray.direction * t, t, Vector2.zero);
			return true;
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		// Ray against each world-space triangle (both faces); the nearest hit's uv is interpolated from its corners.
		internal override bool Cast(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			if (sharedMesh == null) return false;
			Vector3[] v = sharedMesh.vertices.Select(x => transform.TransformPoint(x)).ToArray();
			int[] tri = sharedMesh.triangles;
			Vector2[] uv = sharedMesh.uv;
			bool found = false;
			for (int i = 0; i + 2 < tri.Length; i += 3)
			{
				Vector3 a = v[tri[i]], e1 = v[tri[i + 1]] - a, e2 = v[tri[i + 2]] - a;
				Vector3 p = Vector3.Cross(ray.direction, e2);
				float det = PhysicsShapes.Dot(e1, p);
				if (det == 0f) continue;
				Vector3 s = ray.origin - a, q = Vector3.Cross(s, e1);
				float u = PhysicsShapes.Dot(s, p) / det, w = PhysicsShapes.Dot(ray.direction, q) / det, t = PhysicsShapes.Dot(e2, q) / det;
				if (u < 0f || w < 0f || u + w > 1f || t < 0f || t > maxDistance || (found && t >= hit.distance)) continue;
				Vector2 tc = uv.Length == v.Length ? uv[tri[i]] * (1f - u - w) + uv[tri[i + 1]] * u + uv[tri[i + 2]] * w : Vector2.zero;
				hit = new RaycastHit(this, ray.origin + ray.direction * t, t, tc);
				found = true;
			}
			return found;
		}
	}

	/// <summary>A 2D collider in the XY plane; subclasses give the shape.</summary>
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Bounds bounds { get { return PhysicsShapes.Box(WorldPoints()); } }
		/// <summary>World distance from p to the shape, 0 inside.</summary>
		internal virtual float Distance(Vector2 p) { return float.PositiveInfinity; }
		/// <summary>First fraction of the segment a→b inside the shape (0 when a is inside).</summary>
		internal virtual bool Cast(Vector2 a, Vector2 b, out float fraction) { fraction = 0f; return false; }
		internal virtual Vector3[] WorldPoints() { return new[] { transform.position }; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		Vector3 Local(Vector2 p) { return transform.InverseTransformPoint(new Vector3(p.x, p.y, transform.position.z)); }

		internal override float Distance(Vector2 p)
		{
			Vector3 l = Local(p);
			Vector3 c = new Vector3(Mathf.Clamp(l.x, -size.x * 0.5f, size.x * 0.5f), Mathf.Clamp(l.y, -size.y * 0.5f, size.y * 0.5f), l.z);
			return c.x == l.x && c.y == l.y ? 0f : Vector2.Distance(p, transform.TransformPoint(c));
		}

		internal override bool Cast(Vector2 a, Vector2 b, out float fraction)
		{
			Vector3 la = Local(a);
			return PhysicsShapes.Slab(la, Local(b) - la, -size * 0.5f, size * 0.5f, 2, 1f, out fraction);
		}

		internal override Vector3[] WorldPoints()
		{
			Vector3[] p = new Vector3[4];
			for (int i = 0; i < 4; i++)
				p[i] = transform.TransformPoint(new Vector3(size.x * ((i & 1) == 0 ? -0.5f : 0.5f), size.y * ((i & 2) == 0 ? -0.5f : 0.5f), 0f));
			return p;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		Vector2 Center { get { return transform.position; } }
		internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }

		internal override float Distance(Vector2 p) { return Mathf.Max(0f, Vector2.Distance(p, Center) - WorldRadius); }

		internal override bool Cast(Vector2 a, Vector2 b, out float fraction)
		{
			fraction = 0f;
			Vector2 f = a - Center, d = b - a;
			float r = WorldRadius, C = f.sqrMagnitude - r * r;
			if (C <= 0f) return true;
			float A = d.sqrMagnitude, B = 2f * (f.x * d.x + f.y * d.y), disc = B * B - 4f * A * C;
			if (A == 0f || disc < 0f) return false;
			fraction = (-B - Mathf.Sqrt(disc)) / (2f * A);
			return fraction >= 0f && fraction <= 1f;
		}

		internal override Vector3[] WorldPoints()
		{
			Vector3 c = transform.position;
			float r = WorldRadius;
			return new[] { c - new Vector3(r, r, 0f), c + new Vector3(r, r, 0f) };
		}
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public bool isKinematic;
		Vector2 force;

		/// <summary>Applied to the velocity at the next physics step, as Unity does.</summary>
		public void AddForce(Vector2 f) { force += f; }

		/// <summary>One physics step for a dynamic body: the added forces change the velocity, which moves the
		/// body; a move along one axis that would push its collider deeper into a solid one is undone and stops that axis.</summary>
		internal void Step(float dt)
		{
			Vector2 f = force;
			force = Vector2.zero;
			if (isKinematic) return;
			velocity += f * dt;
			Collider2D own = GetComponent<Collider2D>();
			if (Move(new Vector2(velocity.x * dt, 0f), own)) velocity.x = 0f;
			if (Move(new Vector2(0f, velocity.y * dt), own)) velocity.y = 0f;
		}

		bool Move(Vector2 delta, Collider2D own)
		{
			if (delta.x == 0f && delta.y == 0f) return false;
			Vector3 from = transform.position;
			transform.position = from + (Vector3)delta;
			if (own == null || !own.enabled) return false;
			// The body's own shape is taken as a circle of its smaller half-extent.
			float r = Mathf.Min(own.bounds.extents.x, own.bounds.extents.y);
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
			{
				if (!c.enabled || c.isTrigger) continue;
				Rigidbody2D body = c.GetComponentInParent<Rigidbody2D>();
				if (body == this || (body != null && !body.isKinematic)) continue;
				float after = c.Distance(transform.position);
				if (after < r && after < c.Distance(from))
				{
					transform.position = from;
					return true;
				}
			}
			return false;
		}
	}

	public struct RaycastHit
	{
		internal RaycastHit(Collider c, Vector3 p, float d, Vector2 uv) { collider = c; point = p; distance = d; textureCoord = uv; }
		public Collider collider { get; private set; }
		public Vector3 point { get; private set; }
		public float distance { get; private set; }
		public Vector2 textureCoord { get; private set; }
	}

	public struct RaycastHit2D
	{
		internal RaycastHit2D(Collider2D c, Vector2 p, float f, float d) { collider = c; point = p; fraction = f; distance = d; }
		public Collider2D collider { get; private set; }
		public Vector2 point { get; private set; }
		public float fraction { get; private set; }
		public float distance { get; private set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D h) { return h.collider != null; }
	}

	public static class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			RaycastHit[] all = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = all.Length > 0 ? all[0] : default(RaycastHit);
			return all.Length > 0;
		}

		/// <summary>Every enabled collider on an active object in the mask that the ray meets, nearest first.</summary>
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				RaycastHit h;
				if (c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Cast(ray, maxDistance, out h)) hits.Add(h);
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
	}

	public static class Physics2D
	{
		const int DefaultRaycastLayers = ~(1 << 2);

		// Enabled colliders on active objects in the mask; among equals, the one nearest the camera (lowest z) first.
		static IEnumerable<Collider2D> Candidates(int mask)
		{
			return Object.FindObjectsOfType<Collider2D>()
				.Where(c => c.enabled && c.gameObject.activeInHierarchy && (mask & (1 << c.gameObject.layer)) != 0)
				.OrderBy(c => c.transform.position.z);
		}

		/// <summary>The first collider met going from start to end; a zero-length segment tests the point.</summary>
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit2D best = default(RaycastHit2D);
			foreach (Collider2D c in Candidates(layerMask))
			{
				float f;
				if (c.Cast(start, end, out f) && (!best || f < best.fraction))
					best = new RaycastHit2D(c, start + (end - start) * f, f, (end - start).magnitude * f);
			}
			return best;
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			return OverlapCircleAll(point, radius, layerMask).FirstOrDefault();
		}

		/// <summary>Every collider within radius of point, nearest first.</summary>
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			return Candidates(layerMask).Where(c => c.Distance(point) <= radius).OrderBy(c => c.Distance(point)).ToArray();
		}
	}

	/// <summary>Shared geometry for the colliders and the camera.</summary>
	internal static class PhysicsShapes
	{
		internal static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

		static float Axis(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

		/// <summary>Slab test of o + t·d against the box [min, max] on the first n axes, for t in [0, tMax].</summary>
		internal static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, int n, float tMax, out float t)
		{
			float lo = 0f, hi = tMax;
			t = 0f;
			for (int i = 0; i < n; i++)
			{
				float oi = Axis(o, i), di = Axis(d, i), a = Axis(min, i), b = Axis(max, i);
				if (di == 0f)
				{
					if (oi < a || oi > b) return false;
					continue;
				}
				float t1 = (a - oi) / di, t2 = (b - oi) / di;
				lo = Mathf.Max(lo, Mathf.Min(t1, t2));
				hi = Mathf.Min(hi, Mathf.Max(t1, t2));
				if (lo > hi) return false;
			}
			t = lo;
			return true;
		}

		internal static Bounds Box(Vector3[] p)
		{
			Vector3 min = p[0], max = p[0];
			foreach (Vector3 v in p)
			{
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}
}
