// Stand-in for the FinalIK plug-in (RootMotion.FinalIK): an IK component holding its solver's target
// and the bone points the scene gives it; no pose is solved.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
	/// <summary>An IK component; its solver's points are the bones set up by the scene.</summary>
	public class IK : MonoBehaviour
	{
		public IKSolver solver = new IKSolver();

		public IKSolver GetIKSolver() { return solver; }
	}

	/// <summary>An IK chain: bone points and the position the end is pulled to.</summary>
	[Serializable]
	public class IKSolver
	{
		/// <summary>One bone of the chain.</summary>
		[Serializable]
		public class Point
		{
			public Transform transform;
		}

		public Point[] points = new Point[0];
		public Vector3 IKPosition;

		public Point[] GetPoints() { return points; }

		public Vector3 GetIKPosition() { return IKPosition; }

		public void SetIKPosition(Vector3 position) { IKPosition = position; }
	}
}
