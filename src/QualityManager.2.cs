/*
 * Picks a rendering quality level at startup from the GPU that SystemInfo reports, and lets other
 * code switch levels later through the static SelectQuality. Awake sorts the lowercased device
 * name into a GraphicsDeviceFamily and extracts a numeric generation. It then indexes
 * _QualityOptions by level, picks a water material, applies _DefaultQualityLevel, and replaces
 * that with SelectQualityAndroid's choice, which also sets ScreenManager's low-resolution scale.
 * Results live in static fields, so other components read _Selected, GPUFamily or WaterMaterial
 * directly. SelectQuality applies the frame rate and shader LOD and raises EventQualityChanged.
 */
using UnityEngine;
using System.Collections.Generic;


public class QualityManager : TSingleton<QualityManager>
{
	public enum GraphicsDeviceFamily
	{
		Unknown = 0,
		Mali,
		Tegra,
		PowerVR,
		Adreno,
	}

	/// <summary>
	/// Raised by SelectQuality only when it actually applies a level, after the frame rate and
	/// shader LOD have been set.
	/// </summary>
	public static event System.Action EventQualityChanged;

	public QualityOption[] _QualityOptions;
	public PlatformCustomMaterials[] _AndroidCustomShaders;
	public Material _WP8WaterMaterial = null;

	public Shader[] _PreloadShaders;

	public CustomQualityLevel _DefaultQualityLevel = CustomQualityLevel.High;

	/// <summary>
	/// Null until the first SelectQuality call in Awake; ShadowCaster checks for null before
	/// reading it.
	/// </summary>
	public static QualityOption _Selected;
	public static CustomQualityLevel _CurrentQualityLevel;
	public static int _ShaderMaximumLOD;
	public static bool _ForceReparentObjects = false;
	public static bool _TilesActivation = true;
	public static bool _ForceDisableTiles = false;
	public static bool _EnableBullets = true;
	public static bool _EnableExplosions = true;
	public static bool _SpawnBonuses = true;
	public static bool _SpawnWaves = true;
	public static bool _RenderCubeFonts = true;
	public static bool _ShowHumans = true;
	public static bool _ShowCannons = true;
	public static bool _BulletCollisions = true;
	public static bool _BulletParticleFX = true;
	public static bool _ScaleBullets = true;
	public static bool _AnimateBullets = true;
	public static bool _EnableColliders = true;
	public static float _ResolutionMult;
	public static int _Width;
	public static int _Height;
	public static RenderTextureFormat _RenderTextureDefaultFormat;

	private static string m_GraphicsDeviceName;
	private static int m_GraphicsDeviceGeneration;

	/// <summary>
	/// Static and filled once in Awake; SelectQuality depends on it to resolve a level to its
	/// option.
	/// </summary>
	private static Dictionary<CustomQualityLevel, QualityOption> m_QualityOptionsDict = new Dictionary<CustomQualityLevel, QualityOption>();
	private static Dictionary<string, PlatformCustomMaterials> m_PlatformCustomMaterialsDict = new Dictionary<string, PlatformCustomMaterials>();
	/// <summary>
	/// Fallback for levels missing from the dictionary; captured in Awake right after the first
	/// SelectQuality call.
	/// </summary>
	private static QualityOption m_DefaultQualityOption = null;
	
	private static GraphicsDeviceFamily m_GraphicsDeviceFamily = GraphicsDeviceFamily.Unknown;
	private static Material m_CurrentPlatformWaterMaterial;

	private int m_nFrames;
	private int m_nFPS;
	private float m_fFPSRefreshTime;
	private Material[] m_ShaderCacheMaterials;

	public static GraphicsDeviceFamily GPUFamily
	{
		get { return m_GraphicsDeviceFamily; }
	}
	
	public static int GPUGeneration
	{
		get { return m_GraphicsDeviceGeneration; }
	}
	
	public static Material WaterMaterial
	{
		get { return m_CurrentPlatformWaterMaterial; }
	}

	protected override void Awake()
	{
		base.Awake();

		DontDestroyOnLoad( gameObject );

		// Lowercased so the family checks and the _GraphicsDeviceName matching below work against
		// lowercase text; those entries must be lowercase to ever match.
		m_GraphicsDeviceName = SystemInfo.graphicsDeviceName.ToLower();

		// The first matching substring wins, so a name containing several family words is classed
		// by the earliest test here.
		if (m_GraphicsDeviceName.Contains("adreno"))
		{
			m_GraphicsDeviceFamily = GraphicsDeviceFamily.Adreno;
		}
		else if (m_GraphicsDeviceName.Contains("powervr"))
		{
			m_GraphicsDeviceFamily = GraphicsDeviceFamily.PowerVR;
		}
		else if (m_GraphicsDeviceName.Contains("tegra"))
		{
			m_GraphicsDeviceFamily = GraphicsDeviceFamily.Tegra;
		}
		else if (m_GraphicsDeviceName.Contains("mali"))
		{
			m_GraphicsDeviceFamily = GraphicsDeviceFamily.Mali;
		}
		else
		{
			m_GraphicsDeviceFamily = GraphicsDeviceFamily.Unknown;
		}

		// Must run after the family is set, because GetGeneration reads m_GraphicsDeviceFamily for
		// its Tegra exception.
		m_GraphicsDeviceGeneration = GetGeneration(m_GraphicsDeviceName);

		// Hack para descartar un dispositivo de juguete que no compila los shaders.
		if (m_GraphicsDeviceName.Contains("immersion") || (m_GraphicsDeviceFamily == GraphicsDeviceFamily.PowerVR
			                                               && m_GraphicsDeviceGeneration == 544))
		{
			Handheld.ClearShaderCache();
		}
		
		// Use the default render texture format, falling back to ARGB32 when it is 16 bit.
		_RenderTextureDefaultFormat = RenderTextureFormat.Default;
		// A 16x16 probe texture shows which format Default really resolves to on this device;
		// Release frees it once the format is read.
		RenderTexture texture = new RenderTexture(16, 16,0,_RenderTextureDefaultFormat);
		texture.Create();
		if(texture.format == RenderTextureFormat.RGB565)
		{
			_RenderTextureDefaultFormat = RenderTextureFormat.ARGB32;
		}
		
		texture.Release();

		
		// Dictionary.Add throws if two options share a _QualityLevel, so every level may appear
		// only once in _QualityOptions.
		for (int i = 0, l = _QualityOptions.Length; i < l; ++i)
		{
			m_QualityOptionsDict.Add(_QualityOptions[i]._QualityLevel, _QualityOptions[i]);
		}

		// Choose current material.
		m_CurrentPlatformWaterMaterial = _AndroidCustomShaders[0]._WaterMaterial;

		// The first entry is the fallback, so _AndroidCustomShaders must not be empty; the first
		// entry whose name occurs in the device name replaces it.
		for (int i = 0, l = _AndroidCustomShaders.Length; i < l; ++i)
		{
			PlatformCustomMaterials am = _AndroidCustomShaders[i];
			if (m_GraphicsDeviceName.Contains(am._GraphicsDeviceName))
			{
				m_CurrentPlatformWaterMaterial = am._WaterMaterial;
				break;
			}
		}

		// Asigna la calidad por defecto, y asigna el switch como el seleccionado por defecto.
		SelectQuality(_DefaultQualityLevel, true);
		// On this first call m_DefaultQualityOption is still null, so _DefaultQualityLevel must be
		// present in _QualityOptions or _Selected stays null.
		m_DefaultQualityOption = _Selected;

		// Idealmente sacar esto y ponerlo en alguna parte donde se calcule de una manera más inteligente.
		ScreenManager.ScreenScaleLow = 1f;

		// Runs last and forces a second SelectQuality, so the level chosen from the hardware
		// replaces the default and EventQualityChanged fires again.
		SelectQualityAndroid();
	}

	void Start()
	{
		m_fFPSRefreshTime = Time.realtimeSinceStartup;
	}

	public void CacheShaders()
	{

	}

	/// <summary>
	/// Destroys each material still alive and clears its slot; Unity's bool check skips entries
	/// that are null or already destroyed.
	/// </summary>
	protected override void OnDestroy()
	{
		if (m_ShaderCacheMaterials != null)
		{
			for (int i = 0, l = m_ShaderCacheMaterials.Length; i < l; ++i)
			{
				if (m_ShaderCacheMaterials[i])
				{
					DestroyImmediate(m_ShaderCacheMaterials[i]);
					m_ShaderCacheMaterials[i] = null;
				}
			}
		}

		base.OnDestroy();
	}

	public static void SelectQuality(CustomQualityLevel quality_level)
	{
		SelectQuality(quality_level, false);
	}

	/// <summary>
	/// An unknown level falls back to the default option. The change check compares the requested
	/// level, while the stored level comes from the option chosen. So after a fallback, asking for
	/// the same missing level again reapplies the default and raises the event again.
	/// </summary>
	public static void SelectQuality(CustomQualityLevel quality_level, bool force)
	{
		if (m_QualityOptionsDict.ContainsKey(quality_level))
		{
			_Selected = m_QualityOptionsDict[quality_level];
		}
		else
		{
			_Selected = m_DefaultQualityOption;
		}

		// force reapplies settings even when the level is unchanged, as Awake needs for its first
		// call.
		if (_CurrentQualityLevel != quality_level || force)
		{
			_CurrentQualityLevel = _Selected._QualityLevel;

			// Set target frame-rate.
			Application.targetFrameRate = _Selected._TargetFrameRate;

			// Sets LOD to use on global shaders.
			Shader.globalMaximumLOD = _ShaderMaximumLOD = _Selected._ShaderMaximumLOD;

			if (EventQualityChanged != null)
			{
				EventQualityChanged();
			}
		}
	}

	#region Automatic quality selection

	/// <summary>
	/// Chooses a quality level and a resolution scale from GPU family, generation, processor count
	/// and screen size, then applies both.
	/// </summary>
	private void SelectQualityAndroid()
	{
		string device = SystemInfo.deviceModel.ToLower();
		int nProcessorCount = SystemInfo.processorCount;

		CustomQualityLevel nSelectedQuality = CustomQualityLevel.Medium;

		// The branches are tested in order and the first match wins. Adreno at 200 to 304 gives
		// Low, 305 to 319 gives Medium, and anything else, including below 200, gives High.
		if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Tegra && m_GraphicsDeviceGeneration <= 3)
		{
			nSelectedQuality = CustomQualityLevel.Low;
		}
		else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Mali && m_GraphicsDeviceName.Contains("400")
			     && nProcessorCount < 4)
		{
			nSelectedQuality = CustomQualityLevel.Low;
		}
		else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.PowerVR &&
			   (m_GraphicsDeviceGeneration <= 540 || m_GraphicsDeviceGeneration == 545))
		{
			nSelectedQuality = CustomQualityLevel.Low;
		}
		else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Adreno && 
			(m_GraphicsDeviceGeneration >= 200 && m_GraphicsDeviceGeneration < 305))
		{
			nSelectedQuality = CustomQualityLevel.Low;
		}
		else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.PowerVR
				 && m_GraphicsDeviceGeneration < 550 && nProcessorCount < 4)
		{
			// Only PowerVR at 541 to 549 reaches here, since 545 and 540 or lower were taken
			// above; for example generation 544 with 2 cores gives Medium.
			nSelectedQuality = CustomQualityLevel.Medium;
		}
		else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Adreno
			     && m_GraphicsDeviceGeneration >= 305 && m_GraphicsDeviceGeneration < 320)
		{
			nSelectedQuality = CustomQualityLevel.Medium;
		}
		else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Unknown)
		{
			nSelectedQuality = CustomQualityLevel.Low;
		}
		else
		{
			// Mali without "400" in its name, or with 4 or more cores, also lands here.
			nSelectedQuality = CustomQualityLevel.High;
		}

		// Very low test.
		if (nSelectedQuality == CustomQualityLevel.Low && nProcessorCount < 4)
		{
			// Only Low is demoted, so a 2-core Unknown GPU ends at VeryLow while a 2-core Medium
			// device stays Medium.
			nSelectedQuality = CustomQualityLevel.VeryLow;
		}

		// Resolution selection.
		float fScreenScale = 1f;
		// The shorter screen side decides the branch. Outside the listed cases the scale stays 1.
		// For example a 720x1280 screen with Adreno 305 gets 0.7.
		float fSmallestScreenSize = Mathf.Min(Screen.width, Screen.height);
		if (fSmallestScreenSize >= 1080)
		{
			// 1080p o mayor es caso aparte, y valor por defecto.
			fScreenScale = 0.7f;
			
			if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Tegra && m_GraphicsDeviceGeneration <= 3)
			{
				fScreenScale = 0.5f;
			}
			else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Mali)
			{
				// The 0.7 set above is replaced for every Mali: generation 604 or lower gives 0.5,
				// anything higher gives 1.
				fScreenScale = m_GraphicsDeviceGeneration > 604 ? 1f : 0.5f;
			}
			else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Adreno
				&& m_GraphicsDeviceGeneration >= 330)
			{
				fScreenScale = 1f;
			}
		}
		else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Tegra && m_GraphicsDeviceGeneration <= 3)
		{
			fScreenScale = 0.7f;
		}
		else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Adreno
			&& m_GraphicsDeviceGeneration <= 305)
		{
			fScreenScale = 0.7f;
		}
		
		// ScreenManager.SetLowResolution later scales the native size by this value; it replaces
		// the 1 set in Awake.
		_ResolutionMult = fScreenScale;
		ScreenManager.ScreenScaleLow = fScreenScale;
		
		SelectQuality(nSelectedQuality, true);
	}

	/// <summary>
	/// Returns the first run of consecutive digits in the name, so "abc 12x3" gives 12; with no
	/// digits the result is 0.
	/// </summary>
	private int GetGeneration(string strDeviceName)
	{
		int nGeneration = 0;

		string strBuffer = string.Empty;
		bool bFoundNumber = false;
		for (int i = 0, l = strDeviceName.Length; i < l; ++i)
		{
			char c = strDeviceName[i];
			if (c >= '0' && c <= '9')
			{
				strBuffer += c;
				bFoundNumber = true;
			}
			else if (bFoundNumber)
			{
				break;
			}
		}

		int nParsedInt = 0;
		// TryParse fails on an empty buffer or a digit run too long for int, and the generation
		// then stays 0.
		if (int.TryParse(strBuffer, out nParsedInt))
		{
			nGeneration = nParsedInt;
		}
		
		// Excepción para algunos tegras de los nuevos Nexus.
		if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Tegra && nGeneration != 3)
		{
			// Any Tegra whose parsed number is not 3 gets a generation from the hardware instead:
			// 4 with four or more cores, else 5 with over 1500 MB of memory, else 2.
			if (SystemInfo.processorCount >= 4)
			{
				nGeneration = 4;
			}
			else if (SystemInfo.systemMemorySize > 1500)
			{
				nGeneration = 5;
			}
			else
			{
				nGeneration = 2;
			}
		}

		return nGeneration;
	}
	
	#endregion
}
