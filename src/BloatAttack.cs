/*
 * Attack state for a bloat. While the target is visible, it faces it horizontally; every frame it
 * plays gibberish and attacks. After a random wait, each halt starts a swoop to a random point
 * near the target's entry position, kept within 35 units of the tether origin. After more than a
 * second without a target, it heads back to that position in Patrol.
 */
using UnityEngine;

/// <summary>
/// Bloat attack behaviour.
/// </summary>
public class BloatAttack : State
{
    public BloatAI ai;

    private float randomeSwoopTime;
    private float timeSinceSwooped = 0;

    float timeSinceAttack;

    Vector3 lastTargetLocation;

    public BloatAttack() { label = StateLabel.Attack; }

    public override void Initialize()
    {
        ai = (BloatAI)parent.monoBehavior;
    }

    public override void EnterState()
    {
        randomeSwoopTime = UnityEngine.Random.Range(0.5f, 3);

        timeSinceAttack = 0;

        // Only set here, so swoops and the retreat use where the target stood when the state
        // began, not where it is now.
        lastTargetLocation = ai.currentTarget.target.targetTransform.position;
    }

    public override void ExitState()
    {

    }

    public override void Update()
    {
        // The one-second grace time is counted only on frames without a target and is reset only
        // on entry.
        if (ai.currentTarget == null)
        {
            timeSinceAttack += Time.deltaTime;

            if (timeSinceAttack > 1f)
            {
                ai.voxelMovement.target = lastTargetLocation;
                parent.TransitionTo(StateLabel.Patrol);
                return;    
            }

            return;
        }

        // has logn term target on sight.
        if (ai.currentTarget != null && ai.currentTarget.isVisible)
        {
            Vector3 dir = ai.currentTarget.direction.normalized; 
            dir.y = 0; //NEVER face up/down
            ai.voxelMovement.targetFacing = dir;
            ai.voxelMovement.orientToPath = false;
        }
        else
        {//look in direction of path
            ai.voxelMovement.orientToPath = true;
        }
        
        ai.PlayGibberish();

        ai.AttackPlayer();

        // randomly swoop down in combat
        if (ai.voxelMovement.halted)
        {
            if (timeSinceSwooped > randomeSwoopTime)
            {
                randomeSwoopTime = UnityEngine.Random.Range(2f, 5);

                timeSinceSwooped = 0;
                // Example: a random direction scaled to 20 to 30 units, with its height replaced
                // by 2 to 10, is offset from the target's entry position. If that point lies 50
                // units from the tether origin, it is pulled back to 35 along the same direction.
                Vector3 end = UnityEngine.Random.insideUnitSphere * UnityEngine.Random.Range(20f, 30f);
                end.y = UnityEngine.Random.Range(2, 10f);
                end += lastTargetLocation;

                //clamped
                end = ai.tetherOrigin + Vector3.ClampMagnitude(end - ai.tetherOrigin, 35f);
                ai.voxelMovement.target = end;
            }
        }
        // Counted even while moving, so once the wait has passed, the next halt swoops at once.
        timeSinceSwooped += Time.deltaTime;

        MusicManager.instance.PlayerIsInDanger();
    }
}
