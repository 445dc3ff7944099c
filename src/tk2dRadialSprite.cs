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

	public Vector3[] meshVertices = new Vector3[16];
	public Vector2[] meshUvs = new Vector2[16];
	public Vector3[] meshNormals = new Vector3[16];
	public Vector4[] meshTangents = new Vector4[16];
	public int[] meshIndices = new int[54];

	public float VisibleAmount
	{
		get { return mVisibleAmount; }
		set
		{
			mVisibleAmount = Mathf.Clamp01(value);
			BuildRadialGeometry();
		}
	}

	public void BuildRadialGeometry()
	{
		tk2dSpriteDefinition def = CurrentSprite;
		tk2dRadialSpriteGeomGen.SetRadialSpriteGeom(meshVertices, meshUvs, meshNormals, meshTangents, 0, def, scale);
		tk2dRadialSpriteGeomGen.SetRadialSpriteindices(meshIndices, 0, 0, def);

		// Where the sweep meets the edge, in half-extents from the centre (x right, y up).
		float angle = mVisibleAmount * 2f * Mathf.PI;
		Vector2 dir = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle));
		dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
		Vector3 edgePos = meshVertices[5] + (meshVertices[7] - meshVertices[5]) * dir.x + (meshVertices[14] - meshVertices[5]) * dir.y;
		Vector2 edgeUv = meshUvs[5] + (meshUvs[7] - meshUvs[5]) * dir.x + (meshUvs[14] - meshUvs[5]) * dir.y;

		for (int i = 0; i < 16; i++)
		{
			if (sVertexEighths[i] * 45f > mVisibleAmount * 360f)
			{
				meshVertices[i] = edgePos;
				meshUvs[i] = edgeUv;
			}
		}
	}
}
