/*
 * Performs the knight's attack effects. InfernoAttack fires a pooled inferno upward from its
 * point, SlashHit shows the slash impact effects for 3.5 seconds, and CastAttack fires a pooled
 * fire shot at the knight's current target.
 */
using UnityEngine;
using System.Collections;

public class HellKnightCallbacks : MonoBehaviour {

	public HellKnightAI hellKnight;

	public Transform infernoPoint;
	public Transform castPoint;

	public GameObject slashImpactEffects;

	public void InfernoAttack() {
		GameObject inferno = ObjectPool.instance.GetObjectFromPool(PooledType.ENEMY_INFERNO, infernoPoint.position, true);
		InfernoAI startAndMove = inferno.GetComponent<InfernoAI>();
		// The inferno aims one unit straight up from its spawn point and gets no target transform.
		startAndMove.Fire(infernoPoint.position, infernoPoint.position + Vector3.up, null, Vector3.zero, false);
	}

	public void SlashHit() {
		StartCoroutine(SlashImpact());
	}

	private IEnumerator SlashImpact() {
		slashImpactEffects.SetActive(true);
		yield return new WaitForSeconds(3.5f);
		slashImpactEffects.SetActive(false);
	}

	public void CastAttack() {
		if (hellKnight.currentTarget == null) {
			return;
		}

		// Each axis of the hit offset is random within plus or minus 0.05, giving a slight spread
		// around the target.
		float accuracy = 0.05f;

		GameObject fireShot = ObjectPool.instance.GetObjectFromPool(PooledType.FIRE_SHOT);

		Vector3 relativeHitPos;
		relativeHitPos.x = Random.Range(-accuracy, accuracy);
		relativeHitPos.y = Random.Range(-accuracy, accuracy);
		relativeHitPos.z = Random.Range(-accuracy, accuracy);

		IProjectile[] projectiles = fireShot.GetComponents<IProjectile>();

		// Every projectile component on the pooled shot is fired with the same start, target and
		// offset.
		foreach (IProjectile projectile in projectiles) {
			projectile.Fire(castPoint.position, hellKnight.currentTarget.target.transform.position, hellKnight.currentTarget.target.transform, relativeHitPos, true);
		}
	}
}
