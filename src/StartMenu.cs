/*
 * Prepares the start menu and launches a run. Awake applies the saved mute state, resets the seed
 * and level prefs, and initializes mobile ads. StartGame keeps the screen awake, caps the frame
 * rate at 60, fades the image to opaque over 1.5 seconds, then loads the first dungeon.
 */
using DG.Tweening;
using GoogleMobileAds.Api;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StartMenu : AppBase
{
	[SerializeField] Image image;

	[SerializeField] Animator characterAnimator;
	[SerializeField] ScrollTexture scrollTexture;
	[SerializeField] TMP_InputField inputField;

	static UnityAction<string> dr;

	private void Awake()
	{
		UI_MuteSound.LoadApplySoundState();

		// The seed stays empty unless the player types one; typed text is stored in uppercase, so
		// "abc" becomes "ABC".
		PlayerPrefs.SetString("Seed", string.Empty);
		PlayerPrefs.SetInt("lv", 0);

		inputField.onValueChanged.AddListener((string s) =>
		{
			PlayerPrefs.SetString("Seed", s.ToUpper());
		});

		string appId = "YOUR_ADMOB_APP_ID";
		MobileAds.Initialize(appId);
	}
	public void StartGame() {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.targetFrameRate = 60;
		characterAnimator.SetBool("StartGame", true);
		StartCoroutine(StartGameCoroutine());
	}
	IEnumerator StartGameCoroutine() {

		image.enabled = true;
		Tweener tween = image.DOFade(1, 1.5f);
		yield return new WaitUntil(()=> { return !tween.IsPlaying(); });
		SceneManager.LoadScene(Config.dungeons[0]);
	}

}
