/*
 * Declares a beam that toggles on and off and is aimed by start, end, direction and normal
 * vectors.
 */
using UnityEngine;

internal interface IBeam
{
	void TurnOn();
	void TurnOff();
	void SetDirection(Vector3 start, Vector3 end, Vector3 dir, Vector3 normal);

	bool IsOn();
}
