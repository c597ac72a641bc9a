/*
 * Checks, on a throttled schedule, whether the main camera is close enough to this object, and
 * optionally facing it, to interact with it. If so, the item either fires its interaction event
 * straight away or registers itself with the InteractionManager. The manager then reads distSq,
 * isInRange and triggered to pick the nearest item and calls TriggerInteraction or TriggerUse on
 * it. Checks run less often once the camera is at or beyond lodDistance.
 */
using UnityEngine;
using UnityEngine.Events;

public class InteractableItem : MonoBehaviour {

	[Header("Minimum distance to interact")] public float interactionDistance = 3;
	public bool interactOnce = true;
	public string popUpMessage = "Interact With Me";

    [Header("Type of Interaction")] public InteractionType interactionType;
	public bool autoInteract;

	[Header("Look-At Interactions")] public bool useAngle;
	public float interactionAngle = 360;

	[Header("Interaction Event Callback")] 
	public UnityEvent interactionEvent;
    public UnityEvent useEvent;

	[Header("Performance Throttle")] public float timeBetweenChecks = 0.1f;
	public float lodDistance = 50;
	public float lodTimeBetweenChecks = 2;


	private InteractionManager interactionManager;

	[HideInInspector] public float distSq;
	[HideInInspector] public bool isInRange;
    [HideInInspector] public bool triggered;
	private float lodDistSq;
	private float interactionDotLimit;
	private Transform cameraTransform;
	private float interactionDistanceSq;

	private float nextTimeToUpdate;
	private float timeSinceSpawned;

	void OnEnable()
	{
		interactionManager = InteractionManager.instance;

		// The squared values let Update compare against sqrMagnitude without a square root; for
		// example, an interactionDistance of 3 becomes 9.
		interactionDistanceSq = interactionDistance * interactionDistance;
		lodDistSq = lodDistance * lodDistance;

		cameraTransform = Camera.main.transform;

		if (interactionEvent==null)
		{
			interactionEvent = new UnityEvent();
		}

		nextTimeToUpdate = Time.time;
		timeSinceSpawned = 0;
	}

	void Update()
	{
		// A spent one-shot item stops checking entirely, and the throttle skips every frame before
		// nextTimeToUpdate.
		if (triggered && interactOnce || nextTimeToUpdate > Time.time)
		{
			return;
		}
		
		// This grows only on frames that get past the throttle, by that frame's delta.
		timeSinceSpawned += Time.deltaTime;
		
		if (timeSinceSpawned < 0.5f)
		{
			return;
		}
		
		var cameraToInteractable = (transform.position - cameraTransform.position);
		
		distSq = cameraToInteractable.sqrMagnitude;
		
		isInRange = false;
		
		// see if we're in range
		if (distSq < interactionDistanceSq)
		{
			isInRange = true;

			// if we need to use the angle as well
			if (useAngle)
			{
				// Vector3.Angle returns 0 to 180 degrees, so the default interactionAngle of 360
				// never excludes anything; with 30, an item 40 degrees off the view direction is
				// out of range.
				var angle = Mathf.Abs(Vector3.Angle(cameraTransform.forward, cameraToInteractable.normalized));

				if (angle > interactionAngle)
				{
					isInRange = false;
				}
			}
		}

		if (isInRange)
		{
			if (autoInteract)
			{
				TriggerInteraction();
			}
			else
			{
				// This runs on every in-range check; the manager ignores duplicates and prunes the
				// item once isInRange goes false.
				interactionManager.AddInteractable(this);
			}
		}
		
		// update next time to check performance
		if (distSq >= lodDistSq)
		{
			// With the defaults, an item 60 units away is checked every 2 seconds, and one 10
			// units away every 0.1 seconds.
			nextTimeToUpdate = Time.time + lodTimeBetweenChecks;
		}
		else
		{
			nextTimeToUpdate = Time.time + timeBetweenChecks;
		}
	}

    public void TriggerInteraction()
    {
        // Both trigger paths share the triggered flag, so with interactOnce set, firing either
        // event blocks the other.
        if (triggered && interactOnce)
            return;

        triggered = true;
		interactionEvent.Invoke();
    }

    public void TriggerUse()
    {
        if (triggered && interactOnce)
            return;

        triggered = true;
        useEvent.Invoke();
    }

    public void ResetPoolState()
    {
        // Only triggered is cleared here; the timers and squared distances are reset in OnEnable
        // when a pooled object is enabled again.
        triggered = false;
    }
}
