/*
 * Drives the ship's furnace, cloth level of detail and idle motion. The furnace switches between
 * lit and cold states that set smoke, material colour, light, an engine loop fader and whether the
 * furnace interactable is enabled; it starts lit and is relit by spending one fuel. Every frame
 * the ship bobs and rocks on sine waves and, every 60 frames, hides cloth and meshes when the
 * camera is far.
 */
using UnityEngine;

public class Ship : MonoBehaviour 
{
	public static Ship instance;

	[HeaderAttribute("Spawn Points")]
	public GameObject spawnPoint;

	[HeaderAttribute("Furnace")]
	public bool furnaceOn = false;
	public ParticleSystem smoke;
	public Material furnaceMaterial;
	private Color furnaceLitColor;
	public InteractableItem furnaceInteractable;
	public Light shipLight;
	public AudioClip fillFurnaceClip;
	public AudioClip stopFurnaceClip;

	private AudioSource source;
	public AudioClip engineLoopClip;
	private AudioLoopFader loopFader;
	private float fillFurnaceVol = 1;
	private float stopFurnaceVol = 1;
	private float engineLoopVol = 0.8f;

	[HeaderAttribute("LOD Cloth")]
	public Camera main;
	public Cloth clothComponent;
	public float lodDistSq = 4000f;
	private int skipFrames = 60;
	private int frames = 0;
	private bool loding = false;

	[HeaderAttribute("Hide Meshes")]
	public GameObject[] meshesToHide;

	[HeaderAttribute("Animation")]
	public Transform animationRoot;
	public float offset;

	[HeaderAttribute("Vertical Sin Wave")]
	public float magnitude = 2;
	public float frequency = 1;
	private Vector3 position = new Vector3();

	[HeaderAttribute("Anim Rotate Z")]
	public float rzMagnitude = 2;
	public float rzFrequency = 1;

	[HeaderAttribute("Anim Rotate X")]
	public float rxMagnitude = 2;
	public float rxFrequency = 1;
	private Vector3 rotation = new Vector3();

	void Awake()
	{
		instance = this;
		// The material's starting colour is kept as the lit colour, since SetFurnaceOff overwrites
		// it with black.
		furnaceLitColor = furnaceMaterial.color;
		
		loopFader = SoundUtils.AddLoopFader(furnaceInteractable.gameObject, engineLoopClip, true, 2, 3);
		loopFader.maxVolume = engineLoopVol;
		loopFader.loopingSource.maxDistance = 45f;
		source = SoundUtils.AddAudioSource(gameObject, false);
	}

	void Start()
	{
		// These local position and Euler angles are the bases that Animate offsets from.
		position = transform.localPosition;
		rotation = transform.localEulerAngles;
		SetFurnaceOn();
	}
	
	void Update()
	{
		LOD();
		Animate();
	}

	public void SetFurnaceOff()
	{
		furnaceOn = false;
		source.PlayOneShot(stopFurnaceClip, stopFurnaceVol);
		smoke.emissionRate = 0;
		furnaceMaterial.color = Color.black;
		loopFader.play = false;
		shipLight.enabled = false;
		// The interactable is enabled only while the furnace is cold, so the furnace can be used
		// only then.
		furnaceInteractable.enabled = true;
	}

	void SetFurnaceOn()
	{
		furnaceOn = true;
		// The fill sound is skipped in the first 2 seconds after level load, so lighting the
		// furnace from Start at level load is silent.
		if(Time.timeSinceLevelLoad > 2)
			source.PlayOneShot(fillFurnaceClip, fillFurnaceVol);
		loopFader.play = true;
		furnaceInteractable.enabled = false;
		smoke.emissionRate = 10;
		furnaceMaterial.color = furnaceLitColor;
		shipLight.enabled = true;
	}

	public void FillFurnace()
	{
		PlayerInventory playerInventory = LocalPlayerRegistry.instance.player.GetComponent<PlayerInventory>();
		if(playerInventory.ConsumeResourceIfEnough(Collectables.SHIP_FUEL, 1))
		{	
			SetFurnaceOn();
			HUDNotifications.instance.AddMessage("Furnace is fueled.", true);
		}
		else
		{
			HUDNotifications.instance.AddMessage("Requires 1 Ship Fuel (Craft from Bitumen + Spirit Dust)", false);
		}
	}

	void LOD()
	{
		frames++;
		if(frames % skipFrames != 0)
			return;

		Vector3 playerPos = main.transform.position;
		Vector3 shipPos = transform.position;

		// Squared distance is compared with lodDistSq; the default 4000 means about 63 units.
		float dist = (playerPos-shipPos).sqrMagnitude;

		bool prevState = loding;
		// Flips loding to match whether the camera is beyond the limit; cloth and meshes are
		// touched only when that changes.
		if((dist > lodDistSq) != loding){
			loding = !loding;
		}

		if(prevState != loding)
		{
			clothComponent.enabled = !loding;
			for(int i=0; i<meshesToHide.Length; i++)
			{
				meshesToHide[i].SetActive(!loding); 
			}
		}
	}

	void Animate()
	{
		// Bob height and x and z tilts are separate sine waves over level time; the y rotation
		// keeps its starting value.
		float p = Mathf.Sin(Time.timeSinceLevelLoad * frequency) * magnitude;
		animationRoot.localPosition = position + new Vector3(0, p + offset, 0);
		rotation.x = Mathf.Sin(Time.timeSinceLevelLoad * rxFrequency) * rxMagnitude;
		rotation.z = Mathf.Sin(Time.timeSinceLevelLoad * rzFrequency) * rzMagnitude;
		animationRoot.localEulerAngles = rotation;
	}
	
}
