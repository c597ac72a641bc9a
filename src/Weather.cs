using System.Collections.Generic;
using UnityEngine;

public class Weather : MonoBehaviour {

    /// <summary>
    /// Rain clouds are created at start time and cannot be changed during execution.
    /// </summary>
    public bool createRainClouds;

    /// <summary>
    /// The color that the rain clouds will be.
    /// </summary>
    public Color rainCloudColor;

    /// <summary>
    /// Percent of the total cloud count which will be rain clouds. Range from 0 to 100.
    /// </summary>
    public uint percentRainClouds;

    public Shader cloudShader;

    private CloudManager cloud_manager;
    private List<GameObject> rain_clouds;

    public TerrainManager terrain;

    public ParticleSystem system;
    private ParticleSystem.Particle[] particles;


    void Awake()
    {
        cloud_manager = GetComponent<CloudManager>();
        // percentRainClouds is unsigned, so only the upper bound needs checking.
        if (percentRainClouds > 100u)
        {
            throw new UnityException("Rain cloud percentage greater than 100.");
        }
        if (system == null)
        {
            system = GetComponent<ParticleSystem>();
        }
        // GetParticles needs a buffer at least maxParticles long.
        if (particles == null || particles.Length < system.maxParticles)
        {
            particles = new ParticleSystem.Particle[system.maxParticles];
        }
    }

	// Use this for initialization
	void Start ()
    {
		if (createRainClouds)
        {
            rain_clouds = new List<GameObject>();
            // Seeding from the terrain seed picks the same rain clouds for the same world.
            System.Random r = new System.Random(terrain.seed);

            // determine which clouds will be rain clouds            
            foreach (Transform cloud in cloud_manager.clouds)
            {
                // Next(0,100) gives 0..99, and ">" lets values equal to the percentage through. So
                // 0% still tints about 1 in 100 clouds, and 100% tints all of them.
                if (r.Next(0, 100) > percentRainClouds)
                    continue;
                
                Renderer cloud_renderer = cloud.gameObject.GetComponent<Renderer>();
                cloud_renderer.material.shader = cloudShader;
                cloud_renderer.material.SetColor("_Color", rainCloudColor);

                rain_clouds.Add(cloud.gameObject);
                
            }
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        Vector3 cam_pos = Camera.main.transform.position;
        Vector3 cam_dir = Camera.main.transform.forward;
        
        // Only the horizontal facing is kept, so looking up or down doesn't move the rain. The
        // emitter sits 10 units ahead of the camera and 30 units above it.
        cam_dir.y = 0.0f;
        cam_dir.Normalize();
        cam_dir = cam_dir * 10;

        cam_dir.y += 30;

        this.system.gameObject.transform.position = cam_pos + cam_dir;
    }

    float TwoDDistSquared(Vector3 a, Vector3 b)
    {
        float dx = b.x - a.x;
        float dz = b.z - a.z;
        return dx * dx + dz * dz;
    }
}
