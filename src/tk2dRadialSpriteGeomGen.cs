/*
 * Builds a 16-vertex mesh for a four-corner sprite. SetRadialSpriteGeom writes the four corners, a
 * center point shared by vertices 5, 6, 9 and 10, and four points half an edge from the center,
 * each written to two vertices. SetRadialSpriteindices writes a fixed index table whose entries
 * refer to vertices 0 to 15 relative to vStart. Callers must therefore pass a vStart that matches
 * the offset used for the geometry.
 */
using UnityEngine;

public class tk2dRadialSpriteGeomGen
{	
	public static void SetRadialSpriteindices(int[] indices, int offset, int vStart, tk2dSpriteDefinition spriteDef)
	{
		// Sprites without exactly four corner positions leave the indices array untouched.
		if (spriteDef.positions.Length == 4) {
			
			
			int[] constIndices = {0, 4, 1, 1, 4, 5, 1, 1, 1, 2, 2, 2, 2, 6, 3, 3, 6, 7, 4, 4, 4, 5, 5, 5, 6, 6, 6, 7, 7, 7, 8, 12, 9, 9, 12, 13, 9, 9, 9, 10, 10, 10, 10, 14, 11, 11, 14, 15, 5, 5, 5, 5, 5, 5};
			int count = constIndices.Length;
			
			// Writes constIndices.Length entries from indices[offset]; the caller's array must
			// have room for all of them.
			for (int i = 0; i < count; i++)
				indices[offset+i] = vStart + constIndices[i];
		}
	}

	// Fill vertex, normal, tangent, and uv arrays given a sprite definition
	public static void SetRadialSpriteGeom(Vector3[] pos, Vector2[] uv, Vector3[] norm, Vector4[] tang, int offset, tk2dSpriteDefinition spriteDef, Vector3 scale)
	{		
		// Midpoint of corners 0 and 3, scaled like the corners.
		Vector3 refCenter = Vector3.Scale((spriteDef.positions[3] - spriteDef.positions[0]) * 0.5f + spriteDef.positions[0], scale);
		// Half of the scaled edge from corner 0 to corner 1 (and, below, corner 2). Example:
		// corners (0,0), (2,0), (0,2), (2,2) at scale 1 give refCenter (1,1), offset1 (1,0) and
		// offset2 (0,1), so vertices 1 and 2 sit at (1,0) and vertices 4 and 8 at (0,1).
		Vector3 offset1 = Vector3.Scale(spriteDef.positions[1] - spriteDef.positions[0],scale) * 0.5f;
		Vector3 offset2 = Vector3.Scale(spriteDef.positions[2] - spriteDef.positions[0],scale) * 0.5f;
		
		
		// Like normals and tangents, pos and uv are written from index offset.
		pos[offset+5] = pos[offset+6] = pos[offset+9] = pos[offset+10] = refCenter;
		pos[offset+0] = Vector3.Scale(spriteDef.positions[0],scale);
		pos[offset+3] = Vector3.Scale(spriteDef.positions[1],scale);
		pos[offset+12] = Vector3.Scale(spriteDef.positions[2],scale);
		pos[offset+15] = Vector3.Scale(spriteDef.positions[3],scale);
		
		pos[offset+1] = pos[offset+2] = refCenter - offset2;
		pos[offset+4] = pos[offset+8] = refCenter - offset1;
		pos[offset+7] = pos[offset+11] = refCenter + offset1;
		pos[offset+13] = pos[offset+14] = refCenter + offset2;
		
		//Uvs
		Vector2 offset1uv = (spriteDef.uvs[1] - spriteDef.uvs[0]) * 0.5f;
		Vector2 offset2uv = (spriteDef.uvs[2] - spriteDef.uvs[0]) * 0.5f;
		
		// The UV center is built from uvs[0] plus both half-edges, mirroring refCenter, so each
		// vertex's UV tracks its position.
		uv[offset+5] = uv[offset+6] = uv[offset+9] = uv[offset+10] = spriteDef.uvs[0] + offset1uv + offset2uv;
		uv[offset+0] = spriteDef.uvs[0];
		uv[offset+3] = spriteDef.uvs[1];
		uv[offset+12] = spriteDef.uvs[2];
		uv[offset+15] = spriteDef.uvs[3];
		
		// These read uv[offset+5], which is why the center must be written first.
		uv[offset+1] = uv[offset+2] = uv[offset+5] - offset2uv;
		uv[offset+4] = uv[offset+8] = uv[offset+5] - offset1uv;
		uv[offset+7] = uv[offset+11] = uv[offset+5] + offset1uv;
		uv[offset+13] = uv[offset+14] = uv[offset+5] + offset2uv;
		
		// Normals and tangents are copied only when both arrays are present, and as many entries
		// as the definition holds are copied.
		if (norm != null && spriteDef.normals != null)
		{
			for (int i = 0; i < spriteDef.normals.Length; i++)
				norm[offset+i] = spriteDef.normals[i];
		}
		if (tang != null && spriteDef.tangents != null)
		{
			for (int i = 0; i < spriteDef.tangents.Length; i++)
				tang[offset+i] = spriteDef.tangents[i];
		}
	}
}
