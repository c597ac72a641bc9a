using UnityEngine;

/// <summary>
/// The player's terrain collision. The movement states set its friction: high while standing
/// without input, zero while moving, jumping or falling.
/// </summary>
public class SmoothCollisionGenerator : MonoBehaviour
{
	public float friction;
}
