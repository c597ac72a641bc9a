/*
 * Per-voxel record of temperature, damage timing, smoke and mesh renderer.
 */
using UnityEngine;
using radium;

public class InfernoBlock : MonoBehaviour
{
    public float temperature;
    public float timeSinceDamage;
    public IntVec3 voxel;
    public ParticleSystem smoke;
    public MeshRenderer mesh;
}
