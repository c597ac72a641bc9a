/*
 * Spawns a SwarmAI anchored to the player in Start, with the player as its vision origin. Each
 * LateUpdate fires a pooled wasp while fire is held, limited by ammo, fire rate and a cap on the
 * flock size taken from the saved upgrade level. Each fired wasp is registered with the swarm.
 */
using UnityEngine;

/// <summary>
/// Acts as a manager for the SwarmAI by spawning it, and acts as a Spell by firing and controlling spell aspects.
/// </summary>
public class SwarmSpell : MonoBehaviour {

    public BaseSpell spell;

    [Header("Swarm Parts")]
    public GameObject swarmPrefab;
    public GameObject playerObj;
    private SwarmAI swarm;

    public float spread;
    public PooledType projectileType;
    private float fireRate;
    private float timeSinceShot;
    private InputControl input;
    private int maxWasps = 20;

    [Header("Projectile Settings")]
    public int ammoPerShot = 30;
    public float shotsPerSecond = 0.5f;

    void Start() {
        input = InputControl.instance;
        fireRate = 1.0f / shotsPerSecond;
        GameObject swarmObj = (GameObject)Instantiate(swarmPrefab, playerObj.transform.position, Quaternion.identity);
        swarmObj.SetActive(true);
        swarm = swarmObj.GetComponentInChildren<SwarmAI>();
        swarm.home = playerObj.transform;
        swarm.vision.eyeLocation = playerObj.transform;
    }

    void OnEnable() {
        // Setting the timer to infinity lets the first wasp after enabling fire at once.
        timeSinceShot = float.PositiveInfinity;
    }

    void LateUpdate() {
        spell.UpdateAim();
        UpdateFireState();
    }

    bool SpellReady() {
        if (spell.GetAmmo() < ammoPerShot) {
            return false;
        }
        if (timeSinceShot < fireRate) {
            return false;
        }
        int level = SaveLoad.instance.GetInt(SpellType.spellLevelKeys[4]);
        // Level 1 or lower caps the flock at 10, and higher levels at 20; this is read only once
        // the ammo and rate checks pass.
        maxWasps = level <= 1 ? 10 : 20;
        // Counts the flock's current actors, which wasps join in SwarmWasp.OnImpact.
        if (swarm.flock.actors.Count >= maxWasps) {
            return false;
        }
        return true;
    }

    void UpdateFireState() {
        timeSinceShot += Time.deltaTime;
        spell.isReady = SpellReady();
        bool targetReady = spell.wandManager.IsWandReady() && spell.isReady;
        if (input.fireHold && targetReady) {
            FireProjectile();
            timeSinceShot = 0.0f;
        }
    }

    public void FireProjectile() {
        GameObject obj = spell.FireProjectile(projectileType, spread, ammoPerShot);
        SwarmWasp wasp = obj.GetComponentInChildren<SwarmWasp>();
        swarm.AddWasp(wasp);
    }

}
