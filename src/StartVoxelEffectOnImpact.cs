/*
 * OnImpact starts a fire-manager system of the chosen type here.
 */
using UnityEngine;

public class StartVoxelEffectOnImpact : MonoBehaviour {

	public VoxelEffectType type;

	public void OnImpact(){
		FireManager.instance.StartNewSystem(transform.position, type);
	}
}
