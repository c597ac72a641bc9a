/*
 * A turret that each frame picks a player target within 75 units, raises its shaft, turns its yaw
 * and pitch parts toward the target, and starts or stops its firing effects. Without a target
 * every part eases back to its rest pose.
 */
using UnityEngine;

public class TurretAI : MonoBehaviour {

    public GameObject shaftObj;
    public GameObject yawObj;
    public GameObject pitchObj;
    public F3DFXController fxController;
    public AITarget[] targetObjects;

    private static float AIM_LIMIT = 50.0f;
    private GameObject currentTarget;
    private bool is_firing;

	// Use this for initialization
	void Start () {
        // Targets are gathered once; AITarget objects created later are never considered.
        targetObjects = FindObjectsOfType( typeof(AITarget) ) as AITarget[];
        is_firing = false;
	}
	
	// Update is called once per frame
	void Update () {
        this.currentTarget = null;
        // The first qualifying target in array order is taken, not the nearest.
        foreach (var target in targetObjects) {
            if (target && target.targetType == TargetType.PLAYER && target.targetActive) {
                float dist = Vector3.Distance( this.transform.position, target.transform.position );
                if ( dist <= 75.0f ) {
                    this.currentTarget = target.gameObject;
                    break;
                }
            }
        }

        AnimateShaft();
        AnimateYaw();
        AnimatePitch();
        Attack();
	}

    private void AnimateShaft(){
        Vector3 temp_pos = new Vector3();

        if (this.currentTarget) {
            temp_pos.Set( 0.0f, 5.0f, 0.0f );
        }else{
            temp_pos.Set( 0.0f, 0.0f, 0.0f );
        }

        // Lerp by deltaTime moves the shaft a fraction of the remaining gap each frame. It eases
        // toward 5 units up when a target exists and back to 0 without one.
        this.shaftObj.transform.localPosition = Vector3.Lerp( this.shaftObj.transform.localPosition, temp_pos, Time.deltaTime * 1.0f);

    }

    private void AnimateYaw(){
        Quaternion q;
        if (this.currentTarget) {
            Vector3 target = currentTarget.transform.position;
            // The offset is expressed in the turret's local frame, so the yaw is relative to the
            // base; the base rotation is reapplied below.
            Vector3 deltaPos = Quaternion.Inverse(this.transform.rotation) * (target - this.yawObj.transform.position);
            q = Quaternion.LookRotation(deltaPos, Vector3.up);

            // Clearing x and z keeps only the y and w parts, a turn about the vertical axis.
            q.z = 0.0f;
            q.x = 0.0f;
        }else{
            q = Quaternion.identity;
        }

        Quaternion rotation = this.transform.rotation * q;


        // A Slerp factor of deltaTime * 5 closes about 8 percent of the remaining angle per frame
        // at 60 fps.
        this.yawObj.transform.rotation = Quaternion.Slerp(this.yawObj.transform.rotation, rotation, Time.deltaTime * 5.0f);

    }
    private void AnimatePitch(){
        Quaternion q;
        if (this.currentTarget) {
            Vector3 target = currentTarget.transform.position;
            Vector3 deltaPos = target - this.pitchObj.transform.position;
            q = Quaternion.LookRotation(deltaPos, Vector3.up);
            // Keeping x and w leaves only the tilt about the x axis.
            q.z = 0.0f;
            q.y = 0.0f;
            if( q.x > AIM_LIMIT ){
                q.x = AIM_LIMIT;
            }
        }else{
            q = Quaternion.identity;
        }

        // Pitch is stacked on the yaw object's world rotation, which already includes the base rotation.
        Quaternion rotation = this.yawObj.transform.rotation * q;

        this.pitchObj.transform.rotation = Quaternion.Slerp(this.pitchObj.transform.rotation, rotation, Time.deltaTime * 5.0f);
    }
    private void Attack(){
        // is_firing makes Fire run once per acquired target rather than every frame.
        if (this.currentTarget && !this.is_firing) {
            this.is_firing = true;
            this.fxController.Fire();
        }
        // Stop is called on every frame without a target, not only when one is lost.
        if (!this.currentTarget) {
            this.is_firing = false;
            this.fxController.Stop();
        }

    }
}
