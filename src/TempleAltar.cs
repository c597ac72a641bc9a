/*
 * Lowers the altar, spawns three shaman seeders at it, and waits for RestoreAltar. The first call
 * completes FIND_DARK_TEMPLE, triggers the clamp animation and activates the gem. 2.5 s later,
 * Update starts bobbing and spinning the clasp around its starting local position.
 */
using UnityEngine;
using System.Collections;

public class TempleAltar : MonoBehaviour {

	// Instance
	public static TempleAltar instance;

	[Header("Gem Materials")]
	public GameObject gem;
	public GameObject gemEffects;
	public MeshRenderer gemRenderer;
	public Material activeMat;
	public Transform clasp;
	public Animator animator;
	private bool doAnimate;
	private float animTime;

	[Header("Clasp Anim")]
	public float claspRotSpeed = 20.0f;
	public float claspBobFreq = 2.0f;
	public float claspBobMag = 2.0f;

	[Header("Seeds")]
	public GameObject shamanSeeder;

	// Bool
	bool altarRestored;

	FPSPlayer player;

	Vector3 origClaspPos;

	// Use this for initialization
	void Start () {
		// Instance
		instance = this;
		// Captured before any bobbing, so the sine offset is always applied to the rest position
		// and never accumulates.
		origClaspPos = clasp.localPosition;

		// Adjust Position
		transform.position = transform.position + new Vector3(0, -0.375f, 0);

		// Spawn x3 Shamans
		for (int i = 0; i < 3; i++) {
			Instantiate(shamanSeeder, transform.position, Quaternion.identity);
		}
	}

	void Update() {
		if (altarRestored && doAnimate) {
			animTime += Time.deltaTime;

			// The vertical offset swings between -claspBobMag and +claspBobMag; with the defaults
			// that is ±2 units over a period of about 3.1 s (2π/2).
			float deltap = Mathf.Sin(animTime * claspBobFreq) * claspBobMag;
			clasp.localPosition = origClaspPos + new Vector3(0, deltap, 0);

			clasp.Rotate(Vector3.up, claspRotSpeed * Time.deltaTime);
		}
	}

	public void RestoreAltar() {
		if(altarRestored) return;

		altarRestored = true;
		QuestManager.instance.CompleteQuest(Quest.FIND_DARK_TEMPLE);

		// Animate Gem
		animator.SetTrigger("clamp");
		gemRenderer.material = activeMat;
		gemEffects.SetActive(true);

		StartCoroutine("AltarRestored");
	}

	IEnumerator AltarRestored() {
		// Do Gem Particle Effect
		yield return new WaitForSeconds(2.5f);

		doAnimate = true;
	}

}
