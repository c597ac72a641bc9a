// Stand-in for the water plug-in's PlanarReflection: holds the layers the water would reflect.
using UnityEngine;

namespace UnityStandardAssets.Water
{
	/// <summary>Reflection of the layers in reflectionMask on the water.</summary>
	public class PlanarReflection : MonoBehaviour
	{
		public LayerMask reflectionMask;
	}
}
