/*
 * Groups the effects root, flare, materials, mesh and light belonging to one wand type.
 */
using UnityEngine;

[System.Serializable]
public class WandEffects {
	
	public Wand wandType;
	public GameObject effectsRoot;
	public GameObject flare;
	public Material gemMaterial;
	public Material staffMaterial; 
	public GameObject mesh; 
	public Light light;
}
