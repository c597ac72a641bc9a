/*
 * Scatters a set of cloud transforms at random inside a box and drifts them all along one axis at
 * one shared random speed. A cloud is wrapped back to the box minimum on that axis once it reaches
 * the maximum. Awake picks the speed, takes the clouds from cloudGroup's children if none were
 * assigned, and randomizes each cloud's position and uniform scale. Update then moves the clouds
 * in round-robin batches.
 */
using UnityEngine;

public class CloudManager : MonoBehaviour {
    public enum AxisEnum {X, Y, Z};

    public AxisEnum direction;
    int axis;

    public Vector2 speedRange;
    public Vector2 sizeRange;
    public Vector3 minPosition;
    public Vector3 maxPosition;

    public Transform cloudGroup;
    [HideInInspector]
    public Transform[] clouds;
    Vector3 velocity;

    int currentCloud;
    int numClouds;

	// Use this for initialization
	void Awake () 
    {
        axis = (int)direction;

        float speed = Random.Range(speedRange.x, speedRange.y);
        velocity = new Vector3();
        // The velocity is added per move and not scaled by deltaTime, so the speed is in units per
        // step of that cloud.
        velocity[axis] = speed;

        if (clouds.Length <= 0)
        {
            int N = cloudGroup.childCount;
            clouds = new Transform[N];
            for (int i = 0; i < N; i++)
                clouds[i] = cloudGroup.GetChild(i);
        }

        foreach (var c in clouds)
        {
            Vector3 pos = new Vector3();
            pos.x = Random.Range(minPosition.x, maxPosition.x);
            pos.y = Random.Range(minPosition.y, maxPosition.y);
            pos.z = Random.Range(minPosition.z, maxPosition.z);
            c.position = pos;

            float scale = Random.Range(sizeRange.x, sizeRange.y);
            Vector3 scaleVec = new Vector3(scale, scale, scale);
            c.localScale = scaleVec;
        }

        currentCloud = 0;
        numClouds = clouds.Length;
	}
	
	// Update is called once per frame
	void Update () {

        Transform t;
        // Twenty clouds move each frame, picking up where the last frame stopped; with 8 clouds,
        // four move three times and four move twice in a frame.
        for (int i = 0; i < 20; i++)
        {
            t = clouds[currentCloud % numClouds];
            t.position = t.position + velocity;
            if (t.position[axis] >= maxPosition[axis])
            {
                Vector3 pos = t.position;
                // Only the drift axis is reset, so a cloud keeps its other coordinates when it
                // wraps.
                pos[axis] = minPosition[axis];
                t.position = pos;
            }

            currentCloud++;
        }
	}
}
