/*
 * Runs the bolt spell. Start spawns a BoltAI formation anchored at homeTransform, and each
 * LateUpdate aims and then advances a charge-then-fire state machine. A fire press starts a charge
 * only when the wand is ready, ammo and cooldown allow it, and the formation holds fewer than
 * maxBolts bolts. Releasing early cancels the charge, and reaching timeTillCharged fires a pooled
 * bolt, which is handed to the BoltAI so it gets a slot.
 */
using UnityEngine;

/// <summary>
/// Acts as a controller and manager for BoltAI and FlowController. Also controls charging and firing functionality.
/// </summary>
public class BoltSpell : MonoBehaviour {

    public BaseSpell spell;
    public ChargeEffect charge;

    [Header("Home Parts")]
    public GameObject boltAIPrefab;
    public Transform homeTransform;

    private BoltAI boltAI;
    public float spread;
    public PooledType projectileType;
    private float fireRate;
    private float timeSinceShot;
    private bool isCharging;
    private float timeCharging;
    private InputControl input;
    private int maxBolts = 2;

    [Header("Projectile Settings")]
    public int ammoPerShot = 10;
    public float shotsPerSecond = 0.5f;
    private float timeTillCharged = 2.0f;
    public float maxChargeTime = 8.0f;

    void Start() {
        input = InputControl.instance;
        // Example: 0.5 shots per second gives a fireRate of 2 seconds.
        fireRate = 1.0f / shotsPerSecond;
        GameObject boltAIObj = (GameObject)Instantiate(boltAIPrefab, homeTransform.position, Quaternion.identity);
        boltAIObj.SetActive(true);
        boltAI = boltAIObj.GetComponentInChildren<BoltAI>();
        boltAI.home = homeTransform;
    }

    void OnEnable() {
        timeCharging = 0.0f;
        charge.gameObject.SetActive(true);
        charge.StopCharging();
    }

    void OnDisable() {
        charge.StopCharging();
        charge.gameObject.SetActive(false);
    }

    void Update() {
        int upgradeLevel = SaveLoad.instance.GetInt(SpellType.spellLevelKeys[2]);
        // Read from saved progress every frame: upgrade level 1 or lower allows 2 bolts, and any
        // higher level allows 3.
        maxBolts = upgradeLevel <= 1 ? 2 : 3;
    }

    void LateUpdate() {
        spell.UpdateAim();
        UpdateChargeFire();
    }

    bool IsSpellReady() {
        if (spell.GetAmmo() < ammoPerShot) {
            return false;
        }
        if (timeSinceShot < fireRate) {
            return false;
        }
        return true;
    }

    void UpdateChargeFire() {
        timeSinceShot += Time.deltaTime;
        spell.isReady = IsSpellReady();
        // The bolt-count check means a full formation blocks new charges until a bolt dies and
        // RemoveBolt frees its slot.
        bool targetReady = spell.wandManager.IsWandReady() && spell.isReady && boltAI.GetNumBolts() < maxBolts;
        if (!isCharging && input.firePress && targetReady) { // start charging
            charge.StartCharging(timeTillCharged, maxChargeTime);
            isCharging = true;
        }
        if (isCharging) { //increase charge time always if charging
            timeCharging += Time.deltaTime;
        }
        else {
            // When a charge ends, timeCharging is cleared on the following frame by this branch.
            timeCharging = 0.0f;
        }
        // With timeTillCharged 2 and maxChargeTime 8, only a release within the first 2 seconds
        // cancels.
        if (isCharging && timeCharging < maxChargeTime && timeCharging < timeTillCharged && !input.fireHold) { // cancel before charged
            isCharging = false;
            charge.StopCharging();
        }
        // This fires as soon as 2 seconds pass, even while fire is still held, so the max-charge
        // branch below is reached only if timeTillCharged exceeds maxChargeTime.
        if (isCharging && timeCharging > timeTillCharged) { // fire charged attack after reaching target percentage
            isCharging = false;
            charge.StopCharging();
            FireProjectile();
        }
        if (isCharging && timeCharging > maxChargeTime) { // fire early if reached max charge percentange
            isCharging = false;
            charge.StopCharging();
            FireProjectile();
        }
    }

    void FireProjectile() {
        GameObject obj = spell.FireProjectile(projectileType, spread, ammoPerShot);
        // The pooled object must contain a BoltProjectile in its children; AddBolt then assigns
        // its slot and its link back to the AI.
        BoltProjectile probe = obj.GetComponentInChildren<BoltProjectile>();
        boltAI.AddBolt(probe);
    }

}
