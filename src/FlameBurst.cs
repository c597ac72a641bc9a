/*
 * Charge-and-release flame spell. A fire press starts a charge when the wand is ready and there is
 * enough ammo; there is no fire-rate cooldown. Releasing before timeTillCharged cancels, releasing
 * after it fires, and holding past maxChargeTime fires automatically. The fired object's
 * LineProjectile speed and its child AreaOfEffect's size and damage are then set from the saved
 * upgrade level.
 */
using UnityEngine;

/// <summary>
/// Charging flame line projectile.
/// </summary>
public class FlameBurst : MonoBehaviour {

    public BaseSpell spell;
    public ChargeEffect charge;
    public PooledType projectileType;

    private bool isCharging;
    private float timeCharging;
    private InputControl input;

    [Header("Projectile Settings")]
    public int ammoPerShot = 50;
    public float timeTillCharged = 5.0f;
    public float maxChargeTime = 8.0f;

    void Start() {
        input = InputControl.instance;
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

    void LateUpdate() {
        spell.UpdateAim();
        UpdateChargeFire();
    }

    void UpdateChargeFire() {
        spell.isReady = IsSpellReady();
        bool targetReady = spell.wandManager.IsWandReady() && spell.isReady;
        if (!isCharging && input.firePress && targetReady) { // start charging
            charge.StartCharging(timeTillCharged, maxChargeTime);
            isCharging = true;
        }
        if (isCharging) { //increase charge time always if charging
            timeCharging += Time.deltaTime;
        }
        else {
            timeCharging = 0.0f;
        }
        // Example with the default values of 5 and 8: releasing at 3 seconds cancels, releasing at
        // 6 seconds fires, and holding to 8 seconds fires automatically.
        if (isCharging && timeCharging < maxChargeTime && timeCharging < timeTillCharged && !input.fireHold) { // cancel before charged
            isCharging = false;
            charge.StopCharging();
        }
        if (isCharging && !input.fireHold && timeCharging < maxChargeTime && timeCharging > timeTillCharged) { // fire charged attack after reaching target percentage
            isCharging = false;
            charge.StopCharging();
            FireProjectile();
        }
        // This fires on the first frame the held charge passes maxChargeTime.
        if (isCharging && timeCharging > maxChargeTime) { // fire early if reached max charge percentange
            isCharging = false;
            charge.StopCharging();
            FireProjectile();
        }
    }

    bool IsSpellReady() {
        if (spell.GetAmmo() < ammoPerShot) {
            return false;
        }
        return true;
    }

    void FireProjectile() {
        GameObject obj = spell.FireProjectile(projectileType, 0f, ammoPerShot);
        int level = SaveLoad.instance.GetInt(SpellType.spellLevelKeys[8]);
        // These values are set after the projectile has already fired; LineProjectile reads speed
        // on every physics step, so the new speed applies from its next step on.
        LineProjectile line = obj.GetComponent<LineProjectile>();
        // Level 1 or lower gives speed 50, bomb size enum value 0 and damage 30; higher levels
        // give 100, 1 and 50.
        line.speed = level <= 1 ? 50 : 100;
        // The AreaOfEffect must sit on the fired object's first child.
        AreaOfEffect area = obj.transform.GetChild(0).GetComponent<AreaOfEffect>();
        area.bombSize = (TerrainBombSize)(level <= 1 ? 0 : 1);
        area.damage.amount = level <= 1 ? 30 : 50;
    }

}
