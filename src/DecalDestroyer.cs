/*
 * Each time the decal is enabled, it shows at full white and then tweens its alpha to zero after a
 * fixed one-second pause.
 */
using DG.Tweening;
using UnityEngine;

public class DecalDestroyer : MonoBehaviour
{
	[SerializeField] Material decalMaterial;
	public float fadeTime = 1f;

	void Awake()
	{
		decalMaterial = gameObject.GetComponentInChildren<MeshRenderer>().material;
	}
	void OnEnable()
	{
		// Stopping the old coroutine and tween lets a re-enabled decal restart its fade from
		// opaque.
		StopAllCoroutines();
		decalMaterial.DOKill();
		StartCoroutine(Fade());
	}

	System.Collections.IEnumerator Fade() {
		decalMaterial.color = Color.white;
		yield return new WaitForSeconds(1f);

		decalMaterial.DOColor(new Color(1f, 1f, 1f, 0f), fadeTime);
	}
}
