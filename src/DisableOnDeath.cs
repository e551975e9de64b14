/*
 * Hides its game object on death and ignores damage notifications.
 */
using UnityEngine;

public class DisableOnDeath : MonoBehaviour, IDamageable
{
	public void OnDamaged(DamageInfo _damageInfo) {}
	public void OnDeath()
	{
		gameObject.SetActive(false);
	}
}
