/*
 * Charge-and-release control for the inferno spell. Each LateUpdate refreshes aim, then decides
 * from the fire input and timeCharging. A press with enough ammo starts the ChargeEffect.
 * Releasing before timeTillCharged cancels at no cost, releasing between timeTillCharged and
 * maxChargeTime fires, and holding past maxChargeTime fires automatically. Firing spawns the
 * InfernoAI through BaseSpell and sets its lifetime and attack rate from the saved upgrade level.
 */
using UnityEngine;

public class InfernoSpell : MonoBehaviour{
    public BaseSpell spell;
    public ChargeEffect charge;
    bool isCharging;
    float timeCharging;
    public PooledType projectileType;
    InputControl input;
	
	[HeaderAttribute("Projectile Settings")]
    public int ammoPerShot = 50;
    public float timeTillCharged = 5;
	public float maxChargeTime = 8;

	void Start(){
		input = InputControl.instance;
	}
	
	void OnEnable(){
		timeCharging = 0;
		// The charge object is activated and then stopped, so each enable starts from an idle,
		// uncharged effect.
		charge.gameObject.SetActive(true);
		charge.StopCharging();
	}
	
	void OnDisable(){
		charge.StopCharging();
        charge.gameObject.SetActive(false);
	}
	
	void LateUpdate(){
		spell.UpdateAim();
		UpdateChargeFire();
	}
	
	void UpdateChargeFire(){
        spell.isReady = IsSpellReady();
		// Starting a charge also needs the wand to be ready. Once started, the charge runs to
		// release or timeout without rechecking ammo.
		bool fireReady = spell.wandManager.IsWandReady() && spell.isReady;
		
		if(!isCharging && input.firePress && fireReady){
			charge.StartCharging(timeTillCharged, maxChargeTime);
			isCharging = true;
		}
		
		if(isCharging){
			timeCharging += Time.deltaTime;
		}else{
			timeCharging = 0;
		}
		
		//If you pull the trigger really quick, it should stop charging... NO SPELL.
		if(isCharging && timeCharging < maxChargeTime && timeCharging < timeTillCharged && !input.fireHold){
			isCharging = false;
			charge.StopCharging();
		}
		
		//Releasing the trigger once charged fires the spell
		if(isCharging && !input.fireHold && timeCharging < maxChargeTime && timeCharging > timeTillCharged){
			isCharging = false;
			charge.StopCharging();
            FireProjectile();
		}
		
		//Holding the trigger past the max charge time fires the spell automatically
		if(isCharging && timeCharging > maxChargeTime){
			isCharging = false;
			charge.StopCharging();
			FireProjectile();
		}
	}
	
	bool IsSpellReady(){
		if(spell.GetAmmo() < ammoPerShot){
			return false;
		}
		return true;
	}
	
	void FireProjectile(){
		GameObject goProj = spell.FireProjectile(projectileType, 0, ammoPerShot);
		int upgradedLevel = SaveLoad.instance.GetInt(SpellType.spellLevelKeys[7]);//INFERNO_SPELL
		InfernoAI infernoAI = goProj.GetComponent<InfernoAI>();
		// At level 1 or below, the inferno lives 10 s and may shoot every 0.1 s. Above that, it
		// lives 30 s at one shot per 0.05 s, which allows up to 600 shots while a target stays
		// visible.
		infernoAI.timeToExpire = (upgradedLevel <= 1) ? 10f : 30f;
		infernoAI.secondsPerAttack = (upgradedLevel <= 1) ? 0.1f : 0.05f;
	}
	
}
