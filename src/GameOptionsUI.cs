/*
 * Binds the audio and look option widgets to ArgonSettings. Initialize fills the sliders and
 * checkmarks from the stored values. Each Apply method reads its widget's current index or state
 * and passes it to the matching setter, which stores and applies it. Start does the first load,
 * and OnEnable reloads on later showings.
 */
using UnityEngine;

public class GameOptionsUI : MonoBehaviour
{
    [Header("UI Elements")]
	public ArgonScrollBar masterVolumeScrollbar;
    public ArgonScrollBar musicVolumeScrollbar;
    public ArgonScrollBar lookSensitivityScrollbar;
    public ArgonToggleSelectableImage smoothCheckmark;
    public ArgonToggleSelectableImage invertCheckmark;
    public ArgonToggleSelectableImage vsyncCheckmark;

	private ArgonSettings settings;
	
	void Start()
	{
		Initialize();
	}

	/// <summary>
	/// Showing the panel again reloads the values, which a settings reset may have changed.
	/// </summary>
	void OnEnable()
	{
		// Skipped on the first enable, which comes before Start, because Start does that load.
		if (settings != null) Initialize();
	}

    private void Initialize()
    {
		settings = ArgonSettings.instance;
		
		masterVolumeScrollbar.SetRangeZeroToHundred();
		musicVolumeScrollbar.SetRangeZeroToHundred();
		
		masterVolumeScrollbar.SetSliderValue(settings.GetMasterVolumeSetting());
		musicVolumeScrollbar.SetSliderValue(settings.GetMusicVolumeSetting());
		
		lookSensitivityScrollbar.SetRangeZeroToHundred();
		lookSensitivityScrollbar.SetSliderValue(settings.GetLookSensitivity());
		
		smoothCheckmark.SetState(settings.GetSmoothLookSetting());
		
		invertCheckmark.SetState(settings.GetInvertLookSetting());

        vsyncCheckmark.SetState(settings.GetVsync());
    }
	
	public void ApplyMasterVolume()
	{
		// The slider index is used as the percent value itself, just as Initialize passes the
		// stored percent straight to SetSliderValue.
		int vol = masterVolumeScrollbar.GetCurrentIndex();
		settings.SetMasterVolume(vol);
	}
	public void ApplyMusicVolume()
	{
		int vol = musicVolumeScrollbar.GetCurrentIndex();
		settings.SetMusicVolume(vol);
	}
	public void ApplyLookSensitivity()
	{
		// Index 0 still gives a small nonzero sensitivity, because SetLookSensitivity puts a floor
		// under the factor.
		settings.SetLookSensitivity(lookSensitivityScrollbar.GetCurrentIndex());
	}
	public void ApplyLookSmooth()
	{
		settings.SetSmoothLook(smoothCheckmark.GetState());
	}
	public void ApplyInvertLook()
	{
		settings.SetInvertLook(invertCheckmark.GetState());
	}
    public void ApplyVSync()
    {
        settings.SetVsync(vsyncCheckmark.GetState());
    }
}
