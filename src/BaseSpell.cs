/*
 * Shared aiming, ammo and firing support for the wand spell components, which hold a reference to
 * it and call UpdateAim in their LateUpdate before deciding to fire. UpdateAim casts a ray from
 * the main camera to set aimTargetPos, aimVector and aimTargetNormal. With auto aim on, it also
 * picks the enemy nearest in angle to the view direction whose collider the ray actually reaches.
 * The fire methods pull projectiles from the object pool and pass each one the barrel position and
 * those aim fields, so aim must be refreshed earlier in the same frame. Ammo comes from inventory
 * resources for earth and fire wands and from player mana for energy wands.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseSpell : MonoBehaviour{
	
	[HeaderAttribute("Components")]
	public FPSPlayer player;
	public Wand wandType;
	public Animator wandAnimator;
	public GameObject barrelOrigin;
	[HideInInspector]
	public WandManager wandManager;
	PlayerInventory inventory;
	[HideInInspector]
	public Transform mainCamTransform;
	InputControl input;
	TerrainManager terrain;
	AITargetManager targetManager;
	ArgonHUD hud;
	ObjectPool pool;
	
	[HeaderAttribute("Auto Aim Settings")]
	public bool autoAim = true;
	public float maxAutoAimDist = 45;
	public float autoAimMaxAngle = 30;
	LayerMask autoAimMask;
	
	[HideInInspector]
	public Vector3 aimVector;
	[HideInInspector]
	public Vector3 aimTargetPos;
	[HideInInspector]
	public Vector3 aimTargetNormal;
	[HideInInspector]
	public Transform aimTargetObj;
	AITarget aimTargetAI;
	public float aimDistance = 300;
	public bool isReady;
	
	[HeaderAttribute("Basic Settings")]
	public bool playReadyClip = true;
	
	/// <summary>
	/// The player must be assigned in the inspector before Awake, because wandManager and inventory
	/// are both read from it. The mask combines four named layers, so aim rays stop on NPCs, NPC
	/// ghosts, voxel terrain and the ship.
	/// </summary>
	void Awake(){
		mainCamTransform = Camera.main.transform;
		wandManager = player.wandManager;
		terrain = TerrainManager.instance;
		targetManager = AITargetManager.instance;
		hud = ArgonHUD.instance;
		inventory = player.GetComponent<PlayerInventory>();
		pool = ObjectPool.instance;
		input = InputControl.instance;
		
		autoAimMask = (1 << LayerMask.NameToLayer("NPCs")) | 
					  (1 << LayerMask.NameToLayer("NPCGhosts")) | 
					  (1 << LayerMask.NameToLayer("VoxelTerrain")) | 
					  (1 << LayerMask.NameToLayer("Ship"));
	}
	
	/// <summary>
	/// Starts from defaults of aimDistance straight ahead of the camera with no target, so a miss
	/// aims at a point 300 units ahead by default. On a hit, aimVector is recomputed from the
	/// barrel rather than the camera, so shots from the offset barrel head for the point under the
	/// crosshair.
	/// </summary>
	public void UpdateAim(){
		Vector3 pos = mainCamTransform.position;
		Vector3 forward = mainCamTransform.TransformDirection(Vector3.forward);//vector3.forward is just (0, 0, 1)
		Vector3 rayTarget = forward;
		aimTargetPos = pos + aimDistance * forward;
		aimTargetNormal = forward;
		aimVector = forward;
		aimTargetNormal = -forward;
		aimTargetObj = null;
		aimTargetAI = null;
		
		TotalRayCastHit hit;
		
		if(terrain.TotalRayCast(mainCamTransform.position, rayTarget, aimDistance, out hit, autoAimMask)){
			aimTargetPos = hit.point;
			aimVector = (aimTargetPos - barrelOrigin.transform.position).normalized;
			aimTargetNormal = hit.normal;
		}
		
		if(!autoAim){
			hud.currentTarget = null;
			return;
		}
		
		// The player's aimTargets list is passed by ref to GetTargetsNearPosition along with the
		// camera position and maxAutoAimDist, and the loop reads whatever the call leaves in it.
		List<AITarget> targets = player.aimTargets;
		float bestAngle;
		float minAngle = float.MaxValue;
		targetManager.GetTargetsNearPosition(AITargetsEnum.ENEMY, pos, maxAutoAimDist, ref targets);
		Vector3 target;
		Vector3 normal;
		
		foreach(AITarget ai in targets){
			target = ai.targetTransform.position;
			normal = (target - pos).normalized;
			bestAngle = Vector3.Angle(normal, forward);
			
			// Skips enemies outside the autoAimMaxAngle cone or wider than the best so far, so the
			// smallest angle wins. For example, with a 30 degree cone, enemies at 20 and 12
			// degrees end with the 12 degree one whichever comes first.
			if(bestAngle > autoAimMaxAngle || bestAngle > minAngle) continue;
			
			// Line-of-sight check: the ray toward the enemy must report a physics hit (not a voxel
			// ray result) on one of that enemy's own colliders, so enemies hidden behind terrain
			// or other bodies are not locked.
			if(terrain.TotalRayCast(mainCamTransform.position, normal, aimDistance, out hit, autoAimMask)){
				if(hit.touchedPhysx && !hit.useVoxelRay){
					for(int i=0; i<ai.colliders.Length; ++i){
						if(ai.colliders[i] == hit.physxHit.collider){
							minAngle = bestAngle;
							aimTargetPos = hit.point;
							aimTargetObj = hit.physxHit.collider.transform;
							aimTargetAI = ai;
							aimVector = normal;
							break;
						}
					}
				}
			}
		}

		// Null when no enemy passed, which clears the HUD marker.
		hud.currentTarget = aimTargetAI;
	}
	
	/// <summary>
	/// Any other wand type reports 0 ammo.
	/// </summary>
	public float GetAmmo(){
		if(wandType == Wand.EARTH){
			return inventory.GetResourceAmount(Collectables.ADAMANT);
		}else if(wandType == Wand.FIRE){
			return inventory.GetResourceAmount(Collectables.FLAMESTONE);
		}else if(wandType == Wand.ENERGY){
			return player.GetMana();
		}
		return 0;
	}
	
	/// <summary>
	/// The 0.98 threshold counts mana as full just short of 100 percent.
	/// </summary>
	public bool GetManaFull(){
		return player.GetManaPercent() >= 0.98f;
	}
	
	/// <summary>
	/// Spends from the same source GetAmmo reads, chosen by wandType. Other wand types spend
	/// nothing.
	/// </summary>
	public void ConsumeAmmo(int ammo){
		if(wandType == Wand.EARTH){
			inventory.ConsumeResourceIfEnough(Collectables.ADAMANT, ammo);
		}else if(wandType == Wand.FIRE){
			inventory.ConsumeResourceIfEnough(Collectables.FLAMESTONE, ammo);
		}else if(wandType == Wand.ENERGY){
			player.UseMana(ammo);
		}
	}
	
	public void ConsumeAllMana(){
		player.UseAllMana();
	}
	
	/// <summary>
	/// Each axis is drawn independently in [-spread, spread], so a spread of 0 gives Vector3.zero.
	/// </summary>
	Vector3 GetSpreadVector(float spread){
		return new Vector3(
			Random.Range(-spread, spread),
			Random.Range(-spread, spread),
			Random.Range(-spread, spread)
		);
	}
	
	/// <summary>
	/// Each of the count projectiles gets its own spread vector. The animation trigger and ammo
	/// spending run once per call, not per projectile, so ammo is the cost of the whole volley.
	/// </summary>
	public void FireProjectiles(PooledType projectileType, int count, float spread, int ammo){
		for(int i=0; i<count; ++i){
			Vector3 modSpread = GetSpreadVector(spread);
			GameObject goProj = pool.GetObjectFromPool(projectileType);
			IProjectile[] projectiles = goProj.GetComponents<IProjectile>();
			foreach(IProjectile projectile in projectiles){
				projectile.Fire(
					barrelOrigin.transform.position, 
					aimTargetPos, 
					aimTargetObj, 
					modSpread, 
					false
				);
			}
		}
		FireSpellSideEffects(ammo);
	}
	
	/// <summary>
	/// Unlike FireProjectiles, this also finds IProjectile components on children. It returns the
	/// pooled object so callers can adjust it after Fire.
	/// </summary>
	public GameObject FireProjectile(PooledType projectileType, float spread, int ammo){
		Vector3 modSpread = GetSpreadVector(spread);
		GameObject goProj = pool.GetObjectFromPool(projectileType);
		IProjectile[] projectiles = goProj.GetComponentsInChildren<IProjectile>();
		foreach(IProjectile projectile in projectiles){
			projectile.Fire(
				barrelOrigin.transform.position, 
				aimTargetPos, 
				aimTargetObj, 
				modSpread, 
				false
			);
		}
		FireSpellSideEffects(ammo);
		return goProj;
	}
	
	/// <summary>
	/// Runs after the Fire calls: one wand "fire" animation trigger, then the ammo cost.
	/// </summary>
	void FireSpellSideEffects(int ammo){
		wandAnimator.SetTrigger("fire");
		ConsumeAmmo(ammo);
	}
}
