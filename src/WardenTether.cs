/*
 * Drops its parent object onto the terrain below it once, on the first Update, and shows a death
 * effect and plays a sound when killed.
 */
using UnityEngine;
using radium;

public class WardenTether : MonoBehaviour 
{
	public AudioClip deathClip;
	public float deathVolume = 1f;
	AudioSource source;

	public GameObject deathEffect;

	bool tetherPlaced;
	
	void Start()
	{
		deathEffect.SetActive(false);
		source = gameObject.AddComponent<AudioSource>();
		source.loop = false;
		source.spatialBlend = 1f;
	}

	void Update()
	{
		if(!tetherPlaced)
		{
			PlaceTether();
		}
	}
	
	public void OnDie()
	{
		deathEffect.SetActive(true);
		GetComponent<AITarget>().OnDie();
		GetComponent<Collider>().enabled = false;
		source.PlayOneShot(deathClip, deathVolume);
	}
	
	void PlaceTether()
	{
		TerrainManager terrain = TerrainManager.instance;
		IntVec3 pos = terrain.WorldSpaceToWorldVoxel(transform.parent.position);

		while(true)
		{
			byte v = terrain.GetWorldVoxel(pos);

			// Steps down one voxel while the value is 0 and y is at least one above
			// waterBlockLevel, so it stops no lower than waterBlockLevel; the parent is then moved
			// there.
			if(v == 0 && pos.y >= terrain.waterBlockLevel+1)
			{
				pos.y -= 1;
			}
			else
			{
				transform.parent.position = terrain.WorldVoxelToWorldSpace(pos);
				break;
			}
		}
		tetherPlaced = true;
	}
}
