/*
 * Base for machine states. Every hook is a no-op, parent is set by StateMachine.AddState, and
 * label is set by each subclass constructor.
 */
using UnityEngine;

public abstract class State {

    public StateMachine parent;
    public StateLabel label;

    public virtual void Update(){}
    public virtual void FixedUpdate(){}
    public virtual void OnTriggerEnter(Collider other){}
    public virtual void ExitState(){}
    public virtual void EnterState(){}
    public virtual void Initialize(){}

}
