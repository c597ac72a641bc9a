using UnityEngine;

/// <summary>
/// Fades a light up to its starting intensity on TurnOn and down to off on TurnOff (also as the
/// "TurnOn"/"TurnOff" messages effects receive).
/// </summary>
public class FadeLightOnOff : MonoBehaviour
{
	public Light lightToFade;
	public float fadeInTime = 0.25f;
	public float fadeOutTime = 1f;

	float onIntensity;
	bool on;

	void Awake()
	{
		if (lightToFade == null) lightToFade = GetComponent<Light>();
		onIntensity = lightToFade.intensity;
	}

	public void TurnOn()
	{
		on = true;
		lightToFade.intensity = 0f;
		lightToFade.enabled = true;
	}

	public void TurnOff()
	{
		on = false;
	}

	void Update()
	{
		if (!lightToFade.enabled) return;
		float time = on ? fadeInTime : fadeOutTime;
		float step = time > 0f ? onIntensity * Time.deltaTime / time : Mathf.Infinity;
		lightToFade.intensity = Mathf.MoveTowards(lightToFade.intensity, on ? onIntensity : 0f, step);
		if (!on && lightToFade.intensity <= 0f) lightToFade.enabled = false;
	}
}
