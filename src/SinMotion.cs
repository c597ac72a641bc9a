/*
 * Bobs the object by setting its world y to a sine wave around zero; a random phase for each
 * instance keeps copies out of step.
 */
using UnityEngine;

public class SinMotion : MonoBehaviour
{


    public float amplitude = 0.5f;
    public float frequency = 0.3f;

    Transform xform;
    float offset = 0;

    // Use this for initialization
    public void Start()
    {
        xform = gameObject.GetComponent<Transform>();
        offset = Random.Range(0f, 100f);
    }

    // Update is called once per frame
    public void Update()
    {
        Vector3 pos = xform.position;

        // The y value is replaced, not added to the starting height.
        pos.y = Mathf.Sin(Time.time * frequency + offset) * amplitude;

        xform.position = pos;
    }


}
