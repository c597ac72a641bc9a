/*
 * Tracks burning voxels as pooled flame objects keyed by voxel coordinate. HeatUpBlock creates or
 * reheats a flame, and LateUpdate cools every flame each frame, updates its glow and smoke, and
 * damages nearby NPCs and the player at intervals. Cold flames go back to the pool, a burn loop
 * plays at the nearest burning flame, and a light follows the hottest one. Awake builds the
 * collections and Start fetches the terrain and pool singletons, so HeatUpBlock depends on Start
 * having run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using radium;

public class HeatManager : MonoBehaviour {

	public static HeatManager instance;

	public static float MAX_TEMP = 2f;
	public static float DISSIPATION_RATE = 0.5f;
	public static float MAX_EMISSION = 30f;
	public static float DMG_INTERVAL = 0.5f;

	public Damage damage;
	public AudioLoopFader burnLoopFader;
	public Light heatLight;

	IntVec3 lastHottestVoxel;
	Dictionary<IntVec3,InfernoBlock> activeFlames;

	List<InfernoBlock> expiredFlames;

	ObjectPool pool;
	TerrainManager terrain;
	
	LayerMask layersToDamage;
	/// <summary>
	/// Lists everything already damaged this frame, so a target inside several flames is hit once
	/// per frame, not once per flame.
	/// </summary>
	List<Damageable> thingsDamaged;

	void Awake() {
		instance = this;
		activeFlames = new Dictionary<IntVec3, InfernoBlock>();
		expiredFlames = new List<InfernoBlock>();
		lastHottestVoxel = IntVec3.Zero();
		thingsDamaged = new List<Damageable>();

		// Builds a bitmask of the three named layers so OverlapSphere only returns colliders on
		// them.
		layersToDamage = (1<<LayerMask.NameToLayer("NPCs"))
		               | (1<<LayerMask.NameToLayer("NPCGhosts"))
         			    | (1<<LayerMask.NameToLayer("Player"));
	}

	void Start() {
		terrain = TerrainManager.instance;
		pool = ObjectPool.instance;
	}

	void LateUpdate() {

		Vector3 closestPos = Vector3.zero;
		float closestDist = Mathf.Infinity;
		bool soundPlaying = false;

		IntVec3 hottestVoxel = IntVec3.Zero();
		float hottestTemp = 0f;

		expiredFlames.Clear();

		thingsDamaged.Clear();

		foreach(InfernoBlock block in activeFlames.Values) {

			// Temperature keeps falling below zero, so a flame lingers at zero glow; at 0.5 per
			// second it takes 6 more seconds to reach -3 and expire.
			block.temperature -= DISSIPATION_RATE * Time.deltaTime;

			if (block.temperature > 0f) {
				soundPlaying = true;
				float dist = (block.gameObject.transform.position - transform.position).sqrMagnitude;
				if (dist < closestDist) {
					closestPos = block.gameObject.transform.position;
					closestDist = dist;
				}
			}

			if (block.temperature > hottestTemp) {
				hottestVoxel = block.voxel;
				hottestTemp = block.temperature;
			}

			// With MAX_TEMP 2, a temperature of 1 gives 0.5, so alpha 0.5 and emission strength 15
			// before gamma conversion; negative temperatures clamp to 0.
			float emissionPercent = Mathf.Max(0f, block.temperature / MAX_TEMP);

			Color c = Color.white;
			c.a = emissionPercent;
			block.mesh.material.color = c;

			Color emissionColor = new Color(1f,0.64f,0f);
			Color blockEmission = emissionColor * Mathf.LinearToGammaSpace(MAX_EMISSION * emissionPercent);
			block.mesh.material.SetColor("_EmissionColor", blockEmission);

			block.smoke.emissionRate = 6f * emissionPercent;
			block.smoke.enableEmission = block.temperature >= 0.2f;

			// Kill it
			if (block.temperature <= -3f) {
				// Removal is deferred to the loop below because activeFlames is being enumerated
				// here.
				expiredFlames.Add(block);
			}

			// Damage things
			if (block.temperature > 0f) {
				
				block.timeSinceDamage += Time.deltaTime;

				if (block.timeSinceDamage >= DMG_INTERVAL) {

					block.timeSinceDamage = 0f;

					Collider[] thingsHit = Physics.OverlapSphere(block.transform.position, 0.5f, layersToDamage);

					for (int i = 0; i < thingsHit.Length; i++) {
						Damageable d = Damageable.FindDamageable(thingsHit[i]);
						if (d && !thingsDamaged.Contains(d)) {
							thingsDamaged.Add(d);
							d.AddDamage(damage);
						}
					}
				}
			}
		}

		for (int i = 0; i < expiredFlames.Count; i++) {
			InfernoBlock block = expiredFlames[i];
			activeFlames.Remove(block.voxel);
			pool.AddObjectToPool(PooledType.SCORCH_FLAME, block.gameObject);
		}

		// closestPos is the burning flame nearest this manager's own transform.
		if (soundPlaying) {
			burnLoopFader.gameObject.transform.position = closestPos;
			burnLoopFader.play = true;
		} else {
			burnLoopFader.play = false;
		}

		// At MAX_TEMP 2 the target intensity is 11; the light eases toward it by at most 25 units
		// per second.
		float lightIntensity = Mathf.Max(0f, hottestTemp) * 5.5f;
		heatLight.intensity = Mathf.MoveTowards(heatLight.intensity, lightIntensity, Time.deltaTime * 25f);

		if (hottestVoxel != lastHottestVoxel) {
			IntVec3 newLightPos = terrain.FindClosestAirBlock(hottestVoxel, 2);
			heatLight.gameObject.transform.position = terrain.WorldVoxelToWorldSpace(newLightPos);
			lastHottestVoxel = newLightPos;
		}
	}

	public void HeatUpBlock(IntVec3 wsPos, float heat) {

		InfernoBlock block;
		if (!activeFlames.TryGetValue(wsPos, out block)) {
			Vector3 pos = terrain.WorldVoxelToWorldSpace(wsPos);
			GameObject flame = pool.GetObjectFromPool(PooledType.SCORCH_FLAME, pos, true);
			block = flame.GetComponent<InfernoBlock>();
			block.temperature = 0.1f;
			// A random starting phase staggers damage ticks so new flames don't all deal damage on
			// the same frame.
			block.timeSinceDamage = UnityEngine.Random.Range(0f,DMG_INTERVAL);
			block.voxel = wsPos;
			activeFlames[wsPos] = block;
		}

		// A flame that has cooled below zero restarts from 0.1 rather than from its negative
		// value: at -1 with 0.5 heat it ends at 0.6, then is capped at MAX_TEMP.
		block.temperature = Mathf.Max(0.1f, block.temperature);
		block.temperature += heat;
		block.temperature = Mathf.Min(MAX_TEMP, block.temperature);
	}
}
