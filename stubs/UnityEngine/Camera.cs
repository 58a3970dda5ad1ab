// Stand-in for Unity's Camera: an orthographic view that maps screen, viewport and world points from its transform; nothing is drawn.
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>Half the view height in world units.</summary>
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public RenderTexture targetTexture;

		/// <summary>The enabled camera tagged "MainCamera", else the first enabled camera.</summary>
		public static Camera main
		{
			get
			{
				Camera[] all = Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
				return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
			}
		}

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }
		public Matrix4x4 cameraToWorldMatrix { get { return Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1f, 1f, -1f)); } }

		public void Render() { }

		/// <summary>x and y from 0 to 1 across the view, z the distance along the camera's forward axis.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Transform t = transform;
			float h = orthographicSize, w = h * aspect;
			return t.position + t.right * ((v.x * 2f - 1f) * w) + t.up * ((v.y * 2f - 1f) * h) + t.forward * v.z;
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Transform t = transform;
			Vector3 d = p - t.position;
			float h = orthographicSize, w = h * aspect;
			return new Vector3((PhysicsShapes.Dot(d, t.right) / w + 1f) * 0.5f, (PhysicsShapes.Dot(d, t.up) / h + 1f) * 0.5f, PhysicsShapes.Dot(d, t.forward));
		}

		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }

		/// <summary>Orthographic: starts at the screen point on the near plane and runs along the camera's forward axis.</summary>
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward); }
	}
}
