/*
 * Holds states keyed by label and forwards Update and FixedUpdate to the current one. The owning
 * MonoBehaviour is stored so states can reach it during Initialize.
 */
using UnityEngine;
using System.Collections.Generic;

public class StateMachine {

    public MonoBehaviour monoBehavior;

    private Dictionary<StateLabel, State> states;
    private State currentState;

    public StateMachine( MonoBehaviour obj ){
        this.monoBehavior = obj;
        this.states = new Dictionary<StateLabel, State>();
    }

    public void AddState( State state ){
        // A second state with the same label replaces the first in the table.
        this.states[state.label] = state;
        // parent is set before Initialize because states cast parent.monoBehavior there.
        state.parent = this;
        state.Initialize();

        if (this.currentState == null) {
            this.currentState = state;
            this.currentState.EnterState();
        }
    }

    public void Update(){
        // Throws if no state has been added yet, since currentState is still null.
        this.currentState.Update();
    }
    public void FixedUpdate(){
        this.currentState.FixedUpdate();
    }

    public void TransitionTo( StateLabel label ){
        // An unknown label throws from the dictionary. Asking for the current state does nothing,
        // so per-frame calls do not re-enter it.
        if (this.currentState == this.states[label]) {
            return;
        }
        this.currentState.ExitState();
        this.currentState = this.states[label];
        this.currentState.EnterState();
    }
}
