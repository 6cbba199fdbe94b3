// Stand-in for Unity's rendering: cameras, renderers, materials, textures, lights and the render
// and quality settings keep their values; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader with that name in this stub. Unity's Shader.Find gives null
		/// when no shader of that name exists.
		/// </summary>
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}
	}

	public class Material : Object, ICloneableAsset
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			vectors = new Dictionary<string, Vector4>(source.vectors);
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			scales = new Dictionary<string, Vector2>(source.scales);
		}

		Object ICloneableAsset.CloneAsset()
		{
			return new Material(this) { name = name + "(Clone)" };
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		public Color GetColor(string propertyName)
		{
			Color c;
			if (colors.TryGetValue(propertyName, out c))
			{
				return c;
			}
			return propertyName == "_Color" ? Color.white : Color.clear;
		}

		public void SetColor(string propertyName, Color color)
		{
			colors[propertyName] = color;
		}

		public float GetFloat(string propertyName)
		{
			float f;
			return floats.TryGetValue(propertyName, out f) ? f : 0f;
		}

		public void SetFloat(string propertyName, float value)
		{
			floats[propertyName] = value;
		}

		public Vector4 GetVector(string propertyName)
		{
			Vector4 v;
			return vectors.TryGetValue(propertyName, out v) ? v : Vector4.zero;
		}

		public void SetVector(string propertyName, Vector4 vector)
		{
			vectors[propertyName] = vector;
		}

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			textures[propertyName] = texture;
		}

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			offsets[propertyName] = offset;
		}

		public void SetTextureScale(string propertyName, Vector2 scale)
		{
			scales[propertyName] = scale;
		}
	}

	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		int instancedBy;

		public bool enabled = true;

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set
			{
				sharedMaterials = shared.Length > 1 ? Replace0(shared, value) : new[] { value };
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set
			{
				shared = value != null ? (Material[])value.Clone() : new Material[0];
				instancedBy = 0;
			}
		}

		// Reading material(s) gives this renderer its own copies of the shared materials, once.
		public Material material
		{
			get
			{
				Instance();
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				instancedBy = GetInstanceID();
			}
		}

		public Material[] materials
		{
			get
			{
				Instance();
				return (Material[])shared.Clone();
			}
			set
			{
				sharedMaterials = value;
				instancedBy = GetInstanceID();
			}
		}

		void Instance()
		{
			if (instancedBy == GetInstanceID())
			{
				return;
			}
			for (int i = 0; i < shared.Length; i++)
			{
				if (shared[i] != null)
				{
					shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
				}
			}
			instancedBy = GetInstanceID();
		}

		static Material[] Replace0(Material[] list, Material first)
		{
			Material[] copy = (Material[])list.Clone();
			copy[0] = first;
			return copy;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public sealed class Mesh : Object
	{
		Vector3[] meshVertices = new Vector3[0];
		Vector2[] meshUV = new Vector2[0];
		int[] meshTriangles = new int[0];

		public Vector3[] vertices
		{
			get { return (Vector3[])meshVertices.Clone(); }
			set { meshVertices = (Vector3[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])meshUV.Clone(); }
			set { meshUV = (Vector2[])value.Clone(); }
		}

		public int[] triangles
		{
			get { return (int[])meshTriangles.Clone(); }
			set { meshTriangles = (int[])value.Clone(); }
		}

		/// <summary>
		/// Does nothing in this stub, unlike Unity, which recomputes the mesh's normals from its
		/// triangles.
		/// </summary>
		public void RecalculateNormals()
		{
		}

		public void Optimize()
		{
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public enum TextureFormat
	{
		ARGB32 = 5
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0
	}

	public class Texture : Object
	{
		internal int texWidth;
		internal int texHeight;

		public virtual int width
		{
			get { return texWidth; }
		}

		public virtual int height
		{
			get { return texHeight; }
		}
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			texWidth = width;
			texHeight = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
		}

		// Takes the size from a PNG or JPEG; other data gives Unity's 8x8 placeholder and false.
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (ImageSize(data, out w, out h))
			{
				texWidth = w;
				texHeight = h;
				return true;
			}
			texWidth = 8;
			texHeight = 8;
			return false;
		}

		/// <summary>
		/// Does nothing here. In Unity it uploads pixel changes made on the CPU to the GPU.
		/// </summary>
		public void Apply()
		{
		}

		// A valid PNG of the texture's size, every pixel transparent black.
		public byte[] EncodeToPNG()
		{
			int w = Math.Max(1, texWidth);
			int h = Math.Max(1, texHeight);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			MemoryStream header = new MemoryStream();
			WriteInt(header, w);
			WriteInt(header, h);
			header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			Chunk(png, "IHDR", header.ToArray());
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
			{
				byte[] row = new byte[1 + w * 4];
				for (int y = 0; y < h; y++)
				{
					z.Write(row, 0, row.Length);
				}
			}
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteInt(Stream s, int v)
		{
			s.WriteByte((byte)(v >> 24));
			s.WriteByte((byte)(v >> 16));
			s.WriteByte((byte)(v >> 8));
			s.WriteByte((byte)v);
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
			WriteInt(s, data.Length);
			s.Write(typeBytes, 0, 4);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFFu;
			crc = Crc(crc, typeBytes);
			crc = Crc(crc, data);
			WriteInt(s, (int)(crc ^ 0xFFFFFFFFu));
		}

		static uint Crc(uint crc, byte[] data)
		{
			foreach (byte b in data)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
				}
			}
			return crc;
		}

		static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null)
			{
				return false;
			}
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47)
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return w > 0 && h > 0;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length && d[i] == 0xFF)
				{
					int marker = d[i + 1];
					int size = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return w > 0 && h > 0;
					}
					i += 2 + size;
				}
			}
			return false;
		}
	}

	public class RenderTexture : Texture
	{
		public bool useMipMap;

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			// depth and format are ignored in this stub. Unity uses them for the depth buffer's
			// bits and the colour format.
			texWidth = width;
			texHeight = height;
		}

		public bool Create()
		{
			// Always reports success and allocates nothing here, unlike Unity, which creates the
			// GPU resource.
			return true;
		}

		public void Release()
		{
		}
	}

	public enum TransparencySortMode
	{
		Default = 0,
		Perspective = 1,
		Orthographic = 2
	}

	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public RenderTexture targetTexture;
		public TransparencySortMode transparencySortMode;

		float PixelWidth
		{
			get { return targetTexture != null ? targetTexture.width : Screen.width; }
		}

		float PixelHeight
		{
			get { return targetTexture != null ? targetTexture.height : Screen.height; }
		}

		// Half the view's height and width at one unit of depth (perspective) or in all (orthographic).
		void HalfView(out float halfW, out float halfH)
		{
			halfH = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			halfW = halfH * PixelWidth / PixelHeight;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfW, halfH;
			HalfView(out halfW, out halfH);
			float depth = orthographic ? 1f : local.z;
			float nx = depth != 0f ? local.x / (depth * halfW) : 0f;
			float ny = depth != 0f ? local.y / (depth * halfH) : 0f;
			return new Vector3((nx + 1f) * 0.5f * PixelWidth, (ny + 1f) * 0.5f * PixelHeight, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float halfW, halfH;
			HalfView(out halfW, out halfH);
			float nx = position.x / PixelWidth * 2f - 1f;
			float ny = position.y / PixelHeight * 2f - 1f;
			float depth = orthographic ? 1f : position.z;
			Vector3 local = new Vector3(nx * halfW * depth, ny * halfH * depth, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / PixelWidth, position.y / PixelHeight, position.z);
		}
	}

	public sealed class Flare : Object
	{
	}

	public sealed class Light : Behaviour
	{
		public float intensity = 1f;
		public Color color = Color.white;
		public Flare flare;
	}

	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	}

	public enum QualityLevel
	{
		Fastest,
		Fast,
		Simple,
		Good,
		Beautiful,
		Fantastic
	}

	public static class QualitySettings
	{
		static int level = (int)QualityLevel.Good;

		public static string[] names
		{
			get { return Enum.GetNames(typeof(QualityLevel)); }
		}

		public static QualityLevel currentLevel
		{
			get { return (QualityLevel)level; }
			set { SetQualityLevel((int)value, true); }
		}

		public static int GetQualityLevel()
		{
			return level;
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
		{
			// applyExpensiveChanges is ignored in this stub. In Unity it decides whether expensive
			// changes such as anti-aliasing are applied at once.
			level = Mathf.Clamp(index, 0, names.Length - 1);
		}

		public static void IncreaseLevel(bool applyExpensiveChanges = false)
		{
			SetQualityLevel(level + 1, applyExpensiveChanges);
		}
	}

	public sealed class LightmapData
	{
		public Texture2D lightmapFar;
		public Texture2D lightmapNear;
	}

	public static class LightmapSettings
	{
		static LightmapData[] maps = new LightmapData[0];

		public static LightmapData[] lightmaps
		{
			get { return (LightmapData[])maps.Clone(); }
			set { maps = value != null ? (LightmapData[])value.Clone() : new LightmapData[0]; }
		}
	}

	public static class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}
}
