// Stand-in for the FXAA anti-aliasing camera effect: switched by enabled; nothing is drawn.
/// <summary>Anti-aliasing of the camera image.</summary>
public class FXAA : UnityEngine.MonoBehaviour { }
