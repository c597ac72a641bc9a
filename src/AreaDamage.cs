using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Deals damage to every Damageable with a collider inside a sphere, once each.
/// </summary>
public static class AreaDamage
{
	static List<Damageable> hit = new List<Damageable>();

	/// <summary>
	/// With falloff the amount drops linearly from full at the centre to none at the radius.
	/// </summary>
	public static void DamageSphere(Vector3 center, LayerMask mask, Damage damage, float radius, bool falloff)
	{
		Collider[] colliders = Physics.OverlapSphere(center, radius, mask);
		hit.Clear();
		for (int i = 0; i < colliders.Length; i++)
		{
			Damageable d = Damageable.FindDamageable(colliders[i]);
			if (d == null || hit.Contains(d)) continue;
			hit.Add(d);
			Damage dmg = damage;
			if (falloff && radius > 0f)
				dmg.amount *= Mathf.Clamp01(1f - Vector3.Distance(center, d.transform.position) / radius);
			d.AddDamage(dmg);
		}
	}
}
