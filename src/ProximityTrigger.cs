/*
 * Invokes triggerEvent when vision sees an active target, at most once per timeBetweenTriggers
 * seconds.
 */
using UnityEngine;
using UnityEngine.Events;

public class ProximityTrigger : MonoBehaviour {

    public AIVision vision;
    public UnityEvent triggerEvent;

    public float timeBetweenTriggers = 10f;
    private float timeSinceTriggered;

	void Start () {
        // Start replaces any vision set in the inspector with this object's own AIVision.
        this.vision = GetComponent<AIVision>();
	}
    void OnEnable() {
        // Starting at the full cooldown lets a target seen right after enabling fire the event at
        // once.
        this.timeSinceTriggered = this.timeBetweenTriggers;
    }
	void Update () {
        this.timeSinceTriggered += Time.deltaTime;
        if (timeSinceTriggered < timeBetweenTriggers) {
            return;
        }

	    if( this.vision.GetClosestActiveTarget() != null ){
            this.timeSinceTriggered = 0f;
            this.triggerEvent.Invoke();
        }
	}
}
