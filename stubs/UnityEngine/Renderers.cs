// Stand-in for Unity's renderers, meshes, materials, sprites and textures: they keep their values; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public abstract class Renderer : Component
	{
		Material shared, own;
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;
		public Material sharedMaterial { get => shared ??= new Material(); set { shared = value; own = null; } }
		// As in Unity, reading material gives this renderer its own copy of the shared one.
		public Material material { get => own ??= shared = new Material(sharedMaterial); set => sharedMaterial = value; }
		protected virtual Bounds LocalBounds => new Bounds();
		public Bounds bounds
		{
			get
			{
				Bounds l = LocalBounds, w = new Bounds(transform.TransformPoint(l.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					w.Encapsulate(transform.TransformPoint(l.center + Vector3.Scale(l.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
				return w;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
		protected override Bounds LocalBounds { get { var f = GetComponent<MeshFilter>(); return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds(); } }
	}

	/// <summary>
	/// With no local bounds of its own, its bounds shrink to a point at the transform's position,
	/// where Unity's cover the skinned mesh.
	/// </summary>
	public class SkinnedMeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		protected override Bounds LocalBounds => sprite != null ? sprite.bounds : new Bounds();
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>
		/// Reading mesh hands back sharedMesh itself, so edits reach every filter that shares it;
		/// Unity first gives the filter its own copy of a shared mesh.
		/// </summary>
		public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
	}

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public Bounds bounds;
		public Vector3[] vertices { get => verts; set { verts = value ?? new Vector3[0]; RecalculateBounds(); } }
		public void RecalculateBounds()
		{
			bounds = new Bounds(verts.Length > 0 ? verts[0] : Vector3.zero, Vector3.zero);
			foreach (var v in verts) bounds.Encapsulate(v);
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props;
		public Material() { props = new Dictionary<string, object>(); }
		public Material(Material source) { props = new Dictionary<string, object>(source.props); name = source.name; }
		T Get<T>(string key, T none) => props.TryGetValue(key, out var v) ? (T)v : none;
		public void SetFloat(string name, float value) => props[name] = value;
		public float GetFloat(string name) => Get(name, 0f);
		public void SetColor(string name, Color value) => props[name] = value;
		public Color GetColor(string name) => Get(name, Color.white);
		public void SetTexture(string name, Texture value) => props[name] = value;
		public Texture GetTexture(string name) => Get<Texture>(name, null);
		public void SetTextureOffset(string name, Vector2 value) => props[name + "_ST.offset"] = value;
		public Vector2 GetTextureOffset(string name) => Get(name + "_ST.offset", Vector2.zero);
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
	}

	public class Sprite : Object
	{
		Texture2D tex;
		public float pixelsPerUnit = 100f;
		public Texture2D texture { get => tex ??= new Texture2D(); set => tex = value; }
		public Rect rect => new Rect(0, 0, texture.width, texture.height);
		public Bounds bounds => new Bounds(Vector3.zero, new Vector3(texture.width, texture.height) / pixelsPerUnit);
	}

	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		protected Color32[] pixels;
		public int width { get; protected set; }
		public int height { get; protected set; }
		protected Texture(int w, int h) { width = w; height = h; pixels = new Color32[w * h]; }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) : base(width, height) { }
		internal void Fill(Color c) => Array.Fill(pixels, (Color32)c);
		internal Color32 Pixel(int x, int y) => x < width && y < height ? pixels[y * width + x] : default;
	}

	public class Texture2D : Texture
	{
		readonly bool alpha = true;
		public Texture2D() : this(1, 1) { }
		public Texture2D(int width, int height) : base(width, height) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : base(width, height) { alpha = format != TextureFormat.RGB24; }
		/// <summary>
		/// Coordinates outside the texture are ignored here, where Unity clamps or repeats them
		/// according to the wrap mode.
		/// </summary>
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }

		// Copies the given area of the active render texture into this texture at (dx, dy).
		public void ReadPixels(Rect source, int dx, int dy)
		{
			// Without an active render texture, this writes transparent black, where Unity reads
			// from the screen.
			var rt = RenderTexture.active;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(dx + x, dy + y, rt != null ? rt.Pixel((int)source.x + x, (int)source.y + y) : default);
		}

		/// <summary>
		/// This does nothing here because pixels live only in memory, where Unity's Apply uploads
		/// the changes to the GPU.
		/// </summary>
		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			int bpp = alpha ? 4 : 3;
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					var p = pixels[y * width + x];
					raw.WriteByte(p.r); raw.WriteByte(p.g); raw.WriteByte(p.b);
					if (alpha) raw.WriteByte(p.a);
				}
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk(png, "IHDR", new byte[] { (byte)(width >> 24), (byte)(width >> 16), (byte)(width >> 8), (byte)width, (byte)(height >> 24), (byte)(height >> 16), (byte)(height >> 8), (byte)height, 8, (byte)(alpha ? 6 : 2), 0, 0, 0 });
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length, (byte)type[0], (byte)type[1], (byte)type[2], (byte)type[3] };
			s.Write(head);
			s.Write(data);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < head.Length + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
			}
			crc = ~crc;
			s.Write(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
		}
	}
}
