using UnityEngine;

/// <summary>
/// A sprite shown as a clockwise sweep from the top, VisibleAmount 0..1 of a full turn. Its
/// geometry (16 vertices in four quadrant quads) comes from tk2dRadialSpriteGeomGen; vertices past
/// the sweep move to where the sweep meets the sprite's edge. The arrays are kept, not rendered.
/// </summary>
public class tk2dRadialSprite : tk2dSprite
{
	// Sweep position of each vertex in eighths of a turn from the top, clockwise; -1 = centre.
	static readonly int[] sVertexEighths = { 5, 4, 4, 3, 6, -1, -1, 2, 6, -1, -1, 2, 7, 8, 0, 1 };

	float mVisibleAmount = 1f;

	Vector3[] mVertices = new Vector3[16];
	Vector2[] mUvs = new Vector2[16];
	Vector3[] mNormals = new Vector3[16];
	Vector4[] mTangents = new Vector4[16];
	int[] mIndices = new int[54];

	public float VisibleAmount
	{
		get { return mVisibleAmount; }
		set
		{
			mVisibleAmount = Mathf.Clamp01(value);
			BuildRadialGeometry();
		}
	}

	void BuildRadialGeometry()
	{
		tk2dSpriteDefinition def = CurrentSprite;
		tk2dRadialSpriteGeomGen.SetRadialSpriteGeom(mVertices, mUvs, mNormals, mTangents, 0, def, scale);
		tk2dRadialSpriteGeomGen.SetRadialSpriteindices(mIndices, 0, 0, def);

		// Where the sweep meets the edge, in half-extents from the centre (x right, y up).
		float angle = mVisibleAmount * 2f * Mathf.PI;
		Vector2 dir = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle));
		dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
		Vector3 edgePos = mVertices[5] + (mVertices[7] - mVertices[5]) * dir.x + (mVertices[14] - mVertices[5]) * dir.y;
		Vector2 edgeUv = mUvs[5] + (mUvs[7] - mUvs[5]) * dir.x + (mUvs[14] - mUvs[5]) * dir.y;

		for (int i = 0; i < 16; i++)
		{
			if (sVertexEighths[i] * 45f > mVisibleAmount * 360f)
			{
				mVertices[i] = edgePos;
				mUvs[i] = edgeUv;
			}
		}
	}
}
