/*
 * Fires one pooled projectile of the chosen type from origin at a target, with a small random
 * offset on each axis.
 */
using UnityEngine;

public class AIProjectileLauncher : MonoBehaviour 
{
	public PooledType type;
	public Transform origin;
	public Collider colliderToIgnore;

	public float spreadFactor = 0.1f;
	Vector3 spread = new Vector3();

	ObjectPool pool;

	void Start()
	{
		pool = ObjectPool.instance;
	}

	public void FireAtTarget(Transform target)
	{
		// Each axis gets a value in [-spreadFactor, spreadFactor], so the default 0.1 keeps it
		// within plus or minus 0.1.
		spread.x = Random.Range(-spreadFactor, spreadFactor);
		spread.y = Random.Range(-spreadFactor, spreadFactor);
		spread.z = Random.Range(-spreadFactor, spreadFactor);

		GameObject projectile = pool.GetObjectFromPool(type);

		// Every IProjectile component on the pooled object is fired with the same arguments;
		// afterwards the line and gravity kinds are told which collider to skip.
		IProjectile[] projectiles = projectile.GetComponents<IProjectile>();
		foreach(IProjectile p in projectiles)
		{
			p.Fire(origin.position, target.position, target, spread, true);
		}

		LineProjectile lp = projectile.GetComponent<LineProjectile>();
		if(lp != null)
			lp.colliderToIgnore = colliderToIgnore;

		GravityProjectile gp = projectile.GetComponent<GravityProjectile>();
		if(gp != null)
			gp.colliderToIgnore = colliderToIgnore;
	}
}
