/*
 * Controls a small crawling enemy through Idle, Patrol, Attack and Die states built in Awake.
 * While alive it refreshes current_target from AIVision each frame for the states to read. At zero
 * hit points it forces Die. OnDie is reached by SendMessage from the Die state. It swaps the
 * crawler for a falling physics body with an explosion effect and counts a kill.
 */
using UnityEngine;

public class DarkTickAI : MonoBehaviour
{
  // Components
  [Header("Movement & States")]
  public Animator       animator;
  public VoxelMovement  voxel_movement;
  public AIVision       vision;   
  public StateMachine   state_machine;

  // Effects / Visuals
  [Header("Visuals / Effects")]
  public GameObject explosion;
  public GameObject mesh;
  public GameObject back_light;

  // Audio
  [Header("Audio")]
  public AudioSource source;
  public AudioClip attack;
  public float attackVolume;
  public AudioClip die;
  public float dieVolume;
  public AudioSource scuttleSource;

  [HideInInspector]
  public PotentialTarget   current_target;
  [HideInInspector]
  public Rigidbody body;

  private Damageable damageable;

  void Awake()
  {
    damageable = GetComponent<Damageable>();
    
    body = GetComponent<Rigidbody>();

    state_machine = new StateMachine(this);
    state_machine.AddState(new DarkTickIdle());
    state_machine.AddState(new DarkTickPatrol());
    state_machine.AddState(new DarkTickAttack());
    state_machine.AddState(new DarkTickDie());    
  }

  void OnEnable()
  {
  }

  void Update () 
  {
    if (damageable.hitPoints > 0)
    {      
      current_target = vision.GetClosestActiveTarget();     
    }
    else
    {
      // Pending damage is not drained here, so hitPoints drops only when the Damageable subtracts
      // hits itself.
      state_machine.TransitionTo(StateLabel.Die);
    }

    state_machine.Update();
  }

  void OnDie()
  {
    source.PlayOneShot(die, dieVolume);
    animator.SetTrigger("die");
    voxel_movement.enabled = false;
    mesh.SetActive(false);
    back_light.SetActive(false);
    // Voxel movement and terrain collision are turned off and the body is handed to physics so the
    // remains fall under gravity.
    GetComponent<TerrainCollisionGenerator>().enabled = false;
    body.isKinematic = false;
    body.useGravity = true;
    explosion.SetActive(true);
    ArgonMain.instance.enemiesKilled++;
  }
}
