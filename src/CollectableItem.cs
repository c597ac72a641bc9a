/*
 * Makes a scene item collectable. CollectItem or ConsumeItem start a coroutine that checks
 * inventory room, glides the item toward a point below the main camera over a quarter second, then
 * either feeds it to the player or adds number units to the inventory. After collection, or after
 * timeOutTime seconds when doTimeOut is set, ReturnToPool gives the object to the ObjectPool if
 * isPooled and otherwise destroys it. OnEnable resets the timeout clock and plays the spawn clip,
 * so both restart on each reuse, and ResetPoolState restores collision and interaction.
 */
using UnityEngine;
using System.Collections;

public class CollectableItem : MonoBehaviour {
	[Header("Which Item Is This?")]
	public Collectables type;
	[Header("Pooling")]
	public bool isPooled;
	public PooledType poolType;
	public bool doTimeOut;
	public int number = 1;
	public float timeOutTime = 60.0f;
	/// <summary>
	/// Seconds since the last OnEnable; it only advances while doTimeOut is set.
	/// </summary>
	float timeActive;

	[Header("Audio")]
	public AudioClip spawnClip;
	public AudioClip collectedClip;
	public AudioClip consumedClip;
	
	AudioSource source;
	Transform camTransform;
	Rigidbody body;

	[Header("Collectable Behavior")]
	public bool animateTowardsPlayer = true;
	public bool destroyAfterCollected = true;
	public bool displayHudMessage = true;
	public float spawnVolume = 1.0f;
	public bool playSpawnClip = true;
	public float collectedVolume = 0.2f;

	void Awake() {
		camTransform = Camera.main.transform;
		body = GetComponent<Rigidbody>();

		if(body) {
			// Caps how fast physics pushes an overlapping item apart, so an item spawned inside
			// terrain or other items is eased out instead of launched.
			body.maxDepenetrationVelocity = 0.1f;
		}

		source = SoundUtils.AddAudioSource(this.gameObject, spatial:true);

		// 0 is 2D, 1 is 3D
		source.spatialBlend = 0.5f;
	}

	void Update() {
		if (!doTimeOut) return;

		timeActive += Time.deltaTime;
		if (timeActive >= timeOutTime) {
			ReturnToPool();
		}
	}

	void OnEnable() {
		if (playSpawnClip && spawnClip != null) {
			source.PlayOneShot (spawnClip, spawnVolume);
		}

		timeActive = 0.0f;
	}

	public void CollectItem() {
		StartCoroutine(Collect(false));
	}

	public void ConsumeItem() {
		StartCoroutine(Collect(true));
	}

	IEnumerator Collect(bool consume) {
		float blendTime = 0.25f;
		float timer = 0.0f;

		Vector3 start = transform.position;

		FPSPlayer player = LocalPlayerRegistry.instance.player;

		PlayerInventory inventory = LocalPlayerRegistry.instance.inventory;
		PlayerResource resource = inventory.GetResource(type);

		bool storageFull = inventory.GetResourceFull(resource.type);

		// Refuses when storage is full, unless consuming with stomach room left: a consume with
		// full storage still proceeds if the player can eat it.
		if ( (storageFull && !consume) || (consume && player.StomachFull() && storageFull)) {
			HUDNotifications.instance.AddMessage("I can't carry anymore " + resource.label + "s", false);
			StartCoroutine(TemporarilyDisableInteractable());
			yield break;
		}


		Rigidbody body = GetComponent<Rigidbody>();
		if(body != null) {
			// Without collisions the body cannot push against terrain or the player while the loop
			// moves it directly through its transform.
			body.detectCollisions = false;
		}

		while (true) {
			timer += Time.deltaTime;
			// blend reaches 1 after 0.25 s, about 15 frames at 60 fps; Vector3.Lerp clamps t, so
			// the last frame lands exactly on dest.
			float blend = timer / blendTime;

			// move the resource towards the player
			Vector3 dest = camTransform.position;
			// The destination is recomputed every frame so the item follows a moving camera,
			// aiming 1.5 units below it.
			dest.y -= 1.5f;
			transform.position = Vector3.Lerp(start, dest, blend);

			if (blend >= 1.0f) {
				bool consumed = false;
				
				if (consume && resource.isEdible) {
					consumed = player.EatItem(resource);
				}

				// The inventory gets the item whenever it was not eaten: on the collect path, for
				// a non-edible resource, or when EatItem returned false.
				if (!consumed) {
					inventory.GainResource(type, number);
					string hudMessage = "+" + number + " " + inventory.GetLabel(type);

					if (displayHudMessage) {
						HUDNotifications.instance.AddMessagePlayClipNow(hudMessage, resource.icon, collectedClip, volume:collectedVolume);
					}
				}

				if (destroyAfterCollected) {
					ReturnToPool();
				}

				yield break;
			}

			yield return null;
		}
	}

	IEnumerator TemporarilyDisableInteractable() {
		InteractableItem interactable = GetComponent<InteractableItem>();
		interactable.enabled = false;

		yield return new WaitForSeconds(3.0f);

		interactable.enabled = true;
		interactable.ResetPoolState();
	}

	void ReturnToPool() {
		if (isPooled) {
			ObjectPool.instance.AddObjectToPool(poolType, gameObject);
		} else {
			Destroy(gameObject);
		}
	}

	public void ResetPoolState() {
		playSpawnClip = true;
		GetComponent<InteractableItem>().enabled = true;

		Rigidbody body = GetComponent<Rigidbody>();
		if(body != null) {
			body.detectCollisions = true;
			body.maxDepenetrationVelocity = 0.1f;
		}
	}

	/// <summary>
	/// Sets the type, amount and launch velocity of a spawned drop; the velocity is applied only if
	/// Awake found a Rigidbody.
	/// </summary>
	public void Init(Collectables inType, int amount, Vector3 impulse) {
		type = inType;
		number = amount;

		if(body) {
			body.velocity = impulse;
		}
	}
}
