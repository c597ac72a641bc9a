/*
 * Holds scene references and an attacking flag; has no behaviour of its own.
 */
using UnityEngine;

public class AttackVine : MonoBehaviour
{
	public GameObject prefabRoot;
	public DynamicBone dynamicBone;
	public Animator animator;

	public ParticleSystem dirt;
	public AudioSource source;
	public bool attacking = false;
}
