/*
 * Controls the first-person wand. It hides or raises the wand by animation when the player is
 * dead, underwater, in god mode or held stationary, and decides whether the wand may fire. When
 * readiness changes, it lights or darkens the current wand. Selecting a spell activates only that
 * spell's object and runs SwitchWand, which swaps to the effects of the spell's wand type. Hiding,
 * showing and switching all stamp switchTime, which blocks firing for 0.7 s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class WandManager : MonoBehaviour {

	public FPSPlayer player;
	
	private FPSMovement fpsMovement;
	private InputControl input;

	[Header("Wand Visuals")]
	public Animator wandAnimator;
	public WandEffects[] wandEffects;

	float wandReadyVolume = 0.1f;
	
	float maxLightValue = 3.0f;
	float maxGemIntensity = 6f;
	float maxStaffIntensity = 38f;

	[Header("Audio")]
	public AudioClip wandReadyClip;
	public AudioClip switchWandClip;
	AudioSource source;
	bool readyClipPlayed;

	[Header("Spells")]
	public GameObject[] spells;
	SpellType[] spellTypes;
	public int currentSpellIndex;
	BaseSpell currentSpell;

	WandEffects currentWandEffects; 
	bool wandReadyToFire = false;

	[HideInInspector]
	public bool doHideWand;
	bool wandHidden;

	[HideInInspector]
	public float switchTime;

	void Awake () {
		source = gameObject.AddComponent<AudioSource>();
		source.spatialBlend = 0f;
		source.loop = false;
		source.playOnAwake = false;

		input = InputControl.instance;
	}

	void Start(){
		fpsMovement = player.fpsMovement;
		
		for (int i = 0; i < wandEffects.Length; i++) {
			wandEffects[i].effectsRoot.SetActive(false);
		}

		spellTypes = new SpellType[spells.Length];
		for (int i = 0; i < spells.Length; i++) {
			spellTypes[i] = new SpellType(i);
			spells[i].SetActive(false);
		}

		// -1 matches no spell, so the first SelectSpell call, including the choice of 0 made by
		// SelectSpellAtStartUp, is not skipped as already selected.
		currentSpellIndex = -1;
	}
	
	void Update () {
		UpdateWandHiddenState();
		UpdateWandReadyState();
	}

	void UpdateWandReadyState(){
		bool wandReady = IsWandReady() && IsSpellReady();
		
		// Visuals change only on the edges of readiness, not every frame.
		if(wandReady && !wandReadyToFire){
			wandReadyToFire = true;
			currentWandEffects.light.intensity = maxLightValue;
			currentWandEffects.gemMaterial.SetFloat("_Intensity", maxGemIntensity);
			currentWandEffects.flare.SetActive(true);
			currentWandEffects.mesh.GetComponent<Renderer>().material.SetFloat("_Intensity", maxStaffIntensity);
			currentWandEffects.effectsRoot.BroadcastMessage("TurnOn");
		} else if(!wandReady && wandReadyToFire){
			wandReadyToFire = false;
			readyClipPlayed = false;
			currentWandEffects.light.intensity = 0f;
			currentWandEffects.flare.SetActive(false);
			currentWandEffects.gemMaterial.SetFloat("_Intensity", 0f);
			currentWandEffects.mesh.GetComponent<Renderer>().material.SetFloat("_Intensity", 0f); 
			currentWandEffects.effectsRoot.BroadcastMessage("TurnOff", SendMessageOptions.DontRequireReceiver);
		}

		// The ready clip plays once per ready period, and only while fire is not held; it is
		// re-armed when the wand stops being ready.
		if(wandReady && currentSpell.playReadyClip && !input.fireHold && !readyClipPlayed){
			source.PlayOneShot(wandReadyClip, wandReadyVolume);
			readyClipPlayed = true;
		}
	}

	void UpdateWandHiddenState(){
		if(player.damageable.hitPoints <= 0f || fpsMovement.belowWater 
		   || fpsMovement.godMode || ArgonMain.instance.forceStationary){
			doHideWand = true;
		} else {
			doHideWand = false;
		}

		if(doHideWand && !wandHidden){
			wandAnimator.SetTrigger("down");
			wandHidden = true;
			// Stamping switchTime makes IsWandReady return false until 0.7 s later, measured from
			// the previous frame's time.
			switchTime = Time.time - Time.deltaTime;
		} else if(!doHideWand && wandHidden){
			wandAnimator.SetTrigger("up");
			wandHidden = false;
			switchTime = Time.time - Time.deltaTime;
		}
	}

	bool IsSpellReady(){
		return currentSpell != null && currentSpell.isReady;
	}

	public bool IsWandReady(){
		if(ArgonDebugMode.instance.godMode){
			return false;
		}
		
		if(ArgonMain.instance.forceStationary){
			return false;
		}
		
		if(player.damageable.hitPoints <= 0f){
			return false;
		}
		
		if(fpsMovement.belowWater){
			return false;
		}

		if(switchTime + 0.7f > Time.time){
			return false;
		}

		return true;
	}

	public IEnumerator SelectSpellAtStartUp(){
		yield return new WaitForSeconds(0.4f);
		StartCoroutine(SelectSpell(0));
	}

	public IEnumerator SelectSpell(int index){
		// Selection is ignored for spells the player lacks, while the wand is hidden, or when the
		// index is already current.
		if(!spellTypes[index].HaveSpell()){
			yield break;
		}

		if(doHideWand){
			yield break;
		}

		if(index == currentSpellIndex){
			yield break;
		}

		switchTime = Time.time - Time.deltaTime;

		currentSpellIndex = index;
		for (int i = 0; i < spells.Length; i++) {
			if(i != currentSpellIndex){
				spells[i].SetActive(false);
			} else {
				currentSpell = spells[i].GetComponent<BaseSpell>();
				spells[i].SetActive(true);
				StartCoroutine(SwitchWand());
			}
		}

		if(SpellSelector.instance != null){
			Image wandIcon = ArgonHUD.instance.currentSpellImage;
			wandIcon.sprite = SpellSelector.instance.spellSlots[index].sprite;
		}
	}

	public IEnumerator SwitchWand(){
		// Within the first 2 s after level load the swap sound and the down/up animation are
		// skipped and the effects change at once.
		if(Time.timeSinceLevelLoad > 2f){
			source.PlayOneShot(switchWandClip, 1f);

			wandAnimator.SetTrigger("down");
			// This 0.4 s wait is shorter than the 0.7 s lockout stamped in SelectSpell, so
			// currentWandEffects is set before readiness can turn back on.
			yield return new WaitForSeconds(0.4f);
			wandAnimator.SetTrigger("up");
		}
		
		Wand wand = currentSpell.wandType;

		for (int w = 0; w < wandEffects.Length; w++) {
			bool isCurrentWand = wandEffects[w].wandType == wand;
			wandEffects[w].gemMaterial.SetFloat("_Intensity", isCurrentWand ? maxGemIntensity : 1f);
			wandEffects[w].effectsRoot.SetActive(isCurrentWand);
			wandEffects[w].mesh.SetActive(isCurrentWand);
			wandEffects[w].light.intensity = isCurrentWand ? maxLightValue : 0f;
			currentSpell.gameObject.BroadcastMessage("StopCharging", SendMessageOptions.DontRequireReceiver);
			
			if(isCurrentWand){
				currentWandEffects = wandEffects[w];
			}
		}

		// Setting this true while the switch lockout still holds makes the next
		// UpdateWandReadyState take the off branch. That dims the light just raised here and
		// clears the flare and gem.
		wandReadyToFire = true;
	}
}
