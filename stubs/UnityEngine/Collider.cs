// Stand-in for Unity's colliders (not the real engine): shapes kept for bounds and raycasts, no simulation.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MeshCollider : Collider
	{
		Mesh mMesh;

		// without one set, the mesh of this object's MeshFilter, as Unity takes it when the collider is added
		public Mesh sharedMesh
		{
			get
			{
				if (mMesh == null)
				{
					MeshFilter f = GetComponent<MeshFilter>();
					if (f != null) mMesh = f.sharedMesh;
				}
				return mMesh;
			}
			set { mMesh = value; }
		}
	}

	public class Collider2D : Behaviour
	{
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		public Vector2 offset { get; set; }

		// world-space box around the rectangle, z from the transform
		public override Bounds bounds { get { return Bounds.Transformed(new Bounds(offset, size), transform); } }
	}
}
