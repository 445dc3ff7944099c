// Stand-in for Unity's Mesh and MeshFilter (not the real engine): vertex data kept for bounds and raycasts.
using System;

namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] mVertices = new Vector3[0], mNormals = new Vector3[0];
		Vector2[] mUv = new Vector2[0];
		Vector4[] mTangents = new Vector4[0];
		int[] mTriangles = new int[0];

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		// arrays handed out and taken in are copies, as in Unity
		public Vector3[] vertices { get { return Copy(mVertices); } set { mVertices = Copy(value); RecalculateBounds(); } }
		public Vector2[] uv { get { return Copy(mUv); } set { mUv = Copy(value); } }
		public int[] triangles { get { return Copy(mTriangles); } set { mTriangles = Copy(value); } }
		public Vector3[] normals { get { return Copy(mNormals); } set { mNormals = Copy(value); } }
		public Vector4[] tangents { get { return Copy(mTangents); } set { mTangents = Copy(value); } }
		public Bounds bounds { get; set; }

		internal Vector3[] Verts { get { return mVertices; } }
		internal Vector2[] Uvs { get { return mUv; } }
		internal int[] Tris { get { return mTriangles; } }

		public void Clear()
		{
			mVertices = new Vector3[0]; mNormals = new Vector3[0]; mUv = new Vector2[0];
			mTangents = new Vector4[0]; mTriangles = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (mVertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(mVertices[0], Vector3.zero);
			foreach (Vector3 v in mVertices) b.Encapsulate(v);
			bounds = b;
		}

		// each vertex gets the sum of its triangles' face normals, normalised
		public void RecalculateNormals()
		{
			mNormals = new Vector3[mVertices.Length];
			for (int i = 0; i + 2 < mTriangles.Length; i += 3)
			{
				Vector3 a = mVertices[mTriangles[i]];
				Vector3 n = Vector3.Cross(mVertices[mTriangles[i + 1]] - a, mVertices[mTriangles[i + 2]] - a).normalized;
				for (int k = 0; k < 3; k++) mNormals[mTriangles[i + k]] += n;
			}
			for (int i = 0; i < mNormals.Length; i++) mNormals[i] = mNormals[i].normalized;
		}

		internal Mesh Copy()
		{
			return new Mesh { name = name, mVertices = Copy(mVertices), mNormals = Copy(mNormals), mUv = Copy(mUv), mTangents = Copy(mTangents), mTriangles = Copy(mTriangles), bounds = bounds };
		}
	}

	public class MeshFilter : Component
	{
		[NonSerialized] bool mInstanced;

		public Mesh sharedMesh { get; set; }

		// the first read gives this filter a mesh of its own (a copy of the shared one)
		public Mesh mesh
		{
			get
			{
				if (!mInstanced)
				{
					sharedMesh = sharedMesh != null ? sharedMesh.Copy() : new Mesh();
					mInstanced = true;
				}
				return sharedMesh;
			}
			set { sharedMesh = value; mInstanced = true; }
		}
	}
}
