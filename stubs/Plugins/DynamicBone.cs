// Stand-in for the DynamicBone plug-in (springy bones): switched by enabled; nothing is simulated.
/// <summary>Spring motion of a bone chain.</summary>
public class DynamicBone : UnityEngine.MonoBehaviour { }
