/*
 * Animation-event hooks for the knight's sounds. Step plays a random footstep clip and FallHit
 * plays a single clip, each with pitch varied by up to 5% through the parent's AudioSource.
 */
using UnityEngine;

/// <summary>
/// Hooks for calling animation events and playing clips accordingly
/// </summary>
public class Enemy_EvilKnight_AnimationSounds : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] steps;
    [SerializeField]
    private AudioClip fallHit;

    private AudioSource audioSource;

    private void Awake()
    {
        audioSource = gameObject.GetComponentInParent<AudioSource>();
    }

    private void Step()
    {
        audioSource.pitch = Random.Range(0.95f, 1.05f);
        audioSource.PlayOneShot(steps[Random.Range(0, steps.Length)]);
    }

    private void FallHit()
    {
        audioSource.pitch = Random.Range(0.95f, 1.05f);
        audioSource.PlayOneShot(fallHit);
    }
}
