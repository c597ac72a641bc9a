/*
 * Every frame, sets renderLayer as the render queue of each Renderer's material instance, with the
 * renderers collected once in Start.
 */
using UnityEngine;

public class SetRenderLayer : MonoBehaviour
{

	[Header("Affects all materials on gameobject")]
	public int renderLayer;

	Renderer[] materials;
	
	void Start()
	{
		materials = GetComponentsInChildren<Renderer>();
	}

	void Update ()
	{
		for(int i = 0; i < materials.Length; i++)
		{
			materials[i].material.renderQueue = renderLayer;
		}
	}
}
