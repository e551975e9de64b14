/*
 * Receives animation events from the player's animator and plays matching sounds: a random step
 * clip at slightly varied pitch, or a random roll clip.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Player_AnimatorFeedback : AppBase {

    [SerializeField]
    ParticleSystem leftFeetDust;

    [SerializeField]
    ParticleSystem rightFeetDust;

	public void StepLeft()
	{
        StepSound();
	}

	public void StepRight()
	{
        StepSound();
	}

    void StepSound()
    {
        // The int Random.Range excludes its max, so the index covers every clip; pitch varies ±5
        // %.
        SoundManager.Instance.PlayPlayerSoundMinimal(Assets.playerSteps[Random.Range(0, Assets.playerSteps.Length)], Random.Range(0.95f, 1.05f));
    }

    public void Roll()
    {
        SoundManager.Instance.PlayPlayerSound(Assets.playerRolls[Random.Range(0, Assets.playerRolls.Length)]);
    }
}
