// Stand-in for the UltimateBloom camera effect: holds the intensity the game sets; nothing is drawn.
/// <summary>Bloom of the camera image.</summary>
public class UltimateBloom : UnityEngine.MonoBehaviour
{
	public float m_BloomIntensity;
}
