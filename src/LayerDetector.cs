using UnityEngine;

/// <summary>
/// Proximity checks against the registered local player.
/// </summary>
public static class LayerDetector
{
	public static bool CheckPlayerNearby(Vector3 position, float distance)
	{
		LocalPlayerRegistry registry = LocalPlayerRegistry.instance;
		if (registry == null || registry.player == null) return false;
		return (registry.player.transform.position - position).sqrMagnitude <= distance * distance;
	}
}
