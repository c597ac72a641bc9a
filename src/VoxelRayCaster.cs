/*
 * Each frame casts a 20-unit voxel ray along the object's forward axis, draws it red on a miss or
 * green up to the hit, and moves hitPoint to the hit point or the ray's end.
 */
using UnityEngine;

public class VoxelRayCaster : MonoBehaviour 
{
	public TerrainManager terrain;
	public Transform hitPoint;

	void Update () 
	{
		VoxelRayCastHit voxel_hit;
		Vector3 ray_pos = transform.position;
		Vector3 ray_dir = transform.forward;
		float ray_dist = 20.0f;

		bool hit = terrain.RayCast(ray_pos, ray_dir, ray_dist, out voxel_hit);


		if(!hit)
		{
			Debug.DrawRay(ray_pos, ray_dir * ray_dist, Color.red);
			hitPoint.position = ray_pos + ray_dir * ray_dist; 
		}
		else
		{
			Debug.DrawRay(ray_pos, ray_dir * voxel_hit.distance, Color.green);
			hitPoint.position = voxel_hit.point;
		}
	}
}
