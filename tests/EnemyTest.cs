using System;
using System.Linq;
using System.Reflection;
using radium;
using UnityEngine;
using Xunit;

public class EnemyTest : LevelWorld
{
	TerrainManager terrain;

	/// <summary>
	/// Loads the biome's level on 10 by 10 chunks and runs frames until 20 chunks are active.
	/// </summary>
	void LoadLevel(BiomeEnum biome)
	{
		terrain = LoadLevel((int)biome, 10);
		RunUntil(() => terrain.chunks_active.Count >= 20);
	}

	/// <summary>
	/// Runs frames for the given seconds of game time.
	/// </summary>
	void Play(float seconds)
	{
		// paced, as a running game is, so the pathfinder's thread has time to answer
		for (int i = (int)(seconds / Time.fixedDeltaTime); i > 0; i--)
		{
			Engine.Frame();
			System.Threading.Thread.Sleep(2);
		}
	}

	/// <summary>
	/// Plays half a second at a time until done holds after a step, for at most the given seconds;
	/// returns whether it held.
	/// </summary>
	bool PlayUntil(Func<bool> done, float seconds)
	{
		for (float played = 0f; played < seconds; played += 0.5f)
		{
			Play(0.5f);
			if (done())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The highest ground at the middle of an active chunk.
	/// </summary>
	Vector3 HighGround()
	{
		return terrain.chunks_active.Values.Select(c => terrain.GetHighestPointAtPoint(c.wsMin + new Vector3(12f, 0f, 12f))).OrderBy(p => p.y).Last();
	}

	/// <summary>
	/// Places the player as LevelStartingOnShip does, standing still at the point.
	/// </summary>
	FPSPlayer PlacePlayer(Vector3 at)
	{
		LevelStartingOnShip start = (LevelStartingOnShip)UnityEngine.Object.FindObjectOfType(typeof(LevelStartingOnShip));
		GameObject player = (GameObject)UnityEngine.Object.Instantiate(start.playerPrefab, at, Quaternion.identity);
		player.SetActive(true);
		player.GetComponentInChildren<Rigidbody>().isKinematic = true;
		Type("wait 2");
		return player.GetComponentInChildren<FPSPlayer>();
	}

	/// <summary>
	/// Places a terrain seed as TerrainPrefabSeed.Spawn does.
	/// </summary>
	static GameObject Seed(string path, Vector3 at)
	{
		GameObject seed = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("terrain_prefabs/" + path), at, Quaternion.identity);
		seed.transform.SetParent(GameObject.Find("/PREFABS").transform);
		seed.SetActive(true);
		return seed;
	}

	/// <summary>
	/// The label of the state the AI's state machine is in.
	/// </summary>
	static StateLabel State(MonoBehaviour ai)
	{
		FieldInfo field = ai.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).First(f => f.FieldType == typeof(StateMachine));
		return Host.Look.CurrentState((StateMachine)field.GetValue(ai)).label;
	}

	void Block(int x, int y, int z, byte material)
	{
		IntVec3 v = new IntVec3(x, y, z);
		TerrainChunk chunk = terrain.WorldVoxelToChunk(v);
		chunk.voxels.EditVoxel(v - chunk.wsOffset, material);
	}

	[Fact]
	public void PathSearchesFindTheirWayOnAVoxelWorld()
	{
		LoadLevel(BiomeEnum.FLORID_VALE);
		// a floor high in the sky over an active chunk, split by a wall three blocks high with a gap
		// at its far end
		IntVec3 o = terrain.chunks_active.Values.First().wsOffset + new IntVec3(4, 230, 4);
		for (int x = 0; x <= 20; x++)
			for (int z = 0; z <= 20; z++)
				for (int y = -1; y <= 6; y++)
					Assert.Equal(0, terrain.GetWorldVoxel(o + new IntVec3(x, y, z)));
		for (int x = 0; x <= 20; x++)
			for (int z = 0; z <= 20; z++)
				Block(o.x + x, o.y, o.z + z, 1);
		for (int z = 0; z <= 16; z++)
			for (int y = 1; y <= 3; y++)
				Block(o.x + 10, o.y + y, o.z + z, 1);
		IntVec3 from = o + new IntVec3(5, 1, 5);
		IntVec3 to = o + new IntVec3(15, 1, 5);

		// walking: one block up or down a step, so around the wall through the gap
		PathSettings walk = new PathSettings();
		walk.LoadCollision();
		VoxelPathFlat ground = new VoxelPathFlat(walk);
		terrain.pathfinder.QueuePathFromStartToEnd(ground, terrain.WorldVoxelToWorldSpace(from), terrain.WorldVoxelToWorldSpace(to));
		RunUntil(() => ground.updatesInProgress == 0);
		Assert.Equal(from, ground.steps[0]);
		Assert.True((ground.steps.Last() - to).SqLength() <= 2, "ends beside the goal: " + ground.steps.Last());
		Assert.All(ground.steps, s => Assert.True(s.y == o.y + 1 && terrain.GetWorldVoxel(s) == 0));
		Assert.Contains(ground.steps, s => s.x == o.x + 10 && s.z > o.z + 16);

		// flying: over the wall, to the goal itself
		PathSettings fly = new PathSettings { pathSurface = PathSettings.PathSurface.FLYING };
		fly.LoadCollision();
		VoxelPathFlat air = new VoxelPathFlat(fly);
		terrain.pathfinder.QueuePathFromStartToEnd(air, terrain.WorldVoxelToWorldSpace(from), terrain.WorldVoxelToWorldSpace(to));
		RunUntil(() => air.updatesInProgress == 0);
		Assert.Equal(to, air.steps.Last());
		Assert.All(air.steps, s => Assert.Equal(0, terrain.GetWorldVoxel(s)));
		Assert.True(air.steps.Count < ground.steps.Count);

		// sticky: along the floor, up the wall, over it and down the other side
		PathSettings crawl = new PathSettings { pathSurface = PathSettings.PathSurface.STICKY };
		crawl.LoadCollision();
		VoxelPathSticky sticky = new VoxelPathSticky(crawl);
		terrain.pathfinder.QueuePathFromStartToEnd(sticky, from - new IntVec3(0, 1, 0), 2, terrain.WorldVoxelToWorldSpace(to));
		RunUntil(() => sticky.updatesInProgress == 0);
		Assert.True((sticky.steps.Last().pos - (to - new IntVec3(0, 1, 0))).SqLength() <= 3, "ends at the goal's surface: " + sticky.steps.Last().pos);
		Assert.All(sticky.steps, s => Assert.True(terrain.GetWorldVoxel(s.pos) != 0 && terrain.GetWorldVoxel(s.pos + AStarSearchSticky.ORIENTATIONS[s.orientation]) == 0));
		Assert.Contains(sticky.steps, s => s.pos == o + new IntVec3(10, 3, 5) && s.orientation == 2);
	}

	[Fact]
	public void TerrainSeedsBecomeEnemiesRunningTheirAI()
	{
		LoadLevel(BiomeEnum.GOLDEN_FOREST);
		TerrainChunk chunk = terrain.WorldVoxelToChunk(terrain.WorldSpaceToWorldVoxel(HighGround()));
		string[] actors = { "hell_knight", "warden", "hell_bat", "vile_shaman", "waspet", "spinefish" };
		foreach (string actor in actors)
		{
			TerrainPrefabSeedSettings settings = new TerrainPrefabSeedSettings(1);
			settings.SetPrefab("terrain_prefabs/actors/" + actor + "_seed");
			settings.spawnAnywhere = true;
			TerrainPrefabSeed seed = new TerrainPrefabSeed();
			seed.AssignToChunkAndPrefab(chunk, ref settings);
			seed.CheckNextSpot();
			Assert.True(seed.seedPlanted);
		}
		Play(12f);

		Transform prefabs = GameObject.Find("/PREFABS").transform;
		MonoBehaviour[] ais =
		{
			prefabs.GetComponentInChildren<HellKnightAI>(), prefabs.GetComponentInChildren<WardenAI>(),
			prefabs.GetComponentInChildren<HellBatAI>(), prefabs.GetComponentInChildren<VileShamanAI>(),
			(WaspetAI)UnityEngine.Object.FindObjectOfType(typeof(WaspetAI)), prefabs.GetComponentInChildren<SpinefishAI>(),
		};
		Assert.All(ais, ai => Assert.Contains(State(ai), new[] { StateLabel.Idle, StateLabel.Patrol }));
		// the waspet came out of the nest the seed hung up
		Assert.NotNull(prefabs.GetComponentInChildren<WaspetNestAI>());
		// the warden's tether set it down on the ground
		WardenTether tether = prefabs.GetComponentInChildren<WardenTether>();
		IntVec3 below = terrain.WorldSpaceToWorldVoxel(tether.transform.position) - new IntVec3(0, 1, 0);
		Assert.True(terrain.GetWorldVoxel(below) != 0 || below.y <= terrain.waterBlockLevel);
		// the prefab manager's own seeding of the active chunks: fish, and thistle bushes set on the ground
		Assert.True(UnityEngine.Object.FindObjectsOfType(typeof(SpinefishAI)).Length > 1);
		ThistleBushAI thistles = (ThistleBushAI)UnityEngine.Object.FindObjectOfType(typeof(ThistleBushAI));
		Assert.All(thistles.bushes, b => Assert.NotEqual(0, terrain.GetWorldVoxel(terrain.WorldSpaceToWorldVoxel(b.position - new Vector3(0f, 0.5f, 0f)))));
	}

	[Fact]
	public void EnemiesFindThePlayerFollowPathsAndHurtIt()
	{
		LoadLevel(BiomeEnum.GOLDEN_FOREST);
		Vector3 ground = HighGround();
		FPSPlayer player = PlacePlayer(ground + Vector3.up);
		HellKnightAI knight = Seed("actors/hell_knight_seed", ground + new Vector3(12f, 3f, 0f)).GetComponentInChildren<HellKnightAI>();
		HellBatAI bat = Seed("actors/hell_bat_seed", ground + new Vector3(-10f, 8f, 0f)).GetComponentInChildren<HellBatAI>();
		Vector3 knightStart = knight.transform.position;
		Play(1f);
		Assert.Same(player.GetComponent<AITarget>(), bat.currentTarget.target);
		Assert.Equal(StateLabel.Attack, State(bat));

		float hitPoints = player.damageable.hitPoints;
		Assert.True(PlayUntil(() => State(knight) == StateLabel.Attack, 10f));
		// the knight came along its found paths (it may attack before its first dodge is walked)
		Assert.True(PlayUntil(() => (knight.transform.position - knightStart).magnitude > 1f, 20f));
		// its casts and infernos fly at the player and may miss (seen once in a full run)
		Assert.True(PlayUntil(() => player.damageable.hitPoints < hitPoints, 10f));

		// an inferno it raises expires after 10 s and goes back to the pool (with the knight gone, no
		// other is raised)
		knight.GetComponent<HellKnightCallbacks>().InfernoAttack();
		UnityEngine.Object.Destroy(knight.transform.parent.gameObject);
		Assert.True(PlayUntil(() => UnityEngine.Object.FindObjectsOfType(typeof(InfernoAI)).Length == 0, 16f));
	}

	[Fact]
	public void SpellDamageKillsAnEnemyWhichDropsLoot()
	{
		LoadLevel(BiomeEnum.GOLDEN_FOREST);
		Vector3 ground = HighGround();
		FPSPlayer player = PlacePlayer(ground + Vector3.up);
		GameObject root = Seed("actors/vile_shaman_seed", ground + new Vector3(12f, 6f, 0f));
		VileShamanAI shaman = root.GetComponentInChildren<VileShamanAI>();
		Play(1f);

		// a zap's blast where the shaman hangs
		AreaDamage.DamageSphere(shaman.transform.position, 1 << LayerMask.NameToLayer("NPCs"), new Damage(60f, DamageType.ENERGY), 1.5f, false);
		Play(1f);
		Assert.Equal(StateLabel.Die, State(shaman));
		// its block spell where the player stands strikes it with the few blocks under it, not with all
		float hitPoints = player.damageable.hitPoints;
		shaman.blockSpell.Fire(player.transform.position);
		Play(1f);
		Assert.InRange(hitPoints - player.damageable.hitPoints, 1f, 99f);
		Assert.False(shaman.GetComponent<AITarget>().targetActive);
		Assert.Equal(1, ArgonMain.instance.enemiesKilled);
		Assert.Contains(Engine.Objects(), o => o.activeSelf && o.GetComponent<CollectableItem>() != null && o.GetComponent<CollectableItem>().type == Collectables.SPIRIT_DUST);
		Play(20f);
		Assert.True(root == null);
	}

	[Fact]
	public void AStickySearchToAGoalOutOfReachEndsOnTheFaceNearestIt()
	{
		LoadLevel(BiomeEnum.FLORID_VALE);
		// a 2 x 2 island high in the sky, and a lone block 10 away along x
		IntVec3 o = terrain.chunks_active.Values.First().wsOffset + new IntVec3(4, 230, 4);
		for (int x = 0; x <= 1; x++)
			for (int z = 0; z <= 1; z++)
				Block(o.x + x, o.y, o.z + z, 1);
		Block(o.x + 10, o.y, o.z, 1);
		PathSettings crawl = new PathSettings { pathSurface = PathSettings.PathSurface.STICKY };
		crawl.LoadCollision();
		VoxelPathSticky sticky = new VoxelPathSticky(crawl);
		terrain.pathfinder.QueuePathFromStartToEnd(sticky, o, 2, terrain.WorldVoxelToWorldSpace(o + new IntVec3(10, 1, 0)));
		RunUntil(() => sticky.updatesInProgress == 0);
		PathPointSticky last = sticky.steps.Last();
		Assert.True(last.pos.x == o.x + 1 && last.orientation == 0, "ends on the island's face toward the block: " + last.pos + " " + last.orientation);
	}

	[Fact]
	public void PrimeTormentSummonedAndKilledEndsTheGame()
	{
		LoadLevel(BiomeEnum.GASPING_BURROWS);
		QuestManager.instance.AddNewQuest(Quest.SCALE_THE_GREAT_STUMP);
		SummonCircle circle = null;
		RunUntil(() => (circle = (SummonCircle)UnityEngine.Object.FindObjectOfType(typeof(SummonCircle))) != null);
		PlacePlayer(circle.transform.position + new Vector3(0f, 2f, 8f));
		Play(1f);

		circle.SummonBoss();
		Play(1f);
		Assert.Contains("Destroy The Prime Torment!", Type("look"));
		PrimeTormentAI boss = (PrimeTormentAI)UnityEngine.Object.FindObjectOfType(typeof(PrimeTormentAI));
		Assert.True(ShieldManager.instance.on);
		Play(8f);
		Assert.Equal(StateLabel.Attack, State(boss));
		Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType(typeof(PopperAI)));

		foreach (DestructableEye eye in boss.eyes)
		{
			AreaDamage.DamageSphere(eye.damageable.transform.position, 1 << LayerMask.NameToLayer("NPCs"), new Damage(20f, DamageType.FIRE), 0.5f, false);
		}
		Play(1f);
		Assert.Equal(StateLabel.Die, State(boss));
		Assert.All(boss.eyes, e => Assert.True(e.dead));
		Play(10f);
		Assert.Equal("end_cutscene", Engine.sceneName);
	}

	[Fact]
	public void SwarmsAndNestsRunTheirStates()
	{
		LoadLevel(BiomeEnum.FLORID_PEAKS);
		Vector3 ground = HighGround();
		FPSPlayer player = PlacePlayer(ground + Vector3.up);
		// a waspet from a nest flies at the player and blasts itself 4 m away, hurting it
		GameObject waspetNest = Resources.Load<GameObject>("terrain_prefabs/actors/waspet_seed").GetComponent<FlyingSeeder>().prefab;
		GameObject waspet = (GameObject)UnityEngine.Object.Instantiate(waspetNest.GetComponent<WaspetNestAI>().waspetPrefab, ground + new Vector3(-12f, 8f, 0f), Quaternion.identity);
		WaspetAI ai = waspet.GetComponentInChildren<WaspetAI>();
		float hitPoints = player.damageable.hitPoints;
		Assert.True(PlayUntil(() =>
		{
			if (State(ai) == StateLabel.Die)
			{
				return true;
			}
			hitPoints = player.damageable.hitPoints;
			return false;
		}, 15f));
		Play(0.1f);
		Assert.InRange(hitPoints - player.damageable.hitPoints, 10f, 100f);

		SummonCircle circle = QuestManager.instance.summonCircleSeeder.GetComponent<LandmarkSeeder>().objectToPlace.GetComponent<SummonCircle>();
		SilkenMotherAI mother = circle.silkenMother.GetComponentInChildren<SilkenMotherAI>();
		GameObject swarm = (GameObject)UnityEngine.Object.Instantiate(mother.swarm, ground + new Vector3(0f, 6f, 10f), Quaternion.identity);
		swarm.SetActive(true);
		GameObject nest = (GameObject)UnityEngine.Object.Instantiate(circle.darkTickNest, ground + new Vector3(6f, 2f, 0f), Quaternion.identity);
		nest.SetActive(true);
		Play(6f);

		BatSwarmAI bats = swarm.GetComponentInChildren<BatSwarmAI>();
		Assert.Equal(10, bats.flock.actors.Count);
		Assert.Equal(StateLabel.Attack, State(bats));
		Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType(typeof(DarkTickAI)));
		// the flock's flight is random: a bat comes within biting reach in some seconds more
		Assert.True(PlayUntil(() => player.damageable.hitPoints < 100f, 15f));
	}
}
