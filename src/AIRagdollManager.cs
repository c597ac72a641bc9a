/*
 * Switches an enemy's child rigidbodies between an animated pose and a physics ragdoll. They are
 * made kinematic with gravity off in Start and each OnEnable; OnDie releases them, disables
 * dynamic bones, enables terrain colliders and moves the hierarchy to the Ragdolls layer, and
 * ResetPoolState reverses all of that so the object can be reused from a pool.
 */
using UnityEngine;

public class AIRagdollManager : MonoBehaviour 
{
	void Start()
	{
		DisableRagdoll();
	}

	void OnEnable()
	{
		DisableRagdoll();
	}

	void DisableRagdoll()
	{
		Rigidbody[] rigidbodies = GetComponentsInChildren<Rigidbody>();
		foreach(Rigidbody rb in rigidbodies)
		{
			rb.useGravity = false;
			rb.isKinematic = true;
			rb.velocity = Vector3.zero;
			rb.maxDepenetrationVelocity = 1f;
		}
	}

	public void OnDie()
	{
		Rigidbody[] rigidbodies = GetComponentsInChildren<Rigidbody>();
		foreach(Rigidbody rb in rigidbodies)
		{
			rb.useGravity = true;
			rb.isKinematic = false;
			rb.velocity = Vector3.zero;
			// Velocity is cleared on release, and the depenetration speed drops to 0.1 from the 1
			// used while frozen.
			rb.maxDepenetrationVelocity = 0.1f;
		}

		// dynamic bones
		DynamicBone[] dynamicBones = GetComponentsInChildren<DynamicBone>();
		foreach(DynamicBone db in dynamicBones)
		{
			db.enabled = false;
		}

		TerrainCollisionGenerator[] terrainColliders = GetComponentsInChildren<TerrainCollisionGenerator>(); 
		foreach(TerrainCollisionGenerator tcg in terrainColliders)
		{
			tcg.enabled = true;
		}
		int layerIndex = LayerMask.NameToLayer("Ragdolls");
		SetLayerRecursively(gameObject, layerIndex);
	}

	public static void SetLayerRecursively(GameObject obj, int layer)
	{
		obj.layer = layer;
		// Passing true includes inactive children, and the list also holds the object's own
		// transform, so the root is set twice.
		foreach (Transform child in obj.transform.GetComponentsInChildren<Transform>(true)) 
		{
			child.gameObject.layer = layer;
		}
	}

	public void ResetPoolState()
	{
		int layerIndex = LayerMask.NameToLayer("NPCs");
		SetLayerRecursively(gameObject, layerIndex);

		DisableRagdoll();
		
		DynamicBone[] dynamicBones = GetComponentsInChildren<DynamicBone>();
		foreach(DynamicBone db in dynamicBones)
		{
			db.enabled = true;
		}
		
		TerrainCollisionGenerator[] terrainColliders = GetComponentsInChildren<TerrainCollisionGenerator>();
		foreach(TerrainCollisionGenerator tcg in terrainColliders)
		{
			tcg.enabled = false;
		}
	}
}
