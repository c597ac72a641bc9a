/*
 * A charged lightning shot. It is ready only with full mana, a ready wand and the level-based
 * cooldown elapsed. Holding fire then starts a 0.5 s zap that spends all mana and fixes the hit
 * point at the current aim target. While the zap lasts, each LateUpdate redraws every beam from
 * the barrel toward that point.
 */
using UnityEngine;
using radium;

public class ZapSpell : MonoBehaviour {

	public BaseSpell spell;

	float timeSinceShot;
	float timePerShot = 3f;
	float timeZapping;

	float zapTime = 0.5f;
	bool zapOn = false;
	bool damaged;

	float dmgRadius = 1.5f;

	LayerMask damageMask;
	Damage damage;
	bool dmgFalloff;

	[Header("Audio")]
	public AudioClip zapClip;
	float zapVolume = 0.3f;
	AudioSource source;

	[Header("Beam Parts")]
	public BeamGenerator[] beams;
	public GameObject[] subBeams;
	float beamLength;

	Vector3 hitPoint;
	Vector3 beamVector;

	InputControl input;
	TerrainManager terrain;

	[Header("Impact")]
	public GameObject impactObject;

	void Awake(){
		damageMask = 1 << LayerMask.NameToLayer("NPCs") | 1 << LayerMask.NameToLayer("NPCGhosts");;

		source = SoundUtils.AddAudioSource(gameObject, false);

		damage.amount = 30f;
		damage.type = DamageType.ENERGY;

		terrain = TerrainManager.instance;
	}

	void Start () {
		input = InputControl.instance;
	}

	void OnEnable(){
		// Counting the cooldown as already elapsed lets the spell be ready as soon as it is
		// enabled, given full mana and a ready wand.
		timeSinceShot = timePerShot;
	}

	void OnDisable(){
		if(zapOn){
			StopZap();
		}
	}

	void Update(){
		int level = SaveLoad.instance.GetInt(SpellType.spellLevelKeys[1]);
		// Cooldown between shots: 3 s at level 1 or below, otherwise 1 s, measured from the start
		// of the previous zap.
		timePerShot = (level <= 1) ? 3f : 1f;
	}

	void LateUpdate () {
		UpdateSpellReady();
		UpdateBeamLength();
		spell.UpdateAim();
		UpdateOnOffState();
		UpdateBeam();
	}

	void UpdateOnOffState(){
		// Turn On Lightning
		if(!zapOn && input.fireHold && spell.isReady){
			StartZap();
		}

		if(zapOn){
			timeZapping += Time.deltaTime;
			// The damaged flag makes the damage and the terrain bomb happen once per zap, 0.2 s
			// in, at the point fixed when the zap started.
			if(!damaged && timeZapping >= 0.2f){
				damaged = true;
				AreaDamage.DamageSphere(hitPoint, damageMask, damage, dmgRadius, dmgFalloff);

				IntVec3 voxel = terrain.WorldSpaceToWorldVoxel(hitPoint);
				terrain.BombTerrain(voxel, Vector3.zero, TerrainBombSize.SMALL, false);
			}

			if(timeZapping >= zapTime){
				StopZap();
			}
		}
	}

	void UpdateBeamLength(){
		if(zapOn){
			beamVector = Vector3.ClampMagnitude(hitPoint - spell.barrelOrigin.transform.position, spell.maxAutoAimDist);
			// The beam stops at 95% of the distance to that point, clamped to the auto-aim range.
			beamLength = beamVector.magnitude * 0.95f;
		} else {
			beamLength = 0f;
		}
	}

	void UpdateBeam(){
		float lightScale = zapOn ? 1f : 0f;

		for (int b = 0; b < beams.Length; b++) {
			beams[b].UpdateBeam(spell.barrelOrigin.transform.position, beamVector, beamLength, spell.maxAutoAimDist);
			beams[b].lightScale = Mathf.MoveTowards(beams[b].lightScale, lightScale, 25f * Time.deltaTime);
		}

		impactObject.transform.position = beams[0].GetWorldPointOnBeam(1f);
	}

	public void StartZap(){
		zapOn = true;
		timeSinceShot = 0f;
		damaged = false;
		impactObject.SetActive(true);
		source.pitch = Random.Range(0.8f, 1.5f);
		source.PlayOneShot(zapClip, zapVolume);
		timeZapping = 0f;
		spell.ConsumeAllMana();
		hitPoint = spell.aimTargetPos;

		for (int b = 0; b < beams.Length; b++) {
			beams[b].enabled = true;
			beams[b].ToggleParticles(true);

			for (int i = 0; i < beams[b].attachments.Length; i++) {
				// Attachments are re-placed randomly between 25% and 85% along each beam for every
				// zap.
				beams[b].attachments[i].percentAlongBeam = Random.Range(0.25f, 0.85f);
			}
		}

		for (int b = 0; b < subBeams.Length; b++) {
			subBeams[b].SetActive(true);
		}
	}

	public void StopZap(){
		zapOn = false;
		impactObject.SetActive(false);

		for (int b = 0; b < beams.Length; b++) {
			beams[b].ToggleParticles(false);
		}

		for (int b = 0; b < subBeams.Length; b++) {
			subBeams[b].SetActive(false);
		}
	}

	public void UpdateSpellReady(){
		timeSinceShot += Time.deltaTime;
		spell.isReady = spell.GetManaFull() && spell.wandManager.IsWandReady() && timeSinceShot >= timePerShot;
	}
}
