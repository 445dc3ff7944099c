// Stand-in for Unity's rendering components (not the real engine): nothing is drawn; materials, sprites and bounds are kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();

		public Material(Shader shader) { this.shader = shader; name = ""; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			mTextures = new Dictionary<string, Texture>(source.mTextures);
		}

		public Shader shader { get; set; }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetTexture(string property, Texture texture) { mTextures[property] = texture; }
		public Texture GetTexture(string property) { Texture t; return mTextures.TryGetValue(property, out t) ? t : null; }
		public bool HasProperty(string property) { return property == "_MainTex" || mTextures.ContainsKey(property); }
	}

	public class Renderer : Component
	{
		[NonSerialized] bool mInstanced;

		public Material sharedMaterial { get; set; }

		// the first read gives this renderer a material of its own (a copy of the shared one)
		public Material material
		{
			get
			{
				if (!mInstanced)
				{
					Material m = sharedMaterial;
					sharedMaterial = m != null ? new Material(m) { name = m.name + " (Instance)" } : new Material((Shader)null) { name = "Default-Material (Instance)" };
					mInstanced = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; mInstanced = true; }
		}

		// world-space box around the mesh of this object's MeshFilter
		public virtual Bounds bounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				return f != null && f.sharedMesh != null ? Bounds.Transformed(f.sharedMesh.bounds, transform) : new Bounds(transform.position, Vector3.zero);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }

		public override Bounds bounds { get { return sprite != null ? Bounds.Transformed(sprite.bounds, transform) : new Bounds(transform.position, Vector3.zero); } }
	}

	public class GUITexture : Behaviour
	{
		public Texture texture { get; set; }
	}
}
