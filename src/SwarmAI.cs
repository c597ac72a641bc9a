/*
 * Runs a wasp swarm tied to a home transform. Registered wasps are kept in a list, and vision
 * supplies the closest target only while at least one wasp remains. An idle and attack state
 * machine steers the shared voxelMovement. Each frame it also bobs wing joints through
 * phase-shifted sine poses and, at most once per damageDelay, kills the first wasp found within
 * damageDistance of the target. The looping swarm sound plays while the list is non-empty.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SwarmAI : MonoBehaviour {
	[Header("Home Location")]
	public Transform home;

	public VoxelMovement voxelMovement;
	public AIVision vision;

	[Header("Flocking")]
	public Flock flock;
	List<SwarmWasp> wasps;
	Vector3[] poses;

	[Header("Audio")]
	public AudioClip swarmLoop;
	AudioLoopFader loopSource;
	float timeSinceDamaged;
	private float damageDistanceSq;

	[HideInInspector]
	public PotentialTarget currentTarget;

	[HideInInspector]
	public PotentialTarget targetToAttack;

	StateMachine stateMachine;

	public float wingMag = 0.15f;
	public float wingFreq = 25.0f;
	int numPoses = 5;
	float damageDelay = 0.5f;
	float damageDistance = 2.5f;

	void Awake() {
		loopSource = SoundUtils.AddLoopFader(gameObject, swarmLoop, true, 0.5f, 0.25f);
		loopSource.loopingSource.maxDistance = 45;
		// Stored squared so UpdateDamage can compare against sqrMagnitude; 2.5 gives 6.25.
		damageDistanceSq = damageDistance * damageDistance;
	}

	void Start() {
		wasps = new List<SwarmWasp>();
		poses = new Vector3[numPoses];
		for(int i = 0; i < numPoses; i ++) {
			poses[i] = new Vector3();
		}

		stateMachine = new StateMachine(this);
		stateMachine.AddState(new SwarmIdle());
		stateMachine.AddState(new SwarmAttack());
	}

	void Update() {
		if(home == null) return;

		if(wasps.Count <= 0) {
			currentTarget = null;
		} else {
			currentTarget = vision.GetClosestActiveTarget();
		}

		stateMachine.Update();
		UpdateWingAnimation();
		UpdateDamage();
	}

	void UpdateDamage() {
		timeSinceDamaged += Time.deltaTime;

		if(timeSinceDamaged < damageDelay || currentTarget == null || !currentTarget.target.targetActive) return;

		Vector3 pos = currentTarget.target.transform.position;
		for(int i = 0; i < wasps.Count; i ++) {
			float distSq = (pos - wasps[i].transform.position).sqrMagnitude;
			if(distSq <= damageDistanceSq) {
				wasps[i].GetComponent<Damageable>().Kill();
				timeSinceDamaged = 0;
				break;
			}
		}
	}

	void UpdateWingAnimation() {
		if(wasps.Count <= 0) {
			return;
		}
		
		for(int i = 0; i < numPoses; i++) {
			poses[i] = new Vector3(0, Mathf.Sin ((Time.time + (i + 0.2f)) * wingFreq) * wingMag, 0);
		}

		for(int i = 0; i < wasps.Count; i++) {
			// Wasps share the five poses in turn, so wasp 7 uses pose 2.
			wasps[i].wingJoint.localPosition = poses[i % numPoses];
		}
	}

	public void AddWasp(SwarmWasp wasp) {
		wasp.swarm = this;
		wasps.Add(wasp);
		loopSource.play = true;
	}

	public void RemoveWasp(SwarmWasp wasp) {
		flock.RemoveActor(wasp.transform);
		wasps.Remove(wasp);

		loopSource.play = wasps.Count > 0;
	}
}
