// Stand-in for the Unity engine: Texture, Texture2D (pixels kept in memory; PNG in plain 8-bit RGBA written and read back), RenderTexture, Sprite.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		protected int w, h;
		public virtual int width { get { return w; } set { w = value; } }
		public virtual int height { get { return h; } set { h = value; } }
	}

	public sealed class Texture2D : Texture
	{
		Color[] pixels;
		Texture2D() : this(4, 4) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			w = Math.Max(1, width); h = Math.Max(1, height); format = textureFormat;
			pixels = new Color[w * h];
		}
		public TextureFormat format { get; private set; }

		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = color; }
		public Color[] GetPixels() => (Color[])pixels.Clone();
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, pixels, pixels.Length);
		}
		public bool Resize(int width, int height) { w = Math.Max(1, width); h = Math.Max(1, height); pixels = new Color[w * h]; return true; }
		/// <summary>
		/// These are empty here because pixels live only in this array, so nothing is uploaded the
		/// way Unity uploads to the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		// A valid PNG (8-bit RGBA, filter 0 on every row), rows stored bottom-up in Unity's pixel order flipped to top-down.
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = h - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < w; x++) { Color32 c = pixels[y * w + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var ihdr = new byte[13];
			Be(ihdr, 0, w); Be(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		// No JPEG encoder here: the same PNG bytes (LoadImage reads them back).
		public byte[] EncodeToJPG() => EncodeToPNG();

		// Reads the size of any PNG; the pixels only of the plain RGBA form EncodeToPNG writes (others stay blank white).
		public bool LoadImage(byte[] data) => LoadImage(data, false);
		/// <summary>
		/// markNonReadable is ignored and the pixels stay readable, whereas Unity makes later
		/// GetPixels calls fail.
		/// </summary>
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			if (data == null || data.Length < 33 || data[0] != 137 || data[1] != 80 || data[2] != 78 || data[3] != 71) return false;
			int pw = Be(data, 16), ph = Be(data, 20), depth = data[24], type = data[25];
			if (pw <= 0 || ph <= 0) return false;
			var idat = new MemoryStream();
			for (int p = 8; p + 8 <= data.Length;)
			{
				int len = Be(data, p); string name = Encoding.ASCII.GetString(data, p + 4, 4);
				if (name == "IDAT") idat.Write(data, p + 8, len);
				p += 12 + len;
			}
			Resize(pw, ph);
			for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
			if (depth != 8 || type != 6) return true;
			try
			{
				idat.Position = 0;
				var raw = new MemoryStream();
				using (var zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(raw);
				var b = raw.ToArray(); int stride = pw * 4 + 1;
				if (b.Length < stride * ph) return true;
				for (int row = 0; row < ph; row++)
				{
					if (b[row * stride] != 0) return true;
					for (int x = 0; x < pw; x++)
					{
						int o = row * stride + 1 + x * 4;
						pixels[(ph - 1 - row) * pw + x] = new Color32(b[o], b[o + 1], b[o + 2], b[o + 3]);
					}
				}
			}
			catch (InvalidDataException) { }
			return true;
		}

		static int Be(byte[] b, int o) => (b[o] << 24) | (b[o + 1] << 16) | (b[o + 2] << 8) | b[o + 3];
		static void Be(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] body)
		{
			var head = new byte[8]; Be(head, 0, body.Length); Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			s.Write(head, 0, 8); s.Write(body, 0, body.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + body.Length; i++)
			{
				crc ^= i < 8 ? head[i] : body[i - 8];
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
			}
			var c = new byte[4]; Be(c, 0, (int)~crc); s.Write(c, 0, 4);
		}
	}

	public sealed class RenderTexture : Texture
	{
		RenderTexture() : this(256, 256, 24) { }
		public RenderTexture(int width, int height, int depth) { w = width; h = height; this.depth = depth; }
		public int depth { get; set; }
	}

	public sealed class Sprite : Object
	{
		Sprite() : this(new Texture2D(4, 4), new Rect(0, 0, 4, 4)) { }
		Sprite(Texture2D texture, Rect rect) { this.texture = texture; this.rect = rect; }
		/// <summary>
		/// The pivot is dropped here, whereas Unity keeps it in the sprite.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite(texture, rect);
		public Texture2D texture { get; }
		public Rect rect { get; }
		public Rect textureRect => rect;
	}
}
