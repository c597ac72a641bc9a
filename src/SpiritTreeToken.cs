/*
 * Lowers the token on start and spawns a warden 4 units above it. ShatterToken completes
 * GET_SILK_WEB, drops the tree token under gravity and hides the shield. After two seconds it
 * tells child components to TurnOff, and two seconds later it destroys the token's parent object.
 */
using UnityEngine;
using System.Collections;

public class SpiritTreeToken : MonoBehaviour {
	// Instance
	public static SpiritTreeToken instance;

	[Header("Token Parts")]
	public ProceduralAnim animComp;
	public GameObject tokenShield;
	public GameObject treeToken;

	[Header("Warden Seed")]
	public GameObject wardenPrefab;

	// Use this for initialization
	void Start() {
		// Set Instance
		instance = this;

		transform.position = transform.position + new Vector3(0, -0.375f, 0);

		// Spawn Warden
		Vector3 new_position = transform.position;
		new_position.y += 4.0f;
		Instantiate(wardenPrefab, new_position, Quaternion.identity);
	}

	public void PlayerDetectedNearToken() {
		QuestManager.instance.CompleteQuest(Quest.FIND_DARK_TEMPLE);
	}

	public void ShatterToken() {
		StartCoroutine(DestroyToken());
	}

	IEnumerator DestroyToken() {
		// Complete Quest
		QuestManager.instance.CompleteQuest(Quest.GET_SILK_WEB);

		// Disable Anim
		animComp.enabled = false;

		// Make Tree Token Fall
		Rigidbody treeBody = treeToken.GetComponent<Rigidbody>();
		// Turning off isKinematic hands the token to physics, so useGravity then actually makes it
		// fall.
		treeBody.isKinematic = false;
		treeBody.useGravity = true;

		// Disable Shield
		tokenShield.SetActive(false);

		yield return new WaitForSeconds(2);

		// Shrink and Vanish
		gameObject.BroadcastMessage("TurnOff", SendMessageOptions.DontRequireReceiver);

		yield return new WaitForSeconds(2);

		// Destroy Token
		Destroy(gameObject.transform.parent.gameObject);
	}
}
