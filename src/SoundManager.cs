/*
 * Plays clips on separate AudioSources for player, minimal player, environment, enemy and music.
 * The first instance to awaken is kept as Instance, and it starts idle music.
 */
using DG.Tweening;
using UnityEngine;

public class SoundManager : AppBase
{
	[SerializeField] AudioSource playerSound;
	[SerializeField] AudioSource playerSoundMinimal;
	[SerializeField] AudioSource environmentSound;
	[SerializeField] AudioSource enemySound;
	[SerializeField] AudioSource music;

	static SoundManager instance;

	public static SoundManager Instance {
		get { return instance; }
		set { if (instance == null) instance = value; }
	}

	private void Awake()
	{
		Instance = this;

		PlayMusic(Assets.idleMusic);
	}
	public void PlayEnemySound(AudioClip _clip, float _pitch = 1) {
		if (_clip != null) {
			// Pitch belongs to the whole source, so it also affects one-shots still playing on it.
			enemySound.pitch = _pitch;
			enemySound.PlayOneShot(_clip);
		}
	}
	public void PlayEnvSound(AudioClip _clip, float _pitch = 1) {
		if (_clip != null)
		{
			environmentSound.pitch = _pitch;
			environmentSound.PlayOneShot(_clip);
		}
	}
	public void PlayPlayerSound(AudioClip _clip, float _pitch = 1) {
		if (_clip != null)
		{
			playerSound.pitch = _pitch;
			playerSound.PlayOneShot(_clip);
		}
	}
	public void PlayPlayerSoundMinimal(AudioClip _clip, float _pitch = 1) {
		if (_clip != null)
		{
			playerSoundMinimal.pitch = _pitch;
			playerSoundMinimal.PlayOneShot(_clip);
		}
	}
	public void PlayMusic(AudioClip _clip) {
		// A null clip, or the clip already assigned, is ignored, so repeated calls do not restart
		// the track.
		if (_clip != null && music.clip != _clip) {
			// The fade-in over 3 seconds happens only when no clip was assigned, as at startup or
			// after StopMusic.
			if (music.clip == null)
			{
				music.volume = 0;
				music.DOFade(1, 3);
			}
			music.clip = _clip;
			music.Play();

		}
	}
	public void StopMusic() {
		music.Stop();
		// Clearing the clip lets the next PlayMusic fade in and play even the same track again.
		music.clip = null;
	}
}
