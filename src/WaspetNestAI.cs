/*
 * Spawns a waspet at spawnPoint every five seconds while the nest still has hit points, draining
 * pending damage each frame. A dead nest stops both.
 */
using UnityEngine;

public class WaspetNestAI : MonoBehaviour {


    public GameObject waspetPrefab;
    public Damageable damageable;
    public Transform spawnPoint;

    public float timeSinceSpawned;
    public int numWaspets = 5;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (damageable.hitPoints <= 0f) {
            return;
        }

        this.damageable.TakeAllDamage();
        timeSinceSpawned += Time.deltaTime;
        if (timeSinceSpawned > 5f) {
            timeSinceSpawned = 0;
            // Spawned waspets are not parented under the nest.
            Object.Instantiate(waspetPrefab, this.spawnPoint.position, Quaternion.identity);
        }
	}
}
