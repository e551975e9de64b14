/*
 * Controls a full-screen Image used as a fade overlay. Fade tweens its alpha to 0 and then
 * disables it; Display enables it and tweens it to 1. SetAlpha changes alpha without enabling the
 * image.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class ScreenFadeManager : MonoBehaviour {
	Image image;
	static ScreenFadeManager instance;

	public static ScreenFadeManager Instance {
		get {return instance; }
		set { if(instance == null) instance = value; }
	}
	private void Awake()
	{
		// Direct assignment skips the setter's first-wins guard, so the most recently awakened
		// manager becomes Instance.
		instance = this;
		image = gameObject.GetComponent<Image>();
		StartCoroutine(FadeOut(2f));
	}
	public void Fade(float _speed) {
		image.enabled = true;
		StartCoroutine(FadeOut(_speed));
	}
	public void Display(float _speed) {
		image.enabled = true;
		StartCoroutine(FadeIn(_speed));
	}
	public void SetAlpha(float _target) {
		Color color = image.color;
		color.a = _target;
		image.color = color;
	}
	IEnumerator FadeOut(float _speed) {
		Tweener tweener = image.DOFade(0, _speed);
		yield return new WaitUntil(()=> { return !tweener.IsPlaying();});
		image.enabled = false;

	}
	IEnumerator FadeIn(float _speed) {
		image.enabled = true;

		Tweener tweener = image.DOFade(1, _speed);
		yield return new WaitUntil(() => { return !tweener.IsPlaying(); });
	}
}
