/*
 * Opens a pooled chest: a sound and animation play, half a second later loot is queued and
 * sprayed, and ten seconds after that the chest's parent returns to the pool. ResetPoolState
 * rearms the animator and collider for reuse.
 */
using UnityEngine;
using System.Collections;

public class TreasureChest : MonoBehaviour 
{
	public Animator animator;
	public AudioClip openClip;
	public SprayLoot loot;
	public GameObject deathEffect;

	private AudioSource source;

	void Start()
	{
		source = gameObject.AddComponent<AudioSource>();
		source.loop = false;
		// spatialBlend 0 plays the opening sound in 2D, at full volume wherever the listener is.
		source.spatialBlend = 0;
		source.volume = 1f;
		source.rolloffMode = AudioRolloffMode.Linear;
		source.maxDistance = 25f;
	}

	public void OpenChest()
	{
		StartCoroutine(Open());
	}

	IEnumerator Open()
	{
		source.PlayOneShot(openClip);
		animator.SetTrigger("open");
		// The collider stays off until ResetPoolState, so an opened chest offers no further
		// collision.
		gameObject.GetComponent<BoxCollider>().enabled = false;
		yield return new WaitForSeconds(0.5f);

		int currentBiome = SaveLoad.instance.GetInt("current_level_biome");

		// Each saved flag adds a guaranteed drop only when missing; the charred switch, like the
		// ruby drops, also needs current_level_biome above 4.
		bool hasVitalTwig = SaveLoad.instance.GetAsBool("vital_twig");
		if (!hasVitalTwig)
		{
			LootDrop wandDrop  = new LootDrop(PooledType.VITAL_TWIG, 1, 100);
			wandDrop.ignoreProbability = true;
			loot.AddLoot(wandDrop);
		}

		bool hasCharredSwitch = SaveLoad.instance.GetAsBool("charred_switch");
		if(currentBiome > 4 && !hasCharredSwitch)
		{
			LootDrop wandDrop  = new LootDrop(PooledType.CHARRED_SWITCH, 1, 100);
			wandDrop.ignoreProbability = true;
			loot.AddLoot(wandDrop);
		}

		loot.AddLoot(new LootDrop(PooledType.SPIRIT_DUST, true, 2, 4));
		loot.AddLoot(new LootDrop(PooledType.DIAMOND_SHARD, true, 1, 3));
		loot.AddLoot(new LootDrop(PooledType.DIAMOND_GEMSTONE, 1, 10));
		loot.AddLoot(new LootDrop(PooledType.EMERALD_SHARD, true, 1, 3));
		loot.AddLoot(new LootDrop(PooledType.EMERALD_GEMSTONE, 1, 10));
		if(currentBiome > 4)
		{
			loot.AddLoot(new LootDrop(PooledType.RUBY_SHARD, true, 1, 3));
			loot.AddLoot(new LootDrop(PooledType.RUBY_GEMSTONE, 1, 10));		
		}
		loot.TriggerLoot();
		yield return new WaitForSeconds(2f);
		deathEffect.SetActive(true);
		yield return new WaitForSeconds(8f);		
		ObjectPool.instance.AddObjectToPool(PooledType.TREASURE_CHEST, transform.parent.gameObject);
	}

	public void ResetPoolState()
	{
		animator.SetTrigger("restart");
		gameObject.GetComponent<BoxCollider>().enabled = true;
	}
}
