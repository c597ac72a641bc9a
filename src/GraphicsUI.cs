using UnityEngine;
using System;

public class GraphicsUI : MonoBehaviour
{
	[Header("Graphics UI Elements")]
	public ArgonScrollBar resolutionScrollbar;
	public ArgonScrollBar fovScrollbar;
	public ArgonScrollBar brightnessScrollbar;
	public ArgonToggleSelectableImage fullscreenCheckmark;
	public ArgonToggleSelectableImage oceanReflectionCheckmark;
	public ArgonToggleSelectableImage bloomCheckmark;
	public ArgonToggleSelectableImage fpsCheckmark;
	public ArgonToggleSelectableImage fxaaCheckmark;
	
	// Values that a player can choose from
	// Get these from Engine
	private Resolution[] resolutions;
	
	private ArgonSettings settings;
	
	
	private void Start()
	{
		// Add values to FOV
		fovScrollbar.values = new string[7];
		int index = 0;
		// Fills seven entries: 70, 75 and so on to 100.
		for(int i = 70; i <= 100; i += 5)
		{
			fovScrollbar.values[index] = Convert.ToString(i);
			index++;
		}
		
		// Add Brightness values
		brightnessScrollbar.SetRangeZeroToHundred();
		
		
		
		// Get the Resolutions available on the user's system
		// SStore them so that user selects the proper index of
		// the resolutions array that will be passed back to engine
		// so it can set the correct resolution
		if(Application.isEditor)
		{
			Resolution[] r = new Resolution[5];
			for(int i = 0; i < 5; i++)
				r[i] = new Resolution();
			
			r[0] = Screen.currentResolution;
			r[1].width = 640;
			r[1].height = 480;
			r[2].width = 1280;
			r[2].height = 720;
			r[3].width = 1920;
			r[3].height = 1080;
			r[4].width = 2000;
			r[4].height = 3000;
			
			resolutions = r;
		}
		else
		{
			resolutions = Screen.resolutions;
		}
		
		
		
		resolutionScrollbar.values = new string[resolutions.Length];
		
		for(int i = 0; i < resolutions.Length; i++)
		{
			// Add the description as a resolution choice, ie "1920x1080"
			resolutionScrollbar.values[i] = resolutions[i].width.ToString() + "x" + resolutions[i].height.ToString();
		}
		
		//Get the uncoded, non-visual properties from whatever storage device we have
		//And apply those settings to the UI
		SetUIValuesBasedOnSettings();
		
	}
	
	private void SetUIValuesBasedOnSettings()
	{
		settings = ArgonSettings.instance;
		
		//Get and Set the fullscreen
		fullscreenCheckmark.SetState(Screen.fullScreen);
		
		//Get and Set Ocean Reflections
		oceanReflectionCheckmark.SetState(settings.GetOceanReflectionsSetting());
		
		//Get and Set Bloom
		bloomCheckmark.SetState(settings.GetBloomSetting());
		
		//Get and Set FPS Display
		fpsCheckmark.SetState(settings.GetFPSSetting());
		
		//Get and Set FXAA
		fxaaCheckmark.SetState(settings.GetFXAASetting());
		
		//Get and Set FOV
		string fov = Convert.ToInt32(settings.GetFOVSetting()).ToString();
		// A saved FOV not on the 5-step list, like 72, leaves the slider where it was.
		for(int i = 0; i < fovScrollbar.values.Length; i++)
		{
			if(fovScrollbar.values[i] == fov)
			{
				fovScrollbar.SetSliderValue(i);
				break;
			}
		}
		
		//Get and set Brightness
		brightnessScrollbar.SetSliderValue(settings.GetBrightnessSetting());
		
		
		//Get and Set the desired resolution
		Resolution resNow = GetWindowSize();
		// Without a match the slider keeps its position; with duplicates the last match wins.
		for(int i = 0; i < resolutions.Length; i++)
		{
			if(resolutions[i].width == resNow.width &&
				resolutions[i].height == resNow.height)
			{
				resolutionScrollbar.SetSliderValue(i);
			}
		}
		
		
	}
	
	/// <summary>
	/// Gets the size of the game window being shown
	/// </summary>
	private Resolution GetWindowSize()
	{
		Resolution resolution = new Resolution();
		resolution.width = Screen.width;
		resolution.height = Screen.height;
		return resolution;
	}
	
	/// <summary>
	/// Also clears saved control remaps, since ResetSettings deletes all PlayerPrefs.
	/// </summary>
	public void ResetAll()
	{
		settings.ResetSettings();
		SetUIValuesBasedOnSettings();
	}
	public void ApplyScreenSettings()
	{
		int i = resolutionScrollbar.GetCurrentIndex();
		Resolution res = resolutions[i];
		
		bool fullscreen = fullscreenCheckmark.GetState();
		
		settings.SetScreenSettings(res, fullscreen);
	}
	public void ApplyOceanReflections()
	{
		bool enabled = oceanReflectionCheckmark.GetState();
		// SetOceanReflections writes this same key as well.
		PlayerPrefs.SetInt("ocean_reflections", Convert.ToInt32(enabled));
		settings.SetOceanReflections(enabled);
	}
	public void ApplyBloom()
	{
		bool enabled = bloomCheckmark.GetState();
		settings.SetBloom(enabled);
	}
	
	public void ApplyFPS()
	{
		bool enabled = fpsCheckmark.GetState();
		settings.SetFPS(enabled);
	}
	public void ApplyFOV()
	{
		// The list holds only integer strings, so Parse cannot fail here.
		float fov = float.Parse(fovScrollbar.GetCurrentValue());
		settings.SetFOV(fov);
	}
	public void ApplyBrightness()
	{
		int brightness = int.Parse(brightnessScrollbar.GetCurrentValue());
		settings.SetBrightness(brightness);
	}
	
	public void ApplyFXAA()
	{
		bool enabled = fxaaCheckmark.GetState();
		settings.SetFXAA(enabled);
	}
	
}
