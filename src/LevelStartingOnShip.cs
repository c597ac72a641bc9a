/*
 * Runs the level's loading sequence through three coroutines started together. One slides the ship
 * and fills a progress bar from the active chunk count, one spins the wheels and runs particles
 * while the shared animating flag is true, and one moves a temporary collision box as chunk rows
 * finish. After loading, the game pauses for a button press, then spawns the player, hands it the
 * camera and starts the tutorial.
 */
using UnityEngine;
using System.Collections;

public class LevelStartingOnShip : MonoBehaviour 
{
	[HeaderAttribute("Motwort Avatar")]
	public GameObject avatarToHide;

	[HeaderAttribute("Player to Instantiate")]
	public GameObject playerPrefab;
	public Transform playerSpawnPoint;
	public Transform playersGroup;
	public ToggleTargetCam camToggle;

	public TutorialManager tutorialManager;

	[HeaderAttribute("Loading Progress Bar")]
	public GameObject loadingPanel;
	public HUDBar progressBar;

	private TerrainManager terrain;
	
	[HeaderAttribute("Loading Done")]
	public GameObject progress;
	public GameObject ready;
	public bool debugStartupInEditor;

	private InputControl input;

	/// <summary>
	/// Active chunk count that ends the loading loop; also the progress bar's maximum.
	/// </summary>
	private float numChunkBeforeStart = 600;

	[HeaderAttribute("Ship Effects")]
	bool animating = false;
	public Transform leftWheel;
	public Transform rightWheel;
	public GameObject shipParticles;
	private float wheelSpeed = 150f;

	[HeaderAttribute("Ship Animation")]
	public Transform shipRoot;
	private Vector3 shipStartPos;
	public float percentAlongRoute;

	public TimeOfDay timeOfDay;
	private float timeVel;


	void Awake()
	{
		input = InputControl.instance;
	}

	void Start()
	{
		terrain = TerrainManager.instance;
		
		progressBar.Init(0, numChunkBeforeStart);
		progress.SetActive(true);
		ready.SetActive(false);

		StartCoroutine(SpawnPlayerOnShip());
		StartCoroutine(AnimateShip());
		StartCoroutine(CollisionWall());
	}

	IEnumerator SpawnPlayerOnShip()
	{
		timeOfDay.manualOverrideTime = true;
		timeOfDay.timeOfDay = 0.63f;

		loadingPanel.SetActive(true);

		animating = true;		
		shipStartPos = shipRoot.position;
		// In the editor without debugStartupInEditor both waiting loops are skipped, so the player
		// spawns at once with the ship at rest.
		if(!Application.isEditor || debugStartupInEditor)
		{
			// The ship starts 300 units behind rest and moves 5 units per second; 50 units short
			// of rest, after 50 seconds, it wraps back, looping until loading ends.
			shipRoot.position = shipStartPos + new Vector3(-300, 0, 0);

			while(true)
			{
				// This local shadows the progress field, which is why the field is reached through
				// this.progress below.
				float progress = terrain.chunks_active.Count;

				shipRoot.position += new Vector3(Time.deltaTime * 5, 0, 0);

				if(shipRoot.position.x >= shipStartPos.x - 50f)
				{
					shipRoot.position = shipStartPos + new Vector3(-300, 0, 0);
				}

				progressBar.Update(progress);

				// Time of day eases toward the bar's percent value with a 0.25 second smoothing
				// time.
				timeOfDay.timeOfDay = Mathf.SmoothDamp(
					timeOfDay.timeOfDay, 
					progressBar.GetPercentProgress(), 
					ref timeVel, 
					0.25f);

				if(progress >= numChunkBeforeStart)
					break;
					
				yield return null;
			}
		}

		animating = false;
		
		shipRoot.position = shipStartPos;
		// Scaled time freezes while waiting for input; the wait loop yields null, which still
		// resumes every frame.
		Time.timeScale = 0;
		this.progress.SetActive(false);
		ready.SetActive(true);
		
		if(!Application.isEditor || debugStartupInEditor)
		{
			while(true)
			{
				if(input.usePress || input.confirmPress || input.cancelPress || input.mouseLeftButtonPress)
					break;
				
				yield return null;
			}
		}

		loadingPanel.SetActive(false);
		// Time scale is restored before the WaitForSeconds calls below, which count scaled time
		// and would never finish at 0.
		Time.timeScale = 1;
		ArgonMain.instance.forceStationary = true;

		GameObject playerObj = Instantiate(playerPrefab, playerSpawnPoint.position, Quaternion.identity) as GameObject;
		playerObj.SetActive(true);
		playerObj.transform.parent = playersGroup;
		FPSPlayer player = playerObj.GetComponentInChildren<FPSPlayer>();
		camToggle.fpsCam = player.fpsCamTransform.gameObject;
		camToggle.target = ToggleTargetCam.TargetCameraEnum.FPS;

		timeOfDay.timeOfDay = 0;
		timeOfDay.manualOverrideTime = false;
		yield return new WaitForSeconds(1.5f);
		avatarToHide.SetActive(false);
		Ship.instance.SetFurnaceOff();

		tutorialManager.gameObject.SetActive(true);
		tutorialManager.StartTutorial();

		yield return new WaitForSeconds(0.5f);		
		player.wandManager.StartCoroutine(player.wandManager.SelectSpellAtStartUp());

		ArgonMain.instance.forceStationary = false;
		ArgonMain.instance.hudPanel.SetActive(true);
		ArgonMain.instance.loading = false;
	}

	IEnumerator AnimateShip()
	{
		shipParticles.BroadcastMessage("TurnOn");
		while(animating)
		{
			leftWheel.Rotate(Time.smoothDeltaTime * wheelSpeed, 0, 0);
			rightWheel.Rotate(Time.smoothDeltaTime * wheelSpeed, 0, 0);
			yield return null;
		}
		shipParticles.BroadcastMessage("TurnOff");
	}

	IEnumerator CollisionWall()
	{
		// The box spans the whole world on the PlayerFloor layer, centred at half its extents, and
		// is destroyed once numChunks chunks are active.
		GameObject loadingWall = new GameObject("loadingWall");
		loadingWall.layer = LayerMask.NameToLayer("PlayerFloor");
		BoxCollider collider = loadingWall.AddComponent<BoxCollider>();
		collider.size = terrain.wsWorldExtents;
		Vector3 worldCenter = terrain.wsWorldExtents * 0.5f;
		loadingWall.transform.position = worldCenter;

		int lastLayer = 0;
		float chunksPerLayer = terrain.chunksAlongX;
		float layerWidth = terrain.data.chunkSize.x;
		while(true)
		{ 
			int chunksGenerated = terrain.chunks_active.Count;
			// A layer is one full row of chunksAlongX chunks: with 10 per row and 25 active,
			// currentLayer is 2 and the box shifts two chunk widths along x.
			int currentLayer = (int)(chunksGenerated / chunksPerLayer);
			if(currentLayer != lastLayer)
			{
				loadingWall.transform.position = worldCenter + new Vector3(currentLayer * layerWidth, 0, 0);
				lastLayer = currentLayer;
			}

			if(chunksGenerated >= terrain.data.numChunks)
				break;
			
			yield return null;
		}

		Destroy(loadingWall);
	}
		
}
