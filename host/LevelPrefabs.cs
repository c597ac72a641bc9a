using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// The prefabs TerrainPrefabManager loads from Resources to seed chunks with actors and plants
		/// (the enemies and thistle bushes are registered by LevelEnemies, the food plants by LevelItems).
		/// </summary>
		static readonly string[] levelTerrainPrefabs =
		{
			"actors/bones_seed", "actors/silken_mother_seed", "actors/bloat_seed", "static/retch_cap_prefab",
			"static/wormgrass_prefab",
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
		/// The player template: the body (FPSPlayer with its movement, health, inventory, terrain
		/// collision and step whiskers) and beside it the view with mouse look, zoom and the wand with
		/// its spells; the body turns to the view's yaw and the view follows the body.
		/// </summary>
		static GameObject LevelPlayer()
		{
			GameObject root = Make("Player");
			GameObject body = Make("FPSPlayer", root.transform);
			body.layer = LayerMask.NameToLayer("Player");
			Rigidbody rigidbody = body.AddComponent<Rigidbody>();
			body.AddComponent<CapsuleCollider>();
			FPSPlayer player = body.AddComponent<FPSPlayer>();
			FPSMovement movement = body.AddComponent<FPSMovement>();
			Damageable damageable = body.AddComponent<Damageable>();
			damageable.maxHitPoints = damageable.hitPoints = 100f;
			// FPSPlayer.ApplyDamage takes the queued damage off itself
			damageable.autoTakeDamage = false;
			body.AddComponent<AITarget>().targetType = TargetType.PLAYER;
			body.AddComponent<PlayerInventory>();
			movement.collisionGenerator = body.AddComponent<SmoothCollisionGenerator>();
			body.AddComponent<TerrainCollisionGenerator>().size = new Vector3(4f, 6f, 4f);
			Make("Whiskers", body.transform).AddComponent<PlayerWhiskers>().playerBody = rigidbody;

			GameObject view = Make("FPSCamera", root.transform);
			view.transform.localPosition = new Vector3(0f, 0.65f, 0f);
			player.fpsCamTransform = view.transform;
			player.mouseLook = movement.smoothMouseLook = view.AddComponent<SmoothMouseLook>();
			player.playerCam = view.AddComponent<FPSPlayerCamera>();
			player.playerCam.fpsMovement = movement;
			player.playerCam.camTranslation = view.transform;
			player.playerCam.target = body.transform;

			WandManager wand = Make("Wand", view.transform).AddComponent<WandManager>();
			wand.player = player;
			wand.wandAnimator = wand.gameObject.AddComponent<Animator>();
			player.wandManager = wand;
			LevelWand(wand);
			PlayerZoom zoom = view.AddComponent<PlayerZoom>();
			zoom.player = player;
			zoom.wandManager = wand;
			zoom.smoothMouse = player.mouseLook;

			Engine.MakePrefab(root);
			return root;
		}
	}
}
