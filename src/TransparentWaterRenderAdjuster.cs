/*
 * Moves the material instances of renderers on this object and its children to render queue 1 when
 * the object drops below the water level read at Start. When it rises again, they go to -1, the
 * shader's own queue. belowWater limits this to the crossings.
 */
using UnityEngine;

public class TransparentWaterRenderAdjuster : MonoBehaviour
{

	Renderer[] materials;

	float waterLevel;
	bool belowWater;

	// Use this for initialization
	void Start()
	{
		materials = GetComponentsInChildren<Renderer>();
		waterLevel = TerrainManager.instance.waterLevel;
		belowWater = false;
	}

	// Update is called once per frame
	void Update()
	{
		if (transform.position.y < waterLevel && !belowWater)
		{
			belowWater = true;

			for (int i = 0; i < materials.Length; i++)
			{
				materials[i].material.renderQueue = 1;
			}

		}

		if (transform.position.y >= waterLevel && belowWater)
		{
			belowWater = false;

			for (int i = 0; i < materials.Length; i++)
			{
				materials[i].material.renderQueue = -1;
			}
		}
	}
}
