/*
 * Owns a fixed pool of ghasts and releases them at night. Start creates the ghasts hidden under
 * this object and registers for the terrain-done callback. Update does nothing until the terrain
 * is finished; after that it compares the time of day with the night window and deploys or returns
 * the whole pool only when that state flips. It also holds the shared popper list that the bloat
 * reads to cap its spawns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so the last instance to wake is the one others reach.
	/// </summary>
	public static EnemyManager instance;

	[Header("Ghasts")]
	public GameObject ghastPrefab;

	public TimeOfDay timeOfDay;

	private List<GhastAI> ghasts = new List<GhastAI>();
	private int numGhasts = 18;

	private Vector3 ghastStartingPositions;
	private bool terrainFinished = false;
	private bool ghastsDeployed = false;

	public AudioClip midnightClip;
	private AudioSource source;

	[Header("Poppers")]
	public List<PopperAI> poppers;

	void Awake() {
		instance = this;
		source = SoundUtils.AddAudioSource(gameObject, false);
	}

	// Use this for initialization
	void Start () {
		TerrainManager.instance.AddCallbackTerrainDone(TerrainDone);

		for (int i = 0; i < numGhasts; i++) {
			// create and instantiate gameobject
			GameObject obj = Instantiate(ghastPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			obj.SetActive(true);
			GhastAI ghast = obj.GetComponentInChildren<GhastAI>();
			
			// set parent, hide
			obj.transform.SetParent(transform);
			// GetComponentInChildren skips inactive objects by default, so the object is active
			// while the ghast is fetched and is then hidden until deployment.
			obj.SetActive(false);

			// add to ghast list
			ghasts.Add(ghast);
		}

		poppers = new List<PopperAI>();

		if (Application.isEditor) {
			// In the editor the wait for the terrain-done callback is skipped.
			terrainFinished = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (!terrainFinished) {
			return;
		}

		float time = timeOfDay.timeOfDay;

		// clumsy but works for all timezones, even though we only have one
		bool night = (time > 0.7f && time < 0.95f);

		if (!ghastsDeployed && night) {
			DeployGhasts();
		}
		else if (ghastsDeployed && !night) {
			ReturnGhasts();
		}
	}

	public void TerrainDone() {
		terrainFinished = true;
	}

	private void DeployGhasts() {
		StartCoroutine(GhostWarning());

		float halfToroid = TerrainManager.instance.worldExtents.x * 0.75f;

		// put back at starting position
		// reset AI
		// set visible
		for (int i = 0; i < ghasts.Count; i++) {
			// Each ghast starts at height 220, at a random x and z from 0 to three quarters of the
			// world's x extent.
			Vector3 rand = new Vector3(Random.Range(0, halfToroid), 220, Random.Range(0, halfToroid));
			ghasts[i].Deploy(rand);
		}

		ghastsDeployed = true;
	}

	private IEnumerator GhostWarning() {
		source.PlayOneShot(midnightClip, 1.0f);
		yield return new WaitForSeconds(4f);
		HUDNotifications.instance.AddMessage("You feel a cold presence on the island.", false);
	}

	private void ReturnGhasts() {
		for (int i = 0; i < numGhasts; i++) {
			ghasts[i].Return();
		}
		ghastsDeployed = false;
	}
}
