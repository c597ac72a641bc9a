/*
 * The three states of the block shot's state machine, each driving its BlockShotSpell through the
 * parent's monoBehavior. Idle marks a grabbable voxel, and on fire it removes the voxel and grabs
 * it, moving to Return. Return pulls the block toward the hold point: it enters Hold on arrival or
 * drops the block if fire is released. Hold fires the block on release or after 8 seconds and goes
 * back to Idle; auto aim is on only in Hold.
 */
using UnityEngine;

public class BlockShotHold : State{
	BlockShotSpell s;
	float timeInState;

	public BlockShotHold(){
		label = StateLabel.Hold;
	}

	public override void Initialize(){
		s = (BlockShotSpell)parent.monoBehavior;
	}

	public override void EnterState(){
		timeInState = 0;
		// Auto aim is enabled only while a block is held, so the throw can lock onto enemies.
		s.spell.autoAim = true;
		s.loopSource.play = true;
	}

	public override void ExitState(){
		s.spell.autoAim = false;
		s.loopSource.play = false;
	}

	public override void Update(){
		timeInState += Time.deltaTime;
		s.UpdateBlock();
		// Releasing fire or holding longer than 8 s both launch the block.
		if(!s.input.fireHold || timeInState > 8f){
			s.FireBlock();
			parent.TransitionTo(StateLabel.Idle);
		}
	}
}

public class BlockShotReturn : State{
	BlockShotSpell s;

	public BlockShotReturn(){
		label = StateLabel.Return;
	}

	public override void Initialize(){
		s = (BlockShotSpell)parent.monoBehavior;
	}

	public override void EnterState(){
		s.loopSource.play = false;
	}

	public override void ExitState(){
	}

	public override void Update(){
		s.UpdateBlock();
		// Releasing before the block arrives drops it as debris; no shot is fired and no ammo is
		// spent.
		if(!s.input.fireHold){
			if(s.grabbingBlock){
				s.DropBlock();
			}
			parent.TransitionTo(StateLabel.Idle);
			return;
		}

		float distToHold = (s.block.transform.position - s.holdPoint.position).magnitude;
		// MoveTowards lands exactly on holdPoint, so the 0.01 tolerance is reached once the pull
		// completes.
		if(distToHold <= 0.01){
			parent.TransitionTo(StateLabel.Hold);
		}
	}
}

public class BlockShotIdle : State{
	BlockShotSpell s;
	TerrainManager terrain;
	TotalRayCastHit hit;
	LayerMask mask;

	public BlockShotIdle(){
		label = StateLabel.Idle;
		// TerrainManager is read when the state is constructed, which happens in the spell's
		// Start.
		terrain = TerrainManager.instance;
		mask = (1 << LayerMask.NameToLayer("NPCs")) | 
			   (1 << LayerMask.NameToLayer("NPCGhosts")) | 
			   (1 << LayerMask.NameToLayer("VoxelTerrain")) | 
			   (1 << LayerMask.NameToLayer("Ship"));
	}

	public override void Initialize(){
		s = (BlockShotSpell)parent.monoBehavior;
	}

	public override void EnterState(){
		s.blockWrapper.SetActive(false);
		s.loopSource.play = false;
	}

	public override void ExitState(){
		s.blockWrapper.SetActive(false);
	}

	public override void Update(){
		bool canGrab = false;
		if(s.spell.isReady){
			bool didHit = terrain.TotalRayCast(s.spell.mainCamTransform.position, s.spell.mainCamTransform.forward, BlockShotSpell.MAX_GRAB_DIST, out hit, mask);
			// A grab needs a voxel hit from the voxel ray whose point lies above the terrain's
			// water level.
			if(didHit && hit.touchedVoxel && hit.useVoxelRay && hit.point.y > terrain.waterLevel){
				canGrab = true;
			}

			if(canGrab){
				Vector3 blockPos = terrain.WorldVoxelToWorldSpace(hit.voxelHit.voxelPosition);
				s.blockWrapper.SetActive(true);
				s.blockWrapper.transform.rotation = Quaternion.identity;
				s.blockWrapper.transform.position = blockPos;

				if(s.input.fireHold){
					// The voxel is edited before the grab, and the grab uses the material and
					// position already captured in hit.
					terrain.EditTerrain(hit.voxelHit.voxelPosition, 0);
					s.GrabBlock((byte)hit.voxelHit.material, blockPos);
					parent.TransitionTo(StateLabel.Return);
					return;
				}
			}
		}

		if(!canGrab){
			s.blockWrapper.SetActive(false);
		}
	}
}
