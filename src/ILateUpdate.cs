/*
 * Two setters, each taking a Vector3: one for a position and one for a look-at point.
 */
using UnityEngine;

public interface ILateUpdate
{
	void SetPosition(Vector3 position);
	void SetLookAt(Vector3 lookAt);
}
