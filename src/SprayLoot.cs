/*
 * Spawns pooled loot pickups that burst out of an origin point when the object dies. Awake fills a
 * list of LootDrop entries from the chosen bundle, and AddLoot can append more. OnDie starts a
 * coroutine that decides how many of each entry to spawn and takes each item from ObjectPool. It
 * lifts each item above the origin and launches it with a random sideways and fixed upward
 * velocity, one item every 0.05 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One loot entry. In Spray, ignoreProbability gives exactly numDrops. Otherwise useMinMax draws a
/// count from min to max inclusive. Otherwise each of numDrops rolls succeeds with
/// perDropProbability percent.
/// </summary>
[System.Serializable]
public class LootDrop {
    public PooledType type;
    public bool useMinMax;
    public bool ignoreProbability;
    public int numDrops = 1;
    public int perDropProbability = 10;
    public int min = 1;
    public int max = 2;

    public LootDrop(PooledType lootType, int num, int prob) {
        type = lootType;
        numDrops = num;
        perDropProbability = prob;
    }

    /// <summary>
    /// This constructor always selects min/max mode.
    /// </summary>
    public LootDrop(PooledType lootType, bool doMinMax, int inMin, int inMax) {
        type = lootType;
        useMinMax = true;
        min = inMin;
        max = inMax;
    }
}

public class SprayLoot : MonoBehaviour {

    [Header("Loot Spawned OnDie")]
    public Transform origin;
    public LootBundle bundle;
    private List<LootDrop> loot;

    private static float randForce = 2f;
    private static float vertForce = 6.5f;

	private void Awake(){
        if (this.origin == null) {
            this.origin = this.transform;
        }

        loot = new List<LootDrop>();
        switch (this.bundle) {
        case LootBundle.SUPER_EASY:
            loot.Add( new LootDrop(PooledType.SPIRIT_DUST, true, 1, 2 ));
            loot.Add( new LootDrop(PooledType.DIAMOND_SHARD, 1, 2 ));
            loot.Add( new LootDrop(PooledType.EMERALD_SHARD, 1, 2 ));
            break;
        case LootBundle.EASY_ENEMY:
            loot.Add( new LootDrop(PooledType.SPIRIT_DUST, true, 2 ,3 ));
            loot.Add( new LootDrop(PooledType.DIAMOND_SHARD, 5, 2 ));
            loot.Add( new LootDrop(PooledType.EMERALD_SHARD, 5, 2 ));
            loot.Add( new LootDrop(PooledType.RUBY_SHARD, 1, 2 ));
            break;
        case LootBundle.MED_ENEMY:
            loot.Add( new LootDrop(PooledType.SPIRIT_DUST, true, 5, 6 ));
            loot.Add( new LootDrop(PooledType.DIAMOND_SHARD, 8, 2 ));
            loot.Add( new LootDrop(PooledType.EMERALD_SHARD, 8, 2 ));
            loot.Add( new LootDrop(PooledType.RUBY_SHARD, 8, 2 ));
            loot.Add( new LootDrop(PooledType.EMERALD_GEMSTONE, 1, 1 ));
            loot.Add( new LootDrop(PooledType.DIAMOND_GEMSTONE, 1, 1 ));
            loot.Add( new LootDrop(PooledType.RUBY_GEMSTONE, 1, 1 ));
            break;
        case LootBundle.HARD_ENEMY:
            loot.Add( new LootDrop(PooledType.SPIRIT_DUST, true, 7, 10 ));
            loot.Add( new LootDrop(PooledType.DIAMOND_SHARD, 8, 5 ));
            loot.Add( new LootDrop(PooledType.EMERALD_SHARD, 8, 5 ));
            loot.Add( new LootDrop(PooledType.RUBY_SHARD, 8, 5 ));
            loot.Add( new LootDrop(PooledType.EMERALD_GEMSTONE, 1, 1 ));
            loot.Add( new LootDrop(PooledType.DIAMOND_GEMSTONE, 1, 1 ));
            loot.Add( new LootDrop(PooledType.RUBY_GEMSTONE, 1, 1 ));
            break;
        default:
            break;
        }
        // Boss bundles fall to the switch's default branch and get their entries here instead.
        if( bundle == LootBundle.EASY_BOSS ||
            bundle == LootBundle.MED_BOSS ||
            bundle == LootBundle.HARD_BOSS){
            loot.Add( new LootDrop(PooledType.SPIRIT_DUST, true, 5, 10 ));
            loot.Add( new LootDrop(PooledType.DIAMOND_SHARD, 3, 20 ));
            loot.Add( new LootDrop(PooledType.RUBY_SHARD, 3, 20 ));
            loot.Add( new LootDrop(PooledType.EMERALD_SHARD, 3, 20 ));
            loot.Add( new LootDrop(PooledType.EMERALD_GEMSTONE, 1, 10 ));
            loot.Add( new LootDrop(PooledType.RUBY_GEMSTONE, 1, 10 ));
            loot.Add( new LootDrop(PooledType.DIAMOND_GEMSTONE, 1, 10 ));
        }

	}

    /// <summary>
    /// Must run after Awake, which creates the list.
    /// </summary>
    public void AddLoot(LootDrop lootDrop) {
        loot.Add(lootDrop);
    }

    public void TriggerLoot() {
        this.StartCoroutine("Spray");
    }

    private void OnDie(){
        TriggerLoot();
	}

    private IEnumerator Spray() {
        Vector3 p = Vector3.zero;

        for (int i = 0; i < loot.Count; ++i) {

            int numToDrop = 0;
            // ignoreProbability is checked first, so it wins over useMinMax when both are set.
            if (loot[i].ignoreProbability) {
                numToDrop = loot[i].numDrops;
            } else if (loot[i].useMinMax) {
                // max + 1 because int Random.Range excludes its max; e.g. min 2, max 3 yields 2 or
                // 3.
                numToDrop = Random.Range(loot[i].min, loot[i].max + 1);
            } else {
                for (int j = 0; j < loot[i].numDrops; ++j) {
                    // r is 0 to 99, so perDropProbability reads as a percent; e.g. numDrops 5 with
                    // probability 2 gives each of five rolls a 2 percent chance, for 0 to 5 items.
                    int r = Random.Range(0, 100);
                    if (r < loot[i].perDropProbability) {
                        numToDrop += 1;
                    }
                }
            }

            for (int n = 0; n < numToDrop; ++n) {
                GameObject obj = ObjectPool.instance.GetObjectFromPool(loot[i].type);
                p = this.origin.position;
                p.y += 0.75f;
                obj.transform.position = p;
                Rigidbody body = obj.GetComponent<Rigidbody>();
                Vector3 force = new Vector3(Random.Range( -randForce, randForce ),
                                            vertForce,
                                            Random.Range( -randForce, randForce ));
                // VelocityChange ignores mass, so each item leaves at 6.5 upward plus up to 2
                // either way on x and z.
                body.AddForce(force, ForceMode.VelocityChange);
                // Items are released one at a time, 0.05 seconds apart; e.g. 10 items take half a
                // second.
                yield return new WaitForSeconds(0.05f);
            }
        }
        yield return null;
    }

}
