// Stand-in for 2D Toolkit's sprites (not the real library): a coloured sprite with a quad definition; nothing is rendered.
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
	public Vector3[] positions;
	public Vector2[] uvs;
	public Vector3[] normals;
	public Vector4[] tangents;

	// A unit quad centred on the origin: corners bottom-left, bottom-right, top-left, top-right.
	public static tk2dSpriteDefinition Quad(string name)
	{
		return new tk2dSpriteDefinition
		{
			name = name,
			positions = new Vector3[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) },
			uvs = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) },
			normals = new Vector3[] { new Vector3(0f, 0f, -1f), new Vector3(0f, 0f, -1f), new Vector3(0f, 0f, -1f), new Vector3(0f, 0f, -1f) },
			tangents = new Vector4[] { new Vector4(1f, 0f, 0f, -1f), new Vector4(1f, 0f, 0f, -1f), new Vector4(1f, 0f, 0f, -1f), new Vector4(1f, 0f, 0f, -1f) },
		};
	}
}

public class tk2dBaseSprite : MonoBehaviour
{
	string mSpriteName = "sprite";
	tk2dSpriteDefinition mDefinition;

	public Color color { get; set; } = Color.white;
	public Vector3 scale { get; set; } = Vector3.one;

	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			if (mDefinition == null || mDefinition.name != mSpriteName)
				mDefinition = tk2dSpriteDefinition.Quad(mSpriteName);
			return mDefinition;
		}
	}

	public bool SetSprite(string spriteName)
	{
		mSpriteName = spriteName;
		return true;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}
