using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reuses objects by PooledType. Returned objects are deactivated and kept; when a type has none
/// left, a new one is cloned from its template. Objects handed out get "ResetPoolState".
/// </summary>
public class ObjectPool : MonoBehaviour
{
	[System.Serializable]
	public class PoolTemplate
	{
		public PooledType type;
		public GameObject prefab;
	}

	public static ObjectPool instance;

	public PoolTemplate[] templates;

	Dictionary<PooledType, Stack<GameObject>> pooled = new Dictionary<PooledType, Stack<GameObject>>();

	void Awake()
	{
		instance = this;
	}

	public GameObject GetObjectFromPool(PooledType type)
	{
		GameObject obj = Take(type);
		obj.SetActive(true);
		obj.BroadcastMessage("ResetPoolState", SendMessageOptions.DontRequireReceiver);
		return obj;
	}

	public GameObject GetObjectFromPool(PooledType type, Vector3 position, bool activate)
	{
		GameObject obj = Take(type);
		obj.transform.position = position;
		if (activate) obj.SetActive(true);
		obj.BroadcastMessage("ResetPoolState", SendMessageOptions.DontRequireReceiver);
		return obj;
	}

	public void AddObjectToPool(PooledType type, GameObject obj)
	{
		obj.SetActive(false);
		Stack<GameObject> stack;
		if (!pooled.TryGetValue(type, out stack))
			pooled[type] = stack = new Stack<GameObject>();
		if (!stack.Contains(obj)) stack.Push(obj);
	}

	/// <summary>
	/// A pooled object that was destroyed meanwhile (e.g. with its parent) is skipped.
	/// </summary>
	GameObject Take(PooledType type)
	{
		Stack<GameObject> stack;
		if (pooled.TryGetValue(type, out stack))
			while (stack.Count > 0)
			{
				GameObject obj = stack.Pop();
				if (obj != null) return obj;
			}

		for (int i = 0; i < templates.Length; i++)
			if (templates[i].type == type)
			{
				GameObject obj = (GameObject)Instantiate(templates[i].prefab);
				obj.SetActive(false);
				return obj;
			}
		throw new UnityException("ObjectPool: no template for " + type);
	}
}
