/*
 * Runs a day cycle in which timeOfDay, from 0 to 1, advances by 1/secPerDay per second and wraps,
 * and drives the scene's lighting from it each frame. Curves evaluated at timeOfDay set ambient,
 * bloom, sun and moon light, flare alpha and star alpha. Sky and horizon colours blend through
 * fixed phases, using the BiomeSettings picked for the terrain's biome. Water, moon, cloud and fog
 * materials take the results. An underwater branch overrides fog, light colours and camera
 * clearing, and the above-water branch restores the light colours cached in Start.
 */
using UnityEngine;

[System.Serializable]
public class BiomeSettings
{
	/// <summary>
	/// Start selects an entry by casting the biome to int, so the array order must match the enum
	/// values.
	/// </summary>
	public BiomeEnum biome;
	[Header("Sky Colors")]
	//HDR Tuned colors
	public Color skyLowSun = new Color(0.968f, 0.529f, 0.533f, 1);
	public Color skyHighSun = new Color(0.533f, 0.184f, 0.058f, 1);
	public Color skyNight = new Color(1, 1, 1, 1);
	[Header("Horizon Colors")]
	public Color horizonLowSun;
	public Color horizonHighSun;
	public Color horizonNight;
}

public class TimeOfDay: MonoBehaviour
{
	[Range(0,1)]
	public float timeOfDay;
	public float secPerDay;
	float timeSpeed;
	public bool manualOverrideTime;

	[Header("Ambient Lighting")]
	public float ambientMultiplier = 1;
	[Header("Follow Camera")]
	public Transform mainCameraTransform;
	public Transform celestialRoot;
	public AnimationCurve ambientIntensity;
	public Color ambientColor;
	public Color underwaterAmbientColor;

	public AnimationCurve bloomIntensity;
	public UltimateBloom bloom;
	[Header("Bloom Intensity")]
	public float bloomMultiplier = 1f;

	[Header("Sun/Moon Lighting")]
	public AnimationCurve sunIntensity;
	public AnimationCurve sunFlareIntensity;
	public AnimationCurve moonIntensity;
	public float baseMoonIntensity;
	public Light moonLight;
	public float baseSunIntensity;
	public Light sunLight;

	[Header("Water Settings")]
	public Material waterMaterial;
	public GameObject specularSource;

	public Color baseColor;
	public Color reflColor;
	public Color specColor;

	public Color baseColorNight;
	public Color reflColorNight;
	public Color specColorNight;

	[Header("UnderWater Settings")]
	public CameraUnderwater cameraUnderwater;
	public GameObject underWaterSurface;
	Material underWaterMat;
	public Color underwaterSurfDay;
	public Color underwaterSurfNight;
	Color origSunColor;
	Color origMoonColor;
	public Color underwaterSunColor = new Color(0.15f, 0.32f, 0.4f, 1);
	public Color underwaterMoonColor = new Color(0.15f, 0.32f, 0.4f, 1);
	public Color underwaterFogColorDay = new Color(0.15f, 0.32f, 0.4f, 1);

	[Header("Sky Settings")]
	public float skyHDRMultiplier = 1;
	public AnimationCurve skyHDRIntensity;
	public AnimationCurve skyBlending;
	public BiomeSettings[] biomeSettings;
	BiomeSettings biome;
	Material skyboxMat;
	Color skyColor = new Color();
	Color horizonColor = new Color();
	public TerrainManager terrain;

    [Header("Cloud Material")]
	public Material cloudMaterial;

	[Header("Star Settings")]
	public AnimationCurve starIntensity;
	public Renderer stars;
	Material starMat;

	[Header("Moon Settings")]
	public GameObject moon;
	public AnimationCurve moonFog;
	public Material moonMat;
	public float moonHDRIntensity = 7f;

	public ProFlare moonFlare;
	Color moonFlareTintColor;
	float baseMoonFlareAlpha;

	[Header("Sun Angle Settings")]
	public GameObject sun;
	public GameObject sunRotObj;
	public float sunDistance = 1000f;
	public ProFlare sunFlare;

	Color flareTintColor;
	float baseFlareAlpha;

	Vector3 sunRotation = new Vector3();
	InputControl input;

	void Awake()
	{
		// The InputControl singleton must already be assigned when this Awake runs.
		input = InputControl.instance;
	}

	void Start()
	{
		// The sun and moon sit opposite each other along z.
		sun.transform.position = new Vector3(0, 0, -sunDistance);
		moon.transform.position = new Vector3(0, 0, sunDistance);

		starMat = stars.material;

		flareTintColor = sunFlare.GlobalTintColor;
		baseFlareAlpha = flareTintColor.a;

		moonFlareTintColor = moonFlare.GlobalTintColor;
		baseMoonFlareAlpha = moonFlareTintColor.a;

		biome = biomeSettings[(int)terrain.biome];

		// Needs a Skybox component on the main camera.
		skyboxMat = Camera.main.GetComponent<Skybox>().material;

		// secPerDay must be non-zero; with 600, a full day lasts 10 minutes.
		timeSpeed = 1 / secPerDay;

		underWaterMat = underWaterSurface.GetComponent<Renderer>().material;

		origSunColor = sunLight.color;
		origMoonColor = moonLight.color;
	}

	void Update()
	{
		if (!manualOverrideTime)
		{
			timeOfDay += Time.deltaTime * timeSpeed;
			// Wraps once; for example, 1.02 becomes 0.02.
			timeOfDay = timeOfDay > 1 ? timeOfDay - 1 : timeOfDay;
		}

		if (ArgonDebugMode.instance.godMode)
		{
			var speed = 0.1f;

			if (input.selectLeftHold)
			{
				timeOfDay += Time.deltaTime * speed;
			}
			else if (input.selectRightHold)
			{
				timeOfDay -= Time.deltaTime * speed;
			}
		}

		var playerPos = mainCameraTransform.position;
		// Sky objects follow the camera across the ground plane, with their own height unchanged.
		playerPos.y = 0;

		celestialRoot.transform.position = playerPos;

		float amt = ambientIntensity.Evaluate(timeOfDay) * ambientMultiplier;
		RenderSettings.ambientIntensity = amt;

		bloom.m_BloomIntensity = bloomIntensity.Evaluate(timeOfDay) * bloomMultiplier;

		var sunLightInten = sunIntensity.Evaluate(timeOfDay);
		sunLight.intensity = baseSunIntensity * sunLightInten;

		flareTintColor.a = baseFlareAlpha * sunFlareIntensity.Evaluate(timeOfDay);
		sunFlare.gameObject.SetActive(flareTintColor.a >= 0.01f);

		// One full turn per day: a timeOfDay of 0.25 gives 90 degrees.
		sunRotation.x = timeOfDay * 360f;
		sunRotObj.transform.localEulerAngles = sunRotation;
		starMat.SetFloat("_Alpha", starIntensity.Evaluate(timeOfDay));

		// Phases: low to high sun until 0.15, high sun until 0.4, back to low sun by 0.5, into
		// night by 0.65, night until 0.85, then back to low sun at 1. A value on a boundary goes
		// to the earlier branch, whose blend there equals the next phase's start colour.
		float t1 = 0;
		float t2 = 0.15f;
		float t3 = 0.4f;
		float t4 = 0.5f;
		float t5 = 0.65f;
		float t6 = 0.85f;
		float t7 = 1;

		float t;

		if(timeOfDay >= t1 && timeOfDay <= t2)
		{
			t = NormBlend(t1, t2, timeOfDay);
			skyColor = Color.Lerp(biome.skyLowSun, biome.skyHighSun, t);
			horizonColor = Color.Lerp(biome.horizonLowSun, biome.horizonHighSun, t);
		} else if(timeOfDay >= t2 && timeOfDay <= t3)
		{
			skyColor = biome.skyHighSun;
			horizonColor = biome.horizonHighSun;
		} else if(timeOfDay >= t3 && timeOfDay <= t4)
		{
			t = NormBlend(t3, t4, timeOfDay);
			skyColor = Color.Lerp(biome.skyHighSun, biome.skyLowSun, t);
			horizonColor = Color.Lerp(biome.horizonHighSun, biome.horizonLowSun, t);
		} else if(timeOfDay >= t4 && timeOfDay <= t5)
		{
			t = NormBlend(t4, t5, timeOfDay);
			skyColor = Color.Lerp(biome.skyLowSun, biome.skyNight, t);
			horizonColor = Color.Lerp(biome.horizonLowSun, biome.horizonNight, t);
		} else if(timeOfDay >= t4 && timeOfDay <= t6)
		{
			skyColor = biome.skyNight;
			horizonColor = biome.horizonNight;
		} else if(timeOfDay >= t6 && timeOfDay <= t7)
		{
			t = NormBlend(t6, t7, timeOfDay);
			skyColor = Color.Lerp(biome.skyNight, biome.skyLowSun, t);
			horizonColor = Color.Lerp(biome.horizonNight, biome.horizonLowSun, t);
		}
		
		skyboxMat.SetColor("_TopColor", skyColor);
		skyboxMat.SetColor("_HorizonColor", horizonColor);
		skyboxMat.SetColor("_BottomColor", horizonColor);
		skyboxMat.SetFloat("_Intensity", 1);

		// Color.Lerp clamps its factor, so ambient at 1 or above gives the full day water colours.
		waterMaterial.SetColor("_BaseColor", Color.Lerp(baseColorNight, baseColor, amt));
		waterMaterial.SetColor("_ReflectionColor", Color.Lerp(reflColorNight, reflColor, amt));
		waterMaterial.SetColor("_SpecularColor", Color.Lerp(specColorNight, specColor, amt));

		// Water is lit from the sun between 0.01 and 0.5, and from the moon otherwise.
		if(timeOfDay > 0.01f && timeOfDay < 0.5f)
		{
			waterMaterial.SetVector("_WorldLightDir", sun.transform.forward);
		} else
		{
			waterMaterial.SetVector("_WorldLightDir", moon.transform.forward);
		}
			
		moonLight.intensity = baseMoonIntensity * moonIntensity.Evaluate(timeOfDay);

		var moonFogAmt = moonFog.Evaluate(timeOfDay);
		moonMat.SetFloat("_FogAmount", moonFogAmt);
		moonMat.SetColor("_FogColor", horizonColor);
		// A clear moon (fog 0) gets moonHDRIntensity + 1, which is 8 by default; full fog drops it
		// to 1.
		moonMat.SetFloat("_Intensity", (1-moonFogAmt) * moonHDRIntensity + 1);
		
		moonFlareTintColor.a = baseMoonFlareAlpha * moonIntensity.Evaluate(timeOfDay);
		moonFlare.gameObject.SetActive(moonFlareTintColor.a >= 0.01f);

		if (cameraUnderwater.underwater)
		{
			var blending = skyBlending.Evaluate(timeOfDay);

			// Fog is the midpoint of the horizon and underwater colours, scaled by the skyBlending
			// curve, and the camera clears to it.
			var fogColor = Color.Lerp(horizonColor, underwaterFogColorDay, 0.5f) * blending;
			RenderSettings.fogColor = fogColor;
			RenderSettings.ambientLight = underwaterAmbientColor;

			sunLight.color = underwaterSunColor;
			moonLight.color = underwaterMoonColor;

			// Alpha is recomputed from the curves each frame, so this 40% cut does not compound.
			flareTintColor.a *= 0.4f;
			sunFlare.GlobalTintColor = flareTintColor;

			moonFlareTintColor.a *= 0.4f;
			moonFlare.GlobalTintColor = moonFlareTintColor;

			Camera.main.clearFlags = CameraClearFlags.SolidColor;
			Camera.main.backgroundColor = RenderSettings.fogColor;

			underWaterMat.SetColor("_Color", Color.Lerp(underwaterSurfNight, underwaterSurfDay, amt));
		} else
		{
			RenderSettings.fogColor = horizonColor;
			RenderSettings.ambientLight = ambientColor;
			// Restores the colours cached in Start after underwater mode replaced them.
			sunLight.color = origSunColor;
			moonLight.color = origMoonColor;

			sunFlare.GlobalTintColor = flareTintColor;
			moonFlare.GlobalTintColor = moonFlareTintColor;

			Camera.main.clearFlags = CameraClearFlags.Skybox;
		}

		cloudMaterial.SetColor("_fogColor", horizonColor);
	}

	public float NormBlend(float start, float end, float t)
	{
		// Not clamped; for example, 0.55 between 0.5 and 0.65 gives 0.333, and equal start and end
		// divide by zero.
		float normT = (t - start) / (end - start);
		return normT;
	}
}
