/*
 * Swaps an object from its intact child to its broken child when its Damageable reaches zero hit
 * points. It plays an optional sound, broadcasts OnImpact down the hierarchy, and destroys itself
 * timeAfterDestroyed seconds later. Calling Destroy directly triggers the same sequence without
 * damage.
 */
using UnityEngine;

public class Destructable : MonoBehaviour 
{
  [Header("Destroy When 0 Hitpoints")]
  public Damageable damageable;
  [Header("Destruction Effects")]
  public GameObject before;
  public GameObject after;
  private float timeSinceDestroyed;
  private bool destroyed = false;

  // setup for destruction audio
  public AudioClip destroyClip;
  private AudioSource source;

  public float timeAfterDestroyed = 3f;

  [Header("Destruction Audio")]
  public float maxDistance = 50f;
  public float destroyVolume = 1f;

  void Start()
  {
    if (destroyClip)
    {
      // The audio source exists only when a clip is set, and Destroy checks the same condition
      // before playing.
      source = gameObject.AddComponent<AudioSource>();
      source.maxDistance = maxDistance;
      // Linear rolloff makes the sound fall silent at maxDistance.
      source.rolloffMode = AudioRolloffMode.Linear;
    }

    before.SetActive(true);
    after.SetActive(false);
  }

  void OnEnable()
  {
    // Re-armed on each enable so a reused object can be destroyed again.
    destroyed = false;
    timeSinceDestroyed = 0f;
  }

	void Update () 
  {
    // Once destroyed, the hit point check is skipped so Destroy runs only once.
    if (destroyed)
    {
      timeSinceDestroyed += Time.deltaTime;

      if (timeSinceDestroyed > timeAfterDestroyed)
      {
        Destroy(gameObject);
      }
    }
    else if (damageable.hitPoints <= 0f)
    {
      Destroy();
    }
	}	

  public void Destroy()
  {
    destroyed = true;
    before.SetActive(false);
    after.SetActive(true);
    BroadcastMessage("OnImpact", SendMessageOptions.DontRequireReceiver);

    if (destroyClip)
    {
      source.PlayOneShot(destroyClip, destroyVolume);
    }
  }
}
