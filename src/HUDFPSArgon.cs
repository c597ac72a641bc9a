using UnityEngine;
using TMPro;

/// <summary>
/// Frames-per-second counter on the TextMeshProUGUI of its object, refreshed every updateInterval
/// seconds of real time; the text is hidden while the component is disabled.
/// </summary>
public class HUDFPSArgon : MonoBehaviour
{
	public float updateInterval = 0.5f;

	TextMeshProUGUI text;
	int frames;
	float elapsed;

	void Awake()
	{
		text = GetComponent<TextMeshProUGUI>();
	}

	void OnEnable()
	{
		text.enabled = true;
	}

	void OnDisable()
	{
		text.enabled = false;
	}

	void Update()
	{
		frames++;
		elapsed += Time.unscaledDeltaTime;
		if (elapsed >= updateInterval)
		{
			text.text = Mathf.RoundToInt(frames / elapsed) + " FPS";
			frames = 0;
			elapsed = 0f;
		}
	}
}
