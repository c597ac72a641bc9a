/*
 * Runs when the player dies. A NIGHTMARE resource is spent to revive and teleport the player, and
 * otherwise the body collapses and the level is marked failed.
 */
using UnityEngine;
using System;

public class PlayerDead : State {
	
	public PlayerDead() {
		
		label = StateLabel.Die;
		
	}
	
	FPSMovement p;
	float timeInState;
	
	public override void Initialize ()  {
		
		p = (FPSMovement)parent.monoBehavior;
		
	}
	
	public override void EnterState () {
		
		// The revive restores 100 hit points and moves straight on to Falling.
		if (p.player.inventory.GetResourceAmount(Collectables.NIGHTMARE) > 0) {
			
			p.player.inventory.ConsumeResourceIfEnough(Collectables.NIGHTMARE, 1);
			ArgonMain.instance.
				StartCoroutine("FadeTeleportToShip");
			p.player.damageable.hitPoints = 100;
			
			HUDNotifications.instance.AddMessage("I awoke from death, as if from a Nightmare.", true);
			p.playerAudio.PlayNightmareClip();
			
			parent.TransitionTo(StateLabel.Falling);
			
		}
		else {
			
			// The shrunken capsule, drag and random look recoil make the body slump. Gravity keeps
			// acting through FixedUpdate.
			p.capsule.height = 0.5f;
			p.body.drag = 2f;
			p.collisionGenerator.friction = 0.5f;
			p.smoothMouseLook.recoilY = UnityEngine.Random.Range(75f, 95f);
			p.smoothMouseLook.recoilX = UnityEngine.Random.Range(-100f, 100f);
			
			if (p.drowning)
				p.playerAudio.PlayDieDrownSound();
			else
				p.playerAudio.PlayDieSound();
			
			ArgonMain.instance.levelFailed = true;
		
		}
		
	}

	public override void FixedUpdate () {
		
		timeInState += Time.fixedDeltaTime;
		
		// After 6 seconds the body stops being an AI target.
		if (timeInState > 6)
			p.aiTarget.targetActive = false;
		
		p.AddGravity();
		
	}
	
}
