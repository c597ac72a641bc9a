/*
 * Scatters prefabs over terrain chunks. TerrainPrefabManager builds per-biome seed settings once
 * in Awake. AddPrefabSeedsToChunk rolls each setting against a per-thousand chance and queues
 * pooled TerrainPrefabSeed objects bound to that chunk. Update then spreads a fixed budget of 1000
 * placement attempts round-robin over the queued seeds. A seed with spawnAnywhere plants at once
 * at a random voxel; any other seed needs a matching material, an air neighbour and an all-air box
 * around that neighbour. Seeds that plant or reach 10000 tries return to the pool and must be
 * rebound by AssignToChunkAndPrefab before reuse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using radium;
using static Vox;

/// <summary>
/// One pending placement of one prefab in one chunk; instances are reused through the manager's
/// pool, so their state is only meaningful after AssignToChunkAndPrefab.
/// </summary>
public class TerrainPrefabSeed
{
	public TerrainPrefabSeedSettings settings;
	public TerrainChunk chunk;
	public TerrainManager terrain;
	/// <summary>
	/// Set by Spawn; once true, CheckNextSpot returns at once and the manager treats the seed as
	/// expired.
	/// </summary>
	public bool seedPlanted;
	/// <summary>
	/// Attempts made since the last assignment; the manager retires the seed when this reaches
	/// 10000.
	/// </summary>
	public int numTries;

	/// <summary>
	/// World voxel coordinate of the chunk's corner, added to chunk-local positions for world
	/// lookups.
	/// </summary>
	IntVec3 chunk_origin;
	Vector3 pos;
	int w;
	VoxelContainer voxels;
	byte air, mat;
	/// <summary>
	/// o is the randomly chosen chunk-local voxel; v is its neighbour in the direction being
	/// tested.
	/// </summary>
	IntVec3 o = new IntVec3();
	IntVec3 v = new IntVec3();
	/// <summary>
	/// Chunk-local y range for o, truncated from settings.heightRange; y_max is exclusive in
	/// Random.Range.
	/// </summary>
	int y_min;
	int y_max;
	
	/// <summary>
	/// Inclusive world-voxel corners of the box that must be all air before a non-anywhere prefab
	/// spawns.
	/// </summary>
	IntVec3 start = new IntVec3();
	IntVec3 end = new IntVec3();
	
	/// <summary>
	/// b is the world voxel beside o where the prefab goes; t walks the clearance box.
	/// </summary>
	IntVec3 b = new IntVec3();
	IntVec3 t = new IntVec3();
    Transform PREFABS;

    /// <summary>
    /// GameObject.Find runs for every seed built, including the 500 made in the manager's Awake, so
    /// a root PREFABS object must already exist in the scene.
    /// </summary>
    public TerrainPrefabSeed()
    {
		terrain = TerrainManager.instance;
        PREFABS = GameObject.Find("/PREFABS").transform;
    }

    /// <summary>
    /// Resetting numTries and seedPlanted here is what lets an expired seed from the pool run
    /// again. Example: if chunkWidth were 32, chunkCoord (2,0,1) gives chunk_origin (64,0,32).
    /// </summary>
    public void AssignToChunkAndPrefab(TerrainChunk inChunk, ref TerrainPrefabSeedSettings p)
    {
		settings = p;
		chunk = inChunk;
		chunk_origin = chunk.chunkCoord * terrain.data.chunkWidth;
        w = chunk.voxels.width;
        voxels = chunk.voxels;
        // A heightRange of (10,128) makes y_min 10 and y_max 128, so o.y falls in 10..127.
        y_min = (int)settings.heightRange.x;
        y_max = (int)settings.heightRange.y;
        numTries = 0;
        seedPlanted = false;
    }
	
	/// <summary>
	/// Makes one placement attempt per call, and the manager keeps calling until the seed plants or
	/// runs out of tries. Any failed check returns early with seedPlanted still false, but the try
	/// has already been counted.
	/// </summary>
	public void CheckNextSpot()
	{
		if(seedPlanted)
			return;
		
		++numTries;
		
		// Integer Random.Range excludes the upper bound, so x and z lie in 0..w-1 inside the
		// chunk's own voxel array.
		o.Set(
			Random.Range(0,   w),
			Random.Range(y_min, y_max),
			Random.Range(0,   w));
		
		// Spawn-anywhere settings skip every material and space check, so the first attempt always
		// plants at o, whatever voxel is there.
		if (settings.spawnAnywhere)
		{
			pos = chunk.VoxelToWorldSpace(o);
			Spawn(pos);
			
			return;
		}
		
		// end spawn anywhere logic
		
		
		
		mat = voxels.GetVoxel(o);
		
		// The chosen voxel itself must be one of the foundOn materials; the prefab is then placed
		// on an open side of it.
		if(!settings.foundOn.HasType(mat))
			return;
		
		bool foundAnyEmptySpace = false;
		Direction spawn_direction = default(Direction);
		

		// loop through directions (see spawnsettings object for how we go an array
		// of direction spawn points).
		// begin by choosing a direction to expand checking in from the voxel you spotted.
		
		foreach(Direction d in settings.directions)
		{
			// Directions are tried in list order and the first neighbour equal to air wins. List
			// order therefore decides the side when several are open. v can be one step outside
			// 0..w-1 when o lies on the chunk edge.
			v = o + d.AsIntVec3();
			
			if(voxels.GetVoxelOuterFour(v) == air)
			{
				foundAnyEmptySpace = true;
				spawn_direction = d;
				break;
			}
		}
		
		// No open side means there is nowhere to put the prefab next to this voxel.
		if(!foundAnyEmptySpace)
			return;
		
		// we've now found a voxel where we can plant our prefab, based on the previous criteria
		
		// at this stage we check that it would be possible for us to place our prefab
		// in this location. See comments of TerrainPrefabSeedSettings
		
		bool allWereEmpty = true;
		
		// The clearance box may reach into neighbouring chunks, so it is expressed in world voxel
		// coordinates and read through terrain.GetWorldVoxel.
		b = chunk_origin + o + spawn_direction.AsIntVec3();
		
		// settings.min and settings.max are offsets from b, and the loops include both ends. A min
		// of (-1,0,-1) and max of (1,2,1) tests a 3x3x3 box.
		start = b + settings.min;
		end = b + settings.max;
		
		// The break only leaves the z loop; clearing allWereEmpty makes the x and y loop
		// conditions stop too, so the scan ends at the first non-air voxel.
		for(t.x = start.x; allWereEmpty && t.x <= end.x; ++t.x)
		for(t.y = start.y; allWereEmpty && t.y <= end.y; ++t.y)
		for(t.z = start.z; t.z <= end.z; ++t.z)
		{
			if(terrain.GetWorldVoxel(t) != air)
			{
				allWereEmpty = false;
				break;
			}
		}
		
		if(!allWereEmpty)
			return;
		
		// we've found everything is empty, so we can place the prefab.
		
		// offset position from voxel position in chunk local space by direction offset
		Vector3 dir_ofs = spawn_direction.VoxelOffset(terrain.voxelSize);
		
		// voxel position in world space
		pos = chunk.VoxelToWorldSpace(o);
		
		// direction enumerator provides unit vector representing which side the prefab should spawn on
		pos += dir_ofs;
		
		Spawn(pos);
	}
	
	/// <summary>
	/// Instantiates with no rotation under the PREFABS root and marks the seed planted, which is
	/// the signal Update uses to retire it.
	/// </summary>
	void Spawn (Vector3 pos)
	{
		var instance = GameObject.Instantiate(settings.prefab, pos, Quaternion.identity) as GameObject;
		instance.transform.SetParent(PREFABS);
		instance.SetActive(true);
		seedPlanted = true;
	}
}

/// <summary>
/// Owns the biome's seed settings, the active seeds and a pool of idle seeds; chunks feed seeds in
/// through AddPrefabSeedsToChunk and Update drains them.
/// </summary>
public class TerrainPrefabManager : MonoBehaviour {

	TerrainManager terrain;
	List<TerrainPrefabSeedSettings> prefabs;
    List<TerrainPrefabSeed> seeds;
	/// <summary>
	/// Seeds found expired during one Update, removed after the loop; may hold the same seed more
	/// than once.
	/// </summary>
	List<TerrainPrefabSeed> tempExpiredSeeds;
	Stack<TerrainPrefabSeed> seedPool;
	/// <summary>
	/// Round-robin cursor into seeds, taken modulo seeds.Count so it stays in range as the list
	/// shrinks or grows.
	/// </summary>
	int currentSeed;
	
	void Awake () 
	{
        terrain = TerrainManager.instance;
        prefabs = new List<TerrainPrefabSeedSettings>();

        seeds = new List<TerrainPrefabSeed>(1000);
        tempExpiredSeeds = new List<TerrainPrefabSeed>(50);
        seedPool = new Stack<TerrainPrefabSeed>(1000);
	
        // The pool is filled here, and GetSeedFromPool pops from it before creating a new seed.
        for(int i = 0; i < 500; ++i)
            seedPool.Push(new TerrainPrefabSeed());

        CreateScatterSetsForBiome();
		
		// SetMinMaxBounds and SetDirectionsList need the filled list, so they run after
		// CreateScatterSetsForBiome; a voxelSize of 0.25 gives invVoxSize 4.
		float invVoxSize = 1f/terrain.voxelSize;
		foreach(var p in prefabs)
		{
			p.SetMinMaxBounds(invVoxSize);
			p.SetDirectionsList();
		}
	}
	
	/// <summary>
	/// Spends 1000 CheckNextSpot calls per frame across all seeds: with 250 seeds each is tried
	/// four times a frame, and with 5000 each gets roughly one try every five frames.
	/// </summary>
	void Update () 
	{
		if(seeds.Count <= 0)
			return;

		int numToCheck = 1000;

        tempExpiredSeeds.Clear();

		for(int i = 0; i < numToCheck; ++i)
		{
			var prefabSeed = seeds[currentSeed % seeds.Count];
			prefabSeed.CheckNextSpot();
			++currentSeed;
			
			// A seed that plants early in the frame is still visited on later laps, returns at
			// once and is recorded again, hence the duplicate handling below.
			if(prefabSeed.seedPlanted || prefabSeed.numTries >= 10000)
				tempExpiredSeeds.Add(prefabSeed);
		}
		
		// Removal is deferred until after the loop so indexing into seeds stays valid while the
		// loop runs. A seed recorded twice is pushed into the pool only once.
		foreach(var expired in tempExpiredSeeds)
		{
			if(seeds.Remove(expired))
				seedPool.Push(expired);
		}
	}
	
	/// <summary>
	/// Each actor call passes that biome's per-thousand chance. An unrecognised biome adds nothing,
	/// so both error messages are logged.
	/// </summary>
	void CreateScatterSetsForBiome ()
	{
		switch(terrain.biome)
		{
            case BiomeEnum.FLORID_VALE:
                AddBonePacks(60);
                AddWaspets(10);
                AddSpinefish(300);
                AddWardens(10);
                AddBoneKnights(10);
                AddStaticPrefabs();
                break;
            case BiomeEnum.FLORID_PEAKS:
                AddBonePacks(50);
                AddWaspets(10);
                AddSpinefish(300);
                AddWardens(10);
                AddBoneKnights(10);
                AddStaticPrefabs();
                break;
            case BiomeEnum.GOLDEN_FOREST:
                AddBonePacks(50);
                AddWaspets(10);
                AddSpinefish(300);
                AddWardens(10);
                AddHellBats(15);
                AddBoneKnights(15);
                AddStaticPrefabs();
                break;
            case BiomeEnum.GOLDEN_WASTE:
                AddBonePacks(50);
                AddWaspets(10);
                AddSpinefish(300);
                AddWardens(10);
                AddHellBats(15);
                AddBoneKnights(15);
                AddStaticPrefabs();
                break;
            case BiomeEnum.MOTTLED_SWAMP:
                AddBonePacks(20);
                AddWaspets(10);
                AddSpinefish(300);
                AddWardens(10);
                AddHellBats(15);
                AddBoneKnights(15);
                AddVileShaman(15);
                AddStaticPrefabs();
                break;
            case BiomeEnum.MOTTLED_SLAG:
                AddBonePacks(20);
                AddWaspets(10);
                AddSpinefish(300);
                AddWardens(10);
                AddHellBats(15);
                AddBoneKnights(15);
                AddVileShaman(15);
                AddStaticPrefabs();
                break;
            case BiomeEnum.SINKING_WOOD:
                AddBonePacks(20);
                AddWaspets(10);
                AddSpinefish(300);
                AddWardens(10);
                AddHellBats(15);
                AddBoneKnights(15);
                AddVileShaman(15);
                AddStaticPrefabs();
                break;
            case BiomeEnum.SINKING_CLIFFS:
                AddBonePacks(20);
                AddWaspets(10);
                AddSpinefish(300);
                AddWardens(10);
                AddHellBats(15);
                AddBoneKnights(15);
                AddVileShaman(15);
                AddStaticPrefabs();
                break;
            case BiomeEnum.GASPING_BURROWS:
                AddBonePacks(20);
                AddWaspets(10);
                AddSpinefish(300);
                AddWardens(10);
                AddHellBats(15);
                AddBoneKnights(15);
                AddVileShaman(15);
                AddStaticPrefabs();
                break;
            default:
                Debug.LogError("Warning! Unknown biome in prefab manager.");
                break;
		}
		
		if(prefabs.Count == 0)
			Debug.LogError ("Warning! Biome has no associated prefabs.");
	}
	
	/// <summary>
	/// spawnAnywhere skips the material and clearance checks, so the single foundOn slot is left
	/// unset; the spot is still random in x and z and within settings.heightRange.
	/// </summary>
	void AddBoneKnights (int chanceInChunk)
	{		
		var s = new TerrainPrefabSeedSettings(1);
		
		s.SetPrefab("terrain_prefabs/actors/hell_knight_seed");
		s.chanceInChunkPerThousand = chanceInChunk;
		s.numPerChunk.Set(1, 1);
		s.spawnAnywhere = true;
		
		prefabs.Add(s);
	}
	
	void AddBonePacks (int chanceInChunk)
	{
		var s = new TerrainPrefabSeedSettings(1);
		
		s.SetPrefab("terrain_prefabs/actors/bones_seed");
		s.chanceInChunkPerThousand = chanceInChunk;
		// AddPrefabSeedsToChunk draws the count as Random.Range(numPerChunk.x, numPerChunk.z) with
		// an exclusive top, so x 2 and z 5 give 2, 3 or 4 seeds.
		s.numPerChunk.Set(2, 5);
		s.spawnAnywhere = true;
		
		prefabs.Add(s);
	}
	
	void AddWardens (int chanceInChunk)
	{
		var s = new TerrainPrefabSeedSettings(1);
		
		s.SetPrefab("terrain_prefabs/actors/warden_seed");
		s.chanceInChunkPerThousand = chanceInChunk;
		// When x and z are equal, Random.Range returns that value, so a passing roll adds exactly
		// one seed.
		s.numPerChunk.Set(1, 1);
		s.spawnAnywhere = true;
		
		prefabs.Add(s);
	}

	void AddHellBats (int chanceInChunk)
	{
		var s = new TerrainPrefabSeedSettings(1);

		s.SetPrefab("terrain_prefabs/actors/hell_bat_seed");
		s.chanceInChunkPerThousand = chanceInChunk;
		s.numPerChunk.Set(1, 1);
		s.spawnAnywhere = true;

		prefabs.Add(s);
	}
	
	void AddVileShaman (int chanceInChunk)
	{
		var s = new TerrainPrefabSeedSettings(1);
		
		s.SetPrefab("terrain_prefabs/actors/vile_shaman_seed");
		s.chanceInChunkPerThousand = chanceInChunk;
		s.numPerChunk.Set(1, 1);
		s.spawnAnywhere = true;

		prefabs.Add(s);
	}
	
	void AddWaspets (int chanceInChunk)
	{
		var s = new TerrainPrefabSeedSettings(1);
		
		s.SetPrefab("terrain_prefabs/actors/waspet_seed");
		s.chanceInChunkPerThousand = chanceInChunk;
		s.numPerChunk.Set(1, 1);
		s.spawnAnywhere = true;

		prefabs.Add(s);
	}
	
	void AddSpinefish (int chanceInChunk)
	{
		var s = new TerrainPrefabSeedSettings(1);
		
		s.SetPrefab("terrain_prefabs/actors/spinefish_seed");
		s.chanceInChunkPerThousand = chanceInChunk;
		s.numPerChunk.Set(2, 5);
		s.spawnAnywhere = true;

		prefabs.Add(s);
	}
	
	void AddSilkenMother (int chanceInChunk)
	{
		var s = new TerrainPrefabSeedSettings(1);
		
		s.SetPrefab("terrain_prefabs/actors/silken_mother_seed");
		s.chanceInChunkPerThousand = chanceInChunk;
		// For x 0 and z 2 the count is 0 or 1, so a passing roll can add no seed at all.
		s.numPerChunk.Set(0, 2);
		s.spawnAnywhere = true;
		
		prefabs.Add(s);
	}
	
	void AddBloat (int chanceInChunk)
	{
		var s = new TerrainPrefabSeedSettings(1);
		
		s.SetPrefab("terrain_prefabs/actors/bloat_seed");
		s.chanceInChunkPerThousand = chanceInChunk;
		s.numPerChunk.Set(1, 1);
		s.spawnAnywhere = true;
		
		prefabs.Add(s);
	}

	/// <summary>
	/// Adds surface prefabs that go through the full material, neighbour and clearance checks. The
	/// first block depends on the biome; the rest are added for every biome that reaches this
	/// method.
	/// </summary>
	void AddStaticPrefabs ()
	{
		// Materials a ground plant may sit on; snowyGroundVoxTypes adds SNOW for the settings that
		// use the 128..255 height band.
		var groundVoxTypes = new Vox.mat[]
		{
			mat.GRASS,
			mat.DRY_GRASS,
			mat.DESERT_GRASS,
			mat.LIGHT_DESERT_GRASS,
			mat.SANDY_GRASS,
			mat.BASALT_TO_SANDGRASS,
			mat.GRANITE_TO_SANDGRASS,
			mat.DARK_GRANITE_TO_SANDGRASS
		};

		var snowyGroundVoxTypes = new Vox.mat[]
		{
			mat.GRASS,
			mat.DRY_GRASS,
			mat.DESERT_GRASS,
			mat.LIGHT_DESERT_GRASS,
			mat.SANDY_GRASS,
			mat.SNOW,
			mat.BASALT_TO_SANDGRASS,
			mat.GRANITE_TO_SANDGRASS,
			mat.DARK_GRANITE_TO_SANDGRASS
		};
		
		var leafyMats = new Vox.mat[]
        {
            mat.SPRUCE_FOLIAGE,
            mat.CEDAR_FOLIAGE
        };

		if(terrain.biome == BiomeEnum.FLORID_VALE || terrain.biome == BiomeEnum.FLORID_PEAKS)
		{
			var ripeCob = new TerrainPrefabSeedSettings(groundVoxTypes.Length);
			ripeCob.SetPrefab("terrain_prefabs/static/ripe_cob_prefab");
			ripeCob.chanceInChunkPerThousand = 50;
			ripeCob.numPerChunk.Set(1,4);
			ripeCob.heightRange.Set(10,128);
			ripeCob.foundOn.types = groundVoxTypes;
			prefabs.Add(ripeCob);
			
			var squash = new TerrainPrefabSeedSettings(groundVoxTypes.Length);
			squash.SetPrefab("terrain_prefabs/static/squash_prefab");
			squash.chanceInChunkPerThousand = 50;
			squash.numPerChunk.Set(1,4);
			squash.heightRange.Set(10,128);
			squash.foundOn.types = groundVoxTypes;
			prefabs.Add(squash);
		}
		else if(terrain.biome == BiomeEnum.GOLDEN_FOREST || terrain.biome == BiomeEnum.GOLDEN_WASTE)
		{
			var wild_bulb = new TerrainPrefabSeedSettings(groundVoxTypes.Length);
			wild_bulb.SetPrefab("terrain_prefabs/static/wild_bulb_prefab");
			wild_bulb.chanceInChunkPerThousand = 50;
			wild_bulb.numPerChunk.Set(1,4);
			wild_bulb.heightRange.Set(10,128);
            wild_bulb.foundOn.types = groundVoxTypes;
			prefabs.Add(wild_bulb);
		}
		else if(terrain.biome == BiomeEnum.MOTTLED_SLAG || terrain.biome == BiomeEnum.MOTTLED_SWAMP)
		{
			var puffed_bean = new TerrainPrefabSeedSettings(snowyGroundVoxTypes.Length);
			puffed_bean.SetPrefab("terrain_prefabs/static/puffed_beans_prefab");
			puffed_bean.chanceInChunkPerThousand = 50;
			puffed_bean.numPerChunk.Set(1,4);
			puffed_bean.heightRange.Set(128,255);
			puffed_bean.foundOn.types = snowyGroundVoxTypes;
			prefabs.Add(puffed_bean);
	
		}
		
		var scorched_pepper = new TerrainPrefabSeedSettings(snowyGroundVoxTypes.Length);
		scorched_pepper.SetPrefab("terrain_prefabs/static/scorched_peppers_prefab");
		scorched_pepper.chanceInChunkPerThousand = 50;
		scorched_pepper.numPerChunk.Set(1,2);
		scorched_pepper.heightRange.Set(128,255);
		scorched_pepper.foundOn.types = snowyGroundVoxTypes;
		prefabs.Add(scorched_pepper);
		
		var peppy_acorn = new TerrainPrefabSeedSettings(leafyMats.Length);
		peppy_acorn.SetPrefab("terrain_prefabs/static/peppy_acorn_prefab");
		peppy_acorn.chanceInChunkPerThousand = 50;
		peppy_acorn.numPerChunk.Set(1,4);
		peppy_acorn.heightRange.Set(128,255);
		peppy_acorn.foundOn.types = leafyMats;
		peppy_acorn.orientation = Orientation.BELOW;
		prefabs.Add(peppy_acorn);

		var blood_cap = new TerrainPrefabSeedSettings(1);
		blood_cap.SetPrefab("terrain_prefabs/static/blood_cap_prefab");
		blood_cap.chanceInChunkPerThousand = 50;
		blood_cap.numPerChunk.Set(1,4);
		blood_cap.heightRange.Set(10,55);
		// Single-slot settings get their one accepted material by writing slot 0 instead of
		// replacing the array.
		blood_cap.foundOn.types[0] = mat.BASALT;
		prefabs.Add(blood_cap);
		
		var retch_cap = new TerrainPrefabSeedSettings(1);
		retch_cap.SetPrefab("terrain_prefabs/static/retch_cap_prefab");
		retch_cap.chanceInChunkPerThousand = 50;
		retch_cap.numPerChunk.Set(1,2);
		retch_cap.heightRange.Set(10,55);
		retch_cap.foundOn.types[0] = mat.BASALT;
		prefabs.Add(retch_cap);
		
		var briny_moss = new TerrainPrefabSeedSettings(1);
		briny_moss.SetPrefab("terrain_prefabs/static/briny_moss_prefab");
		briny_moss.chanceInChunkPerThousand = 50;
		briny_moss.numPerChunk.Set(1,2);
		briny_moss.heightRange.Set(10,55);
		briny_moss.foundOn.types[0] = mat.BASALT;
		briny_moss.orientation = Orientation.BELOW;
		prefabs.Add(briny_moss);
		
		var waterweed = new TerrainPrefabSeedSettings(1);
		waterweed.SetPrefab("terrain_prefabs/static/gurgleweed_prefab");
		waterweed.chanceInChunkPerThousand = 100;
		waterweed.numPerChunk.Set(1,2);
		// heightRange (0,4) limits o.y to 0..3, the lowest layers of the chunk.
		waterweed.heightRange.Set(0,4);
		waterweed.foundOn.types[0] = mat.SAND;
		waterweed.orientation = Orientation.ONTOP;
		prefabs.Add(waterweed);
		
		var wormgrass = new TerrainPrefabSeedSettings(1);
		wormgrass.SetPrefab("terrain_prefabs/static/wormgrass_prefab");
		wormgrass.chanceInChunkPerThousand = 50;
		wormgrass.numPerChunk.Set(1,4);
		wormgrass.heightRange.Set(10,128);
		wormgrass.foundOn.types = groundVoxTypes;
		prefabs.Add(wormgrass);
		
		var thistle_bush = new TerrainPrefabSeedSettings(groundVoxTypes.Length);
		thistle_bush.SetPrefab("terrain_prefabs/static/thistle_bush_prefab");
		// A chance of 300 passes on rolls 0..300, which is 301 of the 1001 outcomes.
		thistle_bush.chanceInChunkPerThousand = 300;
		thistle_bush.numPerChunk.Set(1,2);
		thistle_bush.heightRange.Set(10,250);
		thistle_bush.foundOn.types = groundVoxTypes;
		prefabs.Add(thistle_bush);
	}
	
	/// <summary>
	/// Queues seeds for a chunk only once. Empty chunks and chunks already marked hasPrefabs are
	/// skipped, and the flag is set even when every roll fails.
	/// </summary>
	public void AddPrefabSeedsToChunk(TerrainChunk chunk)
	{
		if(chunk.isEmpty || chunk.hasPrefabs)
			return;

		// Reseeding Unity's global Random from the chunk coordinate and world seed makes the rolls
		// and counts below repeat for the same chunk and world. It also resets the sequence seen
		// by every later Random caller.
		Random.seed = chunk.chunkCoord.GetHashCode() + terrain.seed;

		for (int i = 0; i < prefabs.Count; i++)
		{
			var p = prefabs[i];
			// Range(0,1001) gives 0..1000 and the test is >=, so a chance of 50 passes on 51 of
			// 1001 rolls, about 5.1%.
			int number = Random.Range(0,1001);

			if(p.chanceInChunkPerThousand >= number)
			{
				int numPlants = Random.Range(p.numPerChunk.x, p.numPerChunk.z);
				
				for (int t = 0; t < numPlants; t++)
				{
					TerrainPrefabSeed seed = GetSeedFromPool();
		            seed.AssignToChunkAndPrefab(chunk, ref p);
		            seeds.Add(seed);
				}
			}
		}
        chunk.hasPrefabs = true;
    }
    /// <summary>
    /// Returns an idle seed if one exists, otherwise a new one; either way it must be bound with
    /// AssignToChunkAndPrefab before it is checked.
    /// </summary>
    public TerrainPrefabSeed GetSeedFromPool()
    {
        if (seedPool.Count > 0)
            return seedPool.Pop();
        return new TerrainPrefabSeed();
    }
}
