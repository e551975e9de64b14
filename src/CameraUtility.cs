/*
 * Turns a raw input axis into a world-space direction relative to the main camera. It caches the
 * camera on first use.
 */
using UnityEngine;
public class CameraUtility : MonoBehaviour {
	public static Camera instance;
	public static Camera Instance {
		get
		{
			if(instance == null)
				instance = Camera.main;
			return instance;
		}
	}

	public static Vector3 AxisToRelative(Vector3 input) {
		Vector3 forwardVector = Instance.transform.TransformDirection(Vector3.forward);
		forwardVector.y = 0;
		forwardVector.Normalize();

		// This is forward turned 90° about Y: a forward of (0,0,1) gives a right of (1,0,0), so
		// input (1,0,0) maps to world +X.
		Vector3 right = new Vector3(forwardVector.z, 0.0f, -forwardVector.x);

		return (input.x * right + input.z * forwardVector).normalized;
	}
}
