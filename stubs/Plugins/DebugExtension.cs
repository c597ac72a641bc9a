// Stand-in for the DebugExtension plug-in: editor debug drawing, which has nowhere to draw here.
/// <summary>Debug shapes; the calls do nothing.</summary>
public static class DebugExtension
{
	public static void DebugBounds(UnityEngine.Bounds bounds, float duration, bool depthTest) { }
}
