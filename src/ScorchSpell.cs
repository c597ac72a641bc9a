/*
 * A held-fire heat beam. Each LateUpdate runs in this order: readiness from ammo and wand, beam
 * length, aim, a camera raycast for a voxel above water, on/off switching from the fire input,
 * beam visuals, then heating. While on, it drains ammo at a steady rate. Once the beam reaches its
 * target, it heats surface blocks around the tip, weighted by a sphere falloff built once in
 * Awake.
 */
using UnityEngine;
using radium;

public class ScorchSpell : MonoBehaviour {

	public BaseSpell spell;
	public GameObject originIcon;

	[Header("Settings")]
	float ammoPerSecond = 2f;
	float ammoOwed;
	public static float CHARGE_SPEED = 5f;

	[Header("Beam Parts")]
	public float maxLength = 45f;
	/// <summary>
	/// Starts true so the first LateUpdate without fire held calls StopInferno and puts the impact
	/// object, audio and particles into their off state.
	/// </summary>
	bool infernoOn = true;
	bool touchingBlock = true;

	[Header("Audio")]
	public LoopingStartStopAudio beamAudio;

	public BeamGenerator beam;

	[Header("Impact")]
	public GameObject impactObject;
	public AreaOfEffect impactAOE;

	Vector3 beamVector;
	float beamLength;
	float beamTgtLength;

	InputControl input;
	TotalRayCastHit hit;
	LayerMask raycastMask;
	IntAABB wsBox;
	IntAABB origBox;

	float[] sphereMask;
	bool[] surfaceMask;

	TerrainManager terrain;
	HeatManager heatManager;

	void Awake(){
		int size = 7;
		origBox = new IntAABB();
		origBox.Set(new IntVec3(-size, -size, -size), new IntVec3(size, size, size));

		int boxSize = origBox.XRange() * origBox.YRange() * origBox.ZRange();
		surfaceMask = new bool[boxSize];
		sphereMask = new float[boxSize];

		IntVec3 index = new IntVec3();
		float halfSize = size * 0.85f;
		int I = 0;
		// Cells are visited x, then y, then z, the same order UpdateSpawnFire uses, so its index i
		// picks the matching weight.
		for(index.x = origBox.minX; index.x < origBox.maxX; index.x++){
			for(index.y = origBox.minY; index.y < origBox.maxY; index.y++){
				for(index.z = origBox.minZ; index.z < origBox.maxZ; index.z++){
					float mag = index.Magnitude();
					if(mag > halfSize){
						sphereMask[I] = 0f;
					} else {
						// Linear falloff inside radius 5.95: the centre gets 1, an offset of
						// (3,0,0) gets (5.95-3)/5.95 ≈ 0.50, and anything past 5.95 gets 0.
						sphereMask[I] = (halfSize - mag) / halfSize;
					}
					I++;
				}
			}
		}

		raycastMask = 1 << LayerMask.NameToLayer("VoxelTerrain") | 
			  		  1 << LayerMask.NameToLayer("Ship") | 
					  1 << LayerMask.NameToLayer("NPCs") | 
					  1 << LayerMask.NameToLayer("NPCGhosts");
		
		wsBox = new IntAABB();
	}

	void Start () {
		input = InputControl.instance;
		heatManager = HeatManager.instance;
		terrain = TerrainManager.instance;
	}

	void OnDisable(){
		if(infernoOn){
			StopInferno();
		}
	}

	void LateUpdate () {
		UpdateSpellReady();
		UpdateBeamLength();
		spell.UpdateAim();
		UpdateTouchingBlock();
		UpdateOnOffState();
		UpdateBeam();
		UpdateSpawnFire();
	}

	void UpdateOnOffState(){
		if(touchingBlock && !infernoOn){
			Vector3 pos = terrain.WorldVoxelToWorldSpace(this.hit.voxelHit.voxelPosition);
			originIcon.SetActive(true);
			originIcon.transform.rotation = Quaternion.identity;
			originIcon.transform.position = pos;
		} else {
			originIcon.SetActive(false);
		}

		// Turn On Hose
		if(!infernoOn && input.fireHold && spell.isReady){
			StartInferno();
		}

		// Turn Off Hose
		if(infernoOn && (!input.fireHold || !spell.isReady)){
			StopInferno();
		}

		if(infernoOn){
			// Ammo is spent in whole units, so the per-frame cost is owed until it adds up to one.
			ammoOwed += ammoPerSecond * Time.deltaTime;
			// At 2 per second and 60 frames per second each frame owes about 0.033, so about one
			// unit is spent every 30 frames.
			spell.ConsumeAmmo((int)ammoOwed);
			ammoOwed -= (int)ammoOwed;
		}
	}

	void UpdateTouchingBlock(){
		touchingBlock = false;

		if(spell.isReady){
			bool hitBlock = terrain.TotalRayCast(spell.mainCamTransform.position, spell.mainCamTransform.forward, maxLength, out hit, raycastMask);
			if(hitBlock && hit.touchedVoxel && hit.useVoxelRay && hit.point.y > terrain.waterLevel){
				touchingBlock = true;
			}
		}
	}

	void UpdateSpawnFire(){
		if(infernoOn){
			// Heat only flows once the growing beam is within 1 unit of its target length.
			if(beamLength > beamTgtLength - 1f){
				Vector3 point = spell.barrelOrigin.transform.position + beamVector;
				IntVec3 voxel = terrain.WorldSpaceToWorldVoxel(point);

				wsBox = origBox + voxel;
				terrain.GetSurfaceBlocksInBox(wsBox, ref surfaceMask);

				int i = 0;
				IntVec3 index = new IntVec3();
				float charge = Time.deltaTime * CHARGE_SPEED;

				for(index.x = wsBox.minX; index.x < wsBox.maxX; index.x++){
					for(index.y = wsBox.minY; index.y < wsBox.maxY; index.y++){
						for(index.z = wsBox.minZ; index.z < wsBox.maxZ; index.z++){
							if(sphereMask[i] > 0f && surfaceMask[i]){
								// Each surface cell inside the sphere gains its weight times
								// deltaTime × 5, about 0.083 per frame at the centre at 60 frames
								// per second.
								heatManager.HeatUpBlock(index, sphereMask[i] * charge);
							}
							i++;
						}
					}
				}
			}
		}
	}

	void UpdateBeamLength(){
		beamVector = Vector3.ClampMagnitude(spell.aimTargetPos - spell.barrelOrigin.transform.position, maxLength);
		
		if(infernoOn){
			beamTgtLength = beamVector.magnitude;
			// A closer target shortens the beam at once; a farther one is approached at 100 units
			// per second, so growing from 0 to the 45 maximum takes 0.45 s.
			if(beamLength > beamTgtLength){
				beamLength = beamTgtLength;
			} else {
				beamLength = Mathf.MoveTowards(beamLength, beamTgtLength, Time.deltaTime * 100f);
			}
		} else {
			beamLength -= Time.deltaTime * 200f;
			beamLength = Mathf.Max(beamLength, 0f);
		}
		
		beamVector = beamVector.normalized * beamLength;
	}

	void UpdateBeam(){
		beam.UpdateBeam(spell.barrelOrigin.transform.position, spell.aimVector, beamLength, beamTgtLength);
		float lightInten = infernoOn ? 1f : 0f;
		beam.lightScale= Mathf.MoveTowards(beam.lightScale, lightInten, 25f * Time.deltaTime);

		impactObject.transform.position = beam.GetWorldPointOnBeam(1f) + hit.normal * 0.1f;
		impactObject.transform.rotation = Quaternion.LookRotation(hit.normal, Vector3.up);
	}

	public void StartInferno(){
		infernoOn = true;
		impactObject.SetActive(true);
		beam.enabled = true;
		beamAudio.On();
		beam.ToggleParticles(true);

		int level = SaveLoad.instance.GetInt(SpellType.spellLevelKeys[6]);
		// Fire starting at the impact is enabled only when the saved level under this key is above
		// 1.
		impactAOE.doStartFire = (level > 1);
	}

	public void StopInferno(){
		infernoOn = false;
		impactObject.SetActive(false);
		beamAudio.Off();
		beam.ToggleParticles(false);
	}

	public void UpdateSpellReady(){
		// Staying on needs only one frame's ammo, but starting needs a full second's worth, 2
		// units.
		float timeCost = infernoOn ? ammoPerSecond * Time.deltaTime : ammoPerSecond;
		spell.isReady = spell.GetAmmo() >= timeCost && spell.wandManager.IsWandReady();
	}
}
