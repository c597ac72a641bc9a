using UnityEngine;
using System;

/// <summary>
/// AI Utiities
/// </summary>
public class AIUtils
{
    /// <summary>
    /// Picks a point in the air: a random offset within the radius, clamped into the world, moved
    /// to the highest ground there, then raised 5 to 15 units.
    /// </summary>
    public static Vector3 GetRandFlightPatrolPoint(TerrainManager terrain, Vector3 origin, float minRadius, float maxRadius)
    {
        // sample a random pt
        Vector3 endPos = UnityEngine.Random.insideUnitSphere * UnityEngine.Random.Range(minRadius, maxRadius);

        endPos += origin;

        endPos = terrain.ClampPointToWorld(endPos);

        // find the highest pt of this random (non generic) position
        endPos = terrain.GetHighestPointAtPoint(endPos);

        // rasie it up a little bit
        endPos.y += UnityEngine.Random.Range(5, 15f);

        return endPos;
    }

}
