// Stand-in for Unity's textures and sprites (not the real engine): pixel buffers kept in memory, row 0 at the bottom.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
	}

	public class Texture2D : Texture
	{
		Color32[] mPixels;
		int mWidth, mHeight;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			mWidth = width;
			mHeight = height;
			this.format = format;
			mPixels = new Color32[width * height];
		}

		public TextureFormat format { get; private set; }
		public override int width { get { return mWidth; } }
		public override int height { get { return mHeight; } }

		int Index(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Clamp)
			{
				x = Mathf.Clamp(x, 0, mWidth - 1);
				y = Mathf.Clamp(y, 0, mHeight - 1);
			}
			else
			{
				x = ((x % mWidth) + mWidth) % mWidth;
				y = ((y % mHeight) + mHeight) % mHeight;
			}
			return y * mWidth + x;
		}

		public Color GetPixel(int x, int y) { return mPixels[Index(x, y)]; }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < mWidth && y < mHeight) mPixels[y * mWidth + x] = c; }

		public Color32[] GetPixels32() { return (Color32[])mPixels.Clone(); }
		public Color[] GetPixels() { return Array.ConvertAll(mPixels, p => (Color)p); }
		public void SetPixels32(Color32[] colors) { Array.Copy(colors, mPixels, Math.Min(colors.Length, mPixels.Length)); }

		// RGBA32 bytes, rows from the bottom: the only layout the game loads.
		public void LoadRawTextureData(byte[] data)
		{
			// Bytes are read as RGBA32 whatever format was given, so an RGB24 texture takes four
			// bytes per pixel here. Unity reads the data in the texture's own format.
			if (data.Length < mPixels.Length * 4)
				throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
			MemoryMarshal.Cast<byte, Color32>(data).Slice(0, mPixels.Length).CopyTo(mPixels);
		}

		/// <summary>
		/// Empty in this stub because pixels live only in mPixels, whereas Unity's Apply uploads
		/// the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }

		// Nothing is rendered here, so the screen reads as black (transparent where the format has alpha).
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
		{
			Color32 blank = new Color32(0, 0, 0, (byte)(format == TextureFormat.RGB24 ? 255 : 0));
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, blank);
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		// pivot given as a fraction of the rect; Sprite.pivot is in pixels as in Unity
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
		}

		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(rect.width, rect.height, 0f) / pixelsPerUnit;
				return new Bounds(size * 0.5f - new Vector3(pivot.x, pivot.y, 0f) / pixelsPerUnit, size);
			}
		}
	}
}
