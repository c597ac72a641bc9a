using System.Text;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// The world around the player in "procedural_level": the quest seeders and what they place,
		/// the tutorial's clips, the story text on the loading panel, each biome's sky, clouds and
		/// rain, the underwater surface and the music's altitude clip. Runs after LevelEnemies, whose
		/// seeds and bosses the quest objects spawn.
		/// </summary>
		static void LevelQuests(QuestManager quests, TutorialManager tutorial, TimeOfDay sky, ArgonMain main, MusicManager music)
		{
			quests.animateText = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 1f), new Keyframe(0.5f, 0f));
			quests.levelDoneClip = new AudioClip();
			quests.newQuestClip = new AudioClip();
			quests.questDoneClip = new AudioClip();
			quests.meditationSeeder = QuestSeeder(Meditation(), VoxelLandmark.SPIRIT_TREE, -1);
			quests.summonCircleSeeder = QuestSeeder(SummonCircleTemplate("SummonCircle"), VoxelLandmark.SPIRIT_TREE, 2);
			quests.gaspingBurrowsSummonCircleSeeder = QuestSeeder(SummonCircleTemplate("StumpSummonCircle"), VoxelLandmark.BOSS_SPAWN, 0);
			quests.silkenWebSeeder = QuestSeeder(SilkenCastle(), VoxelLandmark.QUEST_LANDMARK, 0);
			quests.horiksCrownSeeder = QuestSeeder(QuestItem("HoriksCrown", QuestCollectable.QuestCollectables.HORIKS_CROWN, Collectables.HORIKS_CROWN, null), VoxelLandmark.QUEST_LANDMARK, 0);
			// the bile lies inside the slag hill under the floating spirit tree (its first key point)
			quests.putridBileSeeder = QuestSeeder(QuestItem("PutridBile", QuestCollectable.QuestCollectables.PUTRID_BILE, Collectables.PUTRID_BILE, null), VoxelLandmark.SPIRIT_TREE, 0);
			quests.goldenShacklesSeeder = QuestSeeder(QuestItem("GoldenShackles", QuestCollectable.QuestCollectables.GOLDEN_SHACKLES, Collectables.GOLDEN_SHACKLES, null), VoxelLandmark.QUEST_LANDMARK, 0);

			tutorial.nextClip = new AudioClip();
			tutorial.startTutorial = new AudioClip();

			main.loadingPanel.AddComponent<StoryMessage>().storyText = LevelText("StoryText", main.loadingPanel.transform, "");
			// the story texts of each group of biomes are missing: two placeholders a group
			for (int i = 1; i <= 10; i++)
			{
				string story = (i + 1) / 2 + "." + (2 - i % 2);
				Resources.Register("story/" + (i + 1) / 2 + "/" + story, new TextAsset("(story " + story + ": placeholder text)"));
			}

			music.altitudeClip = new AudioClip();
			LevelWeather(sky);
		}

		/// <summary>
		/// A LandmarkSeeder template that places the object at the landmark (at its key point when
		/// keyPoint is not negative).
		/// </summary>
		static GameObject QuestSeeder(GameObject objectToPlace, VoxelLandmark landmark, int keyPoint)
		{
			GameObject go = Make(objectToPlace.name + "Seeder");
			LandmarkSeeder seeder = go.AddComponent<LandmarkSeeder>();
			seeder.objectToPlace = objectToPlace;
			seeder.landmark = landmark;
			seeder.offsetWithKeyPoint = keyPoint >= 0;
			seeder.keyPointIndex = Mathf.Max(0, keyPoint);
			Engine.MakePrefab(go);
			return go;
		}

		/// <summary>
		/// The interactable the player uses or collects within 5 units.
		/// </summary>
		static InteractableItem Interactable(GameObject go, InteractionType type, string message)
		{
			InteractableItem item = go.AddComponent<InteractableItem>();
			item.interactionType = type;
			item.popUpMessage = message;
			item.interactionDistance = 5f;
			return item;
		}

		/// <summary>
		/// The meditation spot at the top of the spirit tree.
		/// </summary>
		static GameObject Meditation()
		{
			GameObject go = Make("Meditation");
			Meditate meditate = go.AddComponent<Meditate>();
			Interactable(go, InteractionType.USE, "Meditate in Vita's energy").useEvent.AddListener(meditate.MeditateInVitasEnergy);
			Engine.MakePrefab(go);
			return go;
		}

		/// <summary>
		/// A quest item: found when the player comes near, collected into the inventory.
		/// </summary>
		static GameObject QuestItem(string name, QuestCollectable.QuestCollectables type, Collectables item, Transform parent)
		{
			GameObject go = Make(name, parent);
			QuestCollectable quest = go.AddComponent<QuestCollectable>();
			quest.collectableType = type;
			quest.wardenPrefab = Resources.Load<GameObject>("terrain_prefabs/actors/warden_seed");
			go.AddComponent<CollectableItem>().type = item;
			Interactable(go, InteractionType.COLLECT, "").interactionEvent.AddListener(quest.CollectItem);
			if (parent == null)
			{
				Engine.MakePrefab(go);
			}
			return go;
		}

		/// <summary>
		/// The silken castle: the web, the dark temple's altar with its shamans, and the spirit token
		/// whose shield shatters under spells.
		/// </summary>
		static GameObject SilkenCastle()
		{
			GameObject castle = Make("SilkenCastle");
			QuestItem("SilkenWeb", QuestCollectable.QuestCollectables.SILKEN_WEB, Collectables.SILKEN_WEB, castle.transform);

			TempleAltar altar = Make("Altar", castle.transform).AddComponent<TempleAltar>();
			altar.shamanSeeder = Resources.Load<GameObject>("terrain_prefabs/actors/vile_shaman_seed");
			altar.animator = altar.gameObject.AddComponent<Animator>();
			altar.clasp = Make("Clasp", altar.transform).transform;
			altar.gem = Make("Gem", altar.transform);
			altar.gemRenderer = altar.gem.AddComponent<MeshRenderer>();
			altar.activeMat = new Material();
			altar.gemEffects = Make("GemEffects", altar.gem.transform);
			altar.gemEffects.SetActive(false);
			Interactable(altar.gameObject, InteractionType.USE, "Restore the altar").useEvent.AddListener(altar.RestoreAltar);

			SpiritTreeToken token = Make("SpiritTreeToken", Make("TokenPedestal", castle.transform).transform).AddComponent<SpiritTreeToken>();
			token.wardenPrefab = Resources.Load<GameObject>("terrain_prefabs/actors/warden_seed");
			token.animComp = token.gameObject.AddComponent<ProceduralAnim>();
			token.gameObject.AddComponent<AIVision>();
			token.gameObject.AddComponent<ProximityTrigger>().triggerEvent.AddListener(token.PlayerDetectedNearToken);
			token.treeToken = Make("TreeToken", token.transform);
			Rigidbody body = token.treeToken.AddComponent<Rigidbody>();
			body.isKinematic = true;
			body.useGravity = false;
			token.tokenShield = Make("TokenShield", token.transform);
			// on the layer the player's spells strike
			token.tokenShield.layer = LayerMask.NameToLayer("NPCs");
			token.tokenShield.AddComponent<SphereCollider>();
			token.tokenShield.AddComponent<Damageable>().deathEvent.AddListener(token.ShatterToken);
			Engine.MakePrefab(castle);
			return castle;
		}

		/// <summary>
		/// A summon circle: found when the player comes in sight, used to summon the biome's boss
		/// (the boss templates are the enemies' part), with effects lit while the player stands in it.
		/// </summary>
		static GameObject SummonCircleTemplate(string name)
		{
			GameObject go = Make(name);
			SummonCircle circle = go.AddComponent<SummonCircle>();
			circle.platformVoxelAsset = SummonPlatform();
			LevelBosses(circle);
			circle.summonEffects = Make("SummonEffects", go.transform);
			circle.summonEffects.AddComponent<Light>();
			circle.summonEffects.AddComponent<FadeLightOnOff>();
			go.AddComponent<AIVision>();
			go.AddComponent<ProximityTrigger>().triggerEvent.AddListener(circle.PlayerDetectedNearCircle);
			InteractableItem item = Interactable(go, InteractionType.USE, "");
			item.useEvent.AddListener(circle.SummonBoss);
			item.enabled = false;
			Engine.MakePrefab(go);
			return go;
		}

		/// <summary>
		/// The platform model the circles stand on (its art is missing): a 7 by 7 granite slab whose
		/// top is level with the circle, in the model format (8 bytes a voxel: sign and size of x, y,
		/// z, then the material).
		/// </summary>
		static TextAsset SummonPlatform()
		{
			StringBuilder voxels = new StringBuilder();
			for (int x = -3; x <= 3; x++)
			{
				for (int z = -3; z <= 3; z++)
				{
					voxels.Append((char)(x < 0 ? 1 : 0)).Append((char)Mathf.Abs(x)).Append((char)0).Append((char)1)
						.Append((char)(z < 0 ? 1 : 0)).Append((char)Mathf.Abs(z)).Append((char)0).Append((char)Vox.mat.GRANITE);
				}
			}
			return new TextAsset(voxels.ToString());
		}

		/// <summary>
		/// A curve over the day: `day` from morning to evening, `night` through the night, halfway at
		/// dawn and dusk.
		/// </summary>
		static AnimationCurve DayCurve(float day, float night)
		{
			float dawn = (day + night) * 0.5f;
			return new AnimationCurve(new Keyframe(0f, dawn), new Keyframe(0.1f, day), new Keyframe(0.4f, day), new Keyframe(0.5f, dawn),
				new Keyframe(0.65f, night), new Keyframe(0.85f, night), new Keyframe(1f, dawn));
		}

		/// <summary>
		/// The sky's curves and colours, each biome's sky tint, the clouds with their rain, and the
		/// underwater surface.
		/// </summary>
		static void LevelWeather(TimeOfDay sky)
		{
			sky.ambientIntensity = DayCurve(1f, 0.25f);
			sky.bloomIntensity = DayCurve(0.6f, 1f);
			sky.sunIntensity = DayCurve(1f, 0f);
			sky.sunFlareIntensity = DayCurve(1f, 0f);
			sky.moonIntensity = DayCurve(0f, 1f);
			sky.starIntensity = DayCurve(0f, 1f);
			sky.moonFog = DayCurve(1f, 0f);
			sky.skyBlending = DayCurve(1f, 0.3f);
			sky.baseSunIntensity = 1.2f;
			sky.baseMoonIntensity = 0.4f;
			sky.ambientColor = new Color(0.55f, 0.55f, 0.6f, 1f);
			sky.underwaterAmbientColor = new Color(0.1f, 0.25f, 0.35f, 1f);
			sky.baseColor = new Color(0.1f, 0.35f, 0.5f, 1f);
			sky.reflColor = new Color(0.6f, 0.75f, 0.9f, 1f);
			sky.specColor = Color.white;
			sky.baseColorNight = new Color(0.02f, 0.05f, 0.1f, 1f);
			sky.reflColorNight = new Color(0.1f, 0.12f, 0.2f, 1f);
			sky.specColorNight = new Color(0.4f, 0.45f, 0.6f, 1f);
			sky.underwaterSurfDay = new Color(0.3f, 0.6f, 0.7f, 1f);
			sky.underwaterSurfNight = new Color(0.03f, 0.06f, 0.1f, 1f);
			Color[] tints = { new Color(0.35f, 0.55f, 0.9f), new Color(0.65f, 0.55f, 0.3f), new Color(0.4f, 0.5f, 0.35f), new Color(0.3f, 0.45f, 0.6f), new Color(0.45f, 0.35f, 0.4f) };
			foreach (BiomeSettings biome in sky.biomeSettings)
			{
				Color tint = tints[Mathf.Max(0, (int)biome.biome - 1) / 2];
				biome.skyHighSun = tint;
				biome.horizonHighSun = Color.Lerp(tint, Color.white, 0.5f);
				biome.horizonLowSun = new Color(1f, 0.6f, 0.4f, 1f);
				biome.skyNight = new Color(0.02f, 0.03f, 0.08f, 1f);
				biome.horizonNight = new Color(0.05f, 0.06f, 0.12f, 1f);
			}
			sky.underWaterSurface.AddComponent<UnderwaterAdjuster>().speed = 0.02f;

			GameObject weather = Make("Weather");
			CloudManager clouds = weather.AddComponent<CloudManager>();
			clouds.speedRange = new Vector2(0.05f, 0.15f);
			clouds.sizeRange = new Vector2(20f, 60f);
			clouds.minPosition = new Vector3(-100f, 120f, -100f);
			clouds.maxPosition = new Vector3(700f, 180f, 700f);
			clouds.cloudGroup = Make("Clouds", weather.transform).transform;
			for (int i = 0; i < 40; i++)
			{
				Make("Cloud" + (i + 1), clouds.cloudGroup).AddComponent<MeshRenderer>();
			}
			Weather rain = weather.AddComponent<Weather>();
			rain.terrain = sky.terrain;
			rain.createRainClouds = true;
			rain.percentRainClouds = 20;
			rain.rainCloudColor = new Color(0.35f, 0.38f, 0.42f, 1f);
			rain.cloudShader = new Shader();
			rain.system = Make("Rain", weather.transform).AddComponent<ParticleSystem>();
		}
	}
}
