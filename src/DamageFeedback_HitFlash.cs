/*
 * Swaps the renderer to a copy of its material with the hit shader on every damage, ramps the
 * shader's _Factor up and back down, then restores the original material.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamageFeedback_HitFlash : AppBase , IDamageable
{
	#region FIELDS

	[SerializeField] Renderer renderer; //the object renderer

	Material startMaterial; //the give up material
	Material flashMaterial; //the material that will flash white on hit

	[SerializeField] float hitIntensityMultiplier = 1;

	#endregion


	#region FUNCTIONS

	/// <summary>
	/// In the editor, fills an unassigned renderer with the first Renderer on this object or its
	/// children.
	/// </summary>
	void OnValidate()
	{
		if(renderer == null) {
			renderer = GetComponentInChildren<Renderer>();
		}
	}

	void Awake()
	{

		if(renderer != null)
		{
			// Kept so the renderer can be set back to this material after each flash.
			startMaterial = renderer.material;

			flashMaterial = new Material(startMaterial);
			flashMaterial.shader = Assets.hitShader;
		}
	}

	public void OnDamaged(DamageInfo _damageInfo) 
	{
		StartCoroutine(hitFlash());
	}

	IEnumerator hitFlash()
	{
		//set flash color
		renderer.material = flashMaterial;

		float time = 0;
		float factorIntensity = 0;

		// time grows by hitFlashTime per second, so with hitFlashTime 5 each half lasts 0.1 s
		// while _Factor rises, then falls at the same rate to about where it began.
		while(time < 0.5f)
		{
			flashMaterial.SetFloat("_Factor", factorIntensity);

			time += Time.deltaTime * Config.hitFlashTime;
			factorIntensity += Time.deltaTime * (Config.hitFlashIntensity * hitIntensityMultiplier);

			yield return null;
		}

		while(time < 1)
		{
			flashMaterial.SetFloat("_Factor", factorIntensity);

			time += Time.deltaTime * Config.hitFlashTime;
			factorIntensity -= Time.deltaTime * (Config.hitFlashIntensity * hitIntensityMultiplier);

			yield return null;
		}

		//set original material
		renderer.material = startMaterial;

	}

	public void OnDeath(){ }

	#endregion
}
