using UnityEngine;
using System;

[Serializable]
public class QualityOption
{
    public CustomQualityLevel _QualityLevel;
    public bool _LowQualityExplosions = false;  // Low Quality Explosions
    public bool _LowQualityBullets = false; // Low Quality Bullets
    public int _MasterTextureLimit = 0;
    public float _GlobalMipmapBias = 0;
    public GameObject _ExplosionFxOverride; // Custom default explossion FX
    public bool _RenderClouds = true;   // Render Clouds
    public bool _RenderShadows = true;  // Render 3d shadows;
    public int _ShadowsResolution = 256; // Shadows resolution in pixels
    public bool _RenderVignette = true; // Render Vignette
    public bool _EnableHitFx = true;    // Enable enemy skeleton hit/blidning fx
    public bool _RenderTrails = true;
    public bool _AnimatedVegetation = true; // Enable Animated Vegetation
    public bool _ParticlePixelScore = true; // Enable ParticlePixelScore
    public WaterRenderMode _WaterMode = WaterRenderMode.Detailed;
    public int _WaterRefractionResolution = 512;
    public int _ShaderMaximumLOD = 1000;
    public int _TargetFrameRate = 60;   // Max Target frame rate
}

[Serializable]
public class PlatformCustomMaterials
{
    public string _GraphicsDeviceName;  // Graphics Device name to be identified (Do not include version, please)
    public Material _WaterMaterial;
}
