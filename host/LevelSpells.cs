using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		static readonly int spellHitMask = (1 << LayerMask.NameToLayer("NPCs")) | (1 << LayerMask.NameToLayer("NPCGhosts")) | (1 << LayerMask.NameToLayer("Ship"));

		/// <summary>
		/// The spells' part of procedural_level: the heat and fire managers, the pooled shots, bolts,
		/// wasps, infernos, flames, debris and ore loot, the spell wheel on ArgonMain's spell panel and
		/// the spell book tab of the crafting screen (built before, by LevelItems).
		/// </summary>
		static void LevelSpells(ObjectPool pool, ArgonMain main)
		{
			HeatManager heat = Make("HeatManager").AddComponent<HeatManager>();
			heat.damage = new Damage(5f, DamageType.FIRE);
			heat.burnLoopFader = SpellLoop(heat.gameObject);
			heat.heatLight = Make("HeatLight", heat.transform).AddComponent<Light>();

			FireManager fire = Make("FireManager").AddComponent<FireManager>();
			fire.systems = new[]
			{
				SpellFire(VoxelEffectType.FIRE, PooledType.FIRE_SPREAD_EFFECT, 0.5f, 10f, new Damage(5f, DamageType.FIRE)),
				SpellFire(VoxelEffectType.FAST_FIRE, PooledType.FAST_FIRE_SPREAD_EFFECT, 0.2f, 10f, new Damage(5f, DamageType.FIRE)),
				SpellFire(VoxelEffectType.ACID, PooledType.ACID_SPREAD_EFFECT, 0.5f, 2f, new Damage(5f, DamageType.ACID)),
				SpellFire(VoxelEffectType.SMALL_ACID, PooledType.ACID_SPREAD_EFFECT, 0.5f, 1f, new Damage(3f, DamageType.ACID)),
			};

			pool.templates = pool.templates.Concat(new[]
			{
				SpellPool(PooledType.SPARK_SHOT, SpellShot("SparkShot", PooledType.SPARK_SHOT, 40f, false, new Damage(10f, DamageType.ENERGY))),
				SpellPool(PooledType.SEEKER, SpellShot("Seeker", PooledType.SEEKER, 20f, true, new Damage(5f, DamageType.BLUDGEON))),
				SpellPool(PooledType.BLOCK_SHOT, SpellShot("BlockShot", PooledType.BLOCK_SHOT, 10f, false, new Damage(25f, DamageType.BLUDGEON), VoxelEffectType.ACID)),
				SpellPool(PooledType.FLAME_BURST, SpellShot("FlameBurst", PooledType.FLAME_BURST, 50f, false, new Damage(30f, DamageType.FIRE), VoxelEffectType.FIRE)),
				SpellPool(PooledType.INFERNO_SHOT, SpellShot("InfernoShot", PooledType.INFERNO_SHOT, 30f, false, new Damage(5f, DamageType.FIRE))),
				SpellPool(PooledType.SWARM_WASP, SpellWasp()),
				SpellPool(PooledType.BOLT, SpellBolt()),
				SpellPool(PooledType.INFERNO_AI, SpellInferno()),
				SpellPool(PooledType.SCORCH_FLAME, SpellFlame()),
				SpellPool(PooledType.TERRAIN_DEBRIS, SpellDebris("TerrainDebris")),
				SpellPool(PooledType.TERRAIN_LOOT, SpellLoot()),
				SpellPool(PooledType.FIRE_SPREAD_EFFECT, SpellGlow("Fire")),
				SpellPool(PooledType.FAST_FIRE_SPREAD_EFFECT, SpellGlow("FastFire")),
				SpellPool(PooledType.ACID_SPREAD_EFFECT, SpellGlow("Acid")),
			}).ToArray();

			SpellWheel(main.spellPanel.GetComponent<SpellSelector>(), main.blur.gameObject);
			LevelSpellBook(main.craftingPanel.GetComponent<CraftingUI>());
		}

		/// <summary>
		/// The spell wheel: a slot icon (with its frame) for each spell around the spinner and the
		/// chosen spell's name.
		/// </summary>
		static void SpellWheel(SpellSelector wheel, GameObject blurCamera)
		{
			wheel.blurCamera = blurCamera;
			wheel.mixer = new AudioMixer();
			wheel.wheelUp = wheel.wheelDown = wheel.wheelSelectHave = wheel.wheelSelectHaveNot = new AudioClip();
			wheel.defaultColor = Color.grey;
			wheel.lockedColor = Color.black;
			wheel.spinner = UI("Spinner", wheel.transform).AddComponent<Image>();
			wheel.spellSlots = SpellType.names.Select(name =>
			{
				Image slot = UI(name.Replace(" ", "") + "Slot", wheel.transform).AddComponent<Image>();
				UI("Frame", slot.transform).AddComponent<Image>();
				return slot;
			}).ToArray();
			wheel.spellNameText = LevelText("SpellName", wheel.transform, "");
		}

		/// <summary>
		/// The wand's parts under WandManager: the barrel the shots leave from, the three wands' effects
		/// and the nine spells in the order of the Spell enum (hidden until chosen).
		/// </summary>
		static void LevelWand(WandManager wand)
		{
			Transform t = wand.transform;
			wand.wandReadyClip = wand.switchWandClip = new AudioClip();
			wand.wandEffects = new[] { Wand.ENERGY, Wand.EARTH, Wand.FIRE }.Select(type => SpellWandEffects(type, t)).ToArray();
			GameObject barrel = Make("Barrel", t);
			barrel.transform.localPosition = new Vector3(0.3f, -0.2f, 0.8f);

			BaseSpell[] spells = new BaseSpell[SpellType.names.Length];
			for (int i = 0; i < spells.Length; i++)
			{
				GameObject go = Make(SpellType.names[i].Replace(" ", ""), t);
				go.SetActive(false);
				spells[i] = go.AddComponent<BaseSpell>();
				spells[i].player = wand.player;
				spells[i].wandType = i < 3 ? Wand.ENERGY : i < 6 ? Wand.EARTH : Wand.FIRE;
				spells[i].wandAnimator = wand.wandAnimator;
				spells[i].barrelOrigin = barrel;
			}
			wand.spells = spells.Select(s => s.gameObject).ToArray();

			spells[0].gameObject.AddComponent<SparkShotSpell>().spell = SpellProjectile(spells[0], PooledType.SPARK_SHOT, 0.01f);

			ZapSpell zap = spells[1].gameObject.AddComponent<ZapSpell>();
			zap.spell = spells[1];
			zap.zapClip = new AudioClip();
			zap.beams = new[] { SpellBeam(zap.transform) };
			zap.impactObject = SpellPart("ZapImpact", zap.transform);

			BoltSpell bolt = spells[2].gameObject.AddComponent<BoltSpell>();
			bolt.spell = spells[2];
			bolt.charge = SpellCharge(bolt.transform);
			bolt.projectileType = PooledType.BOLT;
			bolt.homeTransform = t.parent;
			bolt.boltAIPrefab = Make("BoltAI");
			bolt.boltAIPrefab.AddComponent<BoltAI>();
			Engine.MakePrefab(bolt.boltAIPrefab);

			spells[3].gameObject.AddComponent<SeekersSpell>().spell = SpellProjectile(spells[3], PooledType.SEEKER, 0.1f);

			SwarmSpell swarm = spells[4].gameObject.AddComponent<SwarmSpell>();
			swarm.spell = spells[4];
			swarm.projectileType = PooledType.SWARM_WASP;
			swarm.spread = 0.1f;
			swarm.playerObj = wand.player.gameObject;
			swarm.swarmPrefab = SpellSwarm();

			BlockShotSpell block = spells[5].gameObject.AddComponent<BlockShotSpell>();
			block.spell = spells[5];
			block.projectileType = PooledType.BLOCK_SHOT;
			block.grabClip = block.dropClip = block.holdLoop = block.releaseClip = new AudioClip();
			block.block = SpellPart("Block", block.transform);
			block.block.AddComponent<MeshRenderer>();
			block.blockWrapper = SpellPart("BlockOutline", block.transform);
			block.holdPoint = Make("HoldPoint", t).transform;
			block.holdPoint.localPosition = new Vector3(0f, 0f, 1.5f);

			ScorchSpell scorch = spells[6].gameObject.AddComponent<ScorchSpell>();
			scorch.spell = spells[6];
			scorch.originIcon = SpellPart("OriginIcon", scorch.transform);
			scorch.beamAudio = scorch.gameObject.AddComponent<LoopingStartStopAudio>();
			scorch.beamAudio.start = scorch.beamAudio.stop = scorch.beamAudio.loopClip = new AudioClip();
			scorch.beam = SpellBeam(scorch.transform);
			scorch.impactAOE = SpellImpact(scorch.transform, new Damage(5f, DamageType.FIRE), 1.5f);
			scorch.impactAOE.repeatTime = 0.5f;
			scorch.impactObject = scorch.impactAOE.gameObject;
			scorch.impactObject.SetActive(false);

			InfernoSpell inferno = spells[7].gameObject.AddComponent<InfernoSpell>();
			inferno.spell = spells[7];
			inferno.charge = SpellCharge(inferno.transform);
			inferno.projectileType = PooledType.INFERNO_AI;

			FlameBurst burst = spells[8].gameObject.AddComponent<FlameBurst>();
			burst.spell = spells[8];
			burst.charge = SpellCharge(burst.transform);
			burst.projectileType = PooledType.FLAME_BURST;
		}

		static WandEffects SpellWandEffects(Wand type, Transform wand)
		{
			WandEffects effects = new WandEffects { wandType = type, gemMaterial = new Material(), staffMaterial = new Material() };
			effects.effectsRoot = Make(type + "Effects", wand);
			effects.light = effects.effectsRoot.AddComponent<Light>();
			effects.effectsRoot.AddComponent<FadeLightOnOff>();
			effects.flare = Make(type + "Flare", effects.effectsRoot.transform);
			effects.mesh = Make(type + "Wand", wand);
			effects.mesh.AddComponent<MeshRenderer>();
			return effects;
		}

		static ProjectileSpell SpellProjectile(BaseSpell spell, PooledType type, float spread)
		{
			ProjectileSpell projectile = spell.gameObject.AddComponent<ProjectileSpell>();
			projectile.spell = spell;
			projectile.projectileType = type;
			projectile.spread = spread;
			return projectile;
		}

		/// <summary>
		/// A beam drawn from the barrel to where the spell hits.
		/// </summary>
		static BeamGenerator SpellBeam(Transform parent)
		{
			BeamGenerator beam = Make("Beam", parent).AddComponent<BeamGenerator>();
			beam.material = new Material();
			return beam;
		}

		/// <summary>
		/// The charge a charging spell grows (shown while the spell is chosen), with its light that the
		/// charge turns on and off.
		/// </summary>
		static ChargeEffect SpellCharge(Transform parent)
		{
			ChargeEffect charge = SpellPart("Charge", parent).AddComponent<ChargeEffect>();
			charge.chargeLoop = charge.readyClip = new AudioClip();
			charge.chargeObject = Make("ChargeBall", charge.transform).transform;
			charge.effects = SpellLight("ChargeLight", charge.transform).gameObject;
			return charge;
		}

		/// <summary>
		/// A part shown only when the code turns it on.
		/// </summary>
		static GameObject SpellPart(string name, Transform parent)
		{
			GameObject go = Make(name, parent);
			go.SetActive(false);
			return go;
		}

		static FadeLightOnOff SpellLight(string name, Transform parent)
		{
			GameObject go = Make(name, parent);
			go.AddComponent<Light>();
			return go.AddComponent<FadeLightOnOff>();
		}

		static AudioLoopFader SpellLoop(GameObject go)
		{
			AudioLoopFader fader = go.AddComponent<AudioLoopFader>();
			fader.loopingSource = go.AddComponent<AudioSource>();
			fader.loopingSource.clip = new AudioClip();
			return fader;
		}

		static VoxelEffectSystem SpellFire(VoxelEffectType type, PooledType visual, float spreadSpeed, float spreadTime, Damage damage)
		{
			return new VoxelEffectSystem
			{
				type = type, pooledObj = visual, spreadSpeed = spreadSpeed, totalSpreadTime = spreadTime, damage = damage,
				onlyFlammableBlocks = damage.type == DamageType.FIRE, loopClip = new AudioClip(),
			};
		}

		/// <summary>
		/// A template the pool clones, kept inactive so the clone wakes when handed out.
		/// </summary>
		static ObjectPool.PoolTemplate SpellPool(PooledType type, GameObject go)
		{
			go.SetActive(false);
			Engine.MakePrefab(go);
			return new ObjectPool.PoolTemplate { type = type, prefab = go };
		}

		/// <summary>
		/// The damage (and, as the spell sets, bombing, breaking and burning) around an impact point.
		/// </summary>
		static AreaOfEffect SpellImpact(Transform parent, Damage damage, float radius)
		{
			AreaOfEffect aoe = Make("Impact", parent).AddComponent<AreaOfEffect>();
			aoe.damage = damage;
			aoe.damageMask = spellHitMask;
			aoe.radius = radius;
			return aoe;
		}

		/// <summary>
		/// A shot flying from the wand (spiralling if asked, homing on the aimed target) whose first
		/// child does the impact's damage; a fire shot bombs and burns the ground it hits, an acid one
		/// splashes acid when the spell turns that on.
		/// </summary>
		static GameObject SpellShot(string name, PooledType type, float speed, bool spiral, Damage damage, VoxelEffectType? fire = null)
		{
			GameObject shot = Make(name);
			AreaOfEffect impact = SpellImpact(shot.transform, damage, 2f);
			impact.bombVoxels = impact.doStartFire = fire == VoxelEffectType.FIRE;
			impact.fireType = fire ?? VoxelEffectType.FIRE;
			SpellFlight(shot, type, speed, spiral).timeAfterImpact = 1f;
			return shot;
		}

		/// <summary>
		/// A pooled projectile flying in a line (or a spiral) at enemies, the ship and the ground.
		/// </summary>
		static BaseProjectile SpellFlight(GameObject go, PooledType type, float speed, bool spiral)
		{
			BaseProjectile projectile = go.AddComponent<BaseProjectile>();
			projectile.pooledType = type;
			LineProjectile line = go.AddComponent<LineProjectile>();
			line.baseProjectile = projectile;
			line.speed = speed;
			line.spiralPath = spiral;
			line.useOverrideMask = true;
			line.overrideHitMask = spellHitMask;
			return projectile;
		}

		/// <summary>
		/// A blast that goes off as soon as it is shown: a projectile that times out at once, whose
		/// impact damages what is near.
		/// </summary>
		static GameObject SpellBlast(Transform parent, Damage damage)
		{
			GameObject blast = SpellPart("DeathEffect", parent);
			SpellImpact(blast.transform, damage, 2.5f).falloff = false;
			return Blast(blast);
		}

		/// <summary>
		/// Makes a hidden object with an impact under it a blast that goes off as soon as it is shown.
		/// </summary>
		static GameObject Blast(GameObject blast)
		{
			BaseProjectile projectile = blast.AddComponent<BaseProjectile>();
			projectile.pooled = false;
			projectile.timeOutTime = 0f;
			return blast;
		}

		/// <summary>
		/// A wasp: flies like a shot, joins the swarm's flock where it lands and stings (dies) on the
		/// swarm's target.
		/// </summary>
		static GameObject SpellWasp()
		{
			GameObject go = Make("SwarmWasp");
			SwarmWasp wasp = go.AddComponent<SwarmWasp>();
			wasp.wingJoint = Make("Wings", go.transform).transform;
			wasp.deathEffect = SpellBlast(go.transform, new Damage(10f, DamageType.BLUDGEON));
			wasp.mesh = go.AddComponent<SkinnedMeshRenderer>();
			wasp.deathClip = new AudioClip();
			wasp.randClips = new[] { new AudioClip() };
			SpellFlight(go, PooledType.SWARM_WASP, 15f, false);
			Damageable life = go.AddComponent<Damageable>();
			life.maxHitPoints = life.hitPoints = 5f;
			life.deathEvent.AddListener(wasp.OnDie);
			return go;
		}

		/// <summary>
		/// The swarm that flocks its wasps after the player and sends them at the enemies it sees.
		/// </summary>
		static GameObject SpellSwarm()
		{
			GameObject go = Make("Swarm");
			SwarmAI swarm = go.AddComponent<SwarmAI>();
			swarm.swarmLoop = new AudioClip();
			swarm.flock = go.AddComponent<Flock>();
			swarm.vision = go.AddComponent<AIVision>();
			swarm.vision.targets = AITargetsEnum.ENEMY;
			swarm.voxelMovement = go.AddComponent<VoxelMovement>();
			swarm.voxelMovement.root = go.transform;
			swarm.voxelMovement.pathSettings.pathSurface = PathSettings.PathSurface.FLYING;
			swarm.voxelMovement.movementSpeed = 8f;
			Engine.MakePrefab(go);
			return go;
		}

		/// <summary>
		/// A bolt under the wrapper the pool takes back: it springs after its path point, which goes
		/// to its slot by the player or to the enemy it attacks, and blasts on contact.
		/// </summary>
		static GameObject SpellBolt()
		{
			GameObject root = Make("Bolt");
			GameObject body = Make("BoltBody", root.transform);
			BoltProjectile bolt = body.AddComponent<BoltProjectile>();
			bolt.deathEffect = SpellBlast(body.transform, new Damage(30f, DamageType.ENERGY));
			bolt.block = Make("BoltBlock", body.transform);
			bolt.hitClip = bolt.attackLoopClip = bolt.idleLoopClip = new AudioClip();
			bolt.randClips = new[] { new AudioClip() };
			bolt.vision = body.AddComponent<AIVision>();
			bolt.vision.targets = AITargetsEnum.ENEMY;
			bolt.thisTarget = body.AddComponent<AITarget>();
			bolt.thisTarget.targetType = TargetType.PLAYER;
			bolt.pathTransform = Make("PathPoint", root.transform).transform;
			bolt.voxelMovement = body.AddComponent<VoxelMovement>();
			bolt.voxelMovement.root = bolt.pathTransform;
			bolt.voxelMovement.pathSettings.pathSurface = PathSettings.PathSurface.FLYING;
			bolt.voxelMovement.movementSpeed = 10f;
			return root;
		}

		/// <summary>
		/// The Inferno spell's fireball: it rises to the air near where it was cast and shoots at the
		/// enemies it sees until it expires.
		/// </summary>
		static GameObject SpellInferno()
		{
			GameObject go = Make("Inferno");
			go.AddComponent<MeshRenderer>();
			InfernoAI ai = go.AddComponent<InfernoAI>();
			ai.vision = go.AddComponent<AIVision>();
			ai.vision.targets = AITargetsEnum.ENEMY;
			ai.deathEffect = SpellPart("DeathEffect", go.transform);
			ai.effects = SpellPart("Effects", go.transform);
			ai.spawnClip = ai.dieClip = ai.loopClip = new AudioClip();
			go.AddComponent<Damageable>().deathEvent.AddListener(ai.OnDie);
			return go;
		}

		/// <summary>
		/// A flame on a heated voxel that HeatManager glows, smokes and cools.
		/// </summary>
		static GameObject SpellFlame()
		{
			GameObject go = Make("ScorchFlame");
			InfernoBlock block = go.AddComponent<InfernoBlock>();
			block.smoke = go.AddComponent<ParticleSystem>();
			block.mesh = go.AddComponent<MeshRenderer>();
			return go;
		}

		/// <summary>
		/// A broken voxel: it shrinks, is thrown out, falls to the ground and goes back to the pool.
		/// </summary>
		static GameObject SpellDebris(string name)
		{
			GameObject go = Make(name);
			go.AddComponent<TerrainDebris>().renderComp = go.AddComponent<MeshRenderer>();
			go.AddComponent<ParticleSystem>();
			go.AddComponent<Rigidbody>();
			go.AddComponent<SphereCollider>().radius = 0.25f;
			go.AddComponent<TerrainCollisionGenerator>();
			return go;
		}

		/// <summary>
		/// An ore voxel's loot: debris that glows and is collected (F) for what TerrainModifier gives it.
		/// </summary>
		static GameObject SpellLoot()
		{
			GameObject go = SpellDebris("TerrainLoot");
			go.GetComponent<TerrainDebris>().timeoutReturnToPool = false;
			Make("Glow", go.transform).AddComponent<Light>();
			CollectableItem item = go.AddComponent<CollectableItem>();
			item.isPooled = true;
			item.poolType = PooledType.TERRAIN_LOOT;
			item.collectedClip = new AudioClip();
			InteractableItem interactable = go.AddComponent<InteractableItem>();
			interactable.interactionType = InteractionType.COLLECT;
			interactable.interactionEvent.AddListener(item.CollectItem);
			return go;
		}

		/// <summary>
		/// A burning or acid voxel's glow, put out by TurnOff.
		/// </summary>
		static GameObject SpellGlow(string name)
		{
			return SpellLight(name, null).gameObject;
		}

		/// <summary>
		/// The crafting screen's spell book tab: a button for each spell (three a row) that spends an
		/// imbued gem on it after a confirmation, the chosen spell's texts and the three wands owned.
		/// </summary>
		static void LevelSpellBook(CraftingUI ui)
		{
			Transform panel = ui.tabPanels[1].transform;
			SpellBook book = panel.gameObject.AddComponent<SpellBook>();
			book.selectionManager = ui.selectionManager;
			book.tabsPanel = ui.tabsPanel;
			book.firstGemClip = book.secondGemClip = book.disabledClip = book.confirmClip = new AudioClip();
			book.mainSpellPanel = UI("MainSpellPanel", panel);
			Transform main = book.mainSpellPanel.transform;
			ArgonSelectable[] buttons = new ArgonSelectable[SpellType.names.Length];
			for (int i = 0; i < buttons.Length; i++)
			{
				AssignImbuedGemButton button = UI(SpellType.names[i].Replace(" ", "") + "Button", main).AddComponent<AssignImbuedGemButton>();
				button.spellBook = book;
				button.spell = new SpellType(i);
				button.icon = UI("Icon", button.transform).AddComponent<Image>();
				button.frame = UI("Frame", button.transform).AddComponent<Image>();
				button.locked = UI("Locked", button.transform).AddComponent<Image>();
				button.spellNameText = LevelText("Name", button.transform, "");
				button.spellLevelText = LevelText("Level", button.transform, "");
				buttons[i] = button.gameObject.AddComponent<ArgonSelectable>();
				buttons[i].onSelect.AddListener(button.OnSelect);
				buttons[i].onDeselect.AddListener(button.OnDeselect);
				buttons[i].onClick.AddListener(button.OnClick);
			}
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].left = buttons[i % 3 == 0 ? i + 2 : i - 1];
				buttons[i].right = buttons[i % 3 == 2 ? i - 2 : i + 1];
				buttons[i].up = buttons[(i + 6) % 9];
				buttons[i].down = buttons[(i + 3) % 9];
			}
			ui.tabSelectables[1] = ui.GetComponent<GemCrafting>().firstSelectedAssignment = buttons[0];
			book.spellNameText = LevelText("SpellName", main, "");
			book.magicSchoolText = LevelText("MagicSchool", main, "");
			book.descriptionText = LevelText("Description", main, "");
			book.level2Text = LevelText("Level2", main, "");
			book.instructionsText = LevelText("Instructions", main, "");
			book.radiantStalk = SpellWandIcon(Collectables.RADIANT_STALK, main);
			book.vitalTwig = SpellWandIcon(Collectables.VITAL_TWIG, main);
			book.charredSwitch = SpellWandIcon(Collectables.CHARRED_SWITCH, main);

			book.confirmSpellAssignmentPanel = UI("ConfirmSpellPanel", panel);
			book.confirmSpellText = LevelText("ConfirmText", book.confirmSpellAssignmentPanel.transform, "");
			book.confirmSpellSelectable = LevelText("ConfirmButton", book.confirmSpellAssignmentPanel.transform, "Assign").gameObject.AddComponent<ArgonSelectable>();
			book.confirmSpellSelectable.onClick.AddListener(book.UpgradeSpell);
			book.confirmSpellSelectable.onCancel.AddListener(book.ExitUpgradeSpellConfirmation);
		}

		static WandIcon SpellWandIcon(Collectables wand, Transform parent)
		{
			return new WandIcon { wandType = wand, colorIcon = new Sprite(), greyIcon = new Sprite(), image = UI(wand.ToString(), parent).AddComponent<Image>() };
		}
	}
}
