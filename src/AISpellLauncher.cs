using UnityEngine;

/// <summary>
/// Fires pooled projectiles from origin at targetPos: shotsPerSecond while firing is true, or one
/// at a time through FireOneShot.
/// </summary>
public class AISpellLauncher : MonoBehaviour
{
	public PooledType projectileType;
	public Transform origin;
	public float shotsPerSecond = 2f;
	public float spreadFactor = 0.05f;

	[HideInInspector]
	public bool firing;
	[HideInInspector]
	public Vector3 targetPos;
	[HideInInspector]
	public Transform targetObj;

	float timeSinceShot;

	void Awake()
	{
		if (origin == null) origin = transform;
	}

	void Update()
	{
		timeSinceShot += Time.deltaTime;
		if (firing && timeSinceShot >= 1f / shotsPerSecond)
			FireOneShot();
	}

	public void FireOneShot()
	{
		timeSinceShot = 0f;
		Vector3 spread = new Vector3(
			Random.Range(-spreadFactor, spreadFactor),
			Random.Range(-spreadFactor, spreadFactor),
			Random.Range(-spreadFactor, spreadFactor));
		GameObject go = ObjectPool.instance.GetObjectFromPool(projectileType);
		foreach (IProjectile p in go.GetComponentsInChildren<IProjectile>())
			p.Fire(origin.position, targetPos, targetObj, spread, true);
	}
}
