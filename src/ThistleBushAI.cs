/*
 * Places bush transforms on terrain surface voxels around this object and damages the player who
 * stands near a bush. On enable it assigns bushes to every third top block within 8 voxels on each
 * axis, nearest first, and destroys itself if there are too few. It then waits for a local player
 * before starting two loops. One flags whether the player is within 20 units; the other strikes
 * each bush within 1.5 units of the player, pausing half a second after each strike.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using radium;

public class ThistleBushAI : MonoBehaviour {
	public Transform[] bushes;

	[Header("Attack Properties")]
	public Damage damage;

	public Transform particlePoint;
	public ParticleSystem attackDust;
	public AudioClip attackClip;
	AudioSource source;
	float attackVol = 0.5f;

	private IntVec3 pos;
	List<IntVec3> topBlocks = new List<IntVec3>();
	List<IntVec3> blocks = new List<IntVec3>();

	Transform player;
	LayerMask playerMask;
	bool playerNearBushes;

	void Awake() {
		source = SoundUtils.AddAudioSource(gameObject, true);
		playerMask = 1 << LayerMask.NameToLayer("Player");
	}

	void OnEnable() {
		StartCoroutine(SetupBushes());
		StartCoroutine(GetHandleToPlayer());
	}

	private IEnumerator SetupBushes() {
		TerrainManager terrain = TerrainManager.instance;

		pos = terrain.WorldSpaceToWorldVoxel(this.transform.position);
		int size = 8;
		IntVec3 box = new IntVec3(size, size, size);
		IntVec3 min = pos - box;
		IntVec3 max = pos + box;

		terrain.GetTopBlocksInBox(min, max, ref this.topBlocks);

		for(int i = 0; i < topBlocks.Count; i ++) {
			if(i % 3 == 0) {
				blocks.Add(topBlocks[i]);
			}
		}

		// Nearest-first by squared voxel distance, so bushes take the closest blocks; the
		// following Distinct keeps first occurrences in this order.
		blocks.Sort(delegate(IntVec3 a, IntVec3 b) {
			float aDist = (a - pos).SqLength();
			float bDist = (b - pos).SqLength();
			if(aDist < bDist) {
				return -1;
			} else if(aDist > bDist) {
				return 1;
			}
			return 0;
		});

		blocks = blocks.Distinct().ToList<IntVec3>();

		if(blocks.Count < bushes.Length) {
			Destroy(gameObject);
			yield break;
		}

		// Lifts each bush half a voxel above the converted block position.
		Vector3 offset = new Vector3(0, terrain.data.voxelSize * 0.5f, 0);

		for(int i = 0; i < bushes.Length; i ++) {
			bushes[i].transform.position = terrain.WorldVoxelToWorldSpace(blocks[i]) + offset;
		}
	}

	IEnumerator GetHandleToPlayer() {
		while(true) {
			if(LocalPlayerRegistry.instance.player == null) { yield return null; } 
			else { break; }
		}

		player = LocalPlayerRegistry.instance.player.transform;

		StartCoroutine(CheckPlayerNearby());
		StartCoroutine(DamagePlayer());
	} 

	IEnumerator CheckPlayerNearby() {
		while(true) {
			// While the player is near, this check runs every frame; at 20 or more units it runs
			// only every 2.5 seconds.
			if(Vector3.Distance(player.position, this.transform.position) < 20) {
				playerNearBushes = true;
				yield return null;
				continue;
			}

			playerNearBushes = false;
			yield return new WaitForSeconds(2.5f);
		}
	}

	IEnumerator DamagePlayer() {
		while(true) {
			if(!playerNearBushes) { yield return null; }

			for(int i = 0; i < bushes.Length; i ++) {
				if(Vector3.SqrMagnitude(player.position - bushes[i].position) <= 1.5f * 1.5f) {
					StartCoroutine(this.Attack(bushes[i].position + Vector3.up));
					yield return new WaitForSeconds(0.5f);
				}
			}

			yield return null;
		}
	}

	private IEnumerator Attack(Vector3 point) {
		source.pitch = Random.Range(0.5f, 2.0f);
		source.PlayOneShot(attackClip, attackVol);
		particlePoint.position = point;
		attackDust.Emit(150);
		AreaDamage.DamageSphere(point, playerMask, damage, 2, false);

		yield break;
	}
}
