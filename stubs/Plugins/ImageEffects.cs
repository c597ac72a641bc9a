// Stand-in for the standard image effects (UnityStandardAssets.ImageEffects): camera components that
// hold the values the game sets; nothing is drawn.
namespace UnityStandardAssets.ImageEffects
{
	/// <summary>Blur of the camera image, switched by enabled.</summary>
	public class BlurOptimized : UnityEngine.MonoBehaviour { }

	/// <summary>Height fog settings.</summary>
	public class GlobalFog : UnityEngine.MonoBehaviour
	{
		public float height;
		public float heightDensity;
	}

	/// <summary>Depth of field, switched by enabled.</summary>
	public class DepthOfField : UnityEngine.MonoBehaviour { }

	/// <summary>Overlay over the image; its intensity is the brightness setting.</summary>
	public class ScreenOverlay : UnityEngine.MonoBehaviour
	{
		public float intensity;
	}
}
