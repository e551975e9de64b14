using UnityEngine;

/// <summary>
/// Quick class that allows us to explicitly ignore collisions between two entities
/// </summary>
public class IgnoreCollisions : MonoBehaviour {

	[SerializeField] private Collider colliderOne;
	[SerializeField] private Collider colliderTwo;

	/// <summary>
	/// Runs once at Awake; colliders assigned later are never paired.
	/// </summary>
	private void Awake() {
		Physics.IgnoreCollision(colliderOne, colliderTwo);
	}

}
