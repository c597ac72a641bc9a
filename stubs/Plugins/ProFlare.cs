// Stand-in for the ProFlare lens flare: holds the tint the game reads and sets; nothing is drawn.
/// <summary>A lens flare with a global tint.</summary>
public class ProFlare : UnityEngine.MonoBehaviour
{
	public UnityEngine.Color GlobalTintColor = UnityEngine.Color.white;
}
