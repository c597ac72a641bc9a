/*
 * Animates the shield material each frame by scrolling the _SliceGuide texture along x at speed
 * units per second and pulsing _SliceAmount between 0 and pulseMag.
 */
using UnityEngine;

public class TreeShield : MonoBehaviour 
{
	public static TreeShield instance;
	public float speed = 0.05f;
	public float pulseSpeed = 0.5f;
	public float pulseMag = 0.2f;

	private Vector2 offset;
	private Material mat;

	void Start()
	{
		instance = this;

		mat = GetComponent<Renderer>().material;
		offset = new Vector2();
	}

	void Update()
	{
		offset.x += Time.deltaTime * speed;
		mat.SetTextureOffset("_SliceGuide", offset);
		mat.SetFloat("_SliceAmount", Mathf.Abs(Mathf.Sin(Time.timeSinceLevelLoad * pulseSpeed) * pulseMag));
	}

}
