/*
 * Drives a boss that moves between minHeightOnTree and maxHeightOnTree, turns to face the closest
 * target and fires acid at it when the target is visible. Each frame while alive it drains pending
 * damage from Damageable and reads the closest target from AIVision. From these it writes the
 * shared goals targetAim, targetHeight, targetSpin and aimAmount, which the Idle, Aim, Slide, Spin
 * and Die states read through the state machine. At zero hit points it forces the Die state every
 * frame, and that state reaches OnDie by SendMessage.
 */
using UnityEngine;
using radium;

public class DarkMotherAI : MonoBehaviour
{
  [Header("Other Components")]
  public Animator animator;
  public AIVision vision;
  public AISpellLauncher acidLauncher;
  public StateMachine state_machine;
  public TerrainCollisionGenerator collisionGenerator;
  public GameObject deathEffect;
  
  [Header("Joints")]
  public Transform root;
  public Transform rootSpin;
  public Transform cog;

  [Header("Mouth Light")]
  public Transform jawJoint;
  public Light mouthLight;

  [Header("Audio")]
  public AIAudio aiAudio;

  [HideInInspector]
  public PotentialTarget       current_target;

  private Damageable damageable;

  private bool initialized;

  [HideInInspector]
  public Quaternion targetAim;
  private float halfHeight;
  [HideInInspector]
  public float targetHeight;
  [HideInInspector]
  public float targetSpin;
  [HideInInspector]
  public float currentSpin;
  [HideInInspector]
  public Vector3 aim;
  [HideInInspector]
  public float aimAmount;

  [Header("Movement Limits")]
  public float minHeightOnTree = 35f;
  public float maxHeightOnTree = 50f;

	void Start () 
  {	    
    damageable = GetComponent<Damageable>();

    // Each state casts parent.monoBehavior back to this class, so the states must belong to a
    // machine built with this component.
    state_machine = new StateMachine(this);
    state_machine.AddState(new DarkMotherIdle());
    state_machine.AddState(new DarkMotherDie());
    state_machine.AddState(new DarkMotherAim());
    state_machine.AddState(new DarkMotherSlide());
    state_machine.AddState(new DarkMotherSpin());

    rootSpin.Rotate(90.0f, 0.0f, 0.0f);
    rootSpin.localPosition = new Vector3(0f, 0f, 2.5f);

    currentSpin = 0f;

    targetAim = Quaternion.LookRotation(Vector3.forward);

    // Midpoint of the allowed heights, e.g. 35 and 50 give 42.5. It decides whether to settle
    // below or above a target.
    halfHeight = minHeightOnTree + ((maxHeightOnTree - minHeightOnTree) * 0.5f);
    targetHeight = halfHeight;
    AddRandomMovement();
	}

	void Update ()
  {    
    if (damageable.hitPoints > 0) {
      UpdateAlive();
    }
    else {
      state_machine.TransitionTo(StateLabel.Die);
    }

    // The machine keeps updating after death so the Die state can run its timers.
    state_machine.Update();
	}

  void UpdateAlive()
  {    
    // Damage is applied before the target is read, and the hit animation fires only when some
    // damage was pending.
    TakeDamage();
    current_target = vision.GetClosestActiveTarget();

    if (current_target != null)
    {
      acidLauncher.firing = current_target.isVisible;
      acidLauncher.targetPos = current_target.target.targetTransform.position; 
      Vector3 tp = current_target.target.gameObject.transform.position;

      // calculate what we want to look at
      aim = tp - root.position;
      // Flattened to the horizontal plane so turning is a pure yaw.
      aim.y = 0.0f;
      aim.Normalize();
      targetAim = Quaternion.LookRotation(aim);

      // calculate height
      if (tp.y >= halfHeight) {
        // Settles 15 units below a target in the upper half and 15 above one in the lower half.
        // For example, a target at 48 gives 33, which the clamp raises to 35.
        targetHeight = tp.y - 15.0f;
      }
      else {
        targetHeight = tp.y + 15.0f;
      }

      targetHeight = Mathf.Clamp(targetHeight, minHeightOnTree, maxHeightOnTree);
      // Flip 180 degrees when the target is at or above the chosen height.
      targetSpin = (tp.y >= targetHeight) ? 180 : 0;
    }
    else
    {
      acidLauncher.firing = false;
    }

    // The signed angle to aim is divided by 45 and negated, so 45 degrees gives a size of 1. With
    // no target, aim keeps its last value.
    aimAmount = -GetSignedAngle(root.forward, Vector3.up, aim) / 45.0f;
  }

  float GetSignedAngle(Vector3 aim, Vector3 aimOrtho, Vector3 target)
  {
    // Vector3.Angle gives a size from 0 to 180, and the sign comes from the side of the plane the
    // target lies on. For forward +z and up +y the axis is +x, so a target to the right is
    // positive.
    Vector3 axis = Vector3.Cross(aimOrtho, aim);
    float angle = Vector3.Angle(target, aim);
    float sign = Mathf.Sign(Vector3.Dot(target, axis));
    return sign * angle;
  }

  public void AddRandomMovement()
  {
    aim = Random.insideUnitSphere;
    aim.y = 0f;
    aim.Normalize();
    targetAim = Quaternion.LookRotation(aim);
    targetHeight = Random.Range(minHeightOnTree, maxHeightOnTree);
    targetHeight = Mathf.Clamp(targetHeight, minHeightOnTree, maxHeightOnTree);
    // Flip when at or below the new goal height.
    targetSpin = (transform.position.y <= targetHeight) ? 180 : 0;
  }

  void TakeDamage()
  {
    if (damageable.TakeAllDamage() > 0) {
      animator.SetTrigger("trigger_hit");
    }
  }

  public void OnDie()
  {
    QuestManager.instance.CompleteQuest(Quest.KILL_SILKEN_MOTHER);

    aiAudio.PlayDeathSound();
    deathEffect.SetActive(true);
    mouthLight.enabled = false;
    acidLauncher.firing = false;
  }
}
