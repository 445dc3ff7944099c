// Stand-in for Unity's Physics raycasts (not the real engine): rays against the triangles of mesh colliders.
namespace UnityEngine
{
	public static class Physics
	{
		// nearest hit on an enabled MeshCollider of an active object on one of the mask's layers
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			Vector3 o = ray.origin, dir = ray.direction;
			foreach (MeshCollider c in Object.FindObjectsOfType<MeshCollider>())
			{
				if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0 || c.sharedMesh == null)
					continue;
				Vector3[] v = c.sharedMesh.Verts;
				Vector2[] uv = c.sharedMesh.Uvs;
				int[] tri = c.sharedMesh.Tris;
				Transform t = c.transform;
				for (int i = 0; i + 2 < tri.Length; i += 3)
				{
					// Moller-Trumbore; both faces count
					Vector3 a = t.TransformPoint(v[tri[i]]);
					Vector3 e1 = t.TransformPoint(v[tri[i + 1]]) - a, e2 = t.TransformPoint(v[tri[i + 2]]) - a;
					Vector3 p = Vector3.Cross(dir, e2);
					float det = Vector3.Dot(e1, p);
					if (det > -1e-12f && det < 1e-12f) continue;
					Vector3 s = o - a;
					float u = Vector3.Dot(s, p) / det;
					if (u < 0f || u > 1f) continue;
					Vector3 q = Vector3.Cross(s, e1);
					float w = Vector3.Dot(dir, q) / det;
					if (w < 0f || u + w > 1f) continue;
					float d = Vector3.Dot(e2, q) / det;
					if (d < 0f || d > maxDistance || (found && d >= hitInfo.distance)) continue;
					found = true;
					hitInfo.distance = d;
					hitInfo.textureCoord = uv.Length == v.Length ? uv[tri[i]] * (1f - u - w) + uv[tri[i + 1]] * u + uv[tri[i + 2]] * w : Vector2.zero;
				}
			}
			return found;
		}
	}
}
