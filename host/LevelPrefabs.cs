using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// The prefabs TerrainPrefabManager loads from Resources to seed chunks with actors and plants.
		/// </summary>
		static readonly string[] levelTerrainPrefabs =
		{
			"actors/hell_knight_seed", "actors/bones_seed", "actors/warden_seed", "actors/hell_bat_seed",
			"actors/vile_shaman_seed", "actors/waspet_seed", "actors/spinefish_seed", "actors/silken_mother_seed",
			"actors/bloat_seed", "static/ripe_cob_prefab", "static/squash_prefab", "static/wild_bulb_prefab",
			"static/puffed_beans_prefab", "static/scorched_peppers_prefab", "static/peppy_acorn_prefab",
			"static/blood_cap_prefab", "static/retch_cap_prefab", "static/briny_moss_prefab",
			"static/gurgleweed_prefab", "static/wormgrass_prefab", "static/thistle_bush_prefab",
		};

		/// <summary>
		/// Registers a template for each terrain prefab path.
		/// </summary>
		static void LevelTerrainPrefabs()
		{
			foreach (string path in levelTerrainPrefabs)
			{
				Resources.Register("terrain_prefabs/" + path, LevelTemplate(path.Substring(path.IndexOf('/') + 1)));
			}
		}

		/// <summary>
		/// An empty prefab template.
		/// </summary>
		static GameObject LevelTemplate(string name)
		{
			GameObject go = Make(name);
			Engine.MakePrefab(go);
			return go;
		}

		/// <summary>
		/// The player template: FPSPlayer with its movement, health and inventory, the view camera with
		/// mouse look, and the wand holding the first spell.
		/// </summary>
		static GameObject LevelPlayer()
		{
			GameObject root = Make("Player");
			root.layer = LayerMask.NameToLayer("Player");
			root.AddComponent<Rigidbody>();
			root.AddComponent<CapsuleCollider>();
			FPSPlayer player = root.AddComponent<FPSPlayer>();
			FPSMovement movement = root.AddComponent<FPSMovement>();
			Damageable damageable = root.AddComponent<Damageable>();
			damageable.maxHitPoints = damageable.hitPoints = 100f;
			root.AddComponent<PlayerInventory>();
			movement.collisionGenerator = root.AddComponent<SmoothCollisionGenerator>();

			GameObject view = Make("FPSCamera", root.transform);
			view.transform.localPosition = new Vector3(0f, 0.65f, 0f);
			player.fpsCamTransform = view.transform;
			player.mouseLook = movement.smoothMouseLook = view.AddComponent<SmoothMouseLook>();
			player.playerCam = view.AddComponent<FPSPlayerCamera>();
			player.playerCam.fpsMovement = movement;
			player.playerCam.camTranslation = view.transform;
			player.playerCam.target = root.transform;

			WandManager wand = Make("Wand", view.transform).AddComponent<WandManager>();
			wand.player = player;
			wand.wandAnimator = wand.gameObject.AddComponent<Animator>();
			player.wandManager = wand;
			WandEffects effects = new WandEffects { wandType = Wand.ENERGY, gemMaterial = new Material(), staffMaterial = new Material() };
			effects.effectsRoot = Make("EnergyEffects", wand.transform);
			effects.flare = Make("EnergyFlare", effects.effectsRoot.transform);
			effects.light = effects.effectsRoot.AddComponent<Light>();
			effects.mesh = Make("EnergyWand", wand.transform);
			effects.mesh.AddComponent<MeshRenderer>();
			wand.wandEffects = new[] { effects };
			BaseSpell spell = Make("SparkShot", wand.transform).AddComponent<BaseSpell>();
			spell.player = player;
			spell.wandType = Wand.ENERGY;
			spell.wandAnimator = wand.wandAnimator;
			wand.spells = new[] { spell.gameObject };

			Engine.MakePrefab(root);
			return root;
		}
	}
}
