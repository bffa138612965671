// Stand-in for the Unity engine's camera and its 2D and 3D colliders: an orthographic camera,
// and axis-aligned boxes found by point and by ray.
namespace UnityEngine
{
	/// <summary>Orthographic, looking along +z; the last camera made is Camera.current.</summary>
	public class Camera : Behaviour
	{
		public static Camera current;
		public float orthographicSize = 5;

		public Camera() { current = this; }

		private float UnitsPerPixel { get { return 2 * orthographicSize / Screen.height; } }

		/// <summary>The point's z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
		}

		/// <summary>Straight ahead from the point on the camera's plane.</summary>
		public Ray ScreenPointToRay(Vector3 p)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), new Vector3(0, 0, 1));
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Transform transform;
		public Vector3 point;
		public float distance;
	}

	public class Collider2D : Behaviour { }

	/// <summary>A box of size about its offset, scaled by its transform.</summary>
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public Vector2 offset;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public static class Physics2D
	{
		/// <summary>The active box that holds the point; where several do, the one with the lowest z.</summary>
		public static Collider2D OverlapPoint(Vector2 point)
		{
			Collider2D found = null;
			float foundZ = float.MaxValue;
			foreach(BoxCollider2D box in Object.FindObjectsOfType<BoxCollider2D>()) {
				Vector3 scale = box.transform.lossyScale, pos = box.transform.position;
				Vector2 c = new Vector2(pos.x + box.offset.x * scale.x, pos.y + box.offset.y * scale.y);
				if(box.enabled && pos.z < foundZ
					&& Mathf.Abs(point.x - c.x) <= Mathf.Abs(box.size.x * scale.x) / 2
					&& Mathf.Abs(point.y - c.y) <= Mathf.Abs(box.size.y * scale.y) / 2) {
					found = box;
					foundZ = pos.z;
				}
			}
			return found;
		}
	}

	public static class Physics
	{
		/// <summary>Hits the nearest active box in front of the ray.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			bool any = false;
			foreach(BoxCollider box in Object.FindObjectsOfType<BoxCollider>()) {
				Vector3 scale = box.transform.lossyScale;
				Vector3 c = box.transform.position + Vector3.Scale(box.center, scale);
				Vector3 half = Vector3.Scale(box.size, scale) / 2;
				float near = 0, far = float.MaxValue;
				float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
				float[] lo = { c.x - Mathf.Abs(half.x), c.y - Mathf.Abs(half.y), c.z - Mathf.Abs(half.z) };
				float[] hi = { c.x + Mathf.Abs(half.x), c.y + Mathf.Abs(half.y), c.z + Mathf.Abs(half.z) };
				for(int i = 0; i < 3 && near <= far; i++) {
					if(d[i] == 0) {
						if(o[i] < lo[i] || o[i] > hi[i])
							near = float.MaxValue;
						continue;
					}
					float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
					near = System.Math.Max(near, System.Math.Min(t1, t2));
					far = System.Math.Min(far, System.Math.Max(t1, t2));
				}
				if(box.enabled && near <= far && (!any || near < hit.distance)) {
					any = true;
					hit.transform = box.transform;
					hit.distance = near;
					hit.point = ray.origin + ray.direction * near;
				}
			}
			return any;
		}
	}
}
