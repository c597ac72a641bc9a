/*
 * Places pooled blocks over the terrain around a world point, then lights them briefly. Start
 * caches the terrain and pool, sets the box size and adds an audio source, so it must run before
 * Fire. Fire moves the object to the point and plays the clip. It then asks the terrain for top
 * blocks in a box around the voxel under that point and spawns a block on each one inside a
 * sphere. The light is centred over the spawned blocks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using radium;

public class BlockAOE : MonoBehaviour
{
    public PooledType blockPrefab;
    public FadeLightOnOff lightFader;
    public int radius = 6;
    private Vector3 lightPosition;


    //audio
    public AudioClip fireClip;
    [Header("Audio")]
    public float maxDistance = 80.0f;
    public float fireVolume = 1.0f;

    AudioSource source;
    List<IntVec3> blockLocations;
    IntVec3 origin, size;
    TerrainManager terrain;
    ObjectPool pool;

    // Use this for initialization
    void Start()
    {
        terrain = TerrainManager.instance;
        blockLocations = new List<IntVec3>(32);
        lightFader.lightToFade.enabled = false;

        pool = ObjectPool.instance;
        // Half-extent of the search box on each axis, so radius also bounds the box that Fire
        // passes to GetTopBlocksInBox.
        size = new IntVec3(radius, radius, radius);

        //maybe have this already exist via a scriptble render object perhaps?
        source = gameObject.AddComponent<AudioSource>();
        source.volume = 1;
        source.maxDistance = maxDistance;
        source.rolloffMode = AudioRolloffMode.Linear;
        source.spatialBlend = 1.0f;
    }

    public void Fire(Vector3 worldPos)
    {
        gameObject.transform.position = worldPos;
        source.PlayOneShot(fireClip, fireVolume);
        origin = terrain.WorldSpaceToWorldVoxel(worldPos);

        IntVec3 start = origin - size;
        IntVec3 end = origin + size;

        terrain.GetTopBlocksInBox(start, end, ref blockLocations);

        lightPosition = Vector3.zero;
        // Squared distances are compared, so no square root is needed; the test is strict, so with
        // radius 6 a block at squared distance 36 is left out.
        int r2 = radius * radius;
        float count = 0;
        for (int i = 0; i < blockLocations.Count; i++)
            if (blockLocations[i].SqDistanceTo(origin) < r2)
            {
                GameObject b = pool.GetObjectFromPool(blockPrefab);
                b.transform.position = terrain.WorldVoxelToWorldSpace(blockLocations[i]);

                lightPosition += b.transform.position;
                count++;
            }
        // No spawned block means no light, which also avoids dividing by zero.
        if (count > 0)
        {
            // Average of the spawned positions, lifted 4 units; blocks at y 10 and 12 put the
            // light at y 15.
            lightPosition /= count;
            lightPosition.y += 4;
            StartCoroutine(FlickerLight());
        }
    }

    private IEnumerator FlickerLight()
    {
        lightFader.lightToFade.transform.position = lightPosition;
        lightFader.TurnOn();
        yield return new WaitForSeconds(3.0f);
        lightFader.TurnOff();
    }
}
