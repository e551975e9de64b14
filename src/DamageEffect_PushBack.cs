using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class DamageEffect_PushBack : MonoBehaviour , IDamageable
{
	#region FIELDS

	Rigidbody rigidBody; //the objects rigidbody
	UnityEngine.AI.NavMeshAgent navMeshAgent;

	[SerializeField] float distance; //the hit distance

	#endregion


	#region FUNCTIONS

	void Awake () {
		//cache rigidbody reference
		rigidBody = GetComponent<Rigidbody>();
		navMeshAgent = GetComponent<UnityEngine.AI.NavMeshAgent>();
	}

	public void OnDamaged(DamageInfo _damageInfo) {
		// Only a surviving hit pushes back; a lethal one freezes the body and stops any push in
		// progress.
		if(_damageInfo.MinHP > 0) {
			if(rigidBody != null) {
				StopAllCoroutines();
				StartCoroutine(EasePosition(_damageInfo.Causelocation));
			}
		} else {
			rigidBody.useGravity = false;
			rigidBody.isKinematic = true;
			StopAllCoroutines();
		}
	}

	//Ease the pushback, so the object does not fall into the floor, rigidbody will not update in time
	IEnumerator EasePosition(Vector3 _hitlocation) {

		//flatten values
		Vector3 hitLocation = _hitlocation;
		hitLocation.y = transform.position.y;

		Vector3 startPostion = transform.position;
		// Target lies distance units straight away from the hit on the horizontal plane, e.g. a
		// hit 1 unit to the left with distance 2 moves the object 2 units right.
		Vector3 targetPosition = (transform.position - hitLocation).normalized * distance + transform.position;

		//ease object
		float ease = 0;
		while(ease < 1) {

			//warp check so it does not cause problem with the ground also makes sure that the hit does not push the object through walls
			if (navMeshAgent.Warp(Vector3.Lerp(transform.position, targetPosition, ease)))
			{
				transform.position = navMeshAgent.nextPosition;
				ease += Time.deltaTime;

				yield return null;
			}
			else
			{
				// A failed warp ends the push wherever the object stands.
				ease = 1;
			}
			
		}
	}

	public void OnDeath() {
		StopAllCoroutines();
	}

	#endregion
}
