using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamageFeedback_Invulnerable : AppBase, IInvulnerable {
	#region FIELDS

	[SerializeField] Renderer renderer; //the object renderer

	Material startMaterial; //the give up material
	Material invisMaterial; //the invis material

	#endregion


	#region FUNCTIONS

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
			startMaterial = renderer.sharedMaterial;

			invisMaterial = new Material(startMaterial);
			invisMaterial.shader = Assets.invisShader;
			// Half alpha makes the object see-through while invulnerable.
			invisMaterial.SetColor("_Color", new Color(1, 1, 1, 0.5f));
		}
	}

	/// <summary>
	/// True switches to the see-through material once the start material is back; false restores
	/// the start material at once.
	/// </summary>
	public void BecameInvulnerable(bool _isInvulnerable) {
		if(_isInvulnerable) {
			//set invis material after mateiral swap
			StartCoroutine(SetMaterialInvis());
		}else {
			// Stopping first cancels a pending switch so it can't apply the see-through material
			// after invulnerability ends.
			StopAllCoroutines();
			renderer.material = startMaterial;
		}
	}

	IEnumerator SetMaterialInvis() {
		//wait until default material is asigned (it's a bit buggy do to the unity gpu instancing)
		yield return new WaitUntil(() => renderer.sharedMaterial == startMaterial);
		//wait additional time, so hit material appeard (to not overwrite it)
		yield return new WaitForSeconds(0.2f);

		//set invis material
		renderer.material = invisMaterial;
	}

	#endregion
}
