/*
 * Lets the player pull a voxel out of the terrain, hold it in front of the wand and launch it as a
 * projectile. A StateMachine with idle, return and hold states drives this from LateUpdate, after
 * readiness and aim are refreshed through the shared BaseSpell. The states call back into
 * GrabBlock, UpdateBlock, DropBlock and FireBlock, which share grabbingBlock and the stored
 * material byte: GrabBlock sets them, and drop or fire clear the flag. The saved upgrade level
 * decides whether the launched shot starts fires and destroys voxels, and how fast it flies.
 */
using UnityEngine;

public class BlockShotSpell : MonoBehaviour{
    public BaseSpell spell;
    public GameObject block;
    public GameObject blockWrapper;
    public Transform holdPoint;
    public PooledType projectileType;
    [HeaderAttribute("Audio")]
    public AudioClip grabClip;
    public AudioClip dropClip;
    public AudioClip holdLoop;
    public AudioClip releaseClip;
    [HideInInspector]
    public AudioSource source;
    [HideInInspector]
    public AudioLoopFader loopSource;
    float grabVol = 0.8f;
    float dropVol = 1f;
    float holdVol = 0.4f;
    float releaseVol = 0.5f;
    byte mat;
    /// <summary>
    /// Static, so shared by every instance. GRAB_SPEED is in units per second toward holdPoint, and
    /// MAX_GRAB_DIST is the length of the idle state's grab ray.
    /// </summary>
    public static float GRAB_SPEED = 10f;
    public static float MAX_GRAB_DIST = 10f;
    float timeGrabbingBlock;
    [HideInInspector]
    public InputControl input;
	StateMachine stateMachine;
	[HideInInspector]
	public bool grabbingBlock = false;
	
	[HeaderAttribute("Settings")]
    public int ammoPerShot = 15;

    void Awake(){
        source = SoundUtils.AddAudioSource(gameObject, false);
        // The hold loop is capped at holdVol so the hold state's looping sound stays quieter than
        // the one-shot clips.
        loopSource = SoundUtils.AddLoopFader(gameObject, holdLoop, false, 0.1f, 0.1f);
        loopSource.maxVolume = holdVol;
    }

    // Use this for initialization
    void Start (){
        input = InputControl.instance;
		
		// The machine is built with this, so each state's Initialize can cast parent.monoBehavior
		// back to BlockShotSpell.
		stateMachine = new StateMachine(this);
		stateMachine.AddState(new BlockShotIdle());
		stateMachine.AddState(new BlockShotReturn());
		stateMachine.AddState(new BlockShotHold());
    }
	
	/// <summary>
	/// On the first enable, Start has not run yet and stateMachine is null, so the reset to Idle
	/// only happens on later re-enables.
	/// </summary>
	void OnEnable(){
		block.SetActive(false);
		if(stateMachine != null){
			stateMachine.TransitionTo(StateLabel.Idle);
		}
	}

	/// <summary>
	/// A block held while the spell is disabled is turned into debris through DropBlock instead of
	/// being hidden with the object.
	/// </summary>
	void OnDisable(){
		if(grabbingBlock){
			DropBlock();
		}
	}
	
	// Update is called once per frame
	void LateUpdate(){
		// Readiness comes first so the idle state sees a current isReady. Aim comes before the
		// states so a release in hold fires at this frame's aim.
		UpdateSpellReady();
		spell.UpdateAim();
		stateMachine.Update();
	}
	
	/// <summary>
	/// For the first 0.1 s the block stays where it was grabbed, then moves toward holdPoint at
	/// GRAB_SPEED. Meanwhile its uniform scale, read from x, shrinks from 1 toward 0.2 at 2 per
	/// second, which takes 0.4 s.
	/// </summary>
	public void UpdateBlock(){
		if(!grabbingBlock) return;
		
		timeGrabbingBlock += Time.deltaTime;
		if(timeGrabbingBlock > 0.1f){
			float amount = GRAB_SPEED * Time.deltaTime;
			block.transform.position = Vector3.MoveTowards(block.transform.position, holdPoint.position, amount);
		}
		block.transform.localScale = Vector3.one * Mathf.MoveTowards(block.transform.localScale.x, 0.2f, 2 * Time.deltaTime);
	}

    /// <summary>
    /// Places the block at the voxel's world position at full size with no rotation. The material
    /// byte indexes the UV offset table, so the block shows that voxel's texture.
    /// </summary>
    public void GrabBlock(byte inMat, Vector3 pos){
        grabbingBlock = true;
        timeGrabbingBlock = 0;
        source.PlayOneShot(grabClip, grabVol);
        mat = inMat;
        block.SetActive(true);
        block.transform.rotation = Quaternion.identity;
        block.transform.position = pos;
        block.transform.localScale = Vector3.one;
        
        Vector2 rend_offset = UVData.uv_offsets_per_mat[mat];
		Renderer rend = block.GetComponent<Renderer>();
        rend.material.SetTextureOffset("_MainTex", rend_offset);
    }
		
	/// <summary>
	/// Spawns pooled terrain debris that copies the block's position, rotation, current scale and
	/// material, with an upward impulse. The debris spawn clip is off because dropClip plays here.
	/// </summary>
	public void DropBlock(){
		grabbingBlock = false;
		block.SetActive(false);
		
		GameObject deb = ObjectPool.instance.GetObjectFromPool(PooledType.TERRAIN_DEBRIS, block.transform.position, false);
		deb.transform.rotation = block.transform.rotation;
		deb.transform.localScale = block.transform.localScale;
		
		TerrainDebris debris = deb.GetComponent<TerrainDebris>();
		debris.SetMaterialAndImpulse(mat, Vector3.up);
		debris.playSpawnClip = false;
		deb.SetActive(true);
		
		source.PlayOneShot(dropClip, dropVol);
	}

	public void FireBlock(){
		source.PlayOneShot(releaseClip, releaseVol);
		grabbingBlock = false;
		block.SetActive(false);
		
		FireProjectile();
	}
	 
	public void UpdateSpellReady(){
		spell.isReady = 
			(spell.GetAmmo() >= ammoPerShot) && //player has enough ammo left
			spell.wandManager.IsWandReady();    //the wand user is not doing a hip action
	}
	
	void FireProjectile(){
		// Spread 0 sends the block straight at the aim point.
		GameObject proj = spell.FireProjectile(projectileType, 0, ammoPerShot);
		int blockShotUpgradeLevel = SaveLoad.instance.GetInt(SpellType.spellLevelKeys[5]);//BLOCK_SHOT
		AreaOfEffect AOE = proj.transform.GetChild(0).GetComponent<AreaOfEffect>(); //The impact
		
		// Both branches set every flag, so a reused pooled projectile never keeps settings from an
		// earlier shot. Above level 1 the impact also starts fires and bombs and destroys voxels,
		// and the speed goes from 10 to 40.
		if(blockShotUpgradeLevel > 1){
			AOE.doStartFire = true;
			AOE.bombVoxels = true;
			AOE.doDestroyVoxels = true;
		}else{
			AOE.doStartFire = false;
			AOE.bombVoxels = false;
			AOE.doDestroyVoxels = false;
		}
		
		LineProjectile line = proj.GetComponent<LineProjectile>();
		line.speed = (blockShotUpgradeLevel <= 1) ? 10 : 40;
    }
}
