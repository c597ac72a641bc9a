using UnityEngine;
using radium;

/// <summary>
/// The impact of a projectile or beam: on OnImpact (broadcast by BaseProjectile) it damages what is
/// within radius and, as set, bombs the terrain, destroys the voxels around it and starts a fire.
/// With repeatTime above zero it also acts every repeatTime seconds while enabled (beam tips).
/// </summary>
public class AreaOfEffect : MonoBehaviour
{
	public Damage damage = new Damage(10f, DamageType.FIRE);
	public LayerMask damageMask;
	public float radius = 2f;
	public bool falloff = true;

	[Header("Terrain")]
	public bool bombVoxels;
	public TerrainBombSize bombSize = TerrainBombSize.SMALL;
	public bool doDestroyVoxels;
	public int destroyRadius = 1;
	public bool doStartFire;
	public VoxelEffectType fireType = VoxelEffectType.FIRE;

	public float repeatTime;
	float timer;

	void Update()
	{
		if (repeatTime <= 0f) return;
		timer += Time.deltaTime;
		if (timer >= repeatTime)
		{
			timer = 0f;
			OnImpact();
		}
	}

	public void OnImpact()
	{
		Vector3 p = transform.position;
		AreaDamage.DamageSphere(p, damageMask, damage, radius, falloff);

		TerrainManager terrain = TerrainManager.instance;
		IntVec3 v = terrain.WorldSpaceToWorldVoxel(p);
		if (bombVoxels)
			terrain.BombTerrain(v, Vector3.zero, bombSize, doStartFire);
		if (doDestroyVoxels)
		{
			int r = destroyRadius;
			for (int x = -r; x <= r; x++)
				for (int y = -r; y <= r; y++)
					for (int z = -r; z <= r; z++)
						if (x * x + y * y + z * z <= r * r)
							terrain.DestroyBlock(v + new IntVec3(x, y, z), Vector3.zero, true);
		}
		if (doStartFire && FireManager.instance != null)
			FireManager.instance.StartNewSystem(p, fireType);
	}
}
