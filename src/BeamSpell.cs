using UnityEngine;

public class BeamSpell : MonoBehaviour{
    public BaseSpell spell;
	public GameObject beamObject;
	IBeam beamComponent;
	InputControl input;
	/// <summary>
	/// Cost is per second and truncated to a whole number each frame. At 60 fps, 20 per second is
	/// 0.33 per frame, which truncates to 0.
	/// </summary>
	public float ammoPerSecond = 20;
	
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
			float cost = ammoPerSecond * Time.deltaTime;
			spell.ConsumeAmmo((int)cost);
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
