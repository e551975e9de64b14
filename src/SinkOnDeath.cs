/*
 * When killed, the object waits waitTime, sinks to local Y heightOffset over 3 seconds, then
 * deactivates. Damage itself is ignored.
 */
using DG.Tweening;
using UnityEngine;

public class SinkOnDeath : MonoBehaviour, IDamageable
{
	[SerializeField] float waitTime;
	[SerializeField] float heightOffset;

	public void OnDamaged(DamageInfo _damageInfo)
	{
	}

	public void OnDeath()
	{
		StartCoroutine(Sink());
	}

	private System.Collections.IEnumerator Sink()
	{
		yield return new WaitForSeconds(waitTime);
		// heightOffset is the target local Y, not an amount added to the current height.
		Tweener tweener = gameObject.transform.DOLocalMoveY(heightOffset, 3);

		yield return new WaitUntil(()=> { return !tweener.IsPlaying(); });
		gameObject.SetActive(false);
	}
}
