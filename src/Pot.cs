/*
 * A breakable pot. On death it turns off its own collider and physics, swaps the intact mesh for
 * the breakable one and plays one of three break animations. Two coroutines can follow the break:
 * one freezes the child pieces after 2 seconds, and one fades the renderers out and deactivates
 * the pot.
 */
using RootMotion.FinalIK;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Pot : AppBase, IDamageable
{

    [SerializeField]
    private GameObject Breakable;

    [SerializeField]
    private GameObject Regular;
    private Collider thisCollider;
    private Rigidbody thisRigidbody;
    private Renderer[] renderers;
    private Rigidbody[] rigidbodies;
    private Material fadeMaterial;
    private Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
        thisCollider = GetComponent<Collider>();
        thisRigidbody = GetComponent<Rigidbody>();
    }

    public void OnDamaged(DamageInfo _damageInfo)
    {
		
    }

    public void OnDeath()
    {
        thisCollider.enabled = false;
        // Kinematic so the intact body stops simulating while the pieces take over.
        thisRigidbody.isKinematic = true;
     
		Regular.gameObject.SetActive(false);
		Breakable.gameObject.SetActive(true);
        // Random.Range(1, 4) with ints picks Break1 to Break3.
        animator.PlayInFixedTime(string.Format("Break{0}", Random.Range(1, 4)));
    }

    IEnumerator StopRigidbodies()
    {
        yield return new WaitForSeconds(2);
        var getRigidBodies = GetComponentsInChildren<Rigidbody>();
        var getMeshColliders = GetComponentsInChildren<MeshCollider>();
        for (int a = 0; a < getRigidBodies.Length; a++)
        {
            getRigidBodies[a].isKinematic = true;
            // Pairs the i-th rigidbody with the i-th mesh collider, so it needs at least as many
            // mesh colliders as rigidbodies.
            getMeshColliders[a].enabled = false;
        }
    }

    IEnumerator Destroy()
    {
        // One shared clone of the first renderer's material, switched to the invisible shader, so
        // a single tween fades every renderer.
        fadeMaterial = new Material(renderers[0].material);
        fadeMaterial.enableInstancing = true;
        fadeMaterial.shader = Assets.invisShader;
        for (int a = 0; a < renderers.Length; a++)
        {
            renderers[a].material = fadeMaterial;
        }
        Color targetColor = Color.white;
        targetColor.a = 0;

        // The int Random.Range(3, 5) waits 3 or 4 seconds.
        yield return new WaitForSeconds(Random.Range(3, 5));
        var tweener = fadeMaterial.DOColor(targetColor, 0.25f);
        yield return new WaitUntil(() => !tweener.IsPlaying());
        gameObject.SetActive(false);
    }
}
