/*
 * Keeps the player's health, mana, hunger and pain, and registers the player with the global
 * singletons at startup. Each frame, damage queued on the Damageable is applied first, and then
 * hunger, health regeneration, pain and mana are updated. FPSMovement spends mana through UseMana.
 */
using UnityEngine;
using System.Collections.Generic;

public class FPSPlayer : MonoBehaviour {
	
	public WandManager wandManager;
	
	public Transform fpsCamTransform;

	[HideInInspector]
	public FPSMovement fpsMovement;
	public SmoothMouseLook mouseLook;
	public FPSPlayerCamera playerCam;
	[HideInInspector]
	public Damageable damageable;
	
	ArgonMain main;
	
	[HideInInspector]
	public PlayerInventory inventory;
	
	PlayerAudio playerAudio;
	
	/// <summary>
	/// Heals 10 only when fed, when more than 7 s have passed since the last damage, and at most
	/// once every 10 s.
	/// </summary>
	float healthRegenDelay = 7f;
	float healthRegenRate = 10f; 
	float timeLastDamaged;
	float timeSinceHealthRegen;
	
	/// <summary>
	/// Mana refills at 500 per second once 0.5 s have passed since mana was last spent or asked
	/// for.
	/// </summary>
	float manaRegenRate = 500f;
	float manaRegenDelay = 0.5f;
	float manaPoints;
	float maxManaPoints;
	float timeSinceManaUsed;
	
	[HideInInspector]
	public HungerSlot stomach;
	/// <summary>
	/// At this rate one full stomach (1.0) lasts about 90 seconds.
	/// </summary>
	public float eatingSpeed = 0.011111111f;
	public PlayerResource backupItem;
	bool wasFed;
	
	[HideInInspector]
	public DamageType painType;
	[HideInInspector]
	public float painAmount;
	float painTarget;
	
	float playHitSoundTimer = -1f;
	
	[HideInInspector]
	public List<AITarget> aimTargets;

	void Awake() {
		
		main = ArgonMain.instance;

		fpsMovement = GetComponent<FPSMovement>();
		damageable = GetComponent<Damageable>();
		inventory = GetComponent<PlayerInventory>();
		playerAudio = PlayerAudio.instance;
		
		playerAudio.AssignPlayer(this);
		
	}

	void Start () {
		
		LocalPlayerRegistry.instance.player = this;
		LocalPlayerRegistry.instance.inventory = inventory;
		
		ArgonMain.instance.AssignPlayer(this);
	
		stomach = new HungerSlot();
		maxManaPoints = inventory.GetResourceAmount(Collectables.MANA);
		
		aimTargets = new List<AITarget>(200);
		
	}

	void Update () {

		// Damage is applied first so regeneration in the same frame sees the current hit points.
		ApplyDamage();

		bool isFed = UpdateHunger();
		
		RegenerateHealth(isFed);
		
		UpdatePain();
		
		RegenerateMana();
		
	}
	
	bool UpdateHunger() {
		
		if (damageable.hitPoints <= 0f)
			return false;
		
		// An empty stomach is refilled from the single backup slot that EatItem fills.
		if (stomach.amountLeft <= 0f && backupItem != null) {
			stomach.item = backupItem;
			stomach.amountLeft = 1f;
			backupItem = null;
		}
		
		bool isFed = stomach.amountLeft > 0f;
				
		// The hungry sound plays once, on the frame the stomach runs out.
		if (wasFed && !isFed)
			PlayerAudio.instance.PlayHungrySound();

		wasFed = isFed;
		
		// Drained after isFed is read, so amountLeft may go slightly below zero before the next
		// refill.
		stomach.amountLeft -= eatingSpeed*Time.deltaTime;
		
		return isFed;

	}
	
	public bool EatItem(PlayerResource consumable) {

		// Only one item can wait at a time, and StomachFull reports whether that slot is taken.
		if (backupItem == null) {
			
			backupItem = consumable;
			
			string str = "Ate " + inventory.GetLabel(consumable.type);
			HUDNotifications.instance.AddMessage(str, consumable.icon, true);
			
			PlayerAudio.instance.PlayEatSound();
			
			return true;
			
		}
		
		return false;
		
	}
	
	public bool StomachFull() {
		
		return backupItem != null;
		
	}
	
	void RegenerateHealth(bool isFed) {
		
		if (damageable.hitPoints <= 0)
			return;
		
		timeSinceHealthRegen += Time.deltaTime;

		if (damageable.hitPoints < damageable.maxHitPoints && isFed 
			&& timeLastDamaged + healthRegenDelay < Time.time && timeSinceHealthRegen > healthRegenRate) {

			damageable.Heal(10);
			timeSinceHealthRegen = 0f;
			
		}

	}
	
	void UpdatePain() {
		
		// Pain rises at 3 per second until it reaches the target, then the target resets to 0 and
		// pain fades at 0.15 per second. A target of 1 takes about 0.33 s to reach and about 6.7 s
		// to fade.
		if (painAmount < painTarget) {

			painAmount += Time.deltaTime*3f;
			painTarget = painAmount >= painTarget ? 0 : painTarget;
			
		}
		else {
			
			painAmount -= Time.deltaTime*0.15f;
			painAmount = painAmount < 0 ? 0 : painAmount;
			
		}
		
	}
	
	void RegenerateMana() {
		
		if (damageable.hitPoints <= 0)
			return;
		
		timeSinceManaUsed += Time.deltaTime;
		// The maximum is read from the inventory every frame, so collecting mana resources raises
		// the cap at once.
		maxManaPoints = inventory.GetResourceAmount(Collectables.MANA);
		
		if (manaPoints < maxManaPoints && timeSinceManaUsed > manaRegenDelay) {
			
			GainMana(Time.deltaTime*manaRegenRate);
			
		}
		
	}
	
	public bool UseMana(float amount) {
		
		// A failed request also resets the timer, so repeated attempts keep delaying regeneration.
		if (amount > manaPoints) {
			timeSinceManaUsed = 0f;
			return false;
		}
		
		manaPoints -= amount;
		manaPoints = Mathf.Clamp(manaPoints, 0, maxManaPoints);
		timeSinceManaUsed = 0f;
		
		return true;
		
	}
	
	public void UseAllMana() {
		
		manaPoints = 0;
		timeSinceManaUsed = 0;
		
	}
	
	public void GainMana(float amount) {

		if (damageable.hitPoints <= 0)
			return;
		
		manaPoints += amount;
		manaPoints = Mathf.Clamp(manaPoints, 0, maxManaPoints);
		
	}
	
	public float GetMana() {
		
		return manaPoints;
		
	}
	
	public float GetManaPercent() {
		
		// If no MANA resource is held, maxManaPoints is 0 and this float division gives NaN or
		// infinity.
		return manaPoints/maxManaPoints;
		
	}
	
	public void ApplyDamage() {
		
		if (damageable.hitPoints <= 0f) {
			return;
		}
		
		for (int i = 0; i < damageable.damageTaken.Count; i++) {
			
			Damage dam = damageable.damageTaken[i];
			damageable.hitPoints -= dam.amount;
			
			timeLastDamaged = Time.time;
			
			// For example, 35 damage against 100 max hit points is 35%, which is over 30 and gives
			// full pain 1. Smaller hits give 0.5.
			float percent = dam.amount / damageable.maxHitPoints * 100f;
			float fullPain = percent > 30f ? 1 : 0.5f;
			
			painTarget = fullPain > painTarget ? fullPain : painTarget;
			
			painType = dam.type;
			
			// Hurt sounds are throttled to one every 0.5–0.75 s, however many hits arrive.
			if (Time.time > playHitSoundTimer) {
				
				playHitSoundTimer = Time.time + Random.Range(0.5f, 0.75f);
				
				if (fpsMovement.belowWater)
					playerAudio.PlayDrowning();
				
				else if (dam.amount < 10 || percent > 30f)
					playerAudio.PlayHurtBig();
				
				else playerAudio.PlayHurtSmall();
				
			}
			
			playerCam.PainKick();
			
		}
		
		// The queue is cleared after processing so each hit is applied once.
		damageable.ClearDamage();
		
	}
	
	public void AddPainNoDamage() {
		
		// Raises pain above the 1 that damage can set, without touching hit points.
		painTarget = 1.5f;
		painType = DamageType.BLUDGEON;
		
	}
	
}
