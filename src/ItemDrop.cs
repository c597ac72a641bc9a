/*
 * Bobs a pooled drop up and down around its height at enable time and returns it to the ITEMDROP
 * pool after three seconds or when Collected runs; OnEnable resets the clock for each reuse.
 */
using UnityEngine;

public class ItemDrop : MonoBehaviour {
	bool collected;
	float y_init;
	float rand_offset;
	float life_time = 3.0f;
	float amplitude = 0.1f;
	float speed = 10.0f;

	void OnEnable() {
		y_init = transform.localPosition.y;
		rand_offset = Random.value;
		life_time = 3.0f;
		collected = false;
	}

	void Collected() {
		if(!collected) {
			collected = true;
		}

		Recycle();
	}

	void Recycle() {
		ObjectPool.instance.AddObjectToPool(PooledType.ITEMDROP, gameObject);
	}

	void Update() {
		Vector3 v = transform.localPosition;
		v.y = y_init + amplitude * Mathf.Sin(speed * (Time.time + rand_offset));
		transform.localPosition = v;

		life_time -= Time.deltaTime;
		if(life_time <= 0.0f) {
			Recycle();
		}
	}
}
