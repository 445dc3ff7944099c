/*
 * Tests the radial sprite generator on a 4 × 2 quad: the index writer fills a 4 × 4 vertex grid's
 * triangles into an index buffer from a start slot and a vertex offset, and the geometry writer
 * lays 16 positions and uvs from a start slot, with the quad's corners scaled and the edge
 * midpoints and centre in between. Both expect a four-corner definition, and a six-position one is
 * left alone. Slots outside the written range must keep their values.
 */
using UnityEngine;
using Xunit;

public class RadialSpriteGeomTests
{
	// A 4 x 2 quad anchored at its bottom-left corner, corners in tk2d order: bottom-left,
	// bottom-right, top-left, top-right.
	static tk2dSpriteDefinition Quad()
	{
		tk2dSpriteDefinition def = new tk2dSpriteDefinition();
		def.positions = new Vector3[] { new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(0, 2, 0), new Vector3(4, 2, 0) };
		def.uvs = new Vector2[] { new Vector2(0.25f, 0.5f), new Vector2(0.75f, 0.5f), new Vector2(0.25f, 1f), new Vector2(0.75f, 1f) };
		def.normals = new Vector3[] { new Vector3(0, 0, -1), new Vector3(0, 0, -2), new Vector3(0, 0, -3), new Vector3(0, 0, -4) };
		def.tangents = new Vector4[] { new Vector4(1, 0, 0, -1), new Vector4(2, 0, 0, -1), new Vector4(3, 0, 0, -1), new Vector4(4, 0, 0, -1) };
		return def;
	}

	/// <summary>
	/// Comparing arrays of floats checks every component exactly, with no tolerance.
	/// </summary>
	static void Same(float x, float y, float z, Vector3 v)
	{
		Assert.Equal(new float[] { x, y, z }, new float[] { v.x, v.y, v.z });
	}

	static void Same(float x, float y, Vector2 v)
	{
		Assert.Equal(new float[] { x, y }, new float[] { v.x, v.y });
	}

	[Fact]
	public void IndicesOnlyForFourCornerSprites()
	{
		// Filled with -1 so slots the call does not write show up in the expected table.
		int[] indices = new int[60];
		for (int i = 0; i < indices.Length; i++)
			indices[i] = -1;
		// Writes from slot 2 with vertex offset 10: 2 slots stay -1, 54 are written and the last 4
		// stay -1, 60 in all.
		tk2dRadialSpriteGeomGen.SetRadialSpriteindices(indices, 2, 10, Quad());

		int[] expected = {
			-1, -1,
			10, 14, 11, 11, 14, 15, 11, 11, 11, 12, 12, 12, 12, 16, 13, 13, 16, 17,
			14, 14, 14, 15, 15, 15, 16, 16, 16, 17, 17, 17, 18, 22, 19, 19, 22, 23,
			19, 19, 19, 20, 20, 20, 20, 24, 21, 21, 24, 25, 15, 15, 15, 15, 15, 15,
			-1, -1, -1, -1 };
		Assert.Equal(expected, indices);

		// A definition with 6 positions is not a four-corner sprite, so no index is written.
		tk2dSpriteDefinition six = Quad();
		six.positions = new Vector3[6];
		int[] untouched = { 7, 7, 7 };
		tk2dRadialSpriteGeomGen.SetRadialSpriteindices(untouched, 0, 10, six);
		Assert.Equal(new int[] { 7, 7, 7 }, untouched);
	}

	[Fact]
	public void GeometryFromCornersWithScale()
	{
		// 19 slots: 3 before the start slot and 16 for the 4 × 4 vertex grid.
		Vector3[] posBuffer = new Vector3[19];
		Vector2[] uvBuffer = new Vector2[19];
		// 8 slots: 3 before, 4 for the corners' normals and 1 after, to show the copy stops after
		// four.
		Vector3[] norm = new Vector3[8];
		Vector4[] tang = new Vector4[8];
		// The scale (1.5, 2, 1) turns the 4 × 2 quad into 6 × 4.
		tk2dRadialSpriteGeomGen.SetRadialSpriteGeom(posBuffer, uvBuffer, norm, tang, 3, Quad(), new Vector3(1.5f, 2f, 1f));

		// Positions and uvs land from index 3, as normals and tangents do; the slots before stay default.
		for (int i = 0; i < 3; i++)
		{
			Same(0, 0, 0, posBuffer[i]);
			Same(0, 0, uvBuffer[i]);
		}
		Vector3[] pos = posBuffer[3..];
		Vector2[] uv = uvBuffer[3..];

		// Corners scaled: the 4 x 2 quad becomes 6 x 4, its centre (3, 2).
		Same(0, 0, 0, pos[0]);
		Same(6, 0, 0, pos[3]);
		Same(0, 4, 0, pos[12]);
		Same(6, 4, 0, pos[15]);
		// The four inner grid points all sit on the centre.
		foreach (int i in new int[] { 5, 6, 9, 10 })
			Same(3, 2, 0, pos[i]);
		// Edge midpoints: bottom, left, right, top.
		Same(3, 0, 0, pos[1]);
		Same(3, 0, 0, pos[2]);
		Same(0, 2, 0, pos[4]);
		Same(0, 2, 0, pos[8]);
		Same(6, 2, 0, pos[7]);
		Same(6, 2, 0, pos[11]);
		Same(3, 4, 0, pos[13]);
		Same(3, 4, 0, pos[14]);

		// Uvs are not scaled: the corners keep the definition's uvs.
		Same(0.25f, 0.5f, uv[0]);
		Same(0.75f, 0.5f, uv[3]);
		Same(0.25f, 1f, uv[12]);
		Same(0.75f, 1f, uv[15]);
		// The centre uv is halfway between 0.25 and 0.75 and between 0.5 and 1, so (0.5, 0.75).
		foreach (int i in new int[] { 5, 6, 9, 10 })
			Same(0.5f, 0.75f, uv[i]);
		Same(0.5f, 0.5f, uv[1]);
		Same(0.5f, 0.5f, uv[2]);
		Same(0.25f, 0.75f, uv[4]);
		Same(0.25f, 0.75f, uv[8]);
		Same(0.75f, 0.75f, uv[7]);
		Same(0.75f, 0.75f, uv[11]);
		Same(0.5f, 1f, uv[13]);
		Same(0.5f, 1f, uv[14]);

		// Normals and tangents land from index 3; the slots around them stay default.
		Same(0, 0, 0, norm[2]);
		// The four normals are copied in corner order, so slot 3 holds the first and slot 6 the
		// last.
		Same(0, 0, -1, norm[3]);
		Same(0, 0, -4, norm[6]);
		Same(0, 0, 0, norm[7]);
		Assert.Equal(0f, tang[2].x);
		Assert.Equal(1f, tang[3].x);
		Assert.Equal(4f, tang[6].x);
		// The tangent's w is copied along with x.
		Assert.Equal(-1f, tang[6].w);
		Assert.Equal(0f, tang[7].x);
	}
}
