using UnityEngine;

/// <summary>
/// Fades a looping source in toward maxVolume over warmUpTime while play is true, and out over
/// coolDownTime when it turns false, stopping the source once silent.
/// </summary>
public class AudioLoopFader : MonoBehaviour
{
	public AudioSource loopingSource;
	public float warmUpTime = 0.5f;
	public float coolDownTime = 0.5f;
	public float maxVolume = 1f;
	public bool play;

	bool sounding;

	void Update()
	{
		if (loopingSource == null) return;
		if (play && !sounding)
		{
			sounding = true;
			loopingSource.volume = 0f;
			loopingSource.Play();
		}
		if (!sounding) return;

		float time = play ? warmUpTime : coolDownTime;
		float step = time > 0f ? maxVolume * Time.deltaTime / time : Mathf.Infinity;
		loopingSource.volume = Mathf.MoveTowards(loopingSource.volume, play ? maxVolume : 0f, step);
		if (!play && loopingSource.volume <= 0f)
		{
			sounding = false;
			loopingSource.Stop();
		}
	}
}
