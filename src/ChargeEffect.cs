/*
 * Visual and audio feedback for charging a spell. While isCharging is set, chargeObject grows
 * along scaleAnim and a looping sound rises in pitch and volume. StartCharging sets the
 * charge-ready time and the total time the curve spans, and StopCharging ends the charge. Update
 * plays the ready clip once when the ready time passes, and resets scale and timer on the first
 * frame after charging ends. Child effects are toggled by broadcasting TurnOn and TurnOff
 * messages.
 */
using UnityEngine;

public class ChargeEffect : MonoBehaviour{
    public bool isCharging;
    private bool charged;

    [HeaderAttribute("Scale Object")]
    public Transform chargeObject;
    public AnimationCurve scaleAnim;

    [HeaderAttribute("Charge Audio")]
    public AudioClip chargeLoop;
    public AudioClip readyClip;
    private AudioSource loopSource;
    private AudioSource readySource;

    [HeaderAttribute("Charge Effects")]
    public GameObject effects;
    
    float invTimeLimit;

    float timeSinceOn;

    public float size = 2;
    public float chargeVolume = 1f;
    public float pitchOffset = 1.5f;
    public float readyVolume = 1f;
    private float timeTillCharged = 1.5f;
    private float timeLimit = 3.0f;
    /// <summary>
    /// Starts true so the first Update after Awake also zeroes the scale.
    /// </summary>
    private bool wasOn = true;

    Vector3 scale;

    void Awake(){
        invTimeLimit = 1.0f / timeLimit;

        loopSource = gameObject.AddComponent<AudioSource>();
        loopSource.playOnAwake = false;
        loopSource.loop = true;
        loopSource.clip = chargeLoop;
        loopSource.spatialBlend = 0;
        loopSource.volume = chargeVolume;

        readySource = gameObject.AddComponent<AudioSource>();
        readySource.loop = false;
        readySource.playOnAwake = false;
        readySource.clip = readyClip;
        readySource.spatialBlend = 0;
    }

    // Update is called once per frame
    void Update (){
        if(isCharging){
            wasOn = true;
            timeSinceOn += Time.deltaTime;
            // t is elapsed time over timeLimit, clamped at 1. With totalTime 8, after 4 s t is
            // 0.5: size is scaleAnim(0.5) times 2, pitch is 0.25 + 1.5 = 1.75, and volume is half
            // of chargeVolume.
            float t = Mathf.Min(timeSinceOn * invTimeLimit, 1);
            float newSize = scaleAnim.Evaluate(t) * size;
            scale.Set(newSize, newSize, newSize);
            chargeObject.localScale = scale;

            loopSource.pitch = Mathf.Pow(t, 2) + pitchOffset;
            loopSource.volume = t * chargeVolume;

            // The charged flag limits the ready clip to once per charge. The loop sound and
            // effects stop here, while the scale keeps following the curve.
            if(timeSinceOn > timeTillCharged && !charged){
                charged = true;
                readySource.PlayOneShot(readyClip, readyVolume);
                loopSource.Stop();
                effects.BroadcastMessage("TurnOff");
            }
        }else if(wasOn){
            charged = false;
            chargeObject.localScale = Vector3.zero;
            wasOn = false;
            timeSinceOn = 0;
        }
    }

	public void StartCharging(float timeToCharge, float totalTime){
		isCharging = true;
        charged = false;
        // Volume starts at 0 because Update ramps it up with t.
        loopSource.volume = 0;
        loopSource.Play();
		timeTillCharged = timeToCharge;
		timeLimit = totalTime;
        timeSinceOn = 0;
		invTimeLimit = 1.0f / timeLimit;
		effects.BroadcastMessage("TurnOn", SendMessageOptions.DontRequireReceiver);
	}
	
	public void StopCharging(){
        loopSource.Stop();
        isCharging = false;
		effects.BroadcastMessage("TurnOff");
	}
}
