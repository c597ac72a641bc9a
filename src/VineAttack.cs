/*
 * Raises a set of attack vines from the terrain around a position and damages the player when near
 * them. An attack samples top blocks around the point, keeps every sixth one, and starts a
 * staggered coroutine per vine that runs its rise, strike window, retreat and hide while counting
 * active and attacking vines. Two coroutines started in OnEnable track the player's distance to
 * the origin and apply damage near attacking vines; OnDisable stops them and resets the counts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; 
using radium;

public class VineAttack : MonoBehaviour 
{
	public AttackVine[] vines;
	public bool attack;

	public AudioClip startClip;
	float startVolume = 1f;
	public AudioClip endClip;
	public AudioClip attackClip;
	float attackVol = 1f;

	[Header("Rand Swish Audio")]
	public AudioClip[] swishClips;
	RandomAudioPlayer swishPlayer;

	List<IntVec3> topBlocks;
	List<IntVec3> blocks;
	TerrainManager terrain;

	bool playerNear;
	Transform player;
	[HideInInspector]
	public int activeVines = 0;
	int attackingVines = 0;
	LayerMask playerMask;
	Damage damage;
	Vector3 attackOrigin;

	void Start()
	{
		terrain = TerrainManager.instance;
		topBlocks = new List<IntVec3>();
		blocks = new List<IntVec3>();

		swishPlayer = new RandomAudioPlayer(this.gameObject, true, swishClips);
		swishPlayer.minDelay = 0.1f;
		swishPlayer.maxDelay = 0.4f;
		swishPlayer.minVol = 1f;
		swishPlayer.maxVol = 1.5f;

		for(int i = 0; i < vines.Length; i++)
		{
			vines[i].source = SoundUtils.AddAudioSource(vines[i].prefabRoot.gameObject, true);
		}
		playerMask = 1 << LayerMask.NameToLayer("Player");

		damage.amount = 20f;
		damage.type = DamageType.BLUDGEON;
	}

	void OnEnable()
	{
		StartCoroutine(CheckPlayerNearby());
		StartCoroutine(DamagePlayer());
	}

	/// <summary>
	/// Disabling stops the vine coroutines, so their counts and raised vines are cleared here.
	/// </summary>
	void OnDisable()
	{
		StopAllCoroutines();
		activeVines = 0;
		attackingVines = 0;
		for(int i = 0; i < vines.Length; i++)
		{
			vines[i].attacking = false;
			if(vines[i].prefabRoot != null)
				vines[i].prefabRoot.SetActive(false);
		}
	}

	void Update()
	{
		// While vines are still active the flag stays set, so the attack starts as soon as the
		// last vine hides.
		if(attack && activeVines <= 0) // trigger by animation
		{
			AttackPosition(transform.position);
			attack = false; // reset
		}

		if(activeVines > 0)
		{
			swishPlayer.Update();
		}
	}

	public void AttackPosition(Vector3 position)
	{
		StartCoroutine(LaunchAttack(position));
	}

	IEnumerator LaunchAttack(Vector3 position)
	{
		transform.position = position;
		attackOrigin = position;
		player = LocalPlayerRegistry.instance.player.transform;

		IntVec3 pos = terrain.WorldSpaceToWorldVoxel(attackOrigin);
		terrain.GetTopBlocks(pos, 6, ref topBlocks);

		blocks.Clear();
		for(int i = 0; i < topBlocks.Count; i++)
		{
			// Keeps indices 0, 6, 12 and so on; for example, 30 top blocks give 5 spots, and vines
			// beyond that count are not raised.
			if(i%6 != 0)
				continue;
			blocks.Add(topBlocks[i]);
		}

		Vector3 offset = new Vector3(0,terrain.voxelSize*0.5f, 0); // up by half a block
		Vector3 randRotation = new Vector3();
		for(int i = 0; i < vines.Length; i++)
		{
			if(i >= blocks.Count)
				break;
	
			vines[i].prefabRoot.SetActive(true);
			vines[i].prefabRoot.transform.position = terrain.WorldVoxelToWorldSpace(blocks[i]) + offset;
			vines[i].animator.SetTrigger("reset");
			vines[i].dynamicBone.enabled = false;

			// The integer Range excludes 3, so the turn is 0, 90 or 180 degrees, added to the
			// vine's current rotation.
			randRotation.y = Random.Range(0,3)*90f;
			vines[i].prefabRoot.transform.Rotate(randRotation);

			StartCoroutine(SingleVineAttack(vines[i]));
				
			yield return new WaitForSeconds(Random.Range(0.1f, 0.3f));
		}
	}

	/// <summary>
	/// Per vine: a 0.25 s wait, rise, 0.75 s, a strike window of 2 to 5 s, retreat, then 6 s before
	/// hiding; activeVines covers the whole span, attackingVines only the strike window.
	/// </summary>
	IEnumerator SingleVineAttack(AttackVine v)
	{
		activeVines += 1;

		yield return new WaitForSeconds(0.25f);

		v.animator.SetTrigger("attack_start");
		v.source.pitch = Random.Range(0.5f, 2.5f);
		v.source.PlayOneShot(startClip, startVolume);
		v.dirt.Emit(40);

		yield return new WaitForSeconds(0.75f);
		
		v.dynamicBone.enabled = true;

		v.attacking = true;
		attackingVines += 1;

		yield return new WaitForSeconds(Random.Range(2f, 5f));

		v.animator.SetTrigger("attack_stop");
		v.attacking = false;
		attackingVines -= 1;
		v.source.PlayOneShot(endClip, startVolume);

		yield return new WaitForSeconds(3f);
		v.dirt.Emit(40);

		yield return new WaitForSeconds(3f);
		activeVines -= 1;
		v.prefabRoot.SetActive(false);
	}

	IEnumerator CheckPlayerNearby()
	{
		while(true)
		{
			if(player == null || activeVines <= 0)
			{
				yield return null;
				continue;
			}

			if(Vector3.SqrMagnitude(player.position - attackOrigin) < 400) // 20m
			{
				playerNear = true;
				yield return null;
				continue;
			}
			playerNear = false;
			// A farther player is rechecked only every 2.5 seconds.
			yield return new WaitForSeconds(2.5f);
			continue;
		}
	}

	IEnumerator DamagePlayer()
	{
		while(true)
		{
			if(!playerNear)
			{
				yield return null;
			}
			if(activeVines <= 0)
			{
				yield return null;
			}

			for(int i = 0; i < vines.Length; i++)
			{
				if(!vines[i].prefabRoot.activeSelf)
					continue;
				if(!vines[i].attacking)
					continue;

				// A squared distance of 4.25 means within about 2.06 units; after a hit it waits
				// half a second before checking the next vine.
				if(Vector3.SqrMagnitude(player.position - vines[i].prefabRoot.transform.position) <= 4.25f)
				{
					Attack(vines[i]);
					yield return new WaitForSeconds(0.5f);
				}
			}

			yield return null;
		}
	}

	void Attack(AttackVine v)
	{
		v.source.pitch = Random.Range(0.5f, 2f);
		v.source.PlayOneShot(attackClip, attackVol);

		Vector3 attackPosition = v.prefabRoot.transform.position + Vector3.up;
		AreaDamage.DamageSphere(attackPosition, playerMask, damage, 2f, false);
	}


}
