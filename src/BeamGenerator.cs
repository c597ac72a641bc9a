using UnityEngine;

/// <summary>
/// Builds a bendable tube mesh along a quadratic bezier from the local origin to beamLength
/// forward, then places lights, particles, audio and attachments along the resulting path.
/// </summary>
public class BeamGenerator : MonoBehaviour {

	[Header("Beam Profile Width / Shape")]
	public AnimationCurve profileWidth;
	public AnimationCurve scaleRadiusWithLength;
	public float				bendUp;
	public float				bendSide;
	public TrigAnim[] 			animations;

	[Header("Noise Animation")]
	public bool					applyNoise = false;
	public AnimationCurve 		noiseFalloff;
	public bool					flicker = false;
	public float 				timeTillFlicker = 0;

	[HideInInspector]
	public Light[]				lights;

	[Header("Emit Particles Along Beam")]
	public GameObject[]			particles;
	public bool					scaleEmissionWithLength = false;
	ParticleSystem[]			particleSystems;
	float[]						origEmissionRates;
	float						origVOffset;

	public Material				material;
	public bool 				beamShadows;

	[Header("Audio")]
	public AudioClip			loopClip;
	AudioSource					source;
	GameObject					sourceObject;
	AudioListener				listener;

	[Header("Attach To Path")]
	public PathAttachment[]		attachments;

	[HideInInspector]
	public MeshRenderer			meshRenderer;
	Mesh						mesh;
	Vector3[] 					vertices;			//array of vertices
	Vector2[] 					uvs;				//array of texture coordinates
	int[]				 		triangles;			//array of triangles

	Vector3[]					offsets;			//where to place each radial points, based on length
	float[]						vCoords;			//where to  place each vertice (one per side after the beam width/radius has been accomitted for)

	int							prevNumrings;	
	int							prevNumSides;
	float						invMaxLength;		//cast here once

	Vector2						newTextureScale;	//preallocated vector2 that we set the beam's scale to

	Vector3						endPoint;			//endpoint of our line segment, based on beamLength
	Vector3						midPoint;			//used to curve our line        

	Vector3[] 					pathPoints;			//poins coorisponding for each "ring" along our path from 0-1
	float						pathLength;			//approximate length of our path

	float						pathPercent;		//path percent the vertice/vertices are aleady along
														//only used when we're trying to sync up the mesh percent-wise with stage pos and rot

	//beam length grow/retract
	[Header("Beam Length Grow/Retract")]
	public float				beamLength = 5f;
	public float				maxLength = 45f; 
	public float				radius = 0.5f;


	[Header("Beam Resolution")]
	//number of vertices along beam width
	public int					rings = 4;
	//number of vertices around circumference
	public int					sides = 4;

	//procedural animations
	[Header("Procedural Animations")]
	//how much to scale our animations strength
	public float				animationScale = 1;			//use curve to do easing?

	public float				noiseMagnitude = 1;
	public float				noiseFrequency = 1;
	public float				noiseSpeed = 1;

	public float				flickerMinTime = 0.1f;
	public float				flickerMaxTime = 0.2f;
	private float				flickerPhase = 1;

	//Place Lights
	[Header("Place Lights Along Beam")]
	public bool					placeLights = true;
	public float				lightScale = 1;
	public Color				lightColor = Color.white;
	public float				intensity = 2.0f;			//base intensity
	public float				range = 10;					//range and other factors
	public int					maxLights = 4;				//how many lights will we limit this beam to

	//render
	[Header("Rendering")]
	//Mesh' UV
	public bool					scrollUVsAlongLength = true;
	public float				scrollUVSpeed = 4;

	public bool 				scaleUVsWithLength = true;
	public float				tileAtFullLength = 10;		//total number of times to tile across full length

	public bool					updateNormalsEachTick = true;


	//Beam Loop Volume Over Distance
	public float				loopVolume = 1.0f;              //max volume at beam's origin
	public float				falloffDistance = 55;				

	[Header("Update When")]
	public bool					updateSelf = true;






	//set up all our arrays based on beam resolution and length here
	void Awake()
	{
		//create mesh material
		meshRenderer = gameObject.AddComponent<MeshRenderer>();
		meshRenderer.material = material;
		meshRenderer.shadowCastingMode = beamShadows ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;

		/**** CREATE MESH ****/
		//create mesh
		mesh = new Mesh();

		//create mesh filter
		MeshFilter mf = gameObject.AddComponent<MeshFilter>();
		//assign mesh to mesh filter;
		mf.mesh = mesh;

		// Arrays must exist before the first vertex pass, and the mesh needs vertices assigned
		// before triangles so the indices are in range.
		InitializeMesh ();
		UpdateVertexPositions ();


		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = triangles;


		//set uv coords to 1/maxLength
		invMaxLength = 1/maxLength;
		newTextureScale = meshRenderer.material.mainTextureScale;


		origVOffset = meshRenderer.material.mainTextureOffset.y;





		// Empty curves would evaluate to zero and collapse the beam, so default keys are added
		// once here.
		if (profileWidth.length <= 0)
			AddBasicFalloffKeys (profileWidth);
		for (int i = 0; i < animations.Length; i++)
			if (animations [i].falloff.length <= 0)
				AddBasicFalloffKeys (animations [i].falloff);
		if (scaleRadiusWithLength.length <= 0)
			AddFlatKeys (scaleRadiusWithLength);
		if (noiseFalloff.length <= 0)
			AddBasicFalloffKeys (noiseFalloff);

		if (placeLights) {
			// PlaceLights spreads the lights along the beam; a single light sits at its start.
			lights = new Light[maxLights];
			for (int i = 0; i < maxLights; i++) {
				GameObject lightObj = new GameObject ("beam_light");
				lightObj.transform.parent = gameObject.transform;

				Light light = lightObj.AddComponent <Light>();
				light.intensity = intensity;
				light.range = range;
				light.color = lightColor;

				lights [i] = light;
			}
		}

		particleSystems = new ParticleSystem[particles.Length];
		origEmissionRates = new float[particles.Length];

		for (int i = 0; i < particles.Length; i++) {
			particleSystems [i] = particles [i].GetComponent <ParticleSystem> ();
			// Each particle object is turned 90 degrees so that its local x axis runs along the
			// beam, which UpdateParticles then stretches to half the beam length.
			particles [i].transform.Rotate (new Vector3(0, 90, 0));
			origEmissionRates[i] = particleSystems [i].emissionRate;
		}


		//attach audio source component to self
		if (loopClip != null) {
			// Takes the first AudioListener found, so one must exist in the scene when the clip is
			// set.
			listener = GameObject.FindObjectsOfType<AudioListener> () [0];
		
			sourceObject = new GameObject ("beam_audio");
			sourceObject.transform.parent = transform;

			source = sourceObject.AddComponent <AudioSource> ();
			source.clip = loopClip;
			source.loop = true;
			source.spatialBlend = 1;
			source.maxDistance = falloffDistance;
			source.volume = loopVolume;
			source.Play ();
		}



	}

	public static void AddBasicFalloffKeys(AnimationCurve curve) 
	{
		curve.AddKey (0, 0);
		curve.AddKey (0.5f, 1); 
		curve.AddKey (1, 0);
	}

	public static void AddFlatKeys(AnimationCurve curve) 
	{
		// The same key added twice leaves a single key at (1, 1), so the curve evaluates to 1
		// everywhere and the radius is not scaled.
		curve.AddKey (1, 1);
		curve.AddKey (1, 1);
	}

	void LateUpdate()
	{
		if (!updateSelf)
			return;
		UpdateBeam ();
	}

	public void UpdateBeam (Vector3 pos, Vector3 aim, float inBeamLength, float inMaxLength)
	{
		transform.position = pos;
		transform.rotation = Quaternion.LookRotation (aim, Vector3.up);
		maxLength = inMaxLength;
		beamLength = inBeamLength;
		UpdateBeam ();
	}

	public void UpdateBeam ()
	{
		// A change to rings or sides at runtime forces a rebuild, and Clear comes before the new
		// arrays so old triangle indices never point past the new vertex count.
		if (prevNumrings != rings || prevNumSides != sides)
		{
			InitializeMesh ();
			UpdateVertexPositions ();
			mesh.Clear();
			mesh.vertices = vertices;
			mesh.uv = uvs;
			mesh.triangles = triangles;
		}
		else
		{
			UpdateVertexPositions ();
			mesh.vertices = vertices;
		}

		AdjustUVs ();
		PlaceLights ();
		UpdateParticles ();

		UpdateAudio ();

		UpdateAttachments ();
	}

	//we dont' have to update attachments, except maybe we get some stuff happening for sure if we have an audio source on the beam?
	void UpdateAttachments()
	{
		for (int i = 0; i < attachments.Length; i++)
			attachments [i].transform.position = GetWorldPointOnBeam (attachments [i].percentAlongBeam);	
	}

	void UpdateAudio()
	{
		if (loopClip == null)
			return;
		
		//set drop off of loudness, when starting at default (full loudness)
		source.volume = Mathf.Lerp (0, loopVolume, beamLength / maxLength);

		//update position each tick
		source.transform.position = ClosestPointOnLine (transform.position, transform.position + transform.forward * beamLength, listener.transform.position);
	}

	void UpdateParticles()
	{
		Vector3 localScale = new Vector3 (beamLength * 0.5f, 1, 1);
		for (int i = 0; i < particles.Length; i++) {
			particles [i].transform.position = transform.position + transform.forward * beamLength * 0.5f;
			particles [i].transform.localScale = localScale;
			
			if (scaleEmissionWithLength)
				particleSystems [i].emissionRate = (int)(origEmissionRates [i] * (beamLength / maxLength));
		}
	}

	public void ToggleParticles(bool onOff) 
	{
		for (int i = 0; i < particleSystems.Length; i++) {
			particleSystems [i].enableEmission = onOff;
		}
	}

	void PlaceLights()
	{
		if (!placeLights)
			return;
		
		var on = beamLength >= 0.001f;
		for (int i = 0; i < maxLights; i++)
		{
			// Spreads lights from 0 to 1 inclusive, for example 4 lights at u = 0, 1/3, 2/3, 1.
			var u = maxLights > 1 ? (float)i / (float)(maxLights - 1) : 0f;
			lights [i].transform.localPosition = GetPointOnBeam (u);
			lights [i].enabled = on;
			lights [i].intensity = intensity * lightScale;
		}
	}

	void AdjustUVs()
	{
		//scale texture along beam creating "train track" effect
		//1 is irrelivant on if we're scrolling by this or if we're scaling overall UVs
		if (scaleUVsWithLength) {
			// Tiles in proportion to length, for example length 9 of max 45 with 10 tiles gives a
			// scale of 2.
			newTextureScale.x = beamLength * invMaxLength * tileAtFullLength;
			meshRenderer.material.mainTextureScale = newTextureScale;
		}


		//scroll texture w/ time
		if (scrollUVsAlongLength)
			meshRenderer.material.SetTextureOffset ("_MainTex", new Vector2 (Time.time * scrollUVSpeed, origVOffset));
	}

	//initialize our vertice and etc arrays
	void InitializeMesh()
	{
		// Clamped to at least 3 so ring and side divisions never divide by zero and at least two
		// quads exist per direction.
		rings = rings < 3 ? 3 : rings;
		sides = sides < 3 ? 3 : sides;
		
		//arrays	
		vertices = new Vector3[rings * (sides+1)];
		uvs = new Vector2[vertices.Length];
		triangles = new int[(rings - 1) * (sides * 6)]; //(#boxes* 6)
		
		offsets = new Vector3[sides];
		pathPoints = new Vector3[rings];

		prevNumrings = rings;
		prevNumSides = sides;

		//construct triangle array
		int index = 0;
		int i1, i2;
		int tchange = (sides + 1);
		for (int ring = 0; ring < (rings - 1); ring++) 
		{
			i2 = ring * (sides + 1);
			
			for (int s = 0; s < sides; s++) 
			{
				i1 = i2 + s;

				//four corners
				int a = i1, b = i1 + 1, c = i1 + tchange, d = i1 + 1 + tchange;
				
				//add as a quad?
				triangles [index] = b;
				triangles [index + 1] = c;
				triangles [index + 2] = a;

				triangles [index + 3] = d;	
				triangles [index + 4] = c;	
				triangles [index + 5] = b;	
				
				index +=6;
			}
		}	
		
		//construct "initial" uvs
		vCoords = new float[sides+1];
		for (int s = 0; s < sides + 1; s++)
			vCoords [s] = (float)s / (float)(sides);
		
		for (int ring = 0; ring < rings; ring++)
		{
			float ringP = (float)ring / (float)(rings-1);
			int i3 = ring * (sides+1);
			
			for (int s = 0; s < sides + 1; s++)
				uvs [i3 + s] = new Vector2 (ringP, vCoords[s]);
		}
	}

	void UpdateVertexPositions()
	{
		// Very short beams are hidden and left unchanged, so pathPoints keeps the last shape for
		// lights and attachments.
		if (beamLength <= 0.01f) {
			meshRenderer.enabled = false;
			return;
		}
		meshRenderer.enabled = true;
		
		//preclude divide by 0
		if (maxLength <= 0.001f)
			maxLength = 0.001f;

		//update (bendable) end point
		endPoint = Vector3.forward * beamLength;
		midPoint.Set (bendSide, bendUp, beamLength * 0.5f);

		//update width offsets (position along radial, based on radius and number of sides)
		for (int s = 0; s < sides; s++) {
			float per = (float)s / (float)(sides);

			Quaternion spinZ = Quaternion.AngleAxis (per * 360.0f, Vector3.forward);
			Vector3 vCoord = spinZ * Vector3.up;
			offsets [s] = vCoord * radius;
		}

		//update vertices

		//ring along length
		float ringSize, normLength;
		Vector3 point;
		int index;
		normLength = beamLength / maxLength;
		for (int ring = 0; ring < rings; ring++)
		{
			// Runs from 0 at the origin to 1 at the tip.
			float sStep = (float)ring / (float)(rings - 1);
			
			//ring
			ringSize = profileWidth.Evaluate (sStep) * scaleRadiusWithLength.Evaluate (normLength);

			//base point along our beam path
			point = GetBasePointAlongPath (sStep);

			//add each animation offset from our animation profiles at this path percent along length
			pathPoints[ring] = point;
			for (int a = 0; a < animations.Length; a++)
			{
				animations[a].UpdateVertexAnim(sStep);
				pathPoints[ring] += animations[a].vertexOffset * animationScale;
			}

			//apply noise once we've gotten our base surface to work from
			if (applyNoise) {
				float noisePhase = sStep * noiseFrequency;
				if (flicker) 
				{
					// This runs once per ring, so the flicker timer drains rings times per frame,
					// not once.
					timeTillFlicker -= Time.deltaTime;
					if (timeTillFlicker <= 0) 
					{
						//randomize a new phase every interval
						flickerPhase = Random.Range (0f, 100f);
						//alternate the time till the next flicker
						timeTillFlicker = Random.Range (flickerMinTime, flickerMaxTime);
					}
					//offset divergent noise directions
					noisePhase += flickerPhase;
				}
				else
					noisePhase += Time.time * noiseSpeed;

				//adjust each noise at this offset, based on our falloff curve /defined magnitude
				float falloffMag = noiseFalloff.Evaluate (sStep);

				//get noise from -1 to 1 now that we've corrected the range back
				float nXAdj = Mathf.PerlinNoise (noisePhase, 0) * 2 - 1;
				float nZAdj = Mathf.PerlinNoise (0, noisePhase) * 2 - 1;

				//adjusted with falloff and magnitude
				nXAdj = nXAdj * falloffMag * noiseMagnitude;
				nZAdj = nZAdj * falloffMag * noiseMagnitude;

				//add to our final point and update vertices arrays
				pathPoints[ring] += new Vector3 (nXAdj, nZAdj, 0);
			}

			//get our index offset
			index = ring * (sides+1);
			for (int s = 0; s < sides + 1; s++) {
				//shape around circumference
				vertices [index + s] = (pathPoints[ring] + offsets [s % sides] * ringSize);
			}
		}

		//calculate aprox path length
		pathLength = 0;
		// This takes the root of the summed squared segment lengths, which is smaller than the
		// true length; for example two segments of 3 and 4 give 5, not 7.
		for (int i = 1; i < pathPoints.Length; i++)
			pathLength += (pathPoints [i] - pathPoints [i-1]).sqrMagnitude;
		pathLength = Mathf.Sqrt (pathLength);

		//apply changes to mesh
		mesh.RecalculateBounds ();
		if (updateNormalsEachTick)
			mesh.RecalculateNormals ();
	}

	//get the position on our path
	Vector3 GetBasePointAlongPath(float u ) 
	{
		return ThreePointBezier( Vector3.zero, midPoint, endPoint , u);
	}

	//I would just get the position directly based off of random access of a bezier curve I defined a long time ago...
	//but I don't want to duplicate all the code of doing lerps etc
	//so in short.....I know this isn't a good way to "get the path at any point"
	Vector3 GetPointOnBeam( float u )
	{
		// Near the end the last point is returned directly so ind + 1 never goes past the array.
		if (u >= 0.99f)
			return pathPoints [pathPoints.Length - 1];

		float floatInd = u * (rings-1);
		int ind = Mathf.FloorToInt (floatInd);
		float lerp = floatInd - ind;

		return Vector3.Lerp (pathPoints [ind], pathPoints [ind+1], lerp);
	}

	//multiply beam local pos by it's transform
	public Vector3 GetWorldPointOnBeam(float u )
	{
		if (pathPoints == null)
			return transform.position;

		return transform.TransformPoint (GetPointOnBeam (u));
	}



	Vector3 ThreePointBezier(Vector3 a, Vector3 b , Vector3 c, float t ) {

		// Quadratic bezier with b as the control point; the curve passes through a at t = 0 and c
		// at t = 1 but not through b.
		float oneMinusT = 1 - t;	
		return      oneMinusT * oneMinusT * a	+   
			2.0f    * oneMinusT       * t       * b		+   
			t       * t               * c;
	}	

	Vector3 ClosestPointOnLine( Vector3 vA, Vector3 vB, Vector3 vPoint)
	{
		
		var vVector1 = vPoint - vA;   
		var vVector2 = (vB - vA).normalized; 
		float d = Vector3.Distance (vA, vB);
		
		float t = Vector3.Dot( vVector2, vVector1 );
		// The projection is clamped to the segment ends, so points behind the origin or past the
		// tip map to those ends.
		if (t <= 0)
			return vA;
		if (t >= d)
			return vB;
		
		var vVector3 = vVector2 * t;
		
		var vClosestPoint = vA + vVector3 ;
		
		return vClosestPoint; 
	}

	public Material beamMaterial 
	{ 
		get {
			return material;
		}
		set
		{
			// The renderer is assigned first; meshRenderer only exists after Awake, so setting
			// this earlier throws.
			meshRenderer.material = value;
			material = value;
		}
	}
}
