/*
 * Computes an oscillating vertex offset for a point at a fraction along a beam: the sine or cosine
 * of time × speed + frequency × fraction, times amplitude and a falloff curve, pointing up or
 * right.
 */
using UnityEngine;

[System.Serializable]
public class TrigAnim {

	public float frequency = 2f;
	public float amplitude = 1f;
	public float speed = 1f;
	
	public enum TrigFunc {
		SIN,
		COS,
	}
	
	public enum OffsetDir {
		UP_DOWN,
		SIDE_TO_SIDE,
	}
	
	public TrigFunc func;
	public OffsetDir direction;
	public AnimationCurve falloff;

	[HideInInspector]
	public Vector3 vertexOffset;
	Vector3 offsetDir;
	float animMag;
	float lenFalloff;

	public TrigAnim(){
		if(falloff == null){
			falloff = new AnimationCurve();
		}
	}
	
	public void UpdateVertexAnim(float percent){
		// An empty falloff curve gets default keys from BeamGenerator on first use.
		if(falloff.length <= 0){
			BeamGenerator.AddBasicFalloffKeys(falloff);
		}

		offsetDir = direction == OffsetDir.UP_DOWN ? Vector3.up : Vector3.right;
		
		lenFalloff = falloff.Evaluate(percent);
		
		if(func == TrigFunc.SIN){
			animMag = Mathf.Sin(Time.time * speed + frequency * percent) * amplitude;
		} else {
			animMag = Mathf.Cos(Time.time * speed + frequency * percent) * amplitude;
		}
		
		vertexOffset = offsetDir * animMag * lenFalloff;
	}
}
