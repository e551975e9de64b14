using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// Basic Follow script that keeps this object at an offset from a target,
/// without changing its own height
/// </summary>
public class FollowObject : MonoBehaviour {

	[SerializeField] private GameObject targetObject;
	[SerializeField] private Vector3 offset;

	private void Update() {
		// World position, so the offset uses world axes, not the target's rotation.
		Vector3 localPosition = targetObject.transform.position + offset;
		localPosition.y = transform.position.y;

		// Both objects may move in Update, so this can trail one frame.
		transform.position = localPosition;
	}
}
