using UnityEngine;

/// <summary>
/// Scrolls the named texture along U at speed units per second.
/// </summary>
public class ScrollUVs : MonoBehaviour
{
	Vector2 offset;
	Material mat;

	[Header("Speed to scroll the UVs of _MainTex")]
	public float speed = 1f;
	public string texName = "_MainTex";
	
	// Use this for initialization
	void Start ()
	{
		// Reading .material gives this renderer its own material instance, so other objects
		// sharing the material are not affected.
		mat = GetComponent<Renderer>().material;
		offset = new Vector2();
	}
	
	// Update is called once per frame
	void Update ()
	{
		offset.x += Time.deltaTime * speed;
		mat.SetTextureOffset(texName, offset);
	}
}
