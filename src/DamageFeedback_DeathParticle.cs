using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class DamageFeedback_DeathParticle : AppBase, IDamageable
{
	#region FIELDS

	[SerializeField] [AssetList(Path = "Prefabs/Particles/Impacts")] ParticleSystem particlePrefab; //custom particle to set death

	[SerializeField] AudioClip playSound; //sound to when object is destroyed (NAUYT)

	[SerializeField] float particles; //how many particles to spawn
	[SerializeField] float playTime; //how long to play them

	[SerializeField] int loops; //how many "pauses" to simulate 

	Collider collider; //chech for position

	List<ParticleSystem> particleInstances = new List<ParticleSystem>();

	#endregion


	#region FUNCTIONS

	void Awake()
	{
		// The collider is taken from the root object, not from this one.
		collider = transform.root.GetComponent<Collider>(); //get collider of mesh

		//check if there is a collider and count has to be bigger than 0
		if(!collider || particles <= 0)
		{
			Debug.LogFormat("Attached Death Particle to object {0}, but there is no collider or too low particle count", gameObject.name);
			return;
		}

		//spawn X times
		for(int i = 0; i < particles; i++) 
		{
			//random pos in unit sphere, but on colider surface
			ParticleSystem particle = Instantiate(particlePrefab, collider.ClosestPoint(transform.position + Random.insideUnitSphere * 5), new Quaternion());
			particle.transform.SetParent(transform);

			particleInstances.Add(particle);
		}
	}

	public void OnDamaged(DamageInfo _damageInfo) { }

	public void OnDeath() {
		StartCoroutine(OnDeathCoroutine());
	}

	IEnumerator OnDeathCoroutine() {

		// Plays loops random instances, one every 0.01 to 0.05 seconds; the same instance can be
		// picked more than once.
		for(int i = 0; i < loops && particleInstances.Count > 0;i++) {

			yield return new WaitForSeconds(Random.Range(0.01f, 0.05f));

			particleInstances[Random.Range(0, particleInstances.Count)].Play();
		}

		
	}


	#endregion
}
