using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SpellTest : LevelWorld
{
	/// <summary>
	/// Starts a small level of Florid Vale with the save edited (tutorial seen) and returns the
	/// player standing on the ship.
	/// </summary>
	FPSPlayer StartSmallLevel(System.Action<SaveLoad> edit)
	{
		PlayerPrefs.SetInt("tutorial_played", 1);
		LoadLevel(1, 6);
		edit(SaveLoad.instance);
		LevelStartingOnShip start = (LevelStartingOnShip)Object.FindObjectOfType(typeof(LevelStartingOnShip));
		typeof(LevelStartingOnShip).GetField("numChunkBeforeStart", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(start, 36);
		Type("wait 1");
		RunUntil(() => start.ready.activeSelf);
		Type("Return");
		RunUntil(() => LocalPlayerRegistry.instance.player != null);
		Type("wait 150");
		return LocalPlayerRegistry.instance.player;
	}

	/// <summary>
	/// Solid voxels in the cube of the given half side around a point.
	/// </summary>
	static int Solid(Vector3 at, int r)
	{
		TerrainManager terrain = TerrainManager.instance;
		radium.IntVec3 v = terrain.WorldSpaceToWorldVoxel(at);
		int n = 0;
		for (int x = -r; x <= r; x++)
			for (int y = -r; y <= r; y++)
				for (int z = -r; z <= r; z++)
					n += terrain.GetWorldVoxel(new radium.IntVec3(v.x + x, v.y + y, v.z + z)) != 0 ? 1 : 0;
		return n;
	}

	/// <summary>
	/// A 1000 hit point enemy, a one-metre box on the NPCs layer, at the given point.
	/// </summary>
	static Damageable Enemy(Vector3 at)
	{
		GameObject enemy = new GameObject("Enemy");
		enemy.layer = LayerMask.NameToLayer("NPCs");
		enemy.transform.position = at;
		enemy.AddComponent<BoxCollider>();
		Damageable target = enemy.AddComponent<Damageable>();
		enemy.AddComponent<AITarget>();
		target.maxHitPoints = target.hitPoints = 1000f;
		return target;
	}

	[Fact]
	public void HoldingChooseSpellPicksAnOwnedSpellOnTheWheel()
	{
		WandManager wand = StartSmallLevel(save => save.SetInt("zap_level", 1)).wandManager;
		Assert.Equal(0, wand.currentSpellIndex);

		// down-left points at the Zap slot; left at Spark Shot's, and Bolt's (down) is not owned
		Type("hold 10 Q J K");
		Assert.Equal(1, wand.currentSpellIndex);
		Assert.Equal("Zap", SpellSelector.instance.spellNameText.text);
		Assert.DoesNotContain("SpellPanel", Type("look"));
		Type("hold 10 Q K");
		Assert.Equal(1, wand.currentSpellIndex);
		Type("hold 10 Q J");
		Assert.Equal(0, wand.currentSpellIndex);

		// with every spell owned the keys' right points between Swarm and Block Shot; the mouse picks Swarm
		foreach (string key in SpellType.spellLevelKeys)
		{
			SaveLoad.instance.SetInt(key, 1);
		}
		Type("hold 10 Q L");
		Assert.Equal(5, wand.currentSpellIndex);
		Type("hold 20 Q mouse 1400 450");
		Assert.Equal(4, wand.currentSpellIndex);
	}

	[Fact]
	public void EachSpellSpendsItsAmmoAndStrikesTheTargetOrTheGround()
	{
		FPSPlayer player = StartSmallLevel(save =>
		{
			foreach (string key in SpellType.spellLevelKeys)
			{
				save.SetInt(key, 1);
			}
			save.SetInt("adamant", 200);
			save.SetInt("flamestone", 200);
		});
		// a quiet island: no more actors are seeded, and those out already are gone
		TerrainManager.instance.GetComponent<TerrainPrefabManager>().enabled = false;
		foreach (AITarget actor in Object.FindObjectsOfType<AITarget>().Where(t => t.targetType == TargetType.ENEMY))
		{
			Object.Destroy(actor.transform.root.gameObject);
		}

		// the player on a ledge over flat ground, an enemy 8 ahead, looking at the ground 5 ahead
		TerrainManager terrain = TerrainManager.instance;
		Vector3 at = Vector3.zero;
		for (int x = 16; x < 128; x += 4)
		{
			for (int z = 16; z < 120; z += 4)
			{
				float h = terrain.GetGroundHeight(new Vector3(x, 200, z));
				if (h > at.y && h > terrain.waterLevel && Enumerable.Range(1, 8).All(d => terrain.GetGroundHeight(new Vector3(x, 200, z + d)) == h))
				{
					at = new Vector3(x, h + 0.75f, z);
				}
			}
		}
		GameObject ledge = new GameObject("Ledge");
		ledge.layer = LayerMask.NameToLayer("Ship");
		ledge.transform.position = at + Vector3.up * 0.5f;
		ledge.AddComponent<BoxCollider>().size = new Vector3(3f, 1f, 3f);
		player.transform.position = at + Vector3.up * 2f;
		// a voxel over the ground, so the aim at it clears a voxel risen on the way (seen in runs)
		Damageable target = Enemy(at + new Vector3(0f, 1.25f, 8f));
		Type("wait 30");
		player.mouseLook.ForceFaceDirection(new Vector3(0f, -0.5f, 1f));
		int ground = Solid(at + new Vector3(0f, 0f, 5.5f), 4);

		// Bolt, Inferno and Flame Burst charge for 2, 5 and 5 seconds; Block Shot fires the voxel it
		// pulled in on release
		string[] keys = { "hold 30 X", "hold 5 X", "hold 110 X", "hold 30 X", "hold 30 X", "hold 80 X", "hold 60 X", "hold 270 X", "hold 270 X" };
		for (int i = 0; i < keys.Length; i++)
		{
			BaseSpell spell = player.wandManager.spells[i].GetComponent<BaseSpell>();
			player.wandManager.StartCoroutine(player.wandManager.SelectSpell(i));
			Type("wait 150");
			float ammo = spell.GetAmmo(), hitPoints = target.hitPoints;
			Type(keys[i]);
			Assert.True(spell.GetAmmo() < ammo, SpellType.names[i] + " spends nothing");
			Type("wait 200");
			Assert.True(target.hitPoints < hitPoints, SpellType.names[i] + " does no damage");
		}
		Assert.True(Solid(at + new Vector3(0f, 0f, 5.5f), 4) < ground - 10);
	}

	[Fact]
	public void AnImbuedGemRaisesTheSpellLevelAndWhatItFires()
	{
		FPSPlayer player = StartSmallLevel(save => save.SetInt("imbued_diamond", 1));
		Type("Tab");
		Type("wait 30");
		Type("Period");
		Type("wait 5");
		Assert.Contains("> SparkShotButton", Type("look"));
		Type("Return");
		Assert.Contains("ConfirmText: \"Assign an Imbued Diamond to Spark Shot Spell?\"", Type("look"));
		Type("Return");
		string book = Type("look");
		Assert.Contains("SpellName: \"Spark Shot 2\"", book);
		Assert.Contains("Instructions: \"Spell at Maximum Level.\"", book);
		Assert.Equal(2, SaveLoad.instance.GetInt("spark_shot_level"));
		Assert.Equal(0, LocalPlayerRegistry.instance.inventory.GetResourceAmount(Collectables.IMBUED_DIAMOND));

		// level 2 fires faster and for free
		Type("Comma");
		Type("Tab");
		Type("wait 30");
		float mana = player.GetMana();
		Type("hold 30 X");
		Assert.Equal(mana, player.GetMana());
		Assert.Equal(4, Object.FindObjectsOfType<BaseProjectile>().Count(p => p.name.StartsWith("SparkShot")));
	}

	[Fact]
	public void SpellsChosenAndPutAwayUnfiredLeaveNoTrace()
	{
		FPSPlayer player = StartSmallLevel(save =>
		{
			foreach (string key in SpellType.spellLevelKeys)
			{
				save.SetInt(key, 1);
			}
			save.SetInt("adamant", 200);
		});
		// an enemy at the world's origin, where a hit point never set lies
		Damageable target = Enemy(Vector3.zero);
		int debris = Object.FindObjectsOfType<TerrainDebris>().Length;

		// Zap, then Block Shot, then Spark Shot again
		foreach (int i in new[] { 1, 5, 0 })
		{
			player.wandManager.StartCoroutine(player.wandManager.SelectSpell(i));
			Type("wait 150");
		}
		Assert.Equal(1000f, target.hitPoints);
		Assert.Equal(debris, Object.FindObjectsOfType<TerrainDebris>().Length);
	}
}
