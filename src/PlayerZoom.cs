/*
 * Holding the zoom input narrows the main camera's field of view and halves mouse sensitivity, and
 * releasing it restores both. Each change plays a one-shot sound.
 */
using UnityEngine;

public class PlayerZoom : MonoBehaviour 
{
	[Header("Other Components")]
	public FPSPlayer player;
	public WandManager wandManager;
	public SmoothMouseLook smoothMouse;
	[Header("Audio")]
	public AudioClip zoomInClip;
	public AudioClip zoomOutClip;
	private AudioSource source;
	[Header("Zoom Settings")]
	public float zoomMouseSensitivity = 0.5f;
	public float defaultFOV = 85f;
	public float zoomFOV = 45f;
	private float zoomVolume = 0.5f;
	private float fovVel;
	private Camera mainCamera;

	[HideInInspector] public bool zoomed;
	private bool wasZoomed;

	private InputControl input;

	void Awake()
	{
		input = InputControl.instance;
	}

	void Start()
	{
		source = gameObject.AddComponent<AudioSource>();
		source.loop = false;
		source.spatialBlend = 0f;
		// The inspector default is replaced by the saved field_of_view setting; an unset key keeps
		// the inspector default.
		if (PlayerPrefs.HasKey("field_of_view"))
			defaultFOV = PlayerPrefs.GetInt("field_of_view");
		mainCamera = Camera.main;
	}

	void Update()
	{
		UpdateZoomState();
		AnimateFOV();
	}

	void UpdateZoomState()
	{
		// Zoom is not requested while the wand is hidden.
		if (input.zoomHold && !wandManager.doHideWand) {
			zoomed = true;
		}
		else {
			zoomed = false;
		}
	}

	void AnimateFOV()
	{
		float goalFOV;
		
		// Zoom takes effect only while alive and 0.4 seconds after the last wand switch, so a
		// request made during a switch waits until the switch settles.
		if (zoomed && player.damageable.hitPoints > 0f && wandManager.switchTime + 0.4f < Time.time) {
			// wasZoomed remembers the previous frame's state, so each sound plays once per
			// transition rather than every frame.
			if (!wasZoomed) {
				// zoomed in
				source.PlayOneShot(zoomInClip, zoomVolume);
			}

			goalFOV = zoomFOV;
			smoothMouse.sensitivityModifier = 0.5f;
			wasZoomed = true;
		} 
		else {
			if (wasZoomed) {
				// zoomed out
				source.PlayOneShot(zoomOutClip, zoomVolume);
			}

			goalFOV = defaultFOV;
			smoothMouse.sensitivityModifier = 1f;
			wasZoomed = false;
		}
		// SmoothDamp keeps its velocity in fovVel and eases toward the goal in about 0.15 seconds.
		// Unscaled delta time keeps the zoom animating even when Time.timeScale is 0.
		mainCamera.fieldOfView = Mathf.SmoothDamp(mainCamera.fieldOfView, goalFOV, ref fovVel, 0.15f, Mathf.Infinity, Time.unscaledDeltaTime);
	}
	
}
