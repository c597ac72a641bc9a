/*
 * Drives one spider leg through a Final IK solver. Each frame it predicts where the foot should
 * rest under the body and snaps that point to the nearest terrain surface voxel. When the foot has
 * drifted far enough, it starts a step coroutine. Legs listed in unSync block this leg while any
 * of them is mid-step, and a minimum time separates steps. The foot arcs along body.up by the
 * yOffset curve and emits dirt on landing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RootMotion.FinalIK;

public class SpiderLegIK: MonoBehaviour {
	
	public Transform body;
	public SpiderLegIK[] unSync;
	public Vector3 offset;

	public ParticleSystem dirt;
	public AnimationCurve yOffset;

	private IK ik;
	float timeBetweenSteps = 0.5f;
	float maxOffset = 1.0f;
	float stepSpeed = 3f;
	float stepHeight = 2.5f;
	float velocityPrediction = 0.3f;
	private float stepProgress = 1;
	private float timeSinceStep;

	private Vector3 defaultPosition;
	private TerrainManager terrain;
	
	public bool isStepping { get { return stepProgress < 1; }}
	public Vector3 position { get { return ik.GetIKSolver().GetIKPosition (); } set { ik.GetIKSolver().SetIKPosition (value); } }

	void Awake() {
		terrain = TerrainManager.instance;
	}
	
	void OnDisable() {
		StopAllCoroutines();
		stepProgress = 1;
	}

	void Start () {
		ik = GetComponent<IK>();
		stepProgress = 1;
		IKSolver.Point[] points = ik.GetIKSolver().GetPoints();
		position = points[points.Length - 1].transform.position;

		yOffset.AddKey(0.0f, 0.0f);
		
		yOffset.AddKey(0.5f, stepHeight);
		
		yOffset.AddKey(1.0f, 0.0f);

		// Kept in body-local space so GetStepTarget can transform it back and follow the body as
		// it moves and turns.
		defaultPosition = body.InverseTransformPoint(position + offset);
	}

	Vector3 GetStepTarget()  {
		// predicted foot position
		Vector3 estimatedPosition = body.TransformPoint(defaultPosition);
		// Extrapolates past the rest point by 30% of its gap from the current foot; a rest point 1
		// unit ahead of the foot gives a target 1.3 units ahead.
		estimatedPosition = estimatedPosition + (estimatedPosition - position) * velocityPrediction;
		radium.IntVec3 query = terrain.WorldSpaceToWorldVoxel(estimatedPosition);
		query = terrain.FindClosestSurfaceBlock(query, 10);
		return terrain.WorldVoxelToWorldSpace(query);
	}
	
	void Update () {
		if(isStepping) return;

		timeSinceStep += Time.deltaTime;
		if(timeSinceStep < timeBetweenSteps) return;

		foreach(var otherFoot in unSync) {
			if(otherFoot.isStepping) return;
		}

		Vector3 targetPosition = GetStepTarget();

		// The threshold is rescaled each check to between 0.9 and 1.2 times maxOffset.
		if(Vector3.Distance(position, targetPosition) < maxOffset * Random.Range(0.9f, 1.2f)) return;

		StopAllCoroutines();
		StartCoroutine(Step (position, targetPosition));
	}

	IEnumerator Step(Vector3 stepStartPosition, Vector3 targetPosition) {
		stepProgress = 0;
		timeSinceStep = 0;
		while(stepProgress < 1) {
			stepProgress += Time.deltaTime * stepSpeed;
			position = Vector3.Lerp(stepStartPosition, targetPosition, stepProgress);
			position += body.up * yOffset.Evaluate(stepProgress);
			yield return null;
		}
		position = targetPosition;

		if(dirt != null) {
			dirt.transform.position = position;
			dirt.Emit(20);
		}
	}
}
