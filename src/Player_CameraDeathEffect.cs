/*
 * On player death, fades the camera's tonemapping color grading toward a grey, washed-out look
 * over about 1.8 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player_CameraDeathEffect : MonoBehaviour, IDamageable {

    [SerializeField]
    UnityStandardAssets.CinematicEffects.TonemappingColorGrading grading;

    void Start()
    {
        // Replaces any grading set in the inspector with the one on the managed camera.
        grading = CameraManager.Instance.camera.GetComponent<UnityStandardAssets.CinematicEffects.TonemappingColorGrading>();
    }

    public void OnDamaged(DamageInfo _damageInfo)
    {
        
    }

    /// <summary>
    /// The step 0.55 × deltaTime takes about 1.8 s to reach 1. Saturation goes 1 to 0, gain 1 to 2
    /// and value 1 to 0.5, on a smoothstep curve.
    /// </summary>
    IEnumerator EaseColorGrading()
    {
        float t = 0;
        var grade = grading.colorGrading;
        while (t < 1)
        {
            grade.basics.saturation = Mathf.Lerp(1, 0, Easing.SmoothStep(t));
            grade.basics.gain = Mathf.Lerp(1, 2, Easing.SmoothStep(t));
            grade.basics.value = Mathf.Lerp(1, 0.5f, Easing.SmoothStep(t));
            yield return null;
            t = t + (Time.deltaTime * 0.55f);
            // Writes the settings back after each frame's change so the effect uses the new
            // values.
            grading.colorGrading = grade;
        }
    }

    public void OnDeath()
    {
        grading.enabled = true;
        StartCoroutine(EaseColorGrading());
    }

}
