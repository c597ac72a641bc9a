/*
 * Fires a pooled projectile on fire input, limited by ammo, fire rate and whether the wand is
 * ready. In semi-auto mode each press fires once, and the spell waits for release before it arms
 * again. InitStart and FireProjectile are virtual so subclasses can add setup or change how shots
 * are made.
 */
using UnityEngine;

/// <summary>
/// Simple script to fire on input. Should be extended to all spells that fire simple projectiles.
/// </summary>
public class ProjectileSpell : MonoBehaviour {

    public BaseSpell spell;
    public float spread;
    public PooledType projectileType;

    [Header("Semi-Auto Fire Mode")]
    public bool semiAuto;
    private bool semiAutoReady;
    private float timeSinceShot;
    private InputControl input;

    [Header("Projectile Settings")]
    public int ammoPerShot = 10;
    public float shotsPerSecond = 0.5f;

    void Start() {
        input = InputControl.instance;
        InitStart();
    }

    public virtual void InitStart() {
        //left-over for any init you need
    }

    void OnEnable() {
        // Setting the timer to infinity lets the first shot after enabling fire at once.
        timeSinceShot = float.PositiveInfinity;
        semiAutoReady = true;
    }

    void LateUpdate() {
        spell.UpdateAim();
        UpdateFireState();
    }

    bool SpellReady() {
        if (spell.GetAmmo() < ammoPerShot) {
            return false;
        }
        // Example: 0.5 shots per second requires 2 seconds between shots.
        if (timeSinceShot < (1.0f / shotsPerSecond)) {
            return false;
        }
        if (semiAuto && !semiAutoReady) {
            return false;
        }
        return true;
    }

    void UpdateFireState() {
        timeSinceShot += Time.deltaTime;
        spell.isReady = SpellReady();
        bool targetReady = spell.wandManager.IsWandReady() && spell.isReady;
        if (semiAuto) {
            // Re-arming happens on a frame with fire released, so holding fire down never repeats
            // a semi-auto shot.
            if (!semiAutoReady && !input.fireHold) {
                semiAutoReady = true;
            }
            if (input.fireHold && targetReady && semiAutoReady) {
                FireProjectile();
                semiAutoReady = false;
                timeSinceShot = 0.0f;
            }
        }
        else {
            if (input.fireHold && targetReady) {
                FireProjectile();
                timeSinceShot = 0.0f;
            }
        }
    }

    public virtual void FireProjectile() {
        spell.FireProjectile(projectileType, spread, ammoPerShot);
    }
}
