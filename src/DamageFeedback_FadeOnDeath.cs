using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On death waits a random minTime to maxTime delay, swaps to one shared transparent material,
/// fades it over one second, then deactivates.
/// </summary>
public class DamageFeedback_FadeOnDeath : AppBase , IDamageable
{
	#region FIELDS

	//the time random time the fade will start (all objects shoul take ~ the same time)
	[SerializeField] float minTime;
	[SerializeField] float maxTime;

	[SerializeField] Renderer[] renderers; //object renderer

	Material fadeMaterial; //the fade material instance

	[SerializeField] bool combineMeshes; //combine the meshes of the renderers

	#endregion

	#region FUNCTIONS

	IEnumerator FadeCoroutine()
	{
		//create new material instance and set the invis shader
		fadeMaterial = new Material(renderers[0].material);
		fadeMaterial.shader = Assets.invisShader;

		//set the color
		Color targetColor = Color.white;
		targetColor.a = 0;

		//wait before fading
		yield return new WaitForSeconds(Random.Range(minTime, maxTime));

		//set the standard material to all
		if(renderers[0].GetType() != typeof(SkinnedMeshRenderer) && combineMeshes)
		{
			CombineMeshes(fadeMaterial);
		}
		else
		{
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].material = fadeMaterial;
			}
		}

		//start fading on all
		Tweener tweener = fadeMaterial.DOColor(targetColor, 1f);

		//wait until the first one finishes fading
		yield return new WaitUntil(() => !tweener.IsPlaying());

		//disable object
		gameObject.SetActive(false);
	}

	private void CombineMeshes(Material _mat)
	{
		//get parent settings
		Matrix4x4 myTransform = transform.worldToLocalMatrix;
		Dictionary<string, List<CombineInstance>> combine = new Dictionary<string, List<CombineInstance>>();
		Dictionary<string, Material> materials = new Dictionary<string, Material>();
		
		//get all child objects
		MeshRenderer[] _renderers = GetComponentsInChildren<MeshRenderer>();
		
		//for each submaterial create a combinste list
		foreach (MeshRenderer renderer in _renderers)
		{
			foreach (Material material in renderer.sharedMaterials)
			{
				// Grouped by material name, so two materials with the same name share one list.
				if (material != null && !combine.ContainsKey(material.name))
				{
					combine.Add(material.name, new List<CombineInstance>());
					materials.Add(material.name, material);
				}
			}
		}

		//for each object
		MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
		foreach (MeshFilter filter in meshFilters)
		{
			if (filter.sharedMesh == null)
			{
				continue;
			}

			//get renderer
			Renderer filterRenderer = filter.GetComponent<Renderer>();
			if (filterRenderer.sharedMaterial == null)
			{
				continue;
			}

			//skip ones with multiple materials
			if (filterRenderer.sharedMaterials.Length > 1)
			{
				continue;
			}

			//create intstance of object and add to the combine list
			CombineInstance ci = new CombineInstance
			{
				mesh = filter.sharedMesh,
				transform = myTransform * filter.transform.localToWorldMatrix
			};
			combine[filterRenderer.sharedMaterial.name].Add(ci);

			//destroy old one
			Destroy(filterRenderer);
		}



		//and combine the objects
		foreach (Material material in materials.Values)
		{
			
			//create parent
			GameObject go = new GameObject("Combined mesh");

			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;

			//combine instances
			MeshFilter filter = go.AddComponent<MeshFilter>();
			// True merges all instances into one submesh; the second true applies each instance's
			// matrix.
			filter.mesh.CombineMeshes(combine[material.name].ToArray(), true, true);

			//create new renderer
			MeshRenderer renderer = go.AddComponent<MeshRenderer>();
			// Every combined mesh gets the fade material, whatever material it was grouped under.
			renderer.material = _mat;
			
		}

		//disable old renderers
		for (int i = 0; i < _renderers.Length; i++)
		{
			_renderers[i].gameObject.SetActive(false);
		}


	}

	public void OnDamaged(DamageInfo _damageInfo) { }

	public void OnDeath()
	{
		StartCoroutine(FadeCoroutine());
	}
	#endregion
}
