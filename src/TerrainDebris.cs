/*
 * A pooled debris piece that appears frozen, emits a dust burst and optionally a pitched snap
 * sound, shrinks until its scale drops to 0.8, then turns into a physics body and is thrown with a
 * stored velocity and spin. It samples terrain lighting into its material about once a second, and
 * it hands itself back to the object pool after a random 8 to 10 seconds. ResetPoolState clears
 * the timers, scale and throw flag before reuse, and SetMaterialAndImpulse must be called before
 * the shrink finishes, because the velocity is applied only once.
 */
using UnityEngine;

public class TerrainDebris : MonoBehaviour
{
	public Renderer renderComp;
	private float timeAlive;
	public Rigidbody body;
	private float timeTillDone;
	public bool timeoutReturnToPool = true;

	private bool impulseApplied;
	private Vector3 randomTorque;
	private Vector3 initImpulse;
	private ParticleSystem dust;

	float lightUpdateRate = 1.0f;
	float timeTillLightUpdate = 0.0f;

	public bool playSpawnClip = true;
	private AudioSource source;
	private AudioClip clip;

	private TerrainManager terrain;


	// Use this for initialization
	void Awake() 
	{
		dust = GetComponent<ParticleSystem>(); 

		body = GetComponent<Rigidbody>();
		body.maxDepenetrationVelocity = 0.1f;

		source = SoundUtils.AddAudioSource(gameObject, true);
		clip = (AudioClip)Resources.Load("sounds/misc/voxel_snap", typeof(AudioClip));

		terrain = TerrainManager.instance;

		float factor = 100.0f;
		// Rolled once in Awake, so a reused pooled piece spins the same way on every spawn.
		randomTorque = new Vector3(
			Random.Range(-factor, factor),
			Random.Range(-factor, factor),
			Random.Range(-factor, factor)
		);


	}

	public void OnEnable()
	{
		// Setup particles and disable gravity
		timeTillDone = Random.Range(8.0f, 10.0f);
		dust.Emit(20);

		// Kinematic keeps the piece still while it shrinks; Update turns physics on afterwards.
		body.isKinematic = true;
		body.maxDepenetrationVelocity = 0.1f;

		if(playSpawnClip)
		{
			source.pitch = Random.Range(0.5f, 2.0f);
			source.PlayOneShot(clip, 0.5f);
		}
	}

	public void ResetPoolState()
	{
		timeAlive = 0.0f;
		transform.localScale = Vector3.one;
		playSpawnClip = true;

		renderComp.material.SetFloat("_GlobalOcclusion", 1.0f);
		// A random phase spreads the lighting lookups of many pieces over different frames.
		timeTillLightUpdate = Random.Range(0.0f, lightUpdateRate); 

		impulseApplied = false;
	}


	// Update is called once per frame
	void Update() 
	{
		// Scale down, then start motion
		float s = transform.localScale.x;
		// Scale falls by 2 per second, so from 1.0 after a reset it reaches 0.8 in about 0.1 s;
		// only x is read because the scale is kept uniform.
		if(s > 0.8f)
		{
			s -= Time.deltaTime * 2.0f;
			transform.localScale = new Vector3(s,s,s);
		}
		else if(!impulseApplied)
		{
			// The flag makes the throw happen once per pool cycle until ResetPoolState clears it.
			impulseApplied = true;
			body.isKinematic = false;
			body.AddRelativeTorque(randomTorque);
			body.velocity = initImpulse;
		}

		// Set light value
		timeTillLightUpdate -= Time.deltaTime;
		if(timeTillLightUpdate <= 0.0f)
		{
			timeTillLightUpdate = lightUpdateRate;
			UseTerrainLighting.AssignTerrainLightToGlobalOcclusion(terrain, transform.position, renderComp);
		}

		// Check lifetime
		timeAlive += Time.deltaTime;
		// With timeoutReturnToPool false the piece stays alive indefinitely.
		if(timeoutReturnToPool && timeAlive > timeTillDone)
		{
			ObjectPool.instance.AddObjectToPool(PooledType.TERRAIN_DEBRIS, this.gameObject);
		}
	}

	// Set initial velocity
	public void SetMaterialAndImpulse(int mat, Vector3 impulse)
	{
		initImpulse = impulse;
		SetMaterial(mat);
	}

	public void SetMaterial(int mat)
	{
		Vector2 offset = UVData.uv_offsets_per_mat[mat];

		Material oldMtl = renderComp.material;
		// Replaces the material with a copy and destroys the replaced one so repeated calls do not
		// pile up material instances.
		Material mtl = new Material(oldMtl);
		mtl.SetTextureOffset("_MainTex", offset);
		renderComp.material = mtl;
		Destroy(oldMtl);
	}
}
