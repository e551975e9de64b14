/*
 * Gives the AudioSource a new random pitch between minPitch and maxPitch each time the object is
 * enabled.
 */
using UnityEngine;

public class RandomizeSoundPitchOnEnable : MonoBehaviour {

    AudioSource audioSource;

    [SerializeField]
    float minPitch;

    [SerializeField]
    float maxPitch;


    private void Awake()
    {
        audioSource = gameObject.GetComponent<AudioSource>();
    }

    void OnEnable ()
    {
        audioSource.pitch = Random.Range(minPitch, maxPitch);
	}
}
