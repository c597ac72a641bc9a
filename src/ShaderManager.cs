/*
 * Draws an immediate-mode GUI panel of sliders for tuning forcefield shader settings and stores
 * each current value in a public field. Start assigns the defaults. OnGUI runs on every GUI event:
 * it looks up a ShaderController, always draws a hint label, and draws the sliders only while that
 * controller's customInput flag is true. Each slider writes its value straight back into the
 * matching field, and two labels beside it show the setting's name and the current number.
 */
using UnityEngine;

public class ShaderManager : MonoBehaviour 
{
	public ShaderController shaderController;
	
	
	public float rimPowerSlider;
	public float innerOuterSlider;
	public float rimWidthSlider;
	public float bumpSlider;
	public float refracPowSlider;
	public float refractionHardnessSlider;
	public float refractionReflectSlider;
	public float rotateSlider;
	public float sliceSlider;
	public Color colorSlider;
	public Color rimColorSlider;

	/// <summary>
	/// The defaults are assigned in Start, so any values set in the Inspector are replaced when
	/// play begins.
	/// </summary>
	void Start () 
	{
		rimPowerSlider = 1.5f;
		innerOuterSlider = 1;
		rimWidthSlider = 0.7f;
		bumpSlider = 2.5f;
		refracPowSlider = 1;
		refractionHardnessSlider = 0.48f;
		refractionReflectSlider = 0.3f;
		rotateSlider = 0.4f;
		sliceSlider = 0;
		// The body colour starts cyan-blue and the rim colour orange, both fully opaque.
		colorSlider = new Color(0,0.74f,1,1);
		rimColorSlider = new Color(1,0.55f,0,1);

	}

	void OnGUI()
	{
		// A ShaderController must exist in the scene, since its customInput flag is read straight
		// after this lookup; the lookup repeats on every GUI call.
		shaderController = FindObjectOfType(typeof(ShaderController)) as ShaderController;
		
		GUI.Label(new Rect(10, 40, 1000, 20),"Press Q to enable sliders - (NOTE: Each slider affects every forcefield at the same time");

		// While customInput is false the sliders are hidden and the fields keep their last values.
		if (shaderController.customInput == true)
		{
		//first slider.
		rimPowerSlider = GUI.HorizontalSlider(new Rect (25, 125, 150, 30), rimPowerSlider, 0, 2);
		GUI.Label(new Rect(200, 120, 1000, 20),"Rim Power");
		// Adding the float to an empty string turns it into text for the value label; each row
		// follows this name-and-value layout, 30 pixels below the last.
		GUI.Label(new Rect(400, 120, 1000, 20),"" + rimPowerSlider);

		innerOuterSlider = GUI.HorizontalSlider(new Rect (25, 155, 150, 30), innerOuterSlider, 0, 1);
		GUI.Label(new Rect(200, 150, 1000, 20),"Inner / Outer Glow");
		GUI.Label(new Rect(400, 150, 1000, 20),"" + innerOuterSlider);

		// The range stops at 0.99, so the rim width never reaches a full 1.
		rimWidthSlider = GUI.HorizontalSlider(new Rect (25, 185, 150, 30), rimWidthSlider, 0, 0.99f);
		GUI.Label(new Rect(200, 180, 1000, 20),"Rim Width");
		GUI.Label(new Rect(400, 180, 1000, 20),"" + rimWidthSlider);

		// Bump scale runs from 1 to 20, the only slider here whose minimum is not zero.
		bumpSlider = GUI.HorizontalSlider(new Rect (25, 215, 150, 30), bumpSlider, 1, 20);
		GUI.Label(new Rect(200, 210, 1000, 20),"Bump Scale");
		GUI.Label(new Rect(400, 210, 1000, 20),"" + bumpSlider);

		refracPowSlider = GUI.HorizontalSlider(new Rect (25, 245, 150, 30), refracPowSlider, 0, 2);
		GUI.Label(new Rect(200, 240, 1000, 20),"Refraction Power");
		GUI.Label(new Rect(400, 240, 1000, 20),"" + refracPowSlider);

		refractionHardnessSlider = GUI.HorizontalSlider(new Rect (25, 275, 150, 30), refractionHardnessSlider, 0, 1);
		GUI.Label(new Rect(200, 270, 1000, 20),"Refraction Hardness");
		GUI.Label(new Rect(400, 270, 1000, 20),"" + refractionHardnessSlider);

		refractionReflectSlider = GUI.HorizontalSlider(new Rect (25, 305, 150, 30), refractionReflectSlider, 0, 1);
		GUI.Label(new Rect(200, 300, 1000, 20),"Refraction Reflection");
		GUI.Label(new Rect(400, 300, 1000, 20),"" + refractionReflectSlider);

		rotateSlider = GUI.HorizontalSlider(new Rect (25, 335, 150, 30), rotateSlider, 0, 5);
		GUI.Label(new Rect(200, 330, 1000, 20),"Texture Rotation Speed");
		GUI.Label(new Rect(400, 330, 1000, 20),"" + rotateSlider);

		sliceSlider = GUI.HorizontalSlider(new Rect (25, 365, 150, 30), sliceSlider, 0, 1);
		GUI.Label(new Rect(200, 360, 1000, 20),"Slice");
		GUI.Label(new Rect(400, 360, 1000, 20),"" + sliceSlider);


		// colorSlider is a field holding a struct, so each channel can be assigned in place; these
		// thinner colour rows sit 20 pixels apart.
		colorSlider.r = GUI.HorizontalSlider(new Rect (25, 405, 150, 10), colorSlider.r, 0, 1);
		GUI.Label(new Rect(200, 400, 1000, 20),"Red Color");
		GUI.Label(new Rect(400, 400, 1000, 20),"" + colorSlider.r);

		colorSlider.g = GUI.HorizontalSlider(new Rect (25, 425, 150, 10), colorSlider.g, 0, 1);
		GUI.Label(new Rect(200, 420, 1000, 20),"Green Color");
		GUI.Label(new Rect(400, 420, 1000, 20),"" + colorSlider.g);

		colorSlider.b = GUI.HorizontalSlider(new Rect (25, 445, 150, 10), colorSlider.b, 0, 1);
		GUI.Label(new Rect(200, 440, 1000, 20),"Blue Color");
		GUI.Label(new Rect(400, 440, 1000, 20),"" + colorSlider.b);

		colorSlider.a = GUI.HorizontalSlider(new Rect (25, 465, 150, 10), colorSlider.a, 0, 1);
		GUI.Label(new Rect(200, 460, 1000, 20),"Alpha");
		GUI.Label(new Rect(400, 460, 1000, 20),"" + colorSlider.a);

		// Only red, green and blue are exposed for the rim colour, so its alpha stays at the 1 set
		// in Start.
		rimColorSlider.r = GUI.HorizontalSlider(new Rect (25, 505, 150, 10), rimColorSlider.r, 0, 1);
		GUI.Label(new Rect(200, 500, 1000, 20),"Rim Red Color");
		GUI.Label(new Rect(400, 500, 1000, 20),"" + rimColorSlider.r);
		
		rimColorSlider.g = GUI.HorizontalSlider(new Rect (25, 525, 150, 10), rimColorSlider.g, 0, 1);
		GUI.Label(new Rect(200, 520, 1000, 20),"Rim Green Color");
		GUI.Label(new Rect(400, 520, 1000, 20),"" + rimColorSlider.g);
		
		rimColorSlider.b = GUI.HorizontalSlider(new Rect (25, 545, 150, 10), rimColorSlider.b, 0, 1);
		GUI.Label(new Rect(200, 540, 1000, 20),"Rim Blue Color");
		GUI.Label(new Rect(400, 540, 1000, 20),"" + rimColorSlider.b);
		
		}
	}
	
}
