/*
 * Swaps the water surface visuals and the camera's post effects when the main camera crosses the
 * terrain's water level. Start takes the depth-of-field and global fog components from the camera,
 * sets them to the above-water state and reads the water level once. Update compares the camera
 * height against that level each frame, and the underwater flag makes sure the changes are applied
 * only at the moment of crossing.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

#pragma warning disable 0414

public class CameraUnderwater : MonoBehaviour {

    public Transform mainCamTransform;
    [Header("Under/Over Water Surfaces")]
    public GameObject waterPlane;
    public GameObject underwaterPlane;

    GlobalFog globalFog;
    DepthOfField dof;
    [HideInInspector]
    public bool underwater;
    float waterLevel;

    //fog
    [Header("Water fog settings")]
    public float fogHeightAboveWater = 10.0f;
    public float fogHeightBelowWater = 12.0f;
    public float heightDensityAboveWater = 10.0f;
    public float heightDensityBelowWater = 12.0f;

    void Start () {
        dof = mainCamTransform.GetComponent<DepthOfField>();
        // Depth of field starts off to match the above-water fog, because underwater starts false.
        dof.enabled = false;
        globalFog = mainCamTransform.GetComponent<GlobalFog>();
        globalFog.height = fogHeightAboveWater;
        globalFog.heightDensity = heightDensityAboveWater;
        // The level is read only once, so later changes to it in TerrainManager are not followed.
        waterLevel = TerrainManager.instance.waterLevel;
    }

    // Update is called once per frame
    void Update () {
        // The 0.02 offset needs the camera to sit at least that far below the level to count as
        // underwater; with a level of 5, y 4.99 stays above and y 4.98 switches.
        if (mainCamTransform.position.y + 0.02f <= waterLevel) //Camera is underwater
        {
            if (!underwater) //Used to change post fx just once
            {
                underwater = true;
                underwaterPlane.SetActive(true);
                waterPlane.SetActive(false);
                globalFog.height = fogHeightBelowWater;
                globalFog.heightDensity = heightDensityBelowWater;
                dof.enabled = true;
            }
        }

        else //Camera is outside the water
        {
            if (underwater) //Used to change post fx just once
            {
                underwater = false;
                underwaterPlane.SetActive(false);
                waterPlane.SetActive(true);
                globalFog.height = fogHeightAboveWater;
                globalFog.heightDensity = heightDensityAboveWater;
                dof.enabled = false;
            }
        }
    }
}
