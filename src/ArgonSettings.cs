/*
 * Keeps game preferences in PlayerPrefs under fixed keys and pushes each one onto the live scene
 * components that use it. Awake publishes the static instance and builds two reflection layer
 * masks, and Start applies every stored value through SetAllSettings. Each getter reads one key
 * with a default, and each setter writes that key and then updates every matching object that
 * FindObjectsOfType returns at that moment. Objects created later keep their own values until a
 * setter runs again. ResetSettings clears all preferences, writes the defaults and applies them
 * again.
 */
using UnityEngine;
using System;
using UnityStandardAssets.ImageEffects;
using UnityStandardAssets.Water;

//THIS SCRIPT IS FOR ENABLING, DISABLING, AND STORING SETTINGS AND GRAPHICAL PREFERENCES
//THIS IS USED IN THE OPTIONS SCENE WHEN ADJUSTING SETTINGS,
//BUT IS ALSO USED TO SETUP AND ENFORCE YOUR PREFERENCES THROUGHOUT THE GAME



public class ArgonSettings : MonoBehaviour {
	/// <summary>
	/// Set by the last ArgonSettings to run Awake; the options screens and the seeder reach
	/// settings only through this field.
	/// </summary>
	public static ArgonSettings instance;
	/// <summary>
	/// Terrain, ship, sky and quest shield layers, given to planar reflections when ocean
	/// reflections are on.
	/// </summary>
	LayerMask reflectionsOn;
	/// <summary>
	/// Only ship and sky, so with reflections off the water no longer reflects terrain or shields.
	/// </summary>
	LayerMask reflectionsOff;
	Resolution[] resolutions;
	private void Awake()
	{
		instance = this;
		
		reflectionsOn = 1 << LayerMask.NameToLayer("VoxelTerrain") | 1 << LayerMask.NameToLayer("Ship") | 1 << LayerMask.NameToLayer("Sky") | 1 << LayerMask.NameToLayer("Quest Shields");
		reflectionsOff = 1 << LayerMask.NameToLayer("Ship") | 1 << LayerMask.NameToLayer("Sky");
	}
	void Start()
	{
		// Applies stored preferences to objects already in the scene, and writes each value back
		// unchanged.
		SetAllSettings();

	}
	
	public void ResetSettings()
	{
		// DeleteAll clears every PlayerPrefs key, including the controller maps that ControlsUI
		// saves, and not only the keys written below.
		PlayerPrefs.DeleteAll();

		// These defaults match the fallbacks in the getters, so a missing key and a reset give the
		// same result.
		PlayerPrefs.SetInt("field_of_view", 90);
		PlayerPrefs.SetInt("brightness", 50);
		PlayerPrefs.SetInt("ocean_reflections", 1);
		PlayerPrefs.SetInt("bloom_enabled", 1);
		PlayerPrefs.SetInt("fps_enabled", 1);
		PlayerPrefs.SetInt("fxaa_enabled", 1);
		PlayerPrefs.SetInt("master_volume", 100);
		PlayerPrefs.SetInt("music_volume", 100);
		PlayerPrefs.SetInt("look_sensitivity", 25);
        PlayerPrefs.SetInt("smooth_look_enabled", 0);
        PlayerPrefs.SetInt("invert_look_enabled", 0);
        PlayerPrefs.SetInt("vsync", 0);

		SetAllSettings();
	}

    

	public void SetAllSettings()
	{
		// FOV comes first because SetFOV takes a float; the stored int widens to it, for example
		// 90 becomes 90.0.
		SetFOV(GetFOVSetting());
		SetBrightness(GetBrightnessSetting());
		SetOceanReflections(GetOceanReflectionsSetting());
		SetBloom(GetBloomSetting());
		SetFPS(GetFPSSetting());
		SetFXAA(GetFXAASetting());
		SetMasterVolume(GetMasterVolumeSetting());
		SetMusicVolume(GetMusicVolumeSetting());
		SetLookSensitivity(GetLookSensitivity());
		SetSmoothLook(GetSmoothLookSetting());
		SetInvertLook(GetInvertLookSetting());
        SetVsync(GetVsync());
        
    }

    public bool GetOceanReflectionsSetting()
    {
        // Stored as 0 or 1; Convert.ToBoolean treats any nonzero int as true.
        return Convert.ToBoolean(PlayerPrefs.GetInt("ocean_reflections", 1));
    }
    public bool GetBloomSetting()
    {
        return Convert.ToBoolean(PlayerPrefs.GetInt("bloom_enabled", 1));
    }
    public bool GetFPSSetting()
    {
        return Convert.ToBoolean(PlayerPrefs.GetInt("fps_enabled", 1));
    }
    public int GetFOVSetting()
    {
        return PlayerPrefs.GetInt("field_of_view", 90);
    }
    public bool GetFXAASetting()
    {
        return Convert.ToBoolean(PlayerPrefs.GetInt("fxaa_enabled", 1));
    }
    public int GetBrightnessSetting()
    {
        return PlayerPrefs.GetInt("brightness", 50);
    }
    public int GetMasterVolumeSetting()
    {
        return PlayerPrefs.GetInt("master_volume", 100);
    }
    public int GetMusicVolumeSetting()
    {
        return PlayerPrefs.GetInt("music_volume", 100);
    }
    public int GetLookSensitivity()
    {
        return PlayerPrefs.GetInt("look_sensitivity", 25);
    }
    public bool GetSmoothLookSetting()
    {
        return Convert.ToBoolean(PlayerPrefs.GetInt("smooth_look_enabled", 0));
    }
    public bool GetInvertLookSetting()
    {
        return Convert.ToBoolean(PlayerPrefs.GetInt("invert_look_enabled", 0));
    }
    public bool GetVsync()
    {
        return Convert.ToBoolean(PlayerPrefs.GetInt("vsync", 0));
    }

    /// <summary>
    /// Unlike the other setters, this writes nothing to PlayerPrefs and is not reapplied by
    /// SetAllSettings.
    /// </summary>
    public void SetScreenSettings(Resolution res, bool fullscreen)
	{
		Screen.SetResolution(res.width, res.height, fullscreen);
	}
	public void SetOceanReflections(bool enabled)
	{
        PlayerPrefs.SetInt("ocean_reflections", Convert.ToInt32(enabled));
        // FindObjectsOfType returns only active objects, so disabled reflections keep their old
        // mask.
        var reflectOcean = (PlanarReflection[])FindObjectsOfType(typeof(PlanarReflection));
		for(int i = 0; i < reflectOcean.Length; i++)
		{
			reflectOcean[i].reflectionMask = enabled ? reflectionsOn : reflectionsOff;
		}
	}
	public void SetBloom(bool enabled)
	{
        PlayerPrefs.SetInt("bloom_enabled", Convert.ToInt32(enabled));
        var bloom = (UltimateBloom[])FindObjectsOfType(typeof(UltimateBloom));
		for(int i = 0; i < bloom.Length; i++)
		{
			bloom[i].enabled = enabled;
		}
	}
	public void SetFPS(bool enabled)
	{
        PlayerPrefs.SetInt("fps_enabled", Convert.ToInt32(enabled));
        var fps = (HUDFPSArgon[])FindObjectsOfType(typeof(HUDFPSArgon));
		for(int i = 0; i < fps.Length; i++)
		{
			fps[i].enabled = enabled;
		}
	}
	public void SetFOV(float fov)
    {
        // Saved truncated to an int, so a value of 72.5 is stored as 72 while the cameras get
        // 72.5.
        PlayerPrefs.SetInt("field_of_view", (int)fov);
        var cameras = (PlayerZoom[])FindObjectsOfType(typeof(PlayerZoom));
		for(int i = 0; i < cameras.Length; i++)
		{
			cameras[i].defaultFOV = fov;
		}
	}
	public void SetBrightness(int brightness)
	{
        PlayerPrefs.SetInt("brightness", brightness);
        var brightnessOverlays = (ScreenOverlay[])FindObjectsOfType(typeof(ScreenOverlay));
		for(int i = 0; i < brightnessOverlays.Length; i++)
		{
			// Maps the 0 to 100 setting onto an overlay intensity of 0 to 2; the default 50 gives
			// 1.0.
			brightnessOverlays[i].intensity = brightness * 0.01f * 2;
		}
	}
	public void SetFXAA(bool enabled)
	{
        PlayerPrefs.SetInt("fxaa_enabled", Convert.ToInt32(enabled));
        FXAA[] fxaa = (FXAA[])FindObjectsOfType(typeof(FXAA));
        for (int i = 0; i < fxaa.Length; i++)
        {
            fxaa[i].enabled = enabled;
        }
            
	}
    public void SetSmoothLook(bool enabled)
    {
        PlayerPrefs.SetInt("smooth_look_enabled", Convert.ToInt32(enabled));
        var look = (SmoothMouseLook[])FindObjectsOfType(typeof(SmoothMouseLook));
        for (int i = 0; i < look.Length; i++)
        {
            look[i].doSmoothLook = enabled;
        }

    }
    public void SetInvertLook(bool enabled)
    {
        PlayerPrefs.SetInt("invert_look_enabled", Convert.ToInt32(enabled));
        var look = (SmoothMouseLook[])FindObjectsOfType(typeof(SmoothMouseLook));
        for (int i = 0; i < look.Length; i++)
        {
            look[i].doInvertLook = enabled;
        }
    }
    public void SetVsync(bool enabled)
    {
        PlayerPrefs.SetInt("vsync", Convert.ToInt32(enabled));
        // A vSyncCount of 1 waits for each vertical blank, and 0 turns that wait off.
        QualitySettings.vSyncCount = (enabled ? 1 : 0);
    }

    public void SetMasterVolume(int volume)
	{
        PlayerPrefs.SetInt("master_volume", volume);
		// Converts the percent to the 0 to 1 scale of AudioListener.volume; 80 gives 0.8.
		float volumeSetting = volume * 0.01f;
		// While paused, the listener plays at a tenth of the chosen level, so 80 gives 0.08, but
		// the stored value stays 80.
		if(ArgonMain.instance && ArgonMain.instance.paused)
		{
			volumeSetting *= 0.1f;
		}
		AudioListener.volume = volumeSetting;
	}
	public void SetMusicVolume(int volume)
	{
        PlayerPrefs.SetInt("music_volume", volume);
		// When no MusicManager exists, the value is only stored.
		if(MusicManager.instance)
		{
			MusicManager.instance.masterMusicVolume = volume * 0.01f;
		}
	}
	public void SetLookSensitivity(int multiplier)
	{
        PlayerPrefs.SetInt("look_sensitivity", multiplier);
		// Percent to a factor with a floor of 0.01, then scaled by 4: the default 25 gives 1.0, 0
		// gives 0.04 and 100 gives 4.
		float actualValue = multiplier * 0.01f;
		actualValue = Mathf.Max(0.01f, actualValue);
		actualValue *= 4;
		var looks = (SmoothMouseLook[])FindObjectsOfType(typeof(SmoothMouseLook));
		for(int i = 0; i < looks.Length; i++)
		{
			looks[i].sensitivitySetting = actualValue;
		}
	}
}
