/*
 * Scrolls the bump map diagonally by speed per second and the main texture at half that offset, so
 * the two layers drift apart.
 */
using UnityEngine;

public class UnderwaterAdjuster : MonoBehaviour
{

    public float speed;

    private Material mat;
    private Vector2 offset;
    private float t;

    void Awake()
    {
        mat = GetComponent<Renderer>().material;
        offset = new Vector2();
    }

    // Update is called once per frame
    void Update()
    {
        t = Time.deltaTime * speed;
        offset.x += t;
        offset.y -= t;
        mat.SetTextureOffset("_BumpMap", offset);
        mat.SetTextureOffset("_MainTex", offset * 0.5f);
    }
}
