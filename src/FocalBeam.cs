using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Switches the beam visuals and audio on and off; repeated calls with the same state return early,
/// so audio On and Off are never sent twice.
/// </summary>
public class FocalBeam : MonoBehaviour, IBeam
{
	[Header("Beam Gameplay Properties")]
    public AreaOfEffect aoe;

	//origin 
	public Transform wandOrigin;
	public Vector3 rayDirection;
	public LayerMask collisionMask;

	//beam length data
	float currentLength;

	//tip of our beam, placed at target location (such as decal asset when we have such)
	[Header("Tip-of-Beam Asset")]
	public GameObject 			impactObject;
	public Material				impactMaterial;
	//light for decal
	float currentLightIntensity;

	//lightning beam data
	public BeamGenerator		beam;
	public float				beamAlphaOff;
	public float				impactAlphaOff;

	//audio
	[Header("Audio")]
	public LoopingStartStopAudio beamAudio;


	TotalRayCastHit rayHit;
	Vector3 hitPoint, midPoint;

	bool on;

	//length
	[Header("Beam Length Properties")]
	public float maxLength = 45;
	public float growSpeed = 40f;
	public float retractSpeed = 90f;

	[Header("Beam Bending Offset")]
	public float bendAmount = 6; //multiplier for how strongly to bend the beam based on difference in position between origin and impact

	//render
	[Header("Rendering ")]
	public float lightIntensity = 2;

	[Header("Alpha Adjustments")]
	public float beamAlphaOn = 1;
	public float impactAlphaOn = 1;

    void Start()
    {



    }

    void LateUpdate() 
	{

	}

	public void SetDirection( Vector3 start, Vector3 end, Vector3 dir, Vector3 normal )
	{
		rayDirection = dir;
	}

	public void TurnOn()
	{
		if( on )
			return;
		on = true;

		//enable models...well should always be on
		impactObject.SetActive(true);

		//enable particles
		beam.enabled = true;

		//start audio
		beamAudio.On();

	}
	
	public void TurnOff()
	{
		if( !on )
			return;
		on = false;
		
		//disable models, lights, and particles
		impactObject.SetActive(false);
		beam.enabled = false;
		
		//disable audio
		beamAudio.Off();		
	}

	public bool IsOn()
	{
		return on;
	}
}
