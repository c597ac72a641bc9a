/*
 * Keeps a formation of up to five bolts hovering in front of and above a home transform, and sends
 * them at targets one at a time. Awake builds five child slot transforms. AddBolt gives each new
 * bolt the first free slot as its home, and RemoveBolt frees that slot again. Update moves the
 * whole formation each frame and calls Attack, which starts at most one bolt's attack per
 * 2.5-second interval. Bolts are found in the slots by reference, so each lookup matches the exact
 * instance.
 */
using UnityEngine;

/// <summary>
/// Controls the positioning and status of the boltAI.
/// </summary>
public class BoltAI : MonoBehaviour {

    [HideInInspector]
    public Transform home;

    private BoltSlot[] boltSlots;
    private float timeSinceAttack;
    /// <summary>
    /// The timer keeps counting while no bolt is eligible, so after a quiet spell the first
    /// eligible bolt attacks on the very next frame.
    /// </summary>
    private float secondsPerAttack = 2.5f;

    [HideInInspector]
    public PotentialTarget currentTarget;
    [HideInInspector]
    public PotentialTarget targetToAttack;
    [HideInInspector]
    public VoxelMovement voxelMovement;
    [HideInInspector]
    public AIVision vision;

    void Awake() {
        boltSlots = new BoltSlot[5];

        // Slot offsets are local to this object: one is 2 units straight up, and four more are 2
        // units up and 2 out along +z, -z, +x and -x, forming a plus shape.
        float disp = 2;

        Vector3[] slots = new Vector3[5];
        slots [0] = new Vector3 (0, disp, 0);
        slots [1] = new Vector3 (0, disp, -disp);
        slots [2] = new Vector3 (0, disp, disp);
        slots [3] = new Vector3 (disp, disp, 0);
        slots [4] = new Vector3 (-disp, disp, 0);

        for (int i = 0; i < slots.Length; i++) {
            GameObject boltSlot = new GameObject("boltSlot_" + i.ToString());
            boltSlot.transform.parent = transform;
            boltSlot.transform.localPosition = slots[i];
            boltSlots[i] = new BoltSlot();
            boltSlots[i].slotTransform = boltSlot.transform;
        }

    }

    void Update() {
        // The spawner assigns home after instantiation; until then the formation neither moves nor
        // attacks.
        if (home == null) {
            return;
        }
        // Example: with home at the origin facing +z, the formation sits at (0, 1, 4).
        transform.position = home.position + home.forward * 4 + (Vector3.up * 1.0f);
        Attack();
    }

    private void Attack() {
        timeSinceAttack += Time.deltaTime;
        // The timer is reset only when a bolt actually starts attacking, not each time this
        // interval passes.
        if (timeSinceAttack > secondsPerAttack) {
            for (int i = 0; i < boltSlots.Length; i++) {
                BoltProjectile bolt = boltSlots[i].bolt;
                // Only idle bolts that already hold a target from their own vision qualify, and
                // the break limits each interval to a single launch.
                if (bolt != null && !bolt.attacking && bolt.currentTarget != null) {
                    bolt.Attack();
                    timeSinceAttack = 0;
                    break;
                }
            }
        }
    }

    public void AddBolt(BoltProjectile bolt) {
        for(int i = 0; i < boltSlots.Length; i++) {
            // If all five slots are full the bolt gets no slot, but it is still linked back to
            // this AI below.
            if (boltSlots[i].bolt == null) {
                boltSlots[i].bolt = bolt;
                bolt.homeTransform = boltSlots[i].slotTransform;
                break;
            }
        }
        bolt.boltAI = this;
    }

    public void RemoveBolt(BoltProjectile bolt) {
        for (int i = 0; i < boltSlots.Length; i++) {
            // A bolt that is in no slot is ignored.
            if (boltSlots[i].bolt == bolt) {
                boltSlots[i].bolt = null;
                break;
            }
        }
    }

    public bool HasActiveBolt() {
        for (int i = 0; i < boltSlots.Length; i++) {
            if (boltSlots[i].bolt != null) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// BoltSpell compares this count against its maxBolts before it allows a new charge.
    /// </summary>
    public int GetNumBolts() {
        int score = 0;
        for (int i = 0; i < boltSlots.Length; i++) {
            if (boltSlots[i].bolt != null) {
                score++;
            }
        }
        return score;
    }

}
