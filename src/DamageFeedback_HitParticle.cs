/*
 * Keeps one particle instance under this object, and on each damage moves it to the hit point,
 * aims it and replays it.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class DamageFeedback_HitParticle : AppBase, IDamageable
{
	#region FIELDS

	[SerializeField] [AssetList(Path = "Prefabs/Particles/Impacts")] ParticleSystem particlePrefab;

	ParticleSystem particleInstance;

	#endregion

	#region FUNCTIONS

    private void Awake()
    {
		particleInstance = Instantiate(particlePrefab, transform);
    }

    public void OnDamaged(DamageInfo _damageInfo) 
	{
		particleInstance.transform.position = _damageInfo.Hitlocation;
		// Faces from this object's centre toward the hit point, so the effect points outward from
		// the surface.
		particleInstance.transform.rotation = Quaternion.LookRotation(_damageInfo.Hitlocation - transform.position);
		particleInstance.Play(true);
	}

	public void OnDeath()
	{
		
	}

	#endregion
}
