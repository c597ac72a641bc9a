// Stand-in for the Forge3D weapon effects controller: the muzzle effects are not drawn.
/// <summary>Starts and stops a weapon's firing effects.</summary>
public class F3DFXController : UnityEngine.MonoBehaviour
{
	public void Fire() { }

	public void Stop() { }
}
