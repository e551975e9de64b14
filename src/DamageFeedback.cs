/*
 * Plays a random hit clip through SoundManager on each damage and the death clip on death,
 * skipping either when none is assigned.
 */
using DG.Tweening;
using UnityEngine;

public class DamageFeedback : AppBase, IDamageable
{
	#region FIELDS

	Material currentMaterial; //the give up material
	Material hitMaterial; //the material that will flash white on hit

	[SerializeField] AudioClip[] hitSounds;
	[SerializeField] AudioClip deathSound;

	#endregion


	#region FUNCTIONS

	public void OnDamaged(DamageInfo _damageInfo) {
		if(hitSounds != null && hitSounds.Length > 0) {
			// The integer Random.Range excludes its upper bound, so the index always stays inside
			// hitSounds.
			SoundManager.Instance.PlayEnemySound(hitSounds[Random.Range(0, hitSounds.Length)], Random.Range(0.95f, 1.05f));
		}
		
	}

	public void OnDeath(){ 
		if(deathSound != null) {
			SoundManager.Instance.PlayEnemySound(deathSound, 1);
		}
	}
	#endregion
}
