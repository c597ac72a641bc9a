/*
 * Sets the renderer's _GlobalOcclusion from the terrain light at the object's position, scaling
 * 0..255 light to 0..1, so a light of 128 gives about 0.5.
 */
using UnityEngine;

public class UseTerrainLighting : MonoBehaviour
{

	int ticks;
	public int tickRate = 20;
	TerrainManager terrain;
	Transform xform;
	float value;
	Renderer renderComp;
	Material materal;
	float inv_light = 1.0f/255.0f;
	bool initialized;
	
	void Start () 
	{
		terrain = TerrainManager.instance;
		xform = GetComponent<Transform>();
		renderComp = GetComponent<Renderer>();
		// A random starting tick staggers objects across frames; OnEnable clears initialized so
		// the first frame after enabling samples at once.
		ticks = Random.Range(0,tickRate);
		initialized = false;
	}

	void OnEnable ()
	{
		initialized = false;	
	}
	
	void Update () 
	{
		
		ticks++;
		
		if(ticks >= tickRate || !initialized)
		{
			ticks = 0;
			initialized = true;
			value = terrain.GetLightValue(xform.position) * inv_light;
			renderComp.material.SetFloat("_GlobalOcclusion", value);
		}
	}
	
	public static void AssignTerrainLightToGlobalOcclusion (TerrainManager terrain, Vector3 point, Renderer meshRenderer)
	{
		var val = terrain.GetLightValue(point) * (1.0f / 255.0f);
		meshRenderer.material.SetFloat("_GlobalOcclusion", val);
	}
}
