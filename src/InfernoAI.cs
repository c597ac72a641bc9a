/*
 * A pooled, turret-like projectile. When fired, it picks an air voxel near a point 3 units along
 * the aim direction as its home, floats there, and keeps launching pooled shots at the closest
 * target its AIVision reports. It grows in over two seconds, starts attacking after a quarter
 * second, and kills itself through its Damageable once timeToExpire passes. OnDie then plays the
 * death effects and returns it to the pool four seconds later. ResetPoolState clears per-life
 * flags and timers for reuse.
 */
using UnityEngine;
using System.Collections;

public class InfernoAI : MonoBehaviour, IProjectile{
	public AIVision vision;
	PotentialTarget currentTarget;
	public GameObject deathEffect;
	public GameObject effects;

	public PooledType pooledType = PooledType.INFERNO_AI;
	public PooledType projectileType = PooledType.INFERNO_SHOT;

	Vector3 home;
	bool atHome;
	bool dead;

	public float secondsPerAttack = 0.2f;
	float timeSinceAttack;
	float timeAlive;
	[HideInInspector]
	public float timeToExpire = 30f;
	
	[HeaderAttribute("Audio")]
	public AudioClip spawnClip;
	public AudioClip dieClip;
	public AudioClip loopClip;
	AudioSource source;
    AudioLoopFader loopFader;
	float spawnVolume = 1.0f;
	float dieVolume = 1.0f;
	
	void Awake(){
		source = SoundUtils.AddAudioSource(gameObject, true);
		loopFader = SoundUtils.AddLoopFader(gameObject, loopClip, true, 0.2f, 0.2f);
		loopFader.loopingSource.volume = 0.25f;
	}
	
	void OnEnable(){
		StartCoroutine(ScaleUp());
	}

	/// <summary>
	/// Scale grows linearly from 1 toward 9 over 2 s; at 1 s it is 1 + 0.5 × 8 = 5. The last frame
	/// can pass slightly beyond 9 because timeScaling may exceed 2.
	/// </summary>
	IEnumerator ScaleUp(){
		float timeScaling = 0;
		Vector3 scale = new Vector3(8, 8, 8);
		transform.localScale = Vector3.one;
		GetComponent<MeshRenderer>().enabled = true;

		while(true){
			timeScaling += Time.deltaTime;
			transform.localScale = Vector3.one + timeScaling/2f * scale;
			if(timeScaling >= 2){
				break;
			}else{
				yield return null;
			}
		}
	}

	// Update is called once per frame
	void Update (){
		// During the 4 s death delay, dead stops movement, attacks and the expiry check, so Kill
		// is not reached again.
		if(dead) return;
		
		MoveTowardsHome();
		Attack();
		
		CheckIfDead();		
	}

	void MoveTowardsHome(){
		if(atHome) return;
		
		// Moves 3 units per second. It counts as home within about 0.71 units, since the squared
		// distance is compared to 0.5.
		transform.position = Vector3.MoveTowards(transform.position, home, Time.deltaTime * 3f);
		atHome = (transform.position - home).sqrMagnitude < 0.5f;
	}
	
	void Attack(){
		// timeAlive is advanced in CheckIfDead, which runs after Attack in Update.
		if(timeAlive < 0.25) return;
		effects.SetActive(true);
		
		timeSinceAttack += Time.deltaTime;
		currentTarget = vision.GetClosestActiveTarget();
		
		// The timer keeps growing while no target is visible, so a target that appears after a
		// wait is shot at once.
		if(timeSinceAttack > secondsPerAttack && currentTarget != null){
			timeSinceAttack = 0;
			LaunchProjectile(transform.position, currentTarget.target.transform.position, currentTarget.target.transform);
		}
	}
	
	public void OnDie(){
		StartCoroutine(Die());
	}
	
	IEnumerator Die(){
		dead = true;
		loopFader.play = false;
		gameObject.BroadcastMessage("TurnOff", SendMessageOptions.DontRequireReceiver);
		deathEffect.SetActive(true);
		
		GetComponent<MeshRenderer>().enabled = false;
		source.PlayOneShot(dieClip, dieVolume);
		
		yield return new WaitForSeconds(4);
		ObjectPool.instance.AddObjectToPool(pooledType, gameObject);
	}
	
	void CheckIfDead(){
		timeAlive += Time.deltaTime;
		
		if(timeAlive >= timeToExpire){
			GetComponent<Damageable>().Kill();
		}
	}

	public void Fire(Vector3 origin, Vector3 targetPos, Transform target, Vector3 inSpread, bool autoTrajectory){
		transform.position = origin;
		Vector3 normal = (targetPos - origin).normalized;
		
		TerrainManager terrain = TerrainManager.instance;
		// The spot 3 units ahead is converted to voxel coordinates, and the closest air block to
		// it becomes home.
		radium.IntVec3 potentialHome = terrain.WorldSpaceToWorldVoxel(transform.position + 3*normal);
		radium.IntVec3 target_home = terrain.FindClosestAirBlock(potentialHome, 10);
		home = terrain.WorldVoxelToWorldSpace(target_home);
		
		source.PlayOneShot(spawnClip, spawnVolume);
		loopFader.play = true;
	}
	
	public void ResetPoolState(){
		atHome = false;
		dead = false;
		timeSinceAttack = 0;
		timeAlive = 0;
		deathEffect.SetActive(false);
		GetComponent<Damageable>().ResetPoolState();
	}

    public void LaunchProjectile(Vector3 startPos, Vector3 targetPos, Transform targetObj){
        float spreadAmount = 0.05f;
        GameObject go = ObjectPool.instance.GetObjectFromPool(projectileType);
        Vector3 spread;
	    spread.x = Random.Range( -spreadAmount, spreadAmount );
	    spread.y = Random.Range( -spreadAmount, spreadAmount );
	    spread.z = Random.Range( -spreadAmount, spreadAmount );
	    IProjectile[] projectiles = go.GetComponents<IProjectile>();
	    foreach(IProjectile projectile in projectiles){
		    // Shots are fired with autoTrajectory true and a random spread of ±0.05 per axis.
		    projectile.Fire(startPos, targetPos, targetObj, spread, true);
        }
    }
}
