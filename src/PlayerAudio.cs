using UnityEngine;

/// <summary>
/// The player's own sounds (hurt, hunger, jump, drowning, death), played without spatial blend from
/// a small bank of sources on this object.
/// </summary>
public class PlayerAudio : MonoBehaviour
{
	public static PlayerAudio instance;

	public float volume = 1f;
	public AudioClip hungryClip;
	public AudioClip eatClip;
	public AudioClip hurtBigClip;
	public AudioClip hurtSmallClip;
	public AudioClip drowningClip;
	public AudioClip catchBreathClip;
	public AudioClip jumpClip;
	public AudioClip landClip;
	public AudioClip nightmareClip;
	public AudioClip dieClip;
	public AudioClip dieDrownClip;
	public AudioClip[] bubbleClips;

	[HideInInspector]
	public FPSPlayer player;

	AudioSourceBank sources;

	void Awake()
	{
		instance = this;
		sources = new AudioSourceBank(gameObject, false, 4);
	}

	public void AssignPlayer(FPSPlayer fpsPlayer)
	{
		player = fpsPlayer;
	}

	public void PlayHungrySound() { sources.PlayOneShot(hungryClip, volume); }
	public void PlayEatSound() { sources.PlayOneShot(eatClip, volume); }
	public void PlayHurtBig() { sources.PlayOneShot(hurtBigClip, volume); }
	public void PlayHurtSmall() { sources.PlayOneShot(hurtSmallClip, volume); }
	public void PlayDrowning() { sources.PlayOneShot(drowningClip, volume); }
	public void PlayCatchBreath() { sources.PlayOneShot(catchBreathClip, volume); }
	public void PlayJumpSound() { sources.PlayOneShot(jumpClip, volume); }
	public void PlayLandClip() { sources.PlayOneShot(landClip, volume); }
	public void PlayNightmareClip() { sources.PlayOneShot(nightmareClip, volume); }
	public void PlayDieSound() { sources.PlayOneShot(dieClip, volume); }
	public void PlayDieDrownSound() { sources.PlayOneShot(dieDrownClip, volume); }

	/// <summary>
	/// One bubble popping as the air runs out; the pitch rises from 1 to 1.5 as airUsed goes to 1.
	/// </summary>
	public void PlayBubbleSound(float airUsed)
	{
		sources.PlayOneShot(bubbleClips, volume, 1f + 0.5f * airUsed);
	}
}
