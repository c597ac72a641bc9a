// Stand-in for the force-field shader's controller: holds the flag ShaderManager reads.
/// <summary>Drives the force-field shaders; customInput lets the debug sliders take over.</summary>
public class ShaderController : UnityEngine.MonoBehaviour
{
	public bool customInput;
}
