// Stand-in for Unity's textures (Texture2D with a real pixel buffer and PNG codec, RenderTexture, WebCamTexture without a camera), Material, Shader, Mesh, Font.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		protected int mWidth;
		protected int mHeight;
		public virtual int width { get { return mWidth; } set { mWidth = value; } }
		public virtual int height { get { return mHeight; } set { mHeight = value; } }
		public int anisoLevel { get; set; } = 1;
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public enum TextureWrapMode { Repeat, Clamp }
	public enum FilterMode { Point, Bilinear, Trilinear }

	// Row 0 is the bottom row, as in Unity
	public class Texture2D : Texture
	{
		Color[] mPixels;
		TextureFormat mFormat;

		internal Texture2D() : this(8, 8) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			mWidth = width;
			mHeight = height;
			mFormat = format;
		}

		public TextureFormat format { get { return mFormat; } }

		Color[] Pixels
		{
			get
			{
				if (mPixels == null || mPixels.Length != mWidth * mHeight) mPixels = new Color[mWidth * mHeight];
				return mPixels;
			}
		}

		internal override Object ShallowCopy()
		{
			var copy = (Texture2D)base.ShallowCopy();
			copy.mPixels = (Color[])Pixels.Clone();
			return copy;
		}

		public bool Resize(int width, int height) { mWidth = width; mHeight = height; mPixels = null; return true; }

		/// <summary>
		/// Out-of-range coordinates are always clamped to the edge here, whatever wrapMode says,
		/// and GetPixelBilinear inherits this; Unity clamps or repeats by wrap mode. On an 8-wide
		/// texture, x = 9 reads column 7.
		/// </summary>
		public Color GetPixel(int x, int y) { return Pixels[Mathf.Clamp(y, 0, mHeight - 1) * mWidth + Mathf.Clamp(x, 0, mWidth - 1)]; }
		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < mWidth && y < mHeight) Pixels[y * mWidth + x] = color;
		}

		public Color GetPixelBilinear(float u, float v)
		{
			float x = u * mWidth - 0.5f, y = v * mHeight - 0.5f;
			int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
			float fx = x - x0, fy = y - y0;
			return Color.Lerp(Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx), Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx), fy);
		}

		public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			var block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				Array.Copy(Pixels, (y + j) * mWidth + x, block, j * blockWidth, blockWidth);
			return block;
		}

		public void SetPixels(Color[] colors) { SetPixels(0, 0, mWidth, mHeight, colors); }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				Array.Copy(colors, j * blockWidth, Pixels, (y + j) * mWidth + x, blockWidth);
		}

		public Color32[] GetPixels32() { return Array.ConvertAll(Pixels, c => (Color32)c); }
		public void SetPixels32(Color32[] colors) { SetPixels(Array.ConvertAll(colors, c => (Color)c)); }

		/// <summary>
		/// Apply does nothing in this stub, unlike Unity, which uploads changed pixels to the GPU;
		/// here GetPixel and EncodeToPNG see each SetPixel change without it.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		// Nothing is ever drawn: the active render texture and the screen read as black
		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			RenderTexture rt = RenderTexture.active;
			int sw = rt != null ? rt.width : Screen.width, sh = rt != null ? rt.height : Screen.height;
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++)
				{
					int sx = (int)source.x + i, sy = (int)source.y + j;
					if (sx >= 0 && sy >= 0 && sx < sw && sy < sh) SetPixel(destX + i, destY + j, Color.black);
				}
		}

		public byte[] EncodeToPNG() { return Png.Encode(this, mFormat != TextureFormat.RGB24); }

		/// <summary>
		/// Only 8-bit non-interlaced PNG is decoded here, so unlike Unity, JPG data returns false;
		/// on false the texture keeps its old size and pixels.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			Color[] pixels = Png.Decode(data, out int w, out int h);
			if (pixels == null) return false;
			mWidth = w;
			mHeight = h;
			mPixels = pixels;
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public RenderTexture(int width, int height, int depth) { mWidth = width; mHeight = height; }
		public int depth { get; set; }
		/// <summary>
		/// Create always reports success and Release does nothing in this stub; Unity allocates and
		/// frees a GPU surface. The constructor's depth is not stored either, so depth reads 0
		/// until set.
		/// </summary>
		public bool Create() { return true; }
		public void Release() { }
	}

	public struct WebCamDevice
	{
		public string name { get; internal set; }
		public bool isFrontFacing { get; internal set; }
	}

	// A computer without a camera
	public class WebCamTexture : Texture
	{
		public WebCamTexture() { mWidth = 16; mHeight = 16; }
		public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS) : this() { this.deviceName = deviceName; }
		public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) : this() { this.deviceName = deviceName; }
		public WebCamTexture(string deviceName) : this() { this.deviceName = deviceName; }
		public static WebCamDevice[] devices { get { return new WebCamDevice[0]; } }
		public string deviceName { get; set; }
		public bool isPlaying { get { return false; } }
		public bool didUpdateThisFrame { get { return false; } }
		public int videoRotationAngle { get { return 0; } }
		public bool videoVerticallyMirrored { get { return false; } }
		public void Play() { }
		public void Pause() { }
		public void Stop() { }
		public Color[] GetPixels() { return new Color[mWidth * mHeight]; }
		public Color32[] GetPixels32() { return new Color32[mWidth * mHeight]; }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();
		public string[] properties;
		/// <summary>
		/// Find never gives null here: the first call for a name makes a Shader and later calls
		/// return it, unlike Unity, which returns null for an unknown name.
		/// </summary>
		public static Shader Find(string name)
		{
			if (!sShaders.TryGetValue(name, out Shader s)) sShaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		Dictionary<string, object> mProps = new Dictionary<string, object>();
		public Shader shader;

		internal Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			mProps = new Dictionary<string, object>(source.mProps);
		}

		internal override Object ShallowCopy()
		{
			var copy = (Material)base.ShallowCopy();
			copy.mProps = new Dictionary<string, object>(mProps);
			return copy;
		}

		// A shader stand-in that lists no properties accepts every one
		public bool HasProperty(string propertyName)
		{
			return mProps.ContainsKey(propertyName) || shader == null || shader.properties == null || Array.IndexOf(shader.properties, propertyName) >= 0;
		}

		T Get<T>(string propertyName, T fallback) { return mProps.TryGetValue(propertyName, out object v) && v is T t ? t : fallback; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public void SetTexture(string propertyName, Texture texture) { mProps[propertyName] = texture; }
		public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
		public void SetColor(string propertyName, Color color) { mProps[propertyName] = color; }
		public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
		public void SetFloat(string propertyName, float value) { mProps[propertyName] = value; }
		public Vector4 GetVector(string propertyName) { return Get(propertyName, Vector4.zero); }
		public void SetVector(string propertyName, Vector4 vector) { mProps[propertyName] = vector; }
		public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + "_ST_Offset", Vector2.zero); }
		public void SetTextureOffset(string propertyName, Vector2 offset) { mProps[propertyName + "_ST_Offset"] = offset; }
		public Vector2 GetTextureScale(string propertyName) { return Get(propertyName + "_ST_Scale", Vector2.one); }
		public void SetTextureScale(string propertyName, Vector2 scale) { mProps[propertyName + "_ST_Scale"] = scale; }
	}

	public class Mesh : Object
	{
		public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
		public int vertexCount;
		/// <summary>
		/// RecalculateBounds does nothing here, so bounds keeps its starting box unless assigned;
		/// Unity recomputes it from the vertices.
		/// </summary>
		public void RecalculateBounds() { }
	}

	public class Font : Object { }

	// 8-bit PNG, non-interlaced: gray, RGB, palette, gray+alpha, RGBA
	internal static class Png
	{
		static readonly byte[] sSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		static uint[] sCrcTable;

		static uint Crc(byte[] data, int start, int length)
		{
			if (sCrcTable == null)
			{
				sCrcTable = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					sCrcTable[n] = c;
				}
			}
			uint crc = 0xFFFFFFFFu;
			for (int i = start; i < start + length; i++) crc = sCrcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			var chunk = new byte[data.Length + 4];
			for (int i = 0; i < 4; i++) chunk[i] = (byte)type[i];
			Array.Copy(data, 0, chunk, 4, data.Length);
			WriteInt(s, (uint)data.Length);
			s.Write(chunk, 0, chunk.Length);
			WriteInt(s, Crc(chunk, 0, chunk.Length));
		}

		static void WriteInt(Stream s, uint v) { s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4); }
		static int ReadInt(byte[] d, int at) { return (d[at] << 24) | (d[at + 1] << 16) | (d[at + 2] << 8) | d[at + 3]; }

		internal static byte[] Encode(Texture2D tex, bool alpha)
		{
			int w = tex.width, h = tex.height, bpp = alpha ? 4 : 3;
			Color32[] px = tex.GetPixels32();
			var raw = new MemoryStream();
			for (int y = h - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < w; x++)
				{
					Color32 c = px[y * w + x];
					raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b);
					if (alpha) raw.WriteByte(c.a);
				}
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			var png = new MemoryStream();
			png.Write(sSignature, 0, 8);
			var ihdr = new MemoryStream();
			WriteInt(ihdr, (uint)w);
			WriteInt(ihdr, (uint)h);
			ihdr.Write(new byte[] { 8, (byte)(alpha ? 6 : 2), 0, 0, 0 }, 0, 5);
			WriteChunk(png, "IHDR", ihdr.ToArray());
			WriteChunk(png, "IDAT", z.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		internal static Color[] Decode(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 8) return null;
			for (int i = 0; i < 8; i++) if (d[i] != sSignature[i]) return null;
			int depth = 0, type = 0, interlace = 0;
			byte[] palette = null, trns = null;
			var idat = new MemoryStream();
			for (int at = 8; at + 8 <= d.Length;)
			{
				int len = ReadInt(d, at);
				string name = System.Text.Encoding.ASCII.GetString(d, at + 4, 4);
				int data = at + 8;
				if (name == "IHDR") { w = ReadInt(d, data); h = ReadInt(d, data + 4); depth = d[data + 8]; type = d[data + 9]; interlace = d[data + 12]; }
				else if (name == "PLTE") palette = d[data..(data + len)];
				else if (name == "tRNS") trns = d[data..(data + len)];
				else if (name == "IDAT") idat.Write(d, data, len);
				else if (name == "IEND") break;
				at = data + len + 4;
			}
			int channels = type == 0 ? 1 : type == 2 ? 3 : type == 3 ? 1 : type == 4 ? 2 : type == 6 ? 4 : 0;
			if (depth != 8 || interlace != 0 || channels == 0) { Debug.LogError("Unsupported PNG (8-bit non-interlaced only)"); return null; }
			idat.Position = 0;
			var raw = new MemoryStream();
			using (var zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(raw);
			byte[] r = raw.ToArray();
			int stride = w * channels;
			var prev = new byte[stride];
			var pixels = new Color[w * h];
			for (int y = 0; y < h; y++)
			{
				int rowAt = y * (stride + 1);
				byte filter = r[rowAt];
				var cur = new byte[stride];
				for (int i = 0; i < stride; i++)
				{
					int a = i >= channels ? cur[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
					int x = r[rowAt + 1 + i];
					switch (filter)
					{
						case 1: x += a; break;
						case 2: x += b; break;
						case 3: x += (a + b) / 2; break;
						case 4:
							int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
							x += pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
							break;
					}
					cur[i] = (byte)x;
				}
				for (int px = 0; px < w; px++)
				{
					int o = px * channels;
					Color32 col;
					switch (type)
					{
						case 0: col = new Color32(cur[o], cur[o], cur[o], 255); break;
						case 2: col = new Color32(cur[o], cur[o + 1], cur[o + 2], 255); break;
						case 3:
							int e = cur[o];
							col = new Color32(palette[e * 3], palette[e * 3 + 1], palette[e * 3 + 2], trns != null && e < trns.Length ? trns[e] : (byte)255);
							break;
						case 4: col = new Color32(cur[o], cur[o], cur[o], cur[o + 1]); break;
						default: col = new Color32(cur[o], cur[o + 1], cur[o + 2], cur[o + 3]); break;
					}
					pixels[(h - 1 - y) * w + px] = col;
				}
				prev = cur;
			}
			return pixels;
		}
	}
}
