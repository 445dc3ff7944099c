// Stand-in for Unity's Resources and TextAsset (not the real engine): assets read from a folder on disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using StbImageSharp;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] mBytes;

		internal TextAsset(byte[] bytes) { mBytes = bytes; }

		public string text { get { return Encoding.UTF8.GetString(mBytes); } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly string[] sExtensions = { ".png", ".csv", ".txt", ".json" };
		static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();

		public static string folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>
		/// Unity's Load&lt;T&gt; looks for an asset of type T. Here the first file found in
		/// sExtensions order is cast, so x.png beside x.txt makes Load&lt;TextAsset&gt; return
		/// null.
		/// </summary>
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }

		// Same path, same object (as Unity) until Engine.Reset.
		public static Object Load(string path)
		{
			foreach (string ext in sExtensions)
			{
				string file = Path.Combine(folder, path + ext);
				if (sCache.TryGetValue(file, out Object cached) && cached)
					return cached;
				if (!File.Exists(file))
					continue;
				Object asset = ext == ".png" ? DecodePng(File.ReadAllBytes(file)) : new TextAsset(File.ReadAllBytes(file));
				asset.name = Path.GetFileName(path);
				sCache[file] = asset;
				return asset;
			}
			return null;
		}

		static Texture2D DecodePng(byte[] data)
		{
			ImageResult img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
			var pixels = new Color32[img.Width * img.Height];
			for (int y = 0; y < img.Height; y++)
			{
				int src = (img.Height - 1 - y) * img.Width * 4;
				for (int x = 0; x < img.Width; x++, src += 4)
					pixels[y * img.Width + x] = new Color32(img.Data[src], img.Data[src + 1], img.Data[src + 2], img.Data[src + 3]);
			}
			var tex = new Texture2D(img.Width, img.Height);
			tex.SetPixels32(pixels);
			return tex;
		}

		internal static void ClearCache() { sCache.Clear(); }
	}
}
