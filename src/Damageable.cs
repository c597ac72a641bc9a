/*
 * Tracks an object's hit points and scales each incoming hit by a resistance for its damage type.
 * AddDamage applies the resistance and records the hit in damageTaken and damagePoints. With
 * autoTakeDamage it also subtracts the hit from hitPoints at once; otherwise an owner applies the
 * total later with TakeAllDamage or drops it with ClearDamage. Hits taken while alive play a chime
 * whose pitch rises with rapid hits. The death event fires once until ResetPoolState re-arms it.
 * Until Start fills the multiplier table, every multiplier is zero, so damage added before then is
 * dropped.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

public class Damageable : MonoBehaviour 
{

  [Header("Resistances")]
  public bool invincible;
  [Range(0.0f, 1.0f)]
  public float bludgeonResistance;
  [Range(0.0f, 1.0f)]
  public float energyResistance;
  [Range(0.0f, 1.0f)]
  public float fireResistance;
  [Range(0.0f, 1.0f)]
  public float acidResistance;

  [Header("Trigger Vision When Hit")]
  public AIVision vision;

  [Header("Hit Points")]
  public float maxHitPoints = 10;  
  public float hitPoints    = 10; 

  [HideInInspector]
  public float damagePoints;

  [Header("Trigger Event When HitPoints<=0")]
  public UnityEvent deathEvent;
  private bool died = false;

  // When to apply the damage (the script or the object that owns this component)
  public bool autoTakeDamage       = true;
  public bool tellVisionWhenHit = true;

  private AudioClip hitChime;
  private AudioClip resistChime;
  private AudioSource source;
  private float timeLastHit;
  private float hitPitch = 1.0f;
  private bool resistWarned = false;

  [HideInInspector]
  public List<Damage> damageTaken = new List<Damage>();

  /// <summary>
  /// Damage multipliers, each 1 minus a resistance and indexed by the integer value of damage.type
  /// in AddDamage. For example, fireResistance 0.25 stores 0.75, so a 10-point fire hit lands as
  /// 7.5.
  /// </summary>
  private float[] resistances = new float[4];

  void Start()
  {    
    resistances[0] = 1 - bludgeonResistance;
    resistances[1] = 1 - energyResistance;
    resistances[2] = 1 - fireResistance;
    resistances[3] = 1 - acidResistance;
    
    hitChime = (AudioClip)Resources.Load("sounds/misc/hit_chime", typeof(AudioClip));
    resistChime = (AudioClip)Resources.Load("sounds/misc/resist_chime", typeof(AudioClip));
    source = gameObject.AddComponent<AudioSource>();
    source.volume = 0.5f;
    source.spatialBlend = 0.5f;
    timeLastHit = Time.time;
    hitPitch = 1.0f;
  }

  public void AddDamage(Damage damage)
  {
    // If this damageable is invincible, skip
    if (invincible) return;

    // Determine Resistance
    float resistance = resistances[(int)damage.type];
    // Scaling comes before the zero check, so a resistance of 1 turns any hit into 0 and it is
    // dropped with no sound, vision update or death check.
    damage.amount *= resistance;

    // check for 0 damage
    if (damage.amount <= 0f) {
      return;
    }

    // With autoTakeDamage off, hitPoints stays unchanged and the hit only builds up in
    // damagePoints and damageTaken.
    if (autoTakeDamage)
      hitPoints -= damage.amount;

    damagePoints += damage.amount;

    damageTaken.Add(damage);

    // if we're still alive, mod the pitch
    if (hitPoints > 0)
    {
      // Hits less than a second apart raise the pitch by 0.2 up to 3, and slower hits lower it
      // toward 1. For example, three quick hits give 1.2, 1.4 and 1.6.
      if (Time.time - timeLastHit < 1.0f) {
        hitPitch += 0.2f;
      }
      else {
        hitPitch -= 0.2f;
      }
      hitPitch = Mathf.Clamp(hitPitch, 1f, 3f);
      source.pitch = hitPitch;
      
      // if resisted the hit, play a different sound
      if (resistance < 0.99f) {
        source.PlayOneShot(resistChime);
        if (!resistWarned) {
          resistWarned = true;
          HUDNotifications.instance.AddMessage("Damage Resisted!", false);
        }
      }
      // if not, play the standard sound
      else {
        source.PlayOneShot(hitChime);
      }

      timeLastHit = Time.time;
    }

    // Inform any vision components about damage taken
    if (tellVisionWhenHit && vision != null)
      vision.timeSinceDamaged = 0f;

    // inform any listeners about the death
    if (hitPoints <= 0 && deathEvent != null && !died)
    {
      // The died flag keeps deathEvent to one call while further hits keep landing at zero or
      // below.
      died = true;
      deathEvent.Invoke();
    }  
  }

  // shortcut
  public void AddDamage(float amount, DamageType type)
  {
    AddDamage(new Damage(amount, type));
  }

  public void Heal(float amount)
  {
    // If you're dead, can't heal
    if (hitPoints <= 0f) return;

    hitPoints += amount;
    // Heal is clamped to the range 0 to maxHitPoints, so 8 of 10 healed by 5 gives 10.
    hitPoints = Mathf.Clamp (hitPoints, 0, maxHitPoints);
  }

  public float TakeAllDamage()
  {
    float taken = damagePoints;
    // Applies everything gathered since the last call in one step and returns it, so callers can
    // react to whether any damage arrived, then empties the list and the total.
    hitPoints -= taken;
    if (hitPoints <= 0 && deathEvent != null && !died)
    {
      died = true;
      deathEvent.Invoke();
    }
    damageTaken.Clear();
    damagePoints = 0.0f;
    return taken;
  }

  public void ClearDamage()
  {
    damageTaken.Clear();
    damagePoints = 0.0f;
  }

  public void Kill()
  {
    // Deals ten times the current hit points as bludgeon damage. This kills whenever the bludgeon
    // multiplier is at least 0.1. At zero hit points the amount is 0 and AddDamage returns early.
    AddDamage(new Damage(hitPoints*10, DamageType.BLUDGEON));
  }

  public static Damageable FindDamageable(Collider c)
  {
    // Walks from the collider's transform up through its parents and returns the nearest
    // Damageable, or null once the root has none.
    Transform t = c.transform;
    while (true)
    {
      Damageable d = t.GetComponent<Damageable>();
      if (d) return d;

      if (t.parent == null) break;
      t = t.parent.transform;
    }

    return null;
  }

  // for when we're pooling something
  public void ResetPoolState()
  {
    // Restores full hit points and re-arms deathEvent so a reused object can die again.
    died = false;
    hitPoints = maxHitPoints;
    ClearDamage();
  }
}
