/*
 * Pairs a transform with a 0 to 1 position along a beam, defaulting to the end.
 */
using UnityEngine;

[System.Serializable]
public class PathAttachment {

	public Transform transform;
	[Range(0f, 1f)]
	public float percentAlongBeam = 1f;
}
