using UnityEngine;

public class BeamSpell : MonoBehaviour{
    public BaseSpell spell;
	public GameObject beamObject;
	IBeam beamComponent;
	InputControl input;
	/// <summary>
	/// Cost is per second. Ammo is spent in whole units, so at 60 fps the 0.33 per frame of 20 per
	/// second is owed until it adds up to one.
	/// </summary>
	public float ammoPerSecond = 20;
	float ammoOwed;
	
	// Use this for initialization
	void Start (){
        input = InputControl.instance;
		beamComponent = beamObject.GetComponent<IBeam>();
	}
	
	// Update is called once per frame
	void LateUpdate(){
        spell.UpdateAim();
		UpdateBeamFireState();
	}
	
	void UpdateBeamFireState(){
        spell.isReady = CanFire();
		
		if(!spell.wandManager.IsWandReady() || !spell.isReady){
            beamComponent.TurnOff();
            return;
        }
		
        beamComponent.SetDirection(spell.barrelOrigin.transform.position, spell.aimTargetPos, spell.aimVector, spell.aimTargetNormal);
		
		if(input.fireHold && spell.isReady){
			ammoOwed += ammoPerSecond * Time.deltaTime;
			spell.ConsumeAmmo((int)ammoOwed);
			ammoOwed -= (int)ammoOwed;
            beamComponent.TurnOn();
		}else{
            beamComponent.TurnOff();
        }
	}

	bool CanFire(){
        // Starting the beam needs a full second's worth of ammo (20). Keeping it on needs only one
        // frame's worth.
        float costPerFrame = beamComponent.IsOn() ? ammoPerSecond * Time.deltaTime : ammoPerSecond;
		if(spell.GetAmmo() < costPerFrame){
			return false;
		}
		return true;
	}
}
