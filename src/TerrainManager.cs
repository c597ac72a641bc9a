/*
 * Builds and runs a chunked voxel terrain. Awake reads sizes from TerrainData, picks a biome
 * generator, queues every chunk coordinate and starts worker threads that pass chunks along a
 * chain of locked lists: fill voxels, post-generate once the neighbours are filled, run the final
 * generators once the neighbours are scattered, build meshes, then light. The main-thread Update
 * drains a few finished meshes and lighting results each frame, uploads them, registers chunks as
 * active, computes LOD and visibility, and draws them. Public helpers answer world queries: voxel
 * lookups, grid raycasts, nearest-surface searches by expanding distance, and coordinate
 * conversions. Worker loops poll stopThreads and exit once it is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Threading;
using radium;
using Material = UnityEngine.Material;

/// <summary>
/// Scene singleton component; other code reaches it through instance, which is only assigned in
/// Awake.
/// </summary>
public class TerrainManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so if several managers wake, the last one wins.
    /// </summary>
    public static TerrainManager instance = null;

	public BiomeEnum biome = new BiomeEnum();
	public ScatterSets assets = null;

	/// <summary>
	/// Derived in Awake as waterLevel / voxelSize, truncated; for example 10 / 0.5 gives 20.
	/// </summary>
	public int waterBlockLevel = 0;

	public float waterLevel = 10f;
	public bool drawCollision = false;

	//Render options
	public float lod0Distance = 2f;
	/// <summary>
	/// LOD thresholds, compared against the horizontal (x, z) distance from the camera to a chunk
	/// centre in CalcVisibleChunks; anything past lod2Distance gets level 3, which
	/// RenderActiveChunks does not draw.
	/// </summary>
	public float lod1Distance = 3f;
	public float lod2Distance = 6f;
	/// <summary>
	/// Lerp factor from ambient light (0) to fog colour (1) for the lod1 material, reapplied every
	/// frame.
	/// </summary>
	public float lod1AmbientMix = 0.4f;
	/// <summary>
	/// A chunk's prefabs are active only while its camera distance is strictly below this value.
	/// </summary>
	public float prefabRenderDistance = 400f;

	[HideInInspector]
	public int chunksAlongX;
	[HideInInspector]
	public int chunksAlongY;
	[HideInInspector]
	public int chunksAlongZ;

	[HideInInspector]
	public float voxelSize = 0.0f;
	/// <summary>
	/// Voxel count of the whole world per axis, chunk size times chunk count; with chunkWidth 32
	/// and 4 chunks along x this is 128.
	/// </summary>
	[HideInInspector]
	public IntVec3 worldExtents = new IntVec3();
	/// <summary>
	/// worldExtents scaled by voxelSize; ClampPointToWorld uses it as the world-space bound.
	/// </summary>
	[HideInInspector]
	public Vector3 wsWorldExtents = new Vector3();

    //Queue of all chunks to generate, coords relative to world [on viable coord for chunks]
    private Queue<IntVec3> chunks_to_fill = null;
	/// <summary>
	/// Chunks whose voxels are filled, waiting until their neighbours are filled so post-generation
	/// can run.
	/// </summary>
	private List<TerrainChunk> chunks_to_scatter = null;
	/// <summary>
	/// Post-generated chunks, waiting until their neighbours are also post-generated before the
	/// final generators and meshing.
	/// </summary>
	private List<TerrainChunk> chunks_after_scatter = null;

	/// <summary>
	/// A linked list so high-priority requests can go to the front; mesher threads take from the
	/// head under its lock.
	/// </summary>
	public LinkedList<MeshUpdate> meshes_to_update = null;
	/// <summary>
	/// Updates claimed by a mesher thread; UpdateChunkActivation releases each one after uploading
	/// it.
	/// </summary>
	public List<MeshUpdate> meshes_being_updated = null;
	/// <summary>
	/// The six axis-aligned unit offsets.
	/// </summary>
	public static readonly IntVec3[] CARDINAL = new IntVec3[]{
		new IntVec3(1,0,0),
		new IntVec3(-1,0,0),
		new IntVec3(0,1,0),
		new IntVec3(0,-1,0),
		new IntVec3(0,0,1),
		new IntVec3(0,0,-1),
	};

	/// <summary>
	/// Chunks that are meshed and waiting to be lit; the lighter thread takes the one closest to
	/// the camera.
	/// </summary>
	public List<TerrainChunk> chunks_waiting_to_light;
	public List<TerrainChunk> chunks_being_lit;

	/// <summary>
	/// Meshes built on worker threads that wait for the main thread to call SetMeshData.
	/// </summary>
	private Queue<MeshUpdate> meshes_to_upload;
	/// <summary>
	/// Chunks whose light texture should be refreshed on the main thread; a chunk may be queued
	/// here more than once.
	/// </summary>
	public Queue<TerrainChunk> lighting_to_upload;

	/// <summary>
	/// Rebuilt every frame by CalcVisibleChunks from the chunks whose bounds meet the camera
	/// frustum.
	/// </summary>
	public List<TerrainChunk> visibleChunks;
    //Dictionary of all active chunks [key = chunk world coord; value = chunk]
    public Dictionary<IntVec3, TerrainChunk> chunks_active = null;

	[HideInInspector]
	public TerrainData data = null;

	private Camera mainCam = null;

	//subsystems
    public VoxelPathfinder pathfinder;
	public TerrainCollision collision = null;
	private TerrainModifier terrainModifier = null;
	private TerrainLightManager terrain_lights = null;
	public TerrainPrefabManager prefabManager = null;
	private VineGenerator vines = null;

	[HideInInspector]
	public Biome currentBiome = null;
    private HeatManager heatManager = null;

	/// <summary>
	/// Callbacks registered by other code; chunk-done fires per upload, and terrain-done fires
	/// once, guarded by terrainDoneCallbackFired.
	/// </summary>
	private List<OnChunkDoneEvent> chunkDoneCallbacks = null;
	private List<OnTerrainDoneEvent> terrainDoneCallbacks = null;
	private bool terrainDoneCallbackFired = false;
    public delegate void OnChunkDoneEvent(TerrainChunk chunk);
    public delegate void OnTerrainDoneEvent();

	/// <summary>
	/// Polled at the top of every worker loop; setting it ends each loop after its current step.
	/// </summary>
	[HideInInspector]
	public bool stopThreads = false;

	/// <summary>
	/// Replaced by a random value in Awake unless running in the editor with useRandomSeed off.
	/// </summary>
	public int seed = 1000;
	public bool useRandomSeed = true;

	public bool printGenerationStats = false;

	/// <summary>
	/// Scratch buffer for GetTopBlocksInBox, cleared and refilled on each call.
	/// </summary>
	private List<bool> topBlocksTemp = null;

	//neighbor search
	private SearchVoxel[] orderedOffsets;
	/// <summary>
	/// Search radius for orderedOffsets, which holds every offset in the cube from -20 to 20 on
	/// each axis, sorted so the nearest-block searches visit nearer shells first.
	/// </summary>
	private int maxOffsetDist;

	/// <summary>
	/// Initialisation order matters: data before the extents, the save system before the biome
	/// choice, and every collection before the threads start, since the threads touch them at once.
	/// </summary>
	private void Awake(){
		instance = this;

		// Creates a TerrainData object when none exists; data is then taken from
		// TerrainData.instance in both cases.
		if (TerrainData.instance == null) {
			var terrainData = new GameObject ();
			data = terrainData.AddComponent<TerrainData> ();

			//deal with initializing editor data
			data.Initialize ();
		}
		data = TerrainData.instance;

		chunksAlongX = data.chunksAlongX;
		chunksAlongY = data.chunksAlongY;
		chunksAlongZ = data.chunksAlongZ;
		voxelSize = data.voxelSize;

		worldExtents = new IntVec3 (data.chunkWidth * chunksAlongX, data.chunkHeight * chunksAlongY, data.chunkWidth * chunksAlongZ);
		wsWorldExtents = new Vector3 (worldExtents.x * voxelSize, worldExtents.y * voxelSize, worldExtents.z * voxelSize);

		// check that save load and data have been instantiated
		if(SaveLoad.instance == null){
			// With no save system, one is created with new game data and this manager's seed and
			// biome are stored; otherwise the saved biome overrides the inspector value.
			GameObject saveLoadObject = new GameObject();
			SaveLoad saveload = saveLoadObject.AddComponent<SaveLoad>();
			saveload.Init();
			saveload.CreateNewGameData();
			saveload.SetInt("seed", seed);
			saveload.SetInt("current_level_biome", (int) biome);
		} else{
			this.biome = (BiomeEnum)SaveLoad.instance.GetInt("current_level_biome");
		}

		// The inspector seed is kept aside, then replaced by a random value drawn from a
		// tick-seeded generator; the value stored at the SaveLoad step above is the inspector
		// seed.
		int savedSeed = this.seed;
		UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks;
		this.seed = UnityEngine.Random.Range(0,int.MaxValue);


		// Reseeds Unity's generator with the chosen seed, so later Random draws follow from the
		// logged seed.
		UnityEngine.Random.seed = this.seed;

		// Only in the editor with useRandomSeed off is the inspector seed restored; builds always
		// use the random one.
		if (Application.isEditor && !this.useRandomSeed) {
			this.seed = savedSeed;
			UnityEngine.Random.seed = savedSeed;
		}

		Debug.Log ("Terrain Manager using seed: " + this.seed);

		// Throws before any collection or thread is created, so a manager without scatter sets
		// starts no workers.
		if (this.assets == null) {
			throw new System.Exception ("TerrainManager: no scatter sets applied.");
		}

		chunkDoneCallbacks = new List<OnChunkDoneEvent> ();
		terrainDoneCallbacks = new List<OnTerrainDoneEvent> ();

		// NONE and DEEPROOT_GROVE have no generator in the switch below, so they fall back to
		// FLORID_VALE.
		if (this.biome == BiomeEnum.NONE || this.biome == BiomeEnum.DEEPROOT_GROVE) {
			this.biome = BiomeEnum.FLORID_VALE;
		}

		//set current biome
		switch (this.biome) {
		case BiomeEnum.FLORID_VALE:
			this.currentBiome = new FloridVale (this);
			break;
		case BiomeEnum.FLORID_PEAKS:
			this.currentBiome = new FloridPeaks (this);
			break;
		case BiomeEnum.GOLDEN_FOREST:
			this.currentBiome = new GoldenForest (this);
			break;
		case BiomeEnum.GOLDEN_WASTE:
			this.currentBiome = new GoldenWaste (this);
			break;
		case BiomeEnum.MOTTLED_SWAMP:
			this.currentBiome = new MottledSwamp (this);
			break;
		case BiomeEnum.MOTTLED_SLAG:
			this.currentBiome = new MottledSlag (this);
			break;
		case BiomeEnum.SINKING_WOOD:
			this.currentBiome = new SinkingWood (this);
			break;
		case BiomeEnum.SINKING_CLIFFS:
			this.currentBiome = new SinkingCliffs (this);
			break;
		case BiomeEnum.GASPING_BURROWS:
			this.currentBiome = new GaspingBurrows (this);
			break;
		default:
			throw new System.Exception ("Unkown biome type.");
		}

		// With waterLevel 10 and voxelSize 0.5 this gives 20.
		this.waterBlockLevel = (int)(waterLevel / data.voxelSize);

		//dictionaries
		this.chunks_to_fill = new Queue<IntVec3> (data.numChunks);
		// Enqueues coordinates x-major, then y, then z; for 2×1×2 chunks the order is (0,0,0),
		// (0,0,1), (1,0,0), (1,0,1). The filler consumes them strictly in this order.
		for (var i = new IntVec3(); i.x < data.chunksAlongX; i.x++) {
			for (i.y = 0; i.y < data.chunksAlongY; i.y++) {
				for (i.z = 0; i.z < data.chunksAlongZ; i.z++) {
					this.chunks_to_fill.Enqueue (i);
				}
			}
		}

		//neighbor search
		this.maxOffsetDist = 20;
		// VOL_SIZE is 41, so the table holds 41³ = 68921 offsets; each one's distance is its
		// largest absolute component, so every offset in one cubic shell shares a distance.
		var maxOffset = this.maxOffsetDist;
		var VOL_SIZE = maxOffset*2 + 1;
		var volume = VOL_SIZE * VOL_SIZE * VOL_SIZE;
		this.orderedOffsets = new SearchVoxel[volume];
		var v = IntVec3.Zero();
		var offsetIdx = 0;
		for (v.x = -maxOffset; v.x <= maxOffset; v.x++) {
			for (v.y = -maxOffset; v.y <= maxOffset; v.y++) {
				for (v.z = -maxOffset; v.z <= maxOffset; v.z++) {
					var distance = v.GreatestAbsValue ();
					this.orderedOffsets [offsetIdx] = new SearchVoxel (v, distance);
					offsetIdx++;
				}
			}
		}
		// The searches stop at the first entry whose distance exceeds their limit, so this order
		// must put smaller distances first.
		System.Array.Sort (orderedOffsets, (a, b) => a.CompareTo (b));
		// GetDirectionOfAir checks in this order (up, down, +x, -x, +z, -z), so air above wins
		// over the other sides.
		this.sixDirections = new IntVec3[6];
		sixDirections [0] = new IntVec3 (0, 1, 0);
		sixDirections [1] = new IntVec3 (0, -1, 0);
		sixDirections [2] = new IntVec3 (1, 0, 0);
		sixDirections [3] = new IntVec3 (-1, 0, 0);
		sixDirections [4] = new IntVec3 (0, 0, 1);
		sixDirections [5] = new IntVec3 (0, 0, -1);

        // All shared lists and queues exist before the threads below start, because those threads
        // lock and read them immediately.
        chunks_to_scatter = new List<TerrainChunk> (data.numChunks);
		chunks_after_scatter = new List<TerrainChunk> (data.numChunks);

        meshes_to_update = new LinkedList<MeshUpdate>();
        meshes_being_updated = new List<MeshUpdate>();
		chunks_waiting_to_light = new List<TerrainChunk>();
		chunks_being_lit = new List<TerrainChunk>();
        meshes_to_upload = new Queue<MeshUpdate>(data.numChunks);
        lighting_to_upload = new Queue<TerrainChunk>(data.numChunks);
		visibleChunks = new List<TerrainChunk>(data.numChunks);
        // Keyed by chunk coordinate with IntVec3EqualityComparer; written only in
        // UpdateChunkActivation.
        chunks_active = new Dictionary<IntVec3, TerrainChunk>(data.numChunks, new IntVec3EqualityComparer());

        mainCam = Camera.main;

        pathfinder = new VoxelPathfinder(this);
		collision = new TerrainCollision();
		terrainModifier = new TerrainModifier(this);
		terrain_lights = new TerrainLightManager();
		// Both come from this GameObject; vines is read by the lighter thread.
		prefabManager = GetComponent<TerrainPrefabManager>();
		vines = GetComponent<VineGenerator>();

		topBlocksTemp = new List<bool> (50);

		// Runs before any worker starts, so the filler sees the chunk allocation in its reset
		// state.
		data.ResetAllAllocatedChunks ();

		// Biome data is generated on its own thread; the filler sleeps until
		// currentBiome.initialized is set.
		Thread initThread = new Thread (currentBiome.GenerateBiomeData);
		initThread.Start ();

		Thread fillThread = new Thread (AsyncChunkFiller);
        fillThread.Start();

        // One mesher in the editor, three in builds; they all compete for the head of
        // meshes_to_update.
        Thread meshThread = new Thread(AsyncChunkMesher);
        meshThread.Start();
		if (!Application.isEditor) {
			Thread meshThread2 = new Thread(AsyncChunkMesher);
			meshThread2.Start();
			Thread meshThread3 = new Thread(AsyncChunkMesher);
			meshThread3.Start();
		}

		Thread lightThread = new Thread(AsyncChunkLighter);
		lightThread.Start();

		Thread scatterAssetThread = new Thread (AsyncScatterAssets);
		scatterAssetThread.Start ();

		Thread waitToMeshThread = new Thread (AsyncWaitToMesh);
		waitToMeshThread.Start ();
    }

	/// <summary>
	/// Fetched in Start rather than Awake, so HeatManager has had its own Awake; AddHeatToBlock
	/// depends on it.
	/// </summary>
	private void Start(){
		this.heatManager = HeatManager.instance;
	}

	/// <summary>
	/// Only signals the workers; each exits at its next loop check, after any step it is in the
	/// middle of.
	/// </summary>
	private void OnDestroy(){
		stopThreads = true;
	}
	private void OnLevelLoad(){
		stopThreads = true;
	}

    /// <summary>
    /// Visibility runs first so distToCam and lodLevel are current for drawing and for the
    /// lighter's closest-chunk choice; collision and terrain edits run after rendering each frame.
    /// </summary>
    void Update()
    {
		this.CalcVisibleChunks ();
        this.UpdateChunkActivation();
		this.UpdateChunkLightingAndScatter ();
        this.RenderActiveChunks();

        //update colliders
        collision.Update(chunks_active);

        //Terrain Modification
        terrainModifier.Update();
    }

    /// <summary>
    /// Uploads at most updateCount finished meshes per frame, so upload cost per frame stays
    /// bounded.
    /// </summary>
    void UpdateChunkActivation()
    {
        //move from updating a mesh to active chunks
        var updateCount = 1;
        MeshUpdate update = null;
        for (int i = 0; i < updateCount; i++)
        {
            // The lock covers only the dequeue; SetMeshData runs outside it on the main thread
            // while meshers keep enqueuing.
            lock (meshes_to_upload)
            {
            	if (meshes_to_upload.Count <= 0)
            	    break;
            	update = meshes_to_upload.Dequeue();
            }

			// Only submeshes flagged in the request are uploaded; the others keep their current
			// data.
			for (int s = 0; s < update.submeshes.Length; s++) {
				if (update.submeshes [s]) {
					update.chunk.meshes [s].SetMeshData ();
				}
			}
            

			// Releases the claim taken in AsyncChunkMesher for this update object.
			lock (meshes_being_updated)
            	meshes_being_updated.Remove(update);


			// The indexer adds or replaces, so a re-meshed chunk keeps one entry and the count
			// reaches numChunks only once every chunk has uploaded.
			chunks_active[update.chunk.chunkCoord] = update.chunk;
			ArgonHUD.instance.UpdateChunkMinimap (update.chunk);
			prefabManager.AddPrefabSeedsToChunk (update.chunk);

			// Runs on every upload, including re-meshes of chunks that were already active.
			for (int j = 0; j < chunkDoneCallbacks.Count; j++) {
				chunkDoneCallbacks [j].Invoke (update.chunk);
			}
        }

		// Fires once, on the first frame the active count reaches numChunks.
		if (!terrainDoneCallbackFired && chunks_active.Count >= data.numChunks) {
			terrainDoneCallbackFired = true;
			for (int j = 0; j < terrainDoneCallbacks.Count; j++) {
				terrainDoneCallbacks [j].Invoke ();
			}
		}

		if (Application.isEditor && printGenerationStats) {
			Debug.Log ("Chunks Active: " + chunks_active.Count + " Time: " + Time.timeSinceLevelLoad);
		}
    }

	/// <summary>
	/// Handles at most two lighting results per frame.
	/// </summary>
	private void UpdateChunkLightingAndScatter(){
		var lightCount = 2;
		TerrainChunk fill = null;
		for (int i = 0; i < lightCount; i++) {
			lock (lighting_to_upload) {
				if (lighting_to_upload.Count <= 0)
					break;
				fill = lighting_to_upload.Dequeue ();
			}

			// The texture is only rebuilt once all neighbours report lit; otherwise the chunk is
			// dropped here and comes back when a neighbour finishes lighting and the lighter
			// re-queues it.
			if (fill.GetAllNeighborsLit ())
				fill.UpdateLightTexture ();
			


			lock (chunks_being_lit)
				chunks_being_lit.Remove (fill);
		}
	}

	/// <summary>
	/// Distance uses only x and z, so height does not affect LOD. With the defaults 2, 3, 6, a
	/// distance of 2.5 gives level 1 and 7 gives level 3.
	/// </summary>
	private void CalcVisibleChunks(){
		//figure out visible chunks
		this.visibleChunks.Clear();
		Plane[] frustumPlanes = GeometryUtility.CalculateFrustumPlanes(this.mainCam);
		Bounds c_bounds = new Bounds ();
		var camPos = this.mainCam.transform.position;
		//for calcing LOD
		var camPos2 = new Vector2 (camPos.x, camPos.z);
		bool intersecting;
        foreach (var chunk in this.chunks_active.Values)
        {
            c_bounds.SetMinMax(chunk.wsMin, chunk.wsMax);
			intersecting = GeometryUtility.TestPlanesAABB (frustumPlanes, c_bounds);

			chunk.distToCam = Vector2.Distance (camPos2, chunk.center2D);
			if (chunk.distToCam <= this.lod0Distance) {
				chunk.lodLevel = 0;
			} else if (chunk.distToCam <= this.lod1Distance) {
				chunk.lodLevel = 1;
			} else if (chunk.distToCam <= this.lod2Distance) {
				chunk.lodLevel = 2;
			} else {
				chunk.lodLevel = 3;
			}

			if (intersecting) {
				this.visibleChunks.Add (chunk);
			}

			//activate or deactivate chunk prefabs based on dist 
			chunk.SetPrefabsActive (chunk.distToCam < this.prefabRenderDistance);
        }
	}

	/// <summary>
	/// Draws every active chunk each frame through Graphics.DrawMesh, not only visibleChunks. lod0
	/// uses the chunk's own material with reflection probes on; lod1 and lod2 use shared materials
	/// tinted from the render settings; lod3 is skipped.
	/// </summary>
	private void RenderActiveChunks(){
		data.lod1Material.color = Color.Lerp (RenderSettings.ambientLight, RenderSettings.fogColor, lod1AmbientMix);
		data.lod2Material.color = RenderSettings.fogColor * RenderSettings.ambientLight; 

		var properties = new MaterialPropertyBlock ();
		var layer = 15;
		Material mat;
		// Taken from this GameObject; if it has none, the null camera makes Graphics.DrawMesh draw
		// in all cameras.
		Camera cam = GetComponent<Camera> ();
		// Each submesh is a separate Mesh, so submesh index 0 is passed for every draw.
		int submesh = 0;
		var reflection = false;
		var probes = true;
		var num_submeshes = TerrainData.SUBMESHES;
		foreach (var chunk in chunks_active.Values) {
			for (int i = 0; i < num_submeshes; i++) {
				if (chunk.meshes[i].is_empty) {
					continue;
				}

				reflection = false;
				probes = false;
				if (chunk.lodLevel == 0) {
					mat = chunk.lod0Mat;
					reflection = true;
					probes = true;
				} else if (chunk.lodLevel == 1) {
					mat = this.data.lod1Material;
				} else if (chunk.lodLevel == 2) {
					mat = this.data.lod2Material;
				} else {
					mat = null;
				}


				//if not visible at all -- skip
				if (mat == null) {
					continue;
				}

				Graphics.DrawMesh(chunk.meshes[i].mesh, chunk.matrix, mat, layer, cam, submesh, properties, reflection, probes);
			}
        }
	}

	/// <summary>
	/// Splits a world voxel into a chunk coordinate (division) and a local voxel (remainder); with
	/// chunkWidth 32 and chunkHeight 64, (70,10,5) gives chunk (2,0,0) and local (6,10,5). Edits
	/// outside allChunks are ignored; the rest are applied later by the terrain modifier.
	/// </summary>
	public void EditTerrain(IntVec3 ws_voxel, byte material){
		//get chunk
		var chunk_coord = new IntVec3 ();
		chunk_coord.x = Mathf.FloorToInt (ws_voxel.x / data.chunkWidth);
		chunk_coord.y = Mathf.FloorToInt (ws_voxel.y / data.chunkHeight);
		chunk_coord.z = Mathf.FloorToInt (ws_voxel.z / data.chunkWidth);

		if (!this.data.allChunks.ContainsKey (chunk_coord))
			return;

		var edit = new EditVoxel ();
		edit.chunk = this.data.allChunks[chunk_coord];
		edit.material = material;
		edit.coord = new IntVec3 ();
		edit.coord.x = ws_voxel.x % data.chunkWidth;
		edit.coord.y = ws_voxel.y % data.chunkHeight;
		edit.coord.z = ws_voxel.z % data.chunkWidth;

		this.terrainModifier.voxelsToEdit.Enqueue (edit);
	}

	/// <summary>
	/// Voxels at y &lt;= 0 are rejected as well as voxels outside the world; GetWorldVoxel reports
	/// that bottom layer as solid, so it cannot be destroyed.
	/// </summary>
	public void DestroyBlock(IntVec3 wsVoxel, Vector3 impulse, bool spawnDebris){
		if (
			wsVoxel.y <= 0 || 
			wsVoxel.y >= this.worldExtents.y || 
			wsVoxel.x < 0 || 
			wsVoxel.x >= this.worldExtents.x|| 
			wsVoxel.z < 0 || 
			wsVoxel.z >= this.worldExtents.z
		)
			return;

	
		//get chunk
		var chunkCoord = new IntVec3 ();
		chunkCoord.x = wsVoxel.x / data.chunkWidth;
		chunkCoord.y = wsVoxel.y / data.chunkHeight;
		chunkCoord.z = wsVoxel.z / data.chunkWidth;

		var destroyBlock = new VoxelToDestroy ();
		destroyBlock.chunk = this.data.allChunks[chunkCoord];
		destroyBlock.impulse = impulse;
		destroyBlock.spawnDebris = spawnDebris;
		destroyBlock.coord.x = wsVoxel.x % data.chunkWidth;
		destroyBlock.coord.y = wsVoxel.y % data.chunkHeight;
		destroyBlock.coord.z = wsVoxel.z % data.chunkWidth;

		// Air voxels are not queued, so repeated destroys on the same spot add nothing.
		if (destroyBlock.chunk.voxels.GetVoxel(destroyBlock.coord) == 0)
			return;

		this.terrainModifier.voxelsToDestroy.Add (destroyBlock);
	}

	/// <summary>
	/// Uses the same bounds as DestroyBlock; air voxels take no heat.
	/// </summary>
	public void AddHeatToBlock(IntVec3 wsVoxel, float heat){
		//do voxel boundary checks
		if (
			wsVoxel.y <= 0 || 
			wsVoxel.y >= this.worldExtents.y || 
			wsVoxel.x < 0 || 
			wsVoxel.x >= this.worldExtents.x|| 
			wsVoxel.z < 0 || 
			wsVoxel.z >= this.worldExtents.z
		) {
			return;
		}

		if (this.GetWorldVoxel (wsVoxel) == 0)
			return;

		this.heatManager.HeatUpBlock (wsVoxel, heat);
	}

	/// <summary>
	/// Picks an offset list and a radius. With addHeat, offsets nearer than heatDrop are destroyed,
	/// with debris for two of every three (indices not divisible by 3), and farther ones gain 3
	/// heat. Without it, every offset is destroyed, with debris on even indices. Unlisted sizes
	/// keep the small list and a radius of 3.
	/// </summary>
	public void BombTerrain(IntVec3 wsVoxel, Vector3 impulse, TerrainBombSize size, bool addHeat){
		List<ExplosionVoxel> voxels = this.terrainModifier.smallExplosion;
		float heatDrop = 3.0f;
		switch (size) {
		case TerrainBombSize.LARGE:
			heatDrop = 5f;
			voxels = this.terrainModifier.bigExplosion;
			break;
		case TerrainBombSize.SMALL:
			voxels = this.terrainModifier.smallExplosion;
			heatDrop = 3f;
			break;
		case TerrainBombSize.TINY:
			voxels = this.terrainModifier.tinyExplosion;
			heatDrop = 3f;
			break;
		default:
			break;
		}

		var destroy = false;
		if (addHeat) {
			//get all voxels
			for (int i = 0; i < voxels.Count; i++) {
				if (voxels [i].distance < heatDrop) {
					destroy = !(i % 3 == 0);

					this.DestroyBlock (wsVoxel + voxels [i].offset, voxels [i].impulse, destroy);
				} else {
					this.AddHeatToBlock (wsVoxel + voxels [i].offset, 3.0f);
				}
			}
		} else {
			//get all voxels
			for (int i = 0; i < voxels.Count; i++) {
				destroy = (i % 2 == 0);
				this.DestroyBlock (wsVoxel + voxels [i].offset, voxels [i].impulse, destroy);
			}
		}
	}

	public void AddCallbackChunkDone(OnChunkDoneEvent callback){
		this.chunkDoneCallbacks.Add (callback);
	}

	public void AddCallbackTerrainDone(OnTerrainDoneEvent callback){
		this.terrainDoneCallbacks.Add (callback);
	}

	/// <summary>
	/// Casts the voxel grid and the physics scene, and reports the nearer hit. On equal distance
	/// the physics hit wins (&lt;=). point and normal are only filled when something was hit.
	/// </summary>
	public bool TotalRayCast(Vector3 origin, Vector3 direction, float distance, out TotalRayCastHit hit, LayerMask mask){
		hit = new TotalRayCastHit ();

		hit.touchedVoxel = this.RayCast (origin, direction, distance, out hit.voxelHit);
		hit.touchedPhysx = Physics.Raycast (origin, direction, out hit.physxHit, distance, mask);

		if (hit.touchedVoxel || hit.touchedPhysx) {
			hit.useVoxelRay = true;
			if (hit.touchedPhysx && hit.touchedVoxel) {
				if (hit.physxHit.distance <= hit.voxelHit.distance){
					hit.useVoxelRay = false;
				}
			} else if (hit.touchedPhysx) {
				hit.useVoxelRay = false;
			}

			if (hit.useVoxelRay) {
				hit.point = hit.voxelHit.point;
				hit.normal = hit.voxelHit.normal;
			} else {
				hit.point = hit.physxHit.point;
				hit.normal = hit.physxHit.normal;
			}
		}

		return hit.touchedVoxel || hit.touchedPhysx;
	}

	/// <summary>
	/// Steps through voxels along the ray, always crossing the nearest grid boundary next. tMax
	/// holds the ray parameter to each axis's next boundary and tDelta the parameter for one voxel;
	/// both are compared with range = distance / voxelSize, which matches travel in voxels when
	/// direction has unit length.
	/// </summary>
	public bool RayCast(Vector3 origin, Vector3 direction, float distance, out VoxelRayCastHit hit){
		hit = new VoxelRayCastHit();
		var vSize = data.voxelSize;
		float inverseVSize = data.invVoxelSize;
		float range = distance * inverseVSize;

		var curVoxel = WorldSpaceToWorldVoxel (origin);
		var endVoxel = WorldSpaceToWorldVoxel (origin + direction * distance);

		float rise = direction.x;
		float run = direction.y;
		float depth = direction.z;

		IntVec3 step = new IntVec3 (signum (rise), signum (run), signum (depth));

		// A zero component gives intbound an infinite result, so that axis is never stepped.
		float tMaxX = intbound (origin.x*inverseVSize, rise);
		float tMaxY = intbound (origin.y*inverseVSize, run);
		float tMaxZ = intbound (origin.z*inverseVSize, depth);

		float tDeltaX = step.x / rise;
		float tDeltaY = step.y / run;
		float tDeltaZ = step.z / depth;

		int axis = 0;

		if (Mathf.Approximately(rise, 0.0f) && Mathf.Approximately(run, 0.0f) && Mathf.Approximately(depth, 0.0f)) {
			throw( new Exception("Raycast in zero direction!"));
		}

		while (true) {
			// The current voxel is tested before any step, so a ray starting inside solid ground
			// hits at once with axis still 0.
			hit.material = this.GetWorldVoxel (curVoxel);
			if (hit.material != 0) {
				hit.voxelPosition = curVoxel;
				// The normal faces back against the last step; stepping +x into solid gives (-1,
				// 0, 0).
				hit.normal[axis] = (float)(-step[axis]);

				float pos = curVoxel [axis] * vSize + (hit.normal [axis] > 0 ? vSize : 0.0f);
				//calc surface's intersect

				var ray_endpoint = origin + direction * distance;

				//projection formula for plane normals
				var u = ray_endpoint - origin;
				var n = hit.normal;

				n[axis] = n[axis] >= 0 ? n[axis] * -1f : n[axis];
				var d = - (Vector3.Dot (origin, n) + pos) / Vector3.Dot (n, u);

				hit.point = origin + d * u;

				hit.distance = (origin - hit.point).magnitude;

				return true;
			}

			//out of bounds
			if (curVoxel == endVoxel) {
				return false;
			}

			// Steps the axis with the smallest tMax; for example with tMaxX 0.3, tMaxY 0.5 and
			// tMaxZ 0.2, z is stepped. Equal values send the step to the later axis, and a step
			// beyond range ends with no hit.
			if (tMaxX < tMaxY) {
				if (tMaxX < tMaxZ) {
					if (tMaxX > range)
						return false;
					curVoxel.x += step.x;
					tMaxX += tDeltaX;
					axis = 0;
				} else {
					if (tMaxZ > range)
						return false;
					curVoxel.z += step.z;
					tMaxZ += tDeltaZ;
					axis = 2;
				}
			} else {
				if (tMaxY < tMaxZ) {
					if (tMaxY > range)
						return false;
					curVoxel.y += step.y;
					tMaxY += tDeltaY;
					axis = 1;
				} else {
					if (tMaxZ > range)
						return false;
					curVoxel.z += step.z;
					tMaxZ += tDeltaZ;
					axis = 2;
				}
			}
		}
	}

	/// <summary>
	/// Uses the same grid walk as RayCast from start to end and appends every everyNBlocks-th voxel
	/// visited, counting from the first; with 3 it keeps visits 0, 3, 6 and so on. It stops at the
	/// end voxel or once range is passed, and appends to the caller's list without clearing it.
	/// </summary>
	public void GetBlocksFromAToB(Vector3 start, Vector3 end, int everyNBlocks, List<IntVec3> blocks){
		Vector3 dir = end - start;
		float distance = dir.magnitude;
		
		float inverseVSize = data.invVoxelSize;
		float range = distance * inverseVSize;
		
		var curVoxel = WorldSpaceToWorldVoxel (start);
		var endVoxel = WorldSpaceToWorldVoxel (end);
		
		float rise = dir.x;
		float run = dir.y;
		float depth = dir.z;
		
		IntVec3 step = new IntVec3 (signum (rise), signum (run), signum (depth));
		
		float tMaxX = intbound (start.x*inverseVSize, rise);
		float tMaxY = intbound (start.y*inverseVSize, run);
		float tMaxZ = intbound (start.z*inverseVSize, depth);
		
		float tDeltaX = step.x / rise;
		float tDeltaY = step.y / run;
		float tDeltaZ = step.z / depth;
		
		if (Mathf.Approximately (rise, 0) 
		    && Mathf.Approximately (run, 0) 
		    && Mathf.Approximately (depth, 0)) {
			throw( new Exception ("Raycast in zero direction!"));
		}
		
		var addedThisCall = 0;
		while (true) {
			if (addedThisCall % everyNBlocks == 0) {
				blocks.Add (curVoxel);
			}
			addedThisCall++;
			//out of bounds
			if (curVoxel == endVoxel) {
				return;
			}
			
			if (tMaxX < tMaxY) {
				if (tMaxX < tMaxZ) {
					if (tMaxX > range)
						return;
					curVoxel.x += step.x;
					tMaxX += tDeltaX;
				} else {
					if (tMaxZ > range)
						return;
					curVoxel.z += step.z;
					tMaxZ += tDeltaZ;
				}
			} else {
				if (tMaxY < tMaxZ) {
					if (tMaxY > range)
						return;
					curVoxel.y += step.y;
					tMaxY += tDeltaY;
				} else {
					if (tMaxZ > range)
						return;
					curVoxel.z += step.z;
					tMaxZ += tDeltaZ;
				}
			}
		}
	}

	/// <summary>
	/// Converts to chunk-local coordinates; returns false when the chunk coordinate is not in
	/// allChunks.
	/// </summary>
	public bool IsWorldVoxelOnSurface(IntVec3 world_pos)
	{
        var chunkCoord = this.WorldVoxelToChunkCoord(world_pos);
        world_pos -= chunkCoord * this.data.chunkDim;

		TerrainChunk chunk;
        if (this.data.allChunks.TryGetValue(chunkCoord, out chunk))
			return chunk.voxels.GetVoxelSurfaceOuterFour(world_pos);

        return false;
    }

	private IntVec3[] sixDirections;

    /// <summary>
    /// Clamps the start into the world, then tests offsets nearest-first in the start chunk's local
    /// coordinates and returns the first surface voxel in world coordinates. It returns false once
    /// the distance passes searchDist; with searchDist above 20, only after the whole table has
    /// been scanned.
    /// </summary>
    public bool FindClosestSurfaceBlock(IntVec3 worldVox, int searchDist, out IntVec3 closestVox)
    {
		worldVox = ClampWorldVoxelToWorld (worldVox);

        closestVox = worldVox;
		var chunk = this.WorldVoxelToChunk (worldVox);
		VoxelContainer vc = chunk.voxels;

		var localVox = worldVox - chunk.wsOffset;
		IntVec3 checkVoxel;
		var orderLength = this.orderedOffsets.Length;
		for (int it = 0; it < orderLength; it++) {
			if (orderedOffsets [it].distance > searchDist) {
				return false;
			}
			checkVoxel = localVox + orderedOffsets [it].offset;
			if (vc.GetVoxelSurfaceOuterEight (checkVoxel)) {
				closestVox = checkVoxel + chunk.wsOffset;
					return true;
			}
		}

		return false;
    }

	/// <summary>
	/// Same search as the out overload, but returns the clamped start voxel when nothing is found,
	/// so a miss looks like a hit on the start.
	/// </summary>
	public IntVec3 FindClosestSurfaceBlock(IntVec3 worldVox, int searchDist) {
		worldVox = ClampWorldVoxelToWorld (worldVox);

		var closestVox = worldVox;
		var chunk = this.WorldVoxelToChunk (worldVox);
		VoxelContainer vc = chunk.voxels;
		var localVox = worldVox - chunk.wsOffset;
		var orderLength = this.orderedOffsets.Length;
		IntVec3 checkVoxel;
		for (int it = 0; it < orderLength; it++) {
			if (orderedOffsets [it].distance > searchDist) {
				return closestVox;
			}
			checkVoxel = localVox + orderedOffsets [it].offset;
			if (vc.GetVoxelSurfaceOuterEight (checkVoxel)) {
				return checkVoxel + chunk.wsOffset;
			}
		}

		return closestVox;
	}

	/// <summary>
	/// Returns the first air neighbour in sixDirections order, or zero when all six are solid; a
	/// neighbour out of bounds counts as air, one at y &lt;= 0 as solid.
	/// </summary>
	public IntVec3 GetDirectionOfAir(IntVec3 worldVox){
		for (int i=0; i < 6; i++) {
			if (this.GetWorldVoxel (worldVox + this.sixDirections [i]) == 0) {
				return this.sixDirections [i];
			}
		}
		return IntVec3.Zero ();
	}

	/// <summary>
	/// Nearest-first search like FindClosestSurfaceBlock, testing GetVoxelTopOuterEight instead; on
	/// a miss it returns the clamped start.
	/// </summary>
	public IntVec3 FindClosestTopBlock(IntVec3 worldVox, int searchDist) {
		worldVox = ClampWorldVoxelToWorld (worldVox);

		var closestVox = worldVox;
		var chunk = this.WorldVoxelToChunk (worldVox);
		VoxelContainer vc = chunk.voxels;
		var localVox = worldVox - chunk.wsOffset;
		var orderLength = this.orderedOffsets.Length;
		IntVec3 checkVoxel;
		for (int it = 0; it < orderLength; it++) {
			if (orderedOffsets [it].distance > searchDist ) {
				return closestVox;
			}
			checkVoxel = localVox + orderedOffsets [it].offset;
			if (vc.GetVoxelTopOuterEight (checkVoxel)) {
				return checkVoxel + chunk.wsOffset;
			}
		}

		return closestVox;
	}

	/// <summary>
	/// Offset zero has distance 0 and comes first, so a start voxel that is already air is returned
	/// unchanged.
	/// </summary>
	public IntVec3 FindClosestAirBlock(IntVec3 worldVox, int searchDist) {
		worldVox = ClampWorldVoxelToWorld (worldVox);

		var closestVox = worldVox;
		var chunk = this.WorldVoxelToChunk (worldVox);
		VoxelContainer vc = chunk.voxels;

		var localVox = worldVox - chunk.wsOffset;
		var orderLength = this.orderedOffsets.Length;
		IntVec3 checkVoxel;
		for (int it = 0; it < orderLength; it++) {
			if (orderedOffsets [it].distance > searchDist) {
				return closestVox;
			}
			checkVoxel = localVox + orderedOffsets [it].offset;
			if (vc.GetVoxelOuterEight (checkVoxel) == 0) {
				return checkVoxel + chunk.wsOffset;
			}
		}

		return closestVox;
	}

	/// <summary>
	/// Walks down from the voxel containing the point and returns the bottom-face height of the
	/// first solid voxel; with voxelSize 0.5 and solid at y = 12 this is 6.0. It returns 0 if the
	/// walk reaches y = 0.
	/// </summary>
	public float GetGroundHeight(Vector3 worldSpace){
		var vox = WorldSpaceToWorldVoxel (worldSpace);

		while (vox.y > 0) {
			if (GetWorldVoxel (vox) != 0) {
				return vox.y * data.voxelSize;
			}
			vox.y--;
		}

		return 0.0f;
	}

	/// <summary>
	/// Bounds are inclusive. The first pass records solidity in x, z, y order with y innermost and
	/// max.y raised by one, so the top layer can be compared with the voxel above it. In the second
	/// pass, index + 1 is the voxel directly above, and a solid voxel with air above is added; a
	/// column solid up to y = 3 with air at 4 adds y = 3.
	/// </summary>
	public void GetTopBlocksInBox(IntVec3 min, IntVec3 max, ref List<IntVec3> blocks){
		this.topBlocksTemp.Clear ();
		blocks.Clear ();

		var v = new IntVec3 ();

		max.y += 1;
		for (v.x = min.x; v.x <= max.x; v.x++) {
			for (v.z = min.z; v.z <= max.z; v.z++) {
				for (v.y = min.y; v.y <= max.y; v.y++) {
					this.topBlocksTemp.Add (this.GetWorldVoxel (v) > 0 ? true : false);
				}
			}
		}

		v = min;
		var temp_iterator = 0;
		for (v.x = min.x; v.x <= max.x; v.x++) {
			for (v.z = min.z; v.z <= max.z; v.z++) {
				// The iterator still advances on the skipped y == max.y entry, keeping both passes
				// aligned.
				for (v.y = min.y; v.y <= max.y; v.y++, temp_iterator++) {
					if (v.y == max.y)
						continue;

					if (this.topBlocksTemp [temp_iterator] && !this.topBlocksTemp [temp_iterator + 1]){
						blocks.Add (v);
					}
				}
			}
		}
	}

	/// <summary>
	/// Clears the list and collects every top voxel within searchDist of the clamped start, nearest
	/// shells first.
	/// </summary>
	public void GetTopBlocks(IntVec3 worldVox, int searchDist, ref List<IntVec3> blocks) {
		blocks.Clear ();
		worldVox = ClampWorldVoxelToWorld (worldVox);

		var chunk = this.WorldVoxelToChunk (worldVox);
		VoxelContainer vc = chunk.voxels;
		var localVox = worldVox - chunk.wsOffset;
		var orderLength = this.orderedOffsets.Length;
		IntVec3 checkVoxel;
		for (int it = 0; it < orderLength; it++) {
			if (orderedOffsets [it].distance > searchDist ) {
				return;
			}
			checkVoxel = localVox + orderedOffsets [it].offset;
			if (vc.GetVoxelTopOuterEight (checkVoxel)) {
				blocks.Add( checkVoxel + chunk.wsOffset);
			}
		}
	}

	/// <summary>
	/// Clears the mask, then for each active chunk overlapping the box walks the box in that
	/// chunk's local coordinates, z innermost, with max exclusive. The mask index restarts at 0 for
	/// each chunk and advances for voxels outside it, so each box voxel keeps one slot and chunks
	/// fill different slots. surfaceMask must hold at least the box volume.
	/// </summary>
	public void GetSurfaceBlocksInBox(IntAABB wsBox, ref bool[] surfaceMask){
		var first = this.WorldVoxelToChunkCoord(wsBox.Min());
		var last = this.WorldVoxelToChunkCoord(wsBox.Max());

		var chunkCoord = new IntVec3();
		var local = new IntAABB();
		TerrainChunk c;
		var num = this.data.chunkDim;
		var it = 0;
		for (int i = 0; i < surfaceMask.Length; i++) {
			surfaceMask [i] = false;
		}

		for (int x = first.x; x <= last.x; x++){
			chunkCoord.x = x;
			for (int y = first.y; y <= last.y; y++) {
				chunkCoord.y = y;
				for (int z = first.z; z <= last.z; z++) {
					chunkCoord.z = z;

					if (!this.chunks_active.TryGetValue (chunkCoord, out c)) {
						continue;
					}

					local = wsBox - c.wsOffset;
					var v = new IntVec3();
					it = 0;
					for (v.x = local.minX; v.x < local.maxX; v.x++) {
						for (v.y = local.minY; v.y < local.maxY; v.y++) {
							for (v.z = local.minZ; v.z < local.maxZ; v.z++) {
								//test out of bounds
								if (v.x < 0 || v.y < 0 || v.z < 0 || v.x >= num.x || v.y >= num.y || v.z >= num.z) {
									it++;
									continue;
								}

								var idx = c.voxels.PosToIndex (v);

								var isSurface = c.voxels.onSurface [idx];

								surfaceMask [it] = isSurface;
								it++;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the ray parameter at which s + t·ds reaches the next integer; negative ds is
	/// mirrored. s = 2.3, ds = 0.5 gives 0.7 / 0.5 = 1.4; s = 2.3, ds = -0.5 gives 0.3 / 0.5 = 0.6,
	/// and 2.3 - 0.6·0.5 = 2.0. An exact integer s gives 1 / ds, a full cell rather than zero.
	/// </summary>
	private float intbound(float s, float ds){
		if (ds < 0)
			return intbound (-s, -ds);

		s = mod (s, 1);
		return (1-s)/ds;
	}

	private int signum(float x){
		return x > 0 ? 1 : x < 0 ? -1 : 0;
	}

	/// <summary>
	/// Always lands in [0, modulus) for positive modulus: -2.3 % 1 is -0.3, plus 1 is 0.7, and 0.7
	/// % 1 stays 0.7.
	/// </summary>
	private float mod(float value, float modulus){
		return (value % modulus + modulus) % modulus;
	}

    /// <summary>
    /// Floors, so world positions just below zero map to chunk -1.
    /// </summary>
    public IntVec3 WorldSpaceToChunkCoord(Vector3 world_pos)
    {
        return new IntVec3(Mathf.FloorToInt(world_pos.x * data.invChunkDim.x),
                            Mathf.FloorToInt(world_pos.y * data.invChunkDim.y),
                            Mathf.FloorToInt(world_pos.z * data.invChunkDim.z));
    }

    /// <summary>
    /// Integer division truncates toward zero; with chunkDim.x 32, voxel 70 maps to 2 and voxel -1
    /// maps to 0.
    /// </summary>
    public IntVec3 WorldVoxelToChunkCoord(IntVec3 voxel)
    {
        return new IntVec3(voxel.x / data.chunkDim.x, voxel.y / data.chunkDim.y, voxel.z / data.chunkDim.z);
    }

    /// <summary>
    /// Returns null when the coordinate is not in allChunks; the search helpers clamp their input
    /// before calling this.
    /// </summary>
    public TerrainChunk WorldVoxelToChunk(IntVec3 voxel)
    {
        TerrainChunk chunk;
        this.data.allChunks.TryGetValue(this.WorldVoxelToChunkCoord(voxel), out chunk);
        return chunk;
    }

    /// <summary>
    /// With voxelSize 0.5 (inverse 2), x = -0.3 floors to -1.
    /// </summary>
    public IntVec3 WorldSpaceToWorldVoxel(Vector3 pos)
    {
        return new IntVec3
        (
            Mathf.FloorToInt(pos.x * data.invVoxelSize),
            Mathf.FloorToInt(pos.y * data.invVoxelSize),
            Mathf.FloorToInt(pos.z * data.invVoxelSize)
        );
    }
    /// <summary>
    /// Adds data.halfVoxel to the scaled voxel coordinate.
    /// </summary>
    public Vector3 WorldVoxelToWorldSpace(IntVec3 pos)
    {
		float sz = data.voxelSize;
		return new Vector3 (pos.x * sz, pos.y * sz, pos.z * sz) + data.halfVoxel;
    }

    /// <summary>
    /// The y &lt;= 0 test comes first, so anything below the floor reads as solid even outside the
    /// x or z range; every other out-of-world voxel reads as air.
    /// </summary>
    public byte GetWorldVoxel(IntVec3 pos)
    {
		if (pos.y <= 0) {
			return 1; //solid stone when off bottom boundary
		}
		if (pos.y >= worldExtents.y || pos.x < 0 || pos.x >= worldExtents.x || pos.z < 0 || pos.z >= worldExtents.z) {
			return 0; // out of bounds = empty
		}
        var containerCoord = this.WorldVoxelToChunkCoord(pos);
        pos -= containerCoord * this.data.chunkDim;

        return this.data.allChunks[containerCoord].voxels.GetVoxel(pos);
    }

    //using closest voxel
    public float GetLightValue(Vector3 ws_pos)
    {
        // Positions outside the chunk grid report 255.
        IntVec3 chunk_coord = WorldSpaceToChunkCoord(ws_pos);
        if (chunk_coord.x < 0 || chunk_coord.x >= data.chunksAlongX || chunk_coord.y < 0 || chunk_coord.y >= data.chunksAlongY || chunk_coord.z < 0 || chunk_coord.z >= data.chunksAlongZ)
            return 255.0f;

        var c = data.allChunks[chunk_coord];
        var lightVox = c.WorldSpaceToLocalVoxel(ws_pos);
        return c.GetLightValue(lightVox);
    }

    /// <summary>
    /// Bounds rules differ from GetWorldVoxel: 0 at or below the floor, 255 beyond the sides or
    /// top.
    /// </summary>
    public byte GetLightValueAtWorldVoxel(IntVec3 vox)
    {
		//handle off-bottom case
		if (vox.y <= 0) {
			return 0; //no light off bottom of map
		}
		//handle out of bounds cases
		if (vox.y >= worldExtents.y || vox.x < 0 || vox.x >= worldExtents.x || vox.z < 0 || vox.z >= worldExtents.z) {
			return 255; //fully lit on edges/top
		}

        var chunk_coord = this.WorldVoxelToChunkCoord(vox);
        vox -= chunk_coord * this.data.chunkDim;

        return this.data.allChunks[chunk_coord].voxelLighting[TerrainChunk.PosToLightingIdx(vox)];
    }

    /// <summary>
    /// Walks down from the voxel at waterLevel in this column and counts air voxels before the
    /// first solid one. With waterLevel 10 and voxelSize 0.5 there are at most 20 steps from y =
    /// 20; solid at y = 15 returns 5. If no solid is found it returns 20.
    /// </summary>
    public int GetWaterDepth(Vector3 position)
    {
        position.y = this.waterLevel;
        var pos = WorldSpaceToWorldVoxel(position);
        var water_pos = pos;
        var waterblocks = (int)(this.waterLevel / this.data.voxelSize);
        for (var i = 0; i < waterblocks; i++)
        {
			//snap terrace
			water_pos.y =  pos.y - i;

			var blockResult = this.GetWorldVoxel (water_pos);

			if (blockResult != 0) {
				return i;
			}
        }

        return waterblocks;
    }

    /// <summary>
    /// Scans down a column from local y = 255 in the chunk containing the point only, and returns
    /// the centre of the first solid voxel. If none is found the loop stops at y = 0 without
    /// testing it and returns that voxel.
    /// </summary>
    public Vector3 GetHighestPointAtPoint(Vector3 position)
    {
        const byte AIR = (byte)0;
        var wsVoxel = WorldSpaceToWorldVoxel(position);
        var chunk = this.WorldVoxelToChunk(wsVoxel);
        var localVoxel = wsVoxel - chunk.wsOffset;

        localVoxel.y = 255;
        while (localVoxel.y > 0)
        {
            if (chunk.voxels.GetVoxel(localVoxel) != AIR)
            {
                break;
            }
            localVoxel.y--;
        }

        wsVoxel = localVoxel + chunk.wsOffset;
        return this.WorldVoxelToWorldSpace(wsVoxel);
    }

	/// <summary>
	/// Clamps each axis to 0..extent-1; with x extent 128, 130 becomes 127 and -4 becomes 0.
	/// </summary>
	public IntVec3 ClampWorldVoxelToWorld(IntVec3 v){
		v.x = v.x < 0 ? 0 : v.x >= worldExtents.x ? worldExtents.x - 1 : v.x;
		v.y = v.y < 0 ? 0 : v.y >= worldExtents.y ? worldExtents.y - 1 : v.y;
		v.z = v.z < 0 ? 0 : v.z >= worldExtents.z ? worldExtents.z - 1 : v.z;
		return v;
	}

	/// <summary>
	/// The upper bound is one voxel short of the extent, so the clamped point still converts to an
	/// in-world voxel.
	/// </summary>
	public Vector3 ClampPointToWorld(Vector3 point){
		point.x = Mathf.Max (0, point.x);
		point.x = Mathf.Min (point.x, wsWorldExtents.x - data.voxelSize);
		point.y = Mathf.Max (0, point.y);
		point.y = Mathf.Min (point.y, wsWorldExtents.y - data.voxelSize);
		point.z = Mathf.Max (0, point.z);
		point.z = Mathf.Min (point.z, wsWorldExtents.z - data.voxelSize);
		return point;
	}

    /// <summary>
    /// Fills the 3×3×3 block of chunk coordinates around p, the centre included, with x outermost
    /// and z innermost.
    /// </summary>
    private IntVec3[] Get27NeighborChunkCoords(ref IntVec3 p)
    {
        IntVec3[] p2 = new IntVec3[27];
        //yay nested for loops
        uint k = 0;
        for (int i = p.x - 1; i <= p.x + 1; i++)
        {
            for (int j = p.y - 1; j <= p.y + 1; j++)
            {
                for (int l = p.z - 1; l <= p.z + 1; l++)
                {
                    p2[k].x = i;
                    p2[k].y = j;
                    p2[k].z = l;
                    
                    k++;
                }
            }
        }

        return p2;
    }

	/// <summary>
	/// Requests are ignored until the chunk's readyToMesh is set by AsyncWaitToMesh. High priority
	/// goes to the front, so the next free mesher takes it. The submeshes array is stored, not
	/// copied.
	/// </summary>
	public void EnqueueMeshUpdate(TerrainChunk chunk, bool[] submeshes, bool high_priority) {
		if (!chunk.readyToMesh) {
			return;
		}

		var update = new MeshUpdate();
		update.chunk = chunk;
		update.submeshes = submeshes;

		lock (meshes_to_update) {
			if (high_priority) {
				meshes_to_update.AddFirst (update);
			} else {
				meshes_to_update.AddLast (update);
			}
		}
	}

    /// <summary>
    /// Waits for the scatter assets and biome data, then fills chunks strictly in queue order. The
    /// head is taken only once data.readyChunks has it; until then the thread sleeps. The loop ends
    /// when the queue is empty.
    /// </summary>
    private void AsyncChunkFiller()
    {
        //load chunks
        var chunksLoaded = 0;
        
        var avgLoadTime = 0f;
        
		try
		{	
            while (!this.stopThreads)
            {
				if (!this.assets.isLoaded) {
					Thread.Sleep (10);
				} else if (!this.currentBiome.initialized) {
					Thread.Sleep (10);
				} else {					
					TerrainChunk curChunk = null;

                    lock (this.chunks_to_fill)
                    {
                        if (this.chunks_to_fill.Count <= 0)
							break;
                        var chunk_to_try = this.chunks_to_fill.Peek();
                        if (data.readyChunks.TryGetValue(chunk_to_try, out curChunk))
                        {
                            this.chunks_to_fill.Dequeue();
                        }
                    }

					if (curChunk == null) {
                        Thread.Sleep(10);
                        continue;
                    }

					//run biome generator
					avgLoadTime += this.currentBiome.GenerateVoxels(curChunk);
					chunksLoaded++;

                    // Add chunk to list for scatter user prefabs
                    lock (this.chunks_to_scatter)
                    {
						// The flag is set inside the chunks_to_scatter lock, together with the
						// add.
						curChunk.terrainVoxelsFilled = true;
                        this.chunks_to_scatter.Add(curChunk);
                    }
                }
            }
		}
		catch (Exception e)
		{
			Debug.Log (e.ToString());
		}
        
    }
    
    private void AsyncChunkMesher()
    {
		// One scratch buffer per mesher thread, sized to a chunk's width by one submesh's share of
		// its height.
		MesherData meshData = new MesherData (data.chunkWidth, data.chunkHeight/TerrainData.SUBMESHES);

		try
        {
            while (!this.stopThreads)
            {
				MeshUpdate next = null;
				// Locks meshes_to_update, then meshes_being_updated. Only the head is examined, so
				// if it is already claimed this thread sleeps and the rest of the queue waits.
				lock (meshes_to_update) {
					if (meshes_to_update.Count > 0) {
						lock (meshes_being_updated) {
							if (!meshes_being_updated.Contains (meshes_to_update.ElementAt (0))) {
								next = meshes_to_update.ElementAt (0);

								meshes_to_update.RemoveFirst ();

								meshes_being_updated.Add (next);
							}
						}
					}
				}

                //if no mesh to update, don't bother
				if (next == null) {
					Thread.Sleep (5);
					continue;
				}

				// Mesh data and grass positions are built under the chunk's meshLock.
				lock (next.chunk.meshLock) {
					for (int i = 0; i < next.submeshes.Length; i++) {
						if (next.submeshes [i]) {
							next.chunk.meshes [i].GenerateMeshData (meshData);
						}
					}

					next.chunk.GenerateGrassPositions (GrassScatter.NUM_SETS, this.seed, this.voxelSize);
				}

				lock (meshes_to_upload) {
					meshes_to_upload.Enqueue (next);
				}

				// Every meshed chunk, re-meshes included, goes back into the lighting list.
				lock (chunks_waiting_to_light) {
					chunks_waiting_to_light.Add (next.chunk);
				}
            }
		}
		catch (Exception error)
		{
			Debug.Log(error.ToString());
		}
    }

	/// <summary>
	/// Lights the waiting chunk nearest the camera, using distToCam written by the main thread;
	/// ties go to the later entry because of &lt;=.
	/// </summary>
	private void AsyncChunkLighter()
	{

		//load chunks
		int chunksLit = 0;

		try
		{
			while (!this.stopThreads)
			{
				TerrainChunk curChunk = null;
				lock (chunks_waiting_to_light) {
					if (chunks_waiting_to_light.Count > 0) {
						//find the chunk closest to camera -- haven't done O(n log n) sort since it doesn't get checked every frame

						var closestDist = float.MaxValue;
						foreach (var c in chunks_waiting_to_light) {
							if (c.distToCam <= closestDist) {
								curChunk = c;
								closestDist = c.distToCam;
							}
						}

						lock (chunks_being_lit) {
							if (!chunks_being_lit.Contains (curChunk)) {
								chunks_waiting_to_light.Remove (curChunk);
								chunks_being_lit.Add (curChunk);
							}
						}
					}
				}

				//if no chunk to light, don't bother
				if (curChunk == null) {
					Thread.Sleep (10);
					continue;
				}

				//do lighting
				chunksLit++;

				// Sun lights are added for this chunk, then the light manager propagates them.
				terrain_lights.AddSunLights (curChunk);
				terrain_lights.PropagateLight ();
				curChunk.grassMeshNeedsUpdated = true;

				//enqueue for vine check
				if (this.vines.chunks != null) {
					lock (this.vines.chunks) {
						this.vines.chunks.Enqueue (curChunk);
					}
				}
				
				lock (curChunk.lightLock) {
					int other;

					// Tells each existing neighbour that this chunk is lit, writing the slot at
					// index (i + 4) % 8, which the code treats as the one pointing back; neighbour
					// 1 gets slot 5.
					for (int i = 0; i < 8; i++)
					{
						if (curChunk.eightNeighbors [i] == null) {
							continue;
						}
						other = (i + 4) % 8;
						curChunk.eightNeighbors[i].neighborIsLit[other] = true;
					}
				}

				// Neighbours are queued without duplicates, so each can retry its texture now that
				// one more of its neighbours is lit; the chunk itself is queued afterwards without
				// that check.
				lock (lighting_to_upload) {
					
					for (int i=0; i < 8; i++) {
						if (curChunk.eightNeighbors [i] == null) {
							continue;
						}
						
						if (!lighting_to_upload.Contains (curChunk.eightNeighbors [i])) {
							lighting_to_upload.Enqueue (curChunk.eightNeighbors [i]);
						}
					}
				}

				lock (lighting_to_upload) {
					lighting_to_upload.Enqueue (curChunk);
				}
			}
		}
		catch (Exception e)
		{
			Debug.Log (e.ToString ());
		}

	}

	/// <summary>
	/// Takes the first waiting chunk whose neighbours are all filled, runs the biome's
	/// post-generation, marks it fully filled, and moves it to chunks_after_scatter. The other
	/// chunks stay in the list for later passes.
	/// </summary>
	private void AsyncScatterAssets(){
		try {
			while (!this.stopThreads) {
				TerrainChunk curChunk = null;
				lock (chunks_to_scatter) {
					foreach (var c in chunks_to_scatter) {
						if (c.NeighborTerrainFilled ()) {
							curChunk = c;
							break;
						}
					}
						
				}
				if (curChunk == null) {
					Thread.Sleep (10);
					continue;
				}

				//normal biomes only do top block halting
				this.currentBiome.PostGenerateVoxels(curChunk);
				curChunk.allVoxelsFilled = true;

				//if it's not a chunk that needs updated, just remove it
				lock (chunks_to_scatter) {
					chunks_to_scatter.Remove (curChunk);
				}

				lock (chunks_after_scatter) {
					chunks_after_scatter.Add (curChunk);
				}
			}
		} catch (Exception e) {
			Debug.Log (e.ToString ());
		}
	}

	//this is necesary to implement fixed voxel boundary cutoff to prevent 
	//scatter prefabs from talking to null neighbors | needed for voxel expansion -- MESH GEN IS OPTIMIZED TO ONLY CUTOFF IN POSITIVE DIRECTION
	private void AsyncWaitToMesh(){
		// Takes the first chunk whose neighbours are all post-generated, builds the surface state
		// and runs the final generators. readyToMesh is set before EnqueueMeshUpdate because that
		// method ignores chunks without it. Every submesh is requested at normal priority.
		try {
			while (!this.stopThreads) {
				TerrainChunk curChunk = null;
				lock (chunks_after_scatter) {
					foreach (var c in chunks_after_scatter) {
						if (c.NeighborScatteringDone ()) {
							curChunk = c;
							break;
						}
					}

				}
				if (curChunk == null) {
					Thread.Sleep (10);
					continue;
				}

				//do on surface block checks
				curChunk.voxels.InitializeSurfaceBlockState();
				this.currentBiome.RunFinalGenerators (curChunk);

				var submeshes = new bool[TerrainData.SUBMESHES];
				for (int i = 0; i < TerrainData.SUBMESHES; i++) {
					submeshes [i] = true;
				}
				curChunk.readyToMesh = true;
				this.EnqueueMeshUpdate (curChunk, submeshes, false);

				lock (chunks_after_scatter) {
					chunks_after_scatter.Remove (curChunk);
				}
			}
		} catch (Exception e) {
			Debug.Log (e.ToString ());
		}
	}

	/// <summary>
	/// Draws collision debug gizmos only while drawCollision is set.
	/// </summary>
	private void OnDrawGizmos(){
		if (this.drawCollision) {
			this.collision.DrawDebug ();
		}
	}
		
}
