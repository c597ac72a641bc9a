/*
 * Switches pooled one-voxel BoxColliders on only near moving objects. Each
 * TerrainCollisionGenerator component borrows a ColliderGenerator box and moves it to its object
 * every frame. TerrainCollision.Update then retires aged or emptied colliders, scans each active
 * chunk the live boxes overlap for surface voxels, and activates a pooled collider at every newly
 * found world voxel. Colliders are keyed by world voxel coordinate, so a voxel never gets two.
 * Both pools are filled up front and grow on demand, and a separate five-sided box of colliders
 * walls in the world.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using radium;

// container for a collider

public class ColliderGenerator
{
	/// <summary>
	/// A world-space box given by center and size, plus a remaining life in seconds.
	/// </summary>
	public Vector3 center;
	public Vector3 size;
	public float life_time;
}

public class ColliderBlock
{
	public BoxCollider collider;
	/// <summary>
	/// Set to 255 by Activate and lowered by one per TerrainCollision.Update, so a collider lasts
	/// at most 255 updates before it is retired.
	/// </summary>
	public byte life;
	/// <summary>
	/// Chunk voxel store and index that Update watches; the collider is retired once that byte
	/// becomes 0.
	/// </summary>
	public VoxelContainer voxels;
	public int voxelIndex;

	/// <summary>
	/// Adds the BoxCollider to the shared object and leaves it disabled until Activate.
	/// </summary>
	public ColliderBlock(Vector3 size, GameObject game_obj) {
		collider = game_obj.AddComponent<BoxCollider>();
		collider.size = size;
		DeActivate();
	}

	public void Activate(Vector3 position)
	{
		collider.center = position;
		collider.enabled = true;
		life = 255;
	}

	public void DeActivate()
	{
		collider.enabled = false;
	}
}

public class TerrainCollision
{
	/// <summary>
	/// Initial pool sizes; both pools grow past these when empty.
	/// </summary>
	private static int num_block_colliders = 1000;
	private static int num_collider_generators = 50;
	
	private int width;
	private int height;
	private float voxel_size;
	private float chunk_world_width;
	private float chunk_world_height;
	
	// game object for vox physics
	private GameObject gameObject;

	// colliders for world boundaries
	private BoxCollider roof;
	private BoxCollider posZ, negZ, posX, negX;

	// master list of collider generators and colliders
	private Queue<ColliderGenerator> collider_generator_pool;
	private List<ColliderGenerator> active_collider_generators;
	private List<ColliderGenerator> expired_collider_generators;
	private Queue<ColliderBlock> collider_pool;
	private List<ColliderToAdd> colliders_to_add;
	private List<IntVec3> colliders_to_remove;
	/// <summary>
	/// Active colliders keyed by world voxel coordinate and compared with IntVec3EqualityComparer.
	/// </summary>
	private Dictionary<IntVec3, ColliderBlock> active_colliders;

	/// <summary>
	/// Fills the collider and generator pools up front, so normal play draws from queues instead of
	/// adding components. TerrainManager.instance and TerrainData.instance must already exist.
	/// </summary>
	public TerrainCollision()
	{
		gameObject = new GameObject();
		gameObject.name = "TerrainCollision";
		gameObject.transform.parent = TerrainManager.instance.gameObject.transform;
		gameObject.layer = 10;

		// store needed chunk values in local vars for speed
		width = TerrainData.instance.chunkWidth;
		height = TerrainData.instance.chunkHeight;
		voxel_size = TerrainData.instance.voxelSize;

		chunk_world_width = width * voxel_size;
		chunk_world_height = height * voxel_size;
		
		// collider param objects
		collider_generator_pool = new Queue<ColliderGenerator>(num_collider_generators);
		
		active_collider_generators = new List<ColliderGenerator>(50);
		expired_collider_generators = new List<ColliderGenerator>(50);
		
		// collider objects and queues
		collider_pool = new Queue<ColliderBlock>(num_block_colliders);
		
		colliders_to_add = new List<ColliderToAdd>(500);
		colliders_to_remove = new List<IntVec3>(500);
		
		active_colliders = new Dictionary<IntVec3, ColliderBlock>(num_block_colliders, new IntVec3EqualityComparer());
		
		Vector3 collider_size = new Vector3(voxel_size, voxel_size, voxel_size);
		
		for(int i = 0; i < num_block_colliders; ++i) {
			ColliderBlock cb = new ColliderBlock(collider_size, gameObject);
			collider_pool.Enqueue(cb);
		}
		
		for(int i = 0; i < num_collider_generators; ++i) {
			ColliderGenerator cg = new ColliderGenerator();
			collider_generator_pool.Enqueue(cg);
		}
		
		SetupWorldBounds();
	}

	/// <summary>
	/// Builds five colliders on one object placed at the horizontal center of the world extents, at
	/// y = 0. It adds a roof at y = 1200 and four 1200-unit walls at plus and minus 600 on x and z,
	/// which together form a 1200-unit cube. The sizes come from the fixed 1200, not from the
	/// extents.
	/// </summary>
	public void SetupWorldBounds()
	{
		GameObject parent = new GameObject();
		parent.name = "TerrainWorldBoundsCollision";
		parent.transform.parent = TerrainManager.instance.gameObject.transform;
		parent.layer = 28;
		
		roof = parent.AddComponent<BoxCollider>();
		posZ = parent.AddComponent<BoxCollider>();
		negZ = parent.AddComponent<BoxCollider>();
		posX = parent.AddComponent<BoxCollider>();
		negX = parent.AddComponent<BoxCollider>();
		
		TerrainManager tm = TerrainManager.instance;
		Vector3 ws_extents = tm.worldExtents.AsVector3() * tm.voxelSize;
		Vector3 ws_center = ws_extents * 0.5f;
		ws_center.y = 0;
		
		float height = 1200.0f;
		float bounds_area = height;
		float hh = bounds_area * 0.5f;
		float thickness = 1.0f;
		
		parent.transform.position = ws_center;
		
		roof.center = new Vector3(0, height, 0);
		roof.size = new Vector3(bounds_area, thickness, bounds_area);

		posZ.center = new Vector3(0, hh, hh);
		posZ.size = new Vector3(bounds_area, bounds_area, thickness);

		negZ.center = new Vector3(0, hh, -hh);
		negZ.size = new Vector3(bounds_area, bounds_area, thickness);

		posX.center = new Vector3(hh, hh, 0);
		posX.size = new Vector3(thickness, bounds_area, bounds_area);

		negX.center = new Vector3(-hh, hh, 0);
		negX.size = new Vector3(thickness, bounds_area, bounds_area);
	}

	/// <summary>
	/// Runs three phases in order: retire, collect, add. Retiring first returns colliders to the
	/// pool for the add phase. A collider that expired while still inside a live box is collected
	/// again and reactivated with full life in the same call.
	/// </summary>
	public void Update(Dictionary<IntVec3, TerrainChunk> chunks_active)
	{
		// Deactivate colliders whose time has expired or whose
		// voxel has been removed
		colliders_to_remove.Clear();
		
		// Keys are gathered and removed after the loop because removing from a Dictionary while
		// enumerating it throws.
		ColliderBlock cb;
		foreach(var kvp in active_colliders) {
			cb = kvp.Value;
			--cb.life;
			if(cb.life <= 0) {
				colliders_to_remove.Add(kvp.Key);
				continue;
			}
			if(cb.voxels.rawVoxels[cb.voxelIndex] == 0) {
				colliders_to_remove.Add(kvp.Key);
			}
		}
		
		for(int i = 0; i < colliders_to_remove.Count; ++i) {
			ColliderBlock c = active_colliders[colliders_to_remove[i]];
			c.DeActivate();
			collider_pool.Enqueue(c);
			active_colliders.Remove(colliders_to_remove[i]);
		}

		// Next, find any new remove-able voxel colliders
		colliders_to_add.Clear();
		IntVec3 min_chunk_coord = new IntVec3();
		IntVec3 max_chunk_coord = new IntVec3();
		IntVec3 hw = new IntVec3(width, height, width);
		IntVec3 chunkvox = new IntVec3();
		IntVec3 min_vox = new IntVec3();
		IntVec3 max_vox = new IntVec3();
		IntVec3 vox_clamp_min = new IntVec3(0, 0, 0);
		IntVec3 vox_clamp_max = new IntVec3(width, height, width);
		IntVec3 worldvox = new IntVec3();
		IntAABB aabb = new IntAABB();
		
		// cull expired generators
		expired_collider_generators.Clear();
		foreach(ColliderGenerator collider_gen in active_collider_generators) {
			// Life is checked before the decrement, so a generator gets one more pass after
			// reaching zero. TerrainCollisionGenerator.Update adds Time.deltaTime back each frame,
			// so a generator stays near its starting life while its owner updates and runs out
			// after that stops.
			if(collider_gen.life_time <= 0) {
				expired_collider_generators.Add(collider_gen);
				continue;
			}
			
			// udpate time
			collider_gen.life_time -= Time.deltaTime;
			
			// The chunk search range spreads out by size * 0.5 in world space, matching the per-chunk
			// box below (size * 0.5 / voxel_size in voxels). This range covers every chunk the box can
			// touch.
			min_chunk_coord = WorldSpaceToChunkCoord(collider_gen.center - collider_gen.size * 0.5f);
			// With chunks 16 units wide, a box centered at x 15 with size 4 spans x 13 to 17, so
			// chunks 0 and 1 are searched.
			max_chunk_coord = WorldSpaceToChunkCoord(collider_gen.center + collider_gen.size * 0.5f);
			
			for(int i = min_chunk_coord.x; i <= max_chunk_coord.x; ++i) {
				for(int j = min_chunk_coord.y; j <= max_chunk_coord.y; ++j) {
					for(int k = min_chunk_coord.z; k <= max_chunk_coord.z; ++k) {
						chunkvox.Set(i, j, k);
						
						// Chunks that are not loaded are skipped, so no colliders appear there.
						if(!chunks_active.ContainsKey(chunkvox)) {
							continue;
						}
						
						TerrainChunk cur_chunk = chunks_active[chunkvox];
						
 						// Box center and half size in this chunk's voxel units, measured from
 						// wsMin.
 						Vector3 cur_center = (collider_gen.center - cur_chunk.wsMin) / voxel_size;
						Vector3 hs = collider_gen.size * 0.5f / voxel_size;
						
						min_vox.Set(cur_center - hs);
						max_vox.Set(cur_center + hs);
						
						aabb.Set(min_vox, max_vox);
						
						// Clamping to 0 through width or height keeps the query inside this chunk;
						// a part of the box outside it falls to the neighboring chunk's own pass
						// if that chunk is active.
						aabb.Clamp(vox_clamp_min, vox_clamp_max);
						
						worldvox = chunkvox * hw;
						
						// Appends to the shared colliders_to_add, so overlapping generators can
						// list the same voxel twice; the add phase filters out the repeat.
						cur_chunk.voxels.GetSurfaceCollidersInAABB(aabb, worldvox, ref colliders_to_add);
					}
				}
			}
		}
		
		// remove expired generators
		for(int i = 0; i < expired_collider_generators.Count; ++i) {
			// Expired generators are released only after the foreach, because
			// ReleaseColliderGenerator changes active_collider_generators.
			ReleaseColliderGenerator(expired_collider_generators[i]);
		}
		
		// Add any new colliders to the game
		float half_voxel_size = voxel_size * 0.5f;
		Vector3 half_voxel = new Vector3(half_voxel_size, half_voxel_size, half_voxel_size);
		Vector3 collider_size = new Vector3(voxel_size, voxel_size, voxel_size);
		for(int i = 0; i < colliders_to_add.Count; ++i) {
			ColliderToAdd tcoll = colliders_to_add[i];
			// Skips coordinates already active, including repeats added earlier in this loop; an
			// existing collider keeps its current life.
			if(active_colliders.ContainsKey(tcoll.worldCoord)) {
				continue;
			}
			ColliderBlock block = null;
			// When the pool is empty, a new collider is created and later joins the pool on
			// retirement, so the pool grows.
			if(collider_pool.Count > 0) {
				block = collider_pool.Dequeue();
			} else {
				block = new ColliderBlock(collider_size, gameObject);
			}
			
			block.voxels = tcoll.voxels;
			block.voxelIndex = tcoll.voxelIndex;
			
			// Centers the collider on its voxel; with voxel_size 0.5, world voxel (2, 0, 3) gives
			// (1.25, 0.25, 1.75).
			block.Activate(tcoll.worldCoord.AsVector3() * voxel_size + half_voxel);
			active_colliders[tcoll.worldCoord] = block;
		}
	}
	
	/// <summary>
	/// Returns a generator that is already registered as active with 5 seconds of life; the caller
	/// sets center and size.
	/// </summary>
	public ColliderGenerator GetColliderGenerator()
	{
		ColliderGenerator cg;
		if(collider_generator_pool.Count > 0) {
			cg = collider_generator_pool.Dequeue();
			active_collider_generators.Add(cg);
		} else {
			cg = new ColliderGenerator();
			active_collider_generators.Add(cg);
		}
		cg.life_time = 5;
		return cg;
	}
	
	/// <summary>
	/// Returns the generator to the pool, where a later GetColliderGenerator can hand it out again.
	/// </summary>
	public void ReleaseColliderGenerator(ColliderGenerator generator)
	{
		active_collider_generators.Remove(generator);
		collider_generator_pool.Enqueue(generator);
	}

	/// <summary>
	/// Floors each axis, so negative positions map to negative chunks; x = -0.1 gives chunk -1.
	/// </summary>
	private IntVec3 WorldSpaceToChunkCoord(Vector3 world_pos)
	{
		int x = Mathf.FloorToInt(world_pos.x / chunk_world_width);
		int y = Mathf.FloorToInt(world_pos.y / chunk_world_height);
		int z = Mathf.FloorToInt(world_pos.z / chunk_world_width);
		return new IntVec3(x, y, z);
	}

	/// <summary>
	/// Draws each live generator box and one wire cube per active collider voxel; since it uses
	/// Gizmos, it draws only when called from a gizmo callback.
	/// </summary>
	public void DrawDebug()
	{
		if(active_collider_generators != null) {
			Color col = new Color(0, 1, 0, 0.5f);
			Gizmos.color = col;
			for (int i = 0; i < active_collider_generators.Count; ++i)
			{
				ColliderGenerator cg = active_collider_generators[i];
				Gizmos.DrawWireCube(cg.center, cg.size);
			}
			
			float half_voxel_size = voxel_size * 0.5f;
			Vector3 voxel_size_vector = new Vector3(voxel_size, voxel_size, voxel_size);
			Vector3 half_voxel = new Vector3(half_voxel_size, half_voxel_size, half_voxel_size);
			foreach(IntVec3 coord in active_colliders.Keys)
			{
				Vector3 pos = coord.AsVector3() * voxel_size + half_voxel;
				Gizmos.DrawWireCube(pos, voxel_size_vector);
			}
		}
	}
}

/// <summary>
/// Ties one collision box to a GameObject and keeps the box following it.
/// </summary>
public class TerrainCollisionGenerator : MonoBehaviour
{
	private ColliderGenerator col_gen;
	private TerrainManager terrain;
	private Transform xform;
	private Rigidbody body;
	
	public Vector3 size = new Vector3(1, 1, 1);
	public bool debugDraw = true;

	/// <summary>
	/// Runs from both Start and OnEnable, and each step fills only what is still unset. It returns
	/// early while TerrainManager.instance is null, so a later call can retry. The generator is
	/// requested once and takes the component's size at that moment.
	/// </summary>
	private void EnableCollision()
	{
		if(terrain == null) {
			terrain = TerrainManager.instance;
		}
		if(terrain == null) {
			return;
		}
		if(col_gen == null) {
			col_gen = terrain.collision.GetColliderGenerator();
			col_gen.size.Set(size.x, size.y, size.z);
		}
		if(body == null) {
			body = GetComponent<Rigidbody>();
		}
		xform = transform;
	}

	private void Start()
	{
		EnableCollision();
	}
	
	private void OnEnable()
	{
		EnableCollision();
	}
	
	private void OnDisable()
	{
		// Returns the generator and forgets it, so a later OnEnable requests a fresh one.
		if(terrain == null || col_gen == null) {
			return;
		}
		terrain.collision.ReleaseColliderGenerator(col_gen);
		col_gen = null;
	}
	
	private void Update()
	{
		if(terrain == null) {
			return;
		}
		col_gen.center = xform.position;
		
		// Throw physics object forward
		if(body != null) {
			// Moves the box ahead by a tenth of a second of the body's motion, so colliders are
			// placed along its path.
			col_gen.center += body.velocity * 0.1f;
		}

		col_gen.life_time += Time.deltaTime;
	}
	
	void OnDrawGizmosSelected()
	{
		if(!debugDraw) {
			return;
		}
		Gizmos.color = new Color (0, 0, 1, 0.2f);
		Gizmos.DrawCube(transform.position, size);
	}
}
