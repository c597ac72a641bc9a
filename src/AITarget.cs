using UnityEngine;

/// <summary>
/// Something the AI and the auto aim can target. Registered with AITargetManager while enabled.
/// </summary>
public class AITarget : MonoBehaviour
{
	public TargetType targetType = TargetType.ENEMY;
	public bool targetActive = true;
	public Transform targetTransform;  // aim point; this transform when empty
	public Damageable damageable;
	public Collider[] colliders;

	void Awake()
	{
		if (targetTransform == null) targetTransform = transform;
		if (damageable == null) damageable = GetComponent<Damageable>();
		if (colliders == null || colliders.Length == 0) colliders = GetComponentsInChildren<Collider>();
	}

	// Start covers targets enabled before the manager's Awake ran.
	void OnEnable()
	{
		if (AITargetManager.instance != null) AITargetManager.instance.AddTarget(this);
	}

	void Start()
	{
		OnEnable();
	}

	void OnDisable()
	{
		if (AITargetManager.instance != null) AITargetManager.instance.RemoveTarget(this);
	}

	public void OnDie()
	{
		targetActive = false;
	}
}
