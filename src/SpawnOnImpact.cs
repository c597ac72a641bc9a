/*
 * Takes an object of the chosen pooled type from the shared pool at this position whenever
 * OnImpact is called.
 */
using UnityEngine;

public class SpawnOnImpact : MonoBehaviour {

	public PooledType objToSpawn;
	
	public void OnImpact() {
		
		ObjectPool.instance.GetObjectFromPool(objToSpawn, transform.position, true);
		
	}
}
