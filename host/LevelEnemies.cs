using System.Collections;
using System.Linq;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// The enemies of procedural_level: the target registry, the night ghasts' manager, the boss shield,
		/// the templates TerrainPrefabManager seeds (actors and thistle bushes) and the pooled enemy shots,
		/// blocks, bats, poppers and eggs.
		/// </summary>
		static void LevelEnemies(ObjectPool pool, TimeOfDay timeOfDay, Transform listener)
		{
			Make("AITargetManager").AddComponent<AITargetManager>();
			EnemyManager enemies = Make("EnemyManager").AddComponent<EnemyManager>();
			enemies.timeOfDay = timeOfDay;
			enemies.ghastPrefab = LevelPrefab(LevelGhast(), false);

			ShieldManager shield = Make("Shield").AddComponent<ShieldManager>();
			shield.shieldMesh = Make("ShieldMesh", shield.transform);
			shield.shieldMesh.AddComponent<MeshRenderer>();
			shield.shieldMesh.SetActive(false);
			shield.frame = Make("Frame", shield.transform).transform;
			shield.listener = listener;

			pool.templates = pool.templates.Concat(new[]
			{
				LevelPool(PooledType.FIRE_SHOT, LevelShot("FireShot", PooledType.FIRE_SHOT, new Damage(8f, DamageType.FIRE))),
				LevelPool(PooledType.DARKBALL, LevelShot("DarkBall", PooledType.DARKBALL, new Damage(10f, DamageType.ENERGY))),
				LevelPool(PooledType.ACIDBALL, LevelShot("AcidBall", PooledType.ACIDBALL, new Damage(10f, DamageType.ACID))),
				LevelPool(PooledType.ACID_SHOT, LevelShot("AcidShot", PooledType.ACID_SHOT, new Damage(15f, DamageType.ACID))),
				LevelPool(PooledType.SPIKE_SHOT, LevelShot("SpikeShot", PooledType.SPIKE_SHOT, new Damage(5f, DamageType.BLUDGEON))),
				LevelPool(PooledType.PUMMEL, LevelPummel()),
				LevelPool(PooledType.ENEMY_INFERNO, LevelInferno()),
				LevelPool(PooledType.BAT, LevelBat()),
				LevelPool(PooledType.POPPER, LevelPopper()),
				LevelPool(PooledType.POPPER_EGG, LevelPopperEgg()),
			}).ToArray();

			// the seeds are the actors, left where their seed is dropped, save the waspets' nest
			Resources.Register("terrain_prefabs/actors/hell_knight_seed", LevelPrefab(LevelHellKnight(), false));
			Resources.Register("terrain_prefabs/actors/warden_seed", LevelPrefab(LevelWarden(), false));
			Resources.Register("terrain_prefabs/actors/hell_bat_seed", LevelPrefab(LevelHellBat(), false));
			Resources.Register("terrain_prefabs/actors/vile_shaman_seed", LevelPrefab(LevelVileShaman(), false));
			Resources.Register("terrain_prefabs/actors/waspet_seed", LevelWaspetSeed());
			Resources.Register("terrain_prefabs/actors/spinefish_seed", LevelPrefab(LevelSpinefish(), false));
			Resources.Register("terrain_prefabs/static/thistle_bush_prefab", LevelPrefab(LevelThistleBush(), false));
		}

		/// <summary>
		/// Gives a summon circle the bosses it summons: the Silken Mother with her dark tick nest, Horik,
		/// the Bloat and the Prime Torment.
		/// </summary>
		static void LevelBosses(SummonCircle circle)
		{
			circle.darkTickNest = LevelPrefab(LevelDarkNest(), false);
			circle.silkenMother = LevelPrefab(LevelSilkenMother(), false);
			circle.horik = LevelPrefab(LevelHorik(), false);
			circle.bloat = LevelPrefab(LevelBloat(), false);
			circle.primeTorment = LevelPrefab(LevelPrimeTorment(), false);
		}

		/// <summary>
		/// A template: pooled ones are kept inactive, so the pool's clone wakes once, when handed out.
		/// </summary>
		static GameObject LevelPrefab(GameObject go, bool pooled)
		{
			go.SetActive(!pooled);
			Engine.MakePrefab(go);
			return go;
		}

		static ObjectPool.PoolTemplate LevelPool(PooledType type, GameObject go)
		{
			return new ObjectPool.PoolTemplate { type = type, prefab = LevelPrefab(go, true) };
		}

		/// <summary>
		/// The waspets' seed: its FlyingSeeder hangs one nest above the highest ground of its chunk.
		/// </summary>
		static GameObject LevelWaspetSeed()
		{
			GameObject seed = Make("WaspetNestSeed");
			seed.AddComponent<FlyingSeeder>().prefab = LevelPrefab(LevelWaspetNest(), false);
			return LevelPrefab(seed, false);
		}

		static AudioClip[] LevelClips()
		{
			return new[] { new AudioClip() };
		}

		static GameObject LevelPart(string name, Transform parent, bool active = true)
		{
			GameObject go = Make(name, parent);
			go.SetActive(active);
			return go;
		}

		/// <summary>
		/// A light that fades on the TurnOn and TurnOff messages.
		/// </summary>
		static FadeLightOnOff LevelLight(string name, Transform parent)
		{
			GameObject go = Make(name, parent);
			go.AddComponent<Light>();
			return go.AddComponent<FadeLightOnOff>();
		}

		/// <summary>
		/// An enemy: the root its Die state destroys, holding the body and the path point. The body moves
		/// by VoxelMovement along found paths (through the path point it springs after), sees the player,
		/// and has an animator and sounds.
		/// </summary>
		static GameObject LevelEnemy(string name, PathSettings.PathSurface surface, float speed, out GameObject body)
		{
			GameObject root = Make(name);
			body = Make(name + "Body", root.transform);
			body.layer = LayerMask.NameToLayer("NPCs");
			VoxelMovement movement = body.AddComponent<VoxelMovement>();
			movement.root = Make("PathPoint", root.transform).transform;
			movement.pathSettings.pathSurface = surface;
			movement.movementSpeed = speed;
			body.AddComponent<PathSpringDirectional>();
			body.AddComponent<AIVision>();
			body.AddComponent<Animator>();
			AIAudio audio = body.AddComponent<AIAudio>();
			audio.deathClips = audio.aggroClips = audio.attackClips = LevelClips();
			audio.ambientLoop = new AudioClip();
			return root;
		}

		/// <summary>
		/// What makes an enemy killable: hit points (taken by the AI itself unless autoTake), the target
		/// spells aim at, a collider and the loot sprayed when OnDie comes.
		/// </summary>
		static Damageable LevelMortal(GameObject body, float hitPoints, LootBundle loot, bool autoTake = false)
		{
			Damageable damageable = body.AddComponent<Damageable>();
			damageable.maxHitPoints = damageable.hitPoints = hitPoints;
			damageable.autoTakeDamage = autoTake;
			damageable.vision = body.GetComponent<AIVision>();
			body.AddComponent<AITarget>();
			body.AddComponent<CapsuleCollider>();
			body.AddComponent<SprayLoot>().bundle = loot;
			return damageable;
		}

		static AISpellLauncher LevelLauncher(GameObject body, PooledType shot)
		{
			AISpellLauncher launcher = body.AddComponent<AISpellLauncher>();
			launcher.projectileType = shot;
			launcher.shotsPerSecond = 1f;
			launcher.origin = Make("Mouth", body.transform).transform;
			return launcher;
		}

		/// <summary>
		/// An enemy shot: flies at the player and damages what stands within 1.5 of its impact.
		/// </summary>
		static GameObject LevelShot(string name, PooledType type, Damage damage)
		{
			GameObject shot = LevelStrike(name, type, damage, 1.5f);
			LineProjectile line = shot.AddComponent<LineProjectile>();
			line.baseProjectile = shot.GetComponent<BaseProjectile>();
			line.spiralPath = false;
			line.useOverrideMask = true;
			line.overrideHitMask = 1 << LayerMask.NameToLayer("Player");
			return shot;
		}

		/// <summary>
		/// A pooled projectile that returns to the pool a second after its impact.
		/// </summary>
		static GameObject LevelStrike(string name, PooledType type, Damage damage, float radius)
		{
			GameObject strike = Make(name);
			BaseProjectile projectile = strike.AddComponent<BaseProjectile>();
			projectile.pooledType = type;
			projectile.timeAfterImpact = 1f;
			LevelImpact(strike.transform, damage, radius);
			return strike;
		}

		static AreaOfEffect LevelImpact(Transform parent, Damage damage, float radius)
		{
			AreaOfEffect aoe = Make("Impact", parent).AddComponent<AreaOfEffect>();
			aoe.damage = damage;
			aoe.damageMask = 1 << LayerMask.NameToLayer("Player");
			aoe.radius = radius;
			aoe.falloff = false;
			return aoe;
		}

		/// <summary>
		/// The block a BlockAOE raises on the ground: half a second later it strikes what stands on it
		/// (its impact reaches just over its top, so a player standing in the spell is struck by the few
		/// blocks under it, not by every block of the spell). It faces up, so its impact breaks no ground.
		/// </summary>
		static GameObject LevelPummel()
		{
			GameObject block = LevelStrike("PummelBlock", PooledType.PUMMEL, new Damage(5f, DamageType.BLUDGEON), 0.5f);
			block.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
			BaseProjectile projectile = block.GetComponent<BaseProjectile>();
			projectile.range = float.MaxValue;
			projectile.timeOutTime = 0.5f;
			return block;
		}

		static BlockAOE LevelBlockSpell(Transform parent)
		{
			BlockAOE spell = Make("BlockSpell", parent).AddComponent<BlockAOE>();
			spell.blockPrefab = PooledType.PUMMEL;
			spell.radius = 4;
			spell.lightFader = LevelLight("BlockLight", spell.transform);
			return spell;
		}

		/// <summary>
		/// The hell knight's inferno: a turret that rises where it is cast and shoots at the player.
		/// </summary>
		static GameObject LevelInferno()
		{
			GameObject inferno = Make("EnemyInferno");
			inferno.AddComponent<MeshRenderer>();
			InfernoAI ai = inferno.AddComponent<InfernoAI>();
			// it expires through the Damageable's Kill, whose death event ends it
			inferno.AddComponent<Damageable>().deathEvent.AddListener(ai.OnDie);
			ai.vision = inferno.AddComponent<AIVision>();
			ai.pooledType = PooledType.ENEMY_INFERNO;
			ai.projectileType = PooledType.FIRE_SHOT;
			ai.secondsPerAttack = 1f;
			ai.timeToExpire = 10f;
			ai.deathEffect = LevelPart("DeathEffect", inferno.transform, false);
			ai.effects = LevelPart("Effects", inferno.transform, false);
			return inferno;
		}

		static GameObject LevelHellKnight()
		{
			GameObject root = LevelEnemy("HellKnight", PathSettings.PathSurface.STICKY, 3f, out GameObject body);
			LevelMortal(body, 60f, LootBundle.MED_ENEMY);
			HellKnightAI ai = body.AddComponent<HellKnightAI>();
			ai.animator = body.GetComponent<Animator>();
			ai.deathEffect = LevelPart("DeathEffect", body.transform, false);
			ai.headLight = LevelPart("HeadLight", body.transform);
			ai.handJoint = LevelPart("Hand", body.transform);
			ai.headJoint = LevelPart("Head", body.transform);
			ai.skinMesh = LevelPart("Mesh", body.transform).AddComponent<SkinnedMeshRenderer>();
			ai.aggroClips = LevelClips();
			HellKnightCallbacks callbacks = body.AddComponent<HellKnightCallbacks>();
			callbacks.hellKnight = ai;
			callbacks.infernoPoint = callbacks.castPoint = ai.handJoint.transform;
			callbacks.slashImpactEffects = LevelPart("SlashImpact", body.transform, false);
			body.AddComponent<HellKnightClips>().animator = ai.animator;
			return root;
		}

		static GameObject LevelWarden()
		{
			GameObject root = LevelEnemy("Warden", PathSettings.PathSurface.FLYING, 4f, out GameObject body);
			WardenAI ai = body.AddComponent<WardenAI>();
			ai.damageable = LevelMortal(body, 40f, LootBundle.EASY_ENEMY);
			ai.animator = body.GetComponent<Animator>();
			ai.voxelMovement = body.GetComponent<VoxelMovement>();
			ai.root = ai.voxelMovement.root;
			ai.vision = body.GetComponent<AIVision>();
			ai.aiAudio = body.GetComponent<AIAudio>();
			ai.spellLauncher = LevelLauncher(body, PooledType.DARKBALL);
			ai.headLook = Make("Head", body.transform).AddComponent<SmoothLookAt>();
			ai.eyeOrigin = ai.headLook.transform;
			ai.headLight = LevelLight("HeadLight", body.transform).gameObject;
			ai.deathEffect = LevelPart("DeathEffect", body.transform, false);

			// the tether sets the warden (its parent) down on the ground below where it was placed
			GameObject tether = Make("Tether", root.transform);
			tether.AddComponent<WardenTether>().deathEffect = LevelPart("DeathEffect", tether.transform);
			tether.AddComponent<AITarget>();
			tether.AddComponent<BoxCollider>();
			return root;
		}

		static GameObject LevelHellBat()
		{
			GameObject root = LevelEnemy("HellBat", PathSettings.PathSurface.FLYING, 5f, out GameObject body);
			LevelMortal(body, 30f, LootBundle.EASY_ENEMY);
			HellBatAI ai = body.AddComponent<HellBatAI>();
			ai.animator = body.GetComponent<Animator>();
			ai.voxelMovement = body.GetComponent<VoxelMovement>();
			ai.root = ai.voxelMovement.root;
			ai.bodyAim = Make("BodyAim", body.transform).transform;
			ai.vision = body.GetComponent<AIVision>();
			ai.spellLauncher = LevelLauncher(body, PooledType.FIRE_SHOT);
			ai.headLight = LevelPart("HeadLight", body.transform);
			ai.drool = LevelPart("Drool", body.transform);
			ai.skinMesh = LevelPart("Mesh", body.transform).AddComponent<SkinnedMeshRenderer>();
			ai.deathEffect = LevelPart("DeathEffect", body.transform, false);
			ai.aiAudio = body.GetComponent<AIAudio>();
			ai.headLookAt = Make("Head", body.transform).AddComponent<SmoothLookAt>();
			return root;
		}

		static GameObject LevelVileShaman()
		{
			GameObject root = LevelEnemy("VileShaman", PathSettings.PathSurface.FLYING, 4f, out GameObject body);
			LevelMortal(body, 50f, LootBundle.MED_ENEMY);
			VileShamanAI ai = body.AddComponent<VileShamanAI>();
			ai.animator = body.GetComponent<Animator>();
			ai.voxelMovement = body.GetComponent<VoxelMovement>();
			ai.vision = body.GetComponent<AIVision>();
			ai.headLight = LevelPart("HeadLight", body.transform);
			ai.spineAim = Make("Spine", body.transform).transform;
			ai.skinMesh = LevelPart("Mesh", body.transform).AddComponent<SkinnedMeshRenderer>();
			ai.deathEffect = LevelPart("DeathEffect", body.transform, false);
			ai.blockSpell = LevelBlockSpell(root.transform);
			ai.spellLauncher = LevelLauncher(body, PooledType.ACIDBALL);
			ai.aiAudio = body.GetComponent<AIAudio>();
			return root;
		}

		static GameObject LevelWaspet()
		{
			GameObject root = LevelEnemy("Waspet", PathSettings.PathSurface.FLYING, 5f, out GameObject body);
			LevelMortal(body, 10f, LootBundle.SUPER_EASY);
			WaspetAI ai = body.AddComponent<WaspetAI>();
			ai.animator = body.GetComponent<Animator>();
			ai.voxelMovement = body.GetComponent<VoxelMovement>();
			ai.vision = body.GetComponent<AIVision>();
			ai.headLight = LevelPart("HeadLight", body.transform);
			ai.skinMesh = LevelPart("Mesh", body.transform).AddComponent<SkinnedMeshRenderer>();
			// it dies 4 m from the player, stinging it with its blast as the swarm spell's wasps sting
			ai.deathEffect = LevelPart("DeathEffect", body.transform, false);
			LevelImpact(ai.deathEffect.transform, new Damage(10f, DamageType.BLUDGEON), 4f);
			Blast(ai.deathEffect);
			ai.aiAudio = body.GetComponent<AIAudio>();
			return root;
		}

		/// <summary>
		/// The waspet nest: it lets out a waspet every five seconds until
		/// it is killed, then stops being a target and sprays its loot.
		/// </summary>
		static GameObject LevelWaspetNest()
		{
			GameObject nest = Make("WaspetNest");
			nest.layer = LayerMask.NameToLayer("NPCs");
			WaspetNestAI ai = nest.AddComponent<WaspetNestAI>();
			ai.waspetPrefab = LevelPrefab(LevelWaspet(), false);
			ai.spawnPoint = nest.transform;
			ai.damageable = nest.AddComponent<Damageable>();
			ai.damageable.maxHitPoints = ai.damageable.hitPoints = 60f;
			ai.damageable.autoTakeDamage = false;
			AITarget target = nest.AddComponent<AITarget>();
			SprayLoot loot = nest.AddComponent<SprayLoot>();
			loot.bundle = LootBundle.EASY_ENEMY;
			ai.damageable.deathEvent.AddListener(target.OnDie);
			ai.damageable.deathEvent.AddListener(loot.TriggerLoot);
			nest.AddComponent<BoxCollider>();
			return nest;
		}

		/// <summary>
		/// The spinefish swims below the water surface (voxel 13 at water level 10 and voxel size 0.75);
		/// one seeded out of the water stays where it is.
		/// </summary>
		static GameObject LevelSpinefish()
		{
			GameObject root = LevelEnemy("Spinefish", PathSettings.PathSurface.FLYING, 5f, out GameObject body);
			SpinefishAI ai = body.AddComponent<SpinefishAI>();
			ai.animator = body.GetComponent<Animator>();
			ai.voxelMovement = body.GetComponent<VoxelMovement>();
			ai.voxelMovement.pathSettings.minAltitude = 1;
			ai.voxelMovement.pathSettings.maxAltitude = 12;
			ai.vision = body.GetComponent<AIVision>();
			ai.layersToDamage = 1 << LayerMask.NameToLayer("Player");
			ai.damage = new Damage(10f, DamageType.BLUDGEON);
			ai.dmgRadius = 2f;
			ai.bitePosition = Make("Mouth", body.transform).transform;
			return root;
		}

		/// <summary>
		/// A night ghast: flies 5 above the ground and breathes fire under the player within 10.
		/// </summary>
		static GameObject LevelGhast()
		{
			GameObject root = LevelEnemy("Ghast", PathSettings.PathSurface.FLYING, 4f, out GameObject body);
			GhastAI ai = body.AddComponent<GhastAI>();
			ai.animator = body.GetComponent<Animator>();
			ai.voxelMovement = body.GetComponent<VoxelMovement>();
			ai.vision = body.GetComponent<AIVision>();
			ai.springTarget = ai.voxelMovement.root;
			ai.aiAudio = body.GetComponent<AIAudio>();
			ai.spineLookAt = Make("Spine", body.transform).AddComponent<SmoothLookAt>();
			ai.breathLoopFader = body.AddComponent<AudioLoopFader>();
			ai.breathLoopFader.loopingSource = body.AddComponent<AudioSource>();
			ai.breathAttackParticles = Make("BreathParticles", body.transform).AddComponent<ParticleSystem>();
			AreaOfEffect breath = LevelImpact(root.transform, new Damage(5f, DamageType.FIRE), 2f);
			breath.name = "Breath";
			breath.repeatTime = 0.5f;
			ai.breathAttackTarget = breath.gameObject;
			return root;
		}

		static GameObject LevelThistleBush()
		{
			GameObject root = Make("ThistleBush");
			ThistleBushAI ai = root.AddComponent<ThistleBushAI>();
			ai.bushes = new[] { Make("Bush1", root.transform).transform, Make("Bush2", root.transform).transform, Make("Bush3", root.transform).transform };
			ai.damage = new Damage(10f, DamageType.BLUDGEON);
			ai.particlePoint = Make("Dust", root.transform).transform;
			ai.attackDust = ai.particlePoint.gameObject.AddComponent<ParticleSystem>();
			return root;
		}

		/// <summary>
		/// The Silken Mother: a spider boss walking the spirit tree, who bites, spits acid and spits bat
		/// swarms.
		/// </summary>
		static GameObject LevelSilkenMother()
		{
			GameObject root = LevelEnemy("SilkenMother", PathSettings.PathSurface.STICKY, 3f, out GameObject body);
			LevelMortal(body, 400f, LootBundle.MED_BOSS);
			body.GetComponent<AIVision>().viewDistance = 80f;
			SilkenMotherAI ai = body.AddComponent<SilkenMotherAI>();
			ai.animator = body.GetComponent<Animator>();
			ai.spitPoint = Make("Mouth", body.transform).transform;
			ai.lookAt = Make("Head", body.transform).AddComponent<SmoothLookAt>();
			ai.deathEffect = LevelPart("DeathEffect", body.transform, false);
			ai.swarm = LevelPrefab(LevelBatSwarm(), false);
			ai.gibberClips = LevelClips();
			AIProjectileLauncher acid = body.AddComponent<AIProjectileLauncher>();
			acid.type = PooledType.ACID_SHOT;
			acid.origin = ai.spitPoint;
			acid.colliderToIgnore = body.GetComponent<Collider>();
			return root;
		}

		/// <summary>
		/// A bat swarm: its flock of pooled bats follows the swarm's path and bites the player.
		/// </summary>
		static GameObject LevelBatSwarm()
		{
			GameObject root = Make("BatSwarm");
			GameObject swarm = Make("Swarm", root.transform);
			BatSwarmAI ai = swarm.AddComponent<BatSwarmAI>();
			ai.voxelMovement = swarm.AddComponent<VoxelMovement>();
			ai.voxelMovement.root = swarm.transform;
			ai.voxelMovement.pathSettings.pathSurface = PathSettings.PathSurface.FLYING;
			ai.voxelMovement.movementSpeed = 6f;
			ai.vision = swarm.AddComponent<AIVision>();
			ai.flock = swarm.AddComponent<Flock>();
			ai.summonEffects = LevelLight("SummonEffects", swarm.transform).gameObject;
			ai.summonEffects.SetActive(false);
			return root;
		}

		static GameObject LevelBat()
		{
			GameObject bat = Make("Bat");
			bat.layer = LayerMask.NameToLayer("NPCs");
			BatAI ai = bat.AddComponent<BatAI>();
			ai.animator = bat.AddComponent<Animator>();
			ai.root = Make("Mesh", bat.transform).transform;
			ai.skinMesh = ai.root.gameObject.AddComponent<SkinnedMeshRenderer>();
			ai.ragdoll = bat.AddComponent<AIRagdollManager>();
			ai.headLight = LevelPart("HeadLight", bat.transform);
			ai.deathEffect = LevelPart("DeathEffect", bat.transform, false);
			ai.dieClips = ai.aggroClips = LevelClips();
			Damageable damageable = bat.AddComponent<Damageable>();
			damageable.maxHitPoints = damageable.hitPoints = 5f;
			bat.AddComponent<AITarget>();
			bat.AddComponent<SphereCollider>();
			return bat;
		}

		static GameObject LevelHorik()
		{
			GameObject root = LevelEnemy("Horik", PathSettings.PathSurface.FLYING, 4f, out GameObject body);
			LevelMortal(body, 300f, LootBundle.MED_BOSS);
			body.GetComponent<AIVision>().viewDistance = 80f;
			HorikAI ai = body.AddComponent<HorikAI>();
			ai.animator = body.GetComponent<Animator>();
			ai.headLight = LevelPart("HeadLight", body.transform);
			ai.skinMesh = LevelPart("Mesh", body.transform).AddComponent<SkinnedMeshRenderer>();
			ai.deathEffect = LevelPart("DeathEffect", body.transform, false);
			ai.blockSpell = LevelBlockSpell(root.transform);
			ai.smoothLookAt = Make("Head", body.transform).AddComponent<SmoothLookAt>();
			return root;
		}

		static GameObject LevelBloat()
		{
			GameObject root = LevelEnemy("Bloat", PathSettings.PathSurface.FLYING, 3f, out GameObject body);
			BloatAI ai = body.AddComponent<BloatAI>();
			ai.damageable = LevelMortal(body, 300f, LootBundle.MED_BOSS);
			body.GetComponent<AIVision>().viewDistance = 80f;
			ai.animator = body.GetComponent<Animator>();
			ai.root = body.GetComponent<VoxelMovement>().root;
			ai.skinMesh = LevelPart("Mesh", body.transform).AddComponent<SkinnedMeshRenderer>();
			ai.deathEffect = LevelPart("DeathEffect", body.transform, false);
			ai.gibberClips = LevelClips();
			ai.vineAttackA = LevelVines("VinesA", root.transform);
			ai.vineAttackB = LevelVines("VinesB", root.transform);
			ai.popperPrefab = PooledType.POPPER;
			ai.popperSpawnPoint = Make("Mouth", body.transform).transform;
			return root;
		}

		/// <summary>
		/// Three vines the Bloat raises from the ground around the player.
		/// </summary>
		static VineAttack LevelVines(string name, Transform parent)
		{
			VineAttack attack = Make(name, parent).AddComponent<VineAttack>();
			attack.swishClips = LevelClips();
			attack.vines = new AttackVine[3];
			for (int i = 0; i < attack.vines.Length; i++)
			{
				AttackVine vine = LevelPart("Vine" + (i + 1), attack.transform, false).AddComponent<AttackVine>();
				vine.prefabRoot = vine.gameObject;
				vine.dynamicBone = vine.gameObject.AddComponent<DynamicBone>();
				vine.animator = vine.gameObject.AddComponent<Animator>();
				vine.dirt = vine.gameObject.AddComponent<ParticleSystem>();
				attack.vines[i] = vine;
			}
			return attack;
		}

		/// <summary>
		/// A popper: flies around its tether (its own spawn point, unless the Bloat that spat it holds
		/// it) and shoots spikes at the player.
		/// </summary>
		static GameObject LevelPopper()
		{
			GameObject root = LevelEnemy("Popper", PathSettings.PathSurface.FLYING, 5f, out GameObject body);
			LevelMortal(body, 10f, LootBundle.SUPER_EASY, true);
			body.AddComponent<Rigidbody>().isKinematic = true;
			PopperAI ai = body.AddComponent<PopperAI>();
			ai.tetherLocation = root.transform;
			ai.animator = body.GetComponent<Animator>();
			ai.launcher = body.AddComponent<AIProjectileLauncher>();
			ai.launcher.type = PooledType.SPIKE_SHOT;
			ai.launcher.origin = body.transform;
			ai.launcher.colliderToIgnore = body.GetComponent<Collider>();
			ai.explosion = LevelPart("Explosion", body.transform, false);
			ai.mesh = LevelPart("Mesh", body.transform);
			return root;
		}

		/// <summary>
		/// An egg the Prime Torment drops: it falls to the ground and hatches a popper.
		/// </summary>
		static GameObject LevelPopperEgg()
		{
			GameObject egg = Make("PopperEgg");
			PopperEgg ai = egg.AddComponent<PopperEgg>();
			ai.animator = egg.AddComponent<Animator>();
			ai.spawnType = PooledType.POPPER;
			ai.deathEffect = LevelPart("DeathEffect", egg.transform, false);
			egg.AddComponent<Rigidbody>();
			egg.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
			egg.AddComponent<TerrainCollisionGenerator>();
			return egg;
		}

		/// <summary>
		/// The Prime Torment: a flying boss dropping popper eggs, killed through its three eyes of 15 hit
		/// points; each eye's death event breaks that eye.
		/// </summary>
		static GameObject LevelPrimeTorment()
		{
			GameObject root = LevelEnemy("PrimeTorment", PathSettings.PathSurface.FLYING, 3f, out GameObject body);
			body.GetComponent<AIVision>().viewDistance = 80f;
			PrimeTormentAI ai = body.AddComponent<PrimeTormentAI>();
			ai.animator = body.GetComponent<Animator>();
			ai.root = body.GetComponent<VoxelMovement>().root;
			ai.skinMesh = LevelPart("Mesh", body.transform).AddComponent<SkinnedMeshRenderer>();
			ai.deathEffect = LevelPart("DeathEffect", body.transform, false);
			ai.gibberClips = LevelClips();
			ai.eggDropPoint = Make("BottomMouth", body.transform).transform;
			ai.eggType = PooledType.POPPER_EGG;
			string[] names = { "TopEye", "LeftEye", "BottomEye" };
			ai.eyes = new DestructableEye[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				GameObject eye = Make(names[i], body.transform);
				eye.layer = body.layer;
				DestructableEye e = ai.eyes[i] = new DestructableEye();
				e.damageable = eye.AddComponent<Damageable>();
				e.damageable.autoTakeDamage = false;
				e.damageable.vision = body.GetComponent<AIVision>();
				e.target = eye.AddComponent<AITarget>();
				eye.AddComponent<SphereCollider>();
				e.lookAt = eye.AddComponent<SmoothLookAt>();
				e.intactGeo = LevelPart("Intact", eye.transform);
				e.destroyedGeo = LevelPart("Destroyed", eye.transform, false);
				e.bloodSplat = LevelPart("Blood", eye.transform, false);
			}
			ai.eyes[0].damageable.deathEvent.AddListener(ai.KillTopEye);
			ai.eyes[1].damageable.deathEvent.AddListener(ai.KillLeftEye);
			ai.eyes[2].damageable.deathEvent.AddListener(ai.KillBottomEye);
			return root;
		}

		/// <summary>
		/// The dark nest the Silken Mother's summon places: it climbs to the top of the spirit tree and
		/// lets out dark ticks, which crawl the surfaces and leap at the player.
		/// </summary>
		static GameObject LevelDarkNest()
		{
			GameObject nest = Make("DarkNest");
			GameObject root = LevelEnemy("DarkTick", PathSettings.PathSurface.STICKY, 4f, out GameObject body);
			LevelMortal(body, 5f, LootBundle.SUPER_EASY, true);
			Rigidbody rb = body.AddComponent<Rigidbody>();
			rb.isKinematic = true;
			rb.useGravity = false;
			body.AddComponent<TerrainCollisionGenerator>().enabled = false;
			DarkTickAI ai = body.AddComponent<DarkTickAI>();
			ai.animator = body.GetComponent<Animator>();
			ai.voxel_movement = body.GetComponent<VoxelMovement>();
			ai.vision = body.GetComponent<AIVision>();
			ai.explosion = LevelPart("Explosion", body.transform, false);
			ai.mesh = LevelPart("Mesh", body.transform);
			ai.back_light = LevelPart("BackLight", body.transform);
			ai.source = body.AddComponent<AudioSource>();
			ai.scuttleSource = body.AddComponent<AudioSource>();
			nest.AddComponent<DarkNest>().objectToSpawn = LevelPrefab(root, false);
			return nest;
		}
	}

	/// <summary>
	/// The hell knight's attack clips: each attack trigger its AI sets plays the clip, whose animation
	/// event calls HellKnightCallbacks a second in, when the blow lands or the spell leaves the hand.
	/// </summary>
	public class HellKnightClips : MonoBehaviour
	{
		public Animator animator;

		static readonly string[] triggers = { "cast_attack", "inferno_attack", "slash_attack" };
		static readonly string[] events = { "CastAttack", "InfernoAttack", "SlashHit" };

		void Update()
		{
			for (int i = 0; i < triggers.Length; i++)
			{
				if (animator.GetFloat(triggers[i]) > 0f)
				{
					animator.ResetTrigger(triggers[i]);
					StartCoroutine(Play(events[i]));
				}
			}
		}

		IEnumerator Play(string animationEvent)
		{
			yield return new WaitForSeconds(1f);
			SendMessage(animationEvent);
		}
	}
}
