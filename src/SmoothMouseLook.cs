using UnityEngine;

/// <summary>
/// Mouse look on the player's camera: turns this transform by yaw and pitch from InputControl's look
/// axes, scaled by the look sensitivity setting, optionally inverted and smoothed, with recoil eased
/// in by smoothSpeed. Look input is ignored while the player is busy in a menu or dead.
/// </summary>
public class SmoothMouseLook : MonoBehaviour
{
	/// <summary>
	/// Degrees turned per unit of look axis at sensitivity 1.
	/// </summary>
	public float lookSpeed = 3f;
	/// <summary>
	/// Set from the look_sensitivity option by ArgonSettings.
	/// </summary>
	public float sensitivitySetting = 1f;
	/// <summary>
	/// Scales the setting, e.g. 0.5 while zoomed.
	/// </summary>
	public float sensitivityModifier = 1f;
	/// <summary>
	/// Share of the remaining turn (and of the recoil) applied each frame.
	/// </summary>
	public float smoothSpeed = 0.4f;
	public bool doSmoothLook;
	public bool doInvertLook;
	public float maxPitch = 85f;

	/// <summary>
	/// Degrees of yaw and pitch still to be added by recoil.
	/// </summary>
	[HideInInspector]
	public float recoilX;
	[HideInInspector]
	public float recoilY;

	/// <summary>
	/// Pitch in degrees, positive looking up, within plus or minus maxPitch.
	/// </summary>
	[HideInInspector]
	public float inputY;
	float inputX;
	float smoothX;
	float smoothY;

	InputControl input;
	ArgonMain main;

	void Awake()
	{
		input = InputControl.instance;
	}

	void Start()
	{
		main = ArgonMain.instance;
		inputX = smoothX = transform.localEulerAngles.y;
	}

	void Update()
	{
		if (main == null || !main.playerBusy)
		{
			float speed = lookSpeed * sensitivitySetting * sensitivityModifier;
			inputX += input.lookX * speed;
			inputY += (doInvertLook ? -input.lookY : input.lookY) * speed;
		}

		float kickX = recoilX * smoothSpeed;
		float kickY = recoilY * smoothSpeed;
		recoilX -= kickX;
		recoilY -= kickY;
		inputX += kickX;
		inputY = Mathf.Clamp(inputY + kickY, -maxPitch, maxPitch);

		float t = doSmoothLook ? smoothSpeed : 1f;
		smoothX = Mathf.Lerp(smoothX, inputX, t);
		smoothY = Mathf.Lerp(smoothY, inputY, t);
		transform.localRotation = Quaternion.Euler(-smoothY, smoothX, 0f);
	}

	/// <summary>
	/// Turns the view at once to look along direction.
	/// </summary>
	public void ForceFaceDirection(Vector3 direction)
	{
		inputX = smoothX = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
		inputY = smoothY = Mathf.Clamp(Mathf.Asin(direction.normalized.y) * Mathf.Rad2Deg, -maxPitch, maxPitch);
		recoilX = recoilY = 0f;
		transform.localRotation = Quaternion.Euler(-smoothY, smoothX, 0f);
	}
}
