// Stand-in for the Unity engine (UnityEngine): the drawing side as data holders (nothing is drawn):
// Texture, Texture2D (LoadImage keeps the bytes and reads the image's size), RenderTexture, Graphics,
// Shader, Material (colours, floats, textures, texture offsets/scales, renderQueue), Renderer (with
// Unity's per-renderer material copy), MeshRenderer, TextMesh, GUIElement/GUITexture, Gizmos, Handheld.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Pixel formats of textures.</summary>
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7
	}

	/// <summary>Pixel formats of render textures.</summary>
	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		RGB565 = 4,
		ARGB4444 = 5,
		ARGB1555 = 6,
		Default = 7
	}

	/// <summary>Base of the texture assets: a size.</summary>
	public class Texture : Object
	{
		internal int m_nWidth, m_nHeight;

		public virtual int width { get { return m_nWidth; } set { m_nWidth = value; } }
		public virtual int height { get { return m_nHeight; } set { m_nHeight = value; } }
	}

	/// <summary>An image texture; LoadImage keeps the PNG/JPG bytes and takes the image's size.</summary>
	public class Texture2D : Texture
	{
		byte[] m_ImageData;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_nWidth = width;
			m_nHeight = height;
		}

		/// <summary>Takes a PNG or JPG image: its size replaces the texture's. Other data fails and leaves
		/// Unity's 8x8 "missing image" texture.</summary>
		public bool LoadImage(byte[] data)
		{
			int nWidth, nHeight;
			if (data == null || !ReadImageSize(data, out nWidth, out nHeight))
			{
				m_ImageData = null;
				m_nWidth = m_nHeight = 8;
				return false;
			}
			m_ImageData = (byte[])data.Clone();
			m_nWidth = nWidth;
			m_nHeight = nHeight;
			return true;
		}

		/// <summary>The size from a PNG's IHDR or a JPG's start-of-frame marker.</summary>
		static bool ReadImageSize(byte[] d, out int nWidth, out int nHeight)
		{
			nWidth = nHeight = 0;
			if (d.Length >= 24 && d[0] == 137 && d[1] == 80 && d[2] == 78 && d[3] == 71)
			{
				nWidth = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				nHeight = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return nWidth > 0 && nHeight > 0;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length && d[i] == 0xFF)
				{
					byte marker = d[i + 1];
					int nLen = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						nHeight = (d[i + 5] << 8) | d[i + 6];
						nWidth = (d[i + 7] << 8) | d[i + 8];
						return nWidth > 0 && nHeight > 0;
					}
					i += 2 + nLen;
				}
			}
			return false;
		}
	}

	/// <summary>A texture a camera could draw into; here a size and a format.</summary>
	public class RenderTexture : Texture
	{
		static readonly List<RenderTexture> ms_Free = new List<RenderTexture>();

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		/// <summary>The render target of drawing calls (null: the screen).</summary>
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_nWidth = width;
			m_nHeight = height;
			this.depth = depth;
			this.format = format;
		}

		/// <summary>A render texture from the pool of released ones of that size, or a new one.</summary>
		public static RenderTexture GetTemporary(int width, int height)
		{
			foreach (RenderTexture rt in ms_Free)
				if (rt && rt.width == width && rt.height == height)
				{
					ms_Free.Remove(rt);
					return rt;
				}
			return new RenderTexture(width, height, 0);
		}

		/// <summary>Makes (and frees) the texture on the graphics side; there is no graphics side, so it always succeeds.</summary>
		public bool Create() { return true; }
		public void Release() { }

		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (temp != null && !ms_Free.Contains(temp)) ms_Free.Add(temp);
		}
	}

	/// <summary>Drawing calls; with no renderer there are no pixels to copy.</summary>
	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	/// <summary>A shader, known by name.</summary>
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> ms_Shaders = new Dictionary<string, Shader>();

		/// <summary>Highest LOD of shaders used by all materials.</summary>
		public static int globalMaximumLOD { get; set; } = int.MaxValue;

		Shader(string sName) { name = sName; }

		/// <summary>The shader of that name (one object per name).</summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!ms_Shaders.TryGetValue(name, out s) || !s)
			{
				s = new Shader(name);
				ms_Shaders[name] = s;
			}
			return s;
		}

		/// <summary>Prepares every shader variant for drawing; nothing to prepare here.</summary>
		public static void WarmupAllShaders() { }
	}

	/// <summary>A shader with its property values: colours, floats, textures with offsets and scales.</summary>
	public class Material : Object
	{
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		int m_nRenderQueue = -1;
		internal Renderer m_InstanceOwner;	// the renderer this copy was made for by Renderer.material

		public Shader shader { get; set; }

		public Material(Shader shader)
		{
			this.shader = shader;
			m_Colors["_Color"] = Color.white;
		}

		/// <summary>A copy of another material: its shader and every property value.</summary>
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
			m_nRenderQueue = source.m_nRenderQueue;
		}

		/// <summary>A material from shader source text: the shader named in it (Shader "Name" {...}).</summary>
		public Material(string contents) : this(Shader.Find(ShaderName(contents))) { }

		static string ShaderName(string sContents)
		{
			int nAt = sContents == null ? -1 : sContents.IndexOf("Shader \"", StringComparison.Ordinal);
			if (nAt < 0) return "Diffuse";
			int nStart = nAt + 8, nEnd = sContents.IndexOf('"', nStart);
			return nEnd > nStart ? sContents.Substring(nStart, nEnd - nStart) : "Diffuse";
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

		/// <summary>The drawing order; -1 set means the shader's own (Geometry, 2000).</summary>
		public int renderQueue
		{
			get { return m_nRenderQueue >= 0 ? m_nRenderQueue : 2000; }
			set { m_nRenderQueue = value; }
		}

		public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
		public Color GetColor(string propertyName)
		{
			Color c;
			return m_Colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
		}

		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
		public float GetFloat(string propertyName)
		{
			float f;
			return m_Floats.TryGetValue(propertyName, out f) ? f : 0f;
		}

		public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return m_Textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return m_Offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}
	}

	/// <summary>What draws an object: its materials, whether it is on, and its world bounds.</summary>
	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];
		bool m_bBoundsSet;
		Bounds m_Bounds;

		public bool enabled { get; set; } = true;

		/// <summary>The first material, shared with every renderer that uses it.</summary>
		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0) sharedMaterials = new Material[] { value };
				else m_Materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		/// <summary>This renderer's own copy of its first material, made on the first read (as Unity does).</summary>
		public Material material
		{
			get
			{
				if (m_Materials.Length == 0) sharedMaterials = new Material[] { null };
				Instance(0);
				return m_Materials[0];
			}
			set { sharedMaterial = value; }
		}

		/// <summary>This renderer's own copies of all its materials.</summary>
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_Materials.Length; i++) Instance(i);
				return (Material[])m_Materials.Clone();
			}
			set { sharedMaterials = value; }
		}

		void Instance(int i)
		{
			Material shared = m_Materials[i];
			if (shared != null && ReferenceEquals(shared.m_InstanceOwner, this)) return;
			// A renderer without a material draws with Unity's default one.
			Material inst = shared != null ? new Material(shared) : new Material(Shader.Find("Diffuse")) { name = "Default-Material" };
			inst.name = inst.name + " (Instance)";
			inst.m_InstanceOwner = this;
			m_Materials[i] = inst;
		}

		/// <summary>World bounds: a unit cube at the transform scaled by its lossyScale, unless set.</summary>
		public Bounds bounds
		{
			get { return m_bBoundsSet ? m_Bounds : new Bounds(transform.position, Abs(transform.lossyScale)); }
			set
			{
				m_Bounds = value;
				m_bBoundsSet = true;
			}
		}

		static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

		/// <summary>Whether an enabled camera's view holds the bounds of this enabled renderer on an active object.</summary>
		public bool isVisible
		{
			get
			{
				if (!enabled || !gameObject.activeInHierarchy) return false;
				foreach (Camera cam in Camera.allCameras)
					if (GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(cam), bounds)) return true;
				return false;
			}
		}
	}

	/// <summary>The renderer of a mesh.</summary>
	public class MeshRenderer : Renderer { }

	/// <summary>Text shown in the world: its string and colour.</summary>
	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
	}

	/// <summary>Base of the screen-space GUI components.</summary>
	public class GUIElement : Behaviour { }

	/// <summary>A texture drawn flat on the screen.</summary>
	public class GUITexture : GUIElement
	{
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	/// <summary>Editor scene-view drawing; the colour and matrix are kept, nothing is drawn.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	/// <summary>Handheld device functions.</summary>
	public static class Handheld
	{
		/// <summary>Drops compiled shaders; there are none here.</summary>
		public static void ClearShaderCache() { }
	}
}
