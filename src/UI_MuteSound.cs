/*
 * A button toggles global audio mute and stores it under "SoundDisabled", where 1 means muted and
 * a missing key means sound on. LoadApplySoundState applies the saved state without a button.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_MuteSound : MonoBehaviour
{
	[SerializeField] private Sprite Sprite_On;
	[SerializeField] private Sprite Sprite_Off;
	private Button button;
	private Image image;
	private bool isSoundDisabled;
	private void Start() {

		isSoundDisabled = PlayerPrefs.GetInt("SoundDisabled") == 1;
		image = GetComponentInChildren<Image>(true);
		button = GetComponent<Button>();
		// Start only sets the icon; the volume itself is applied by LoadApplySoundState or by a
		// click.
		UpdateImage();
		button.onClick.AddListener(SwitchSoundState);
	}

	void SwitchSoundState() {
		isSoundDisabled = !isSoundDisabled;
		UpdateImage();
		AudioListener.volume = isSoundDisabled ? 0 : 1;
		PlayerPrefs.SetInt("SoundDisabled", isSoundDisabled ? 1 : 0);
	}
	void UpdateImage() {
		if (isSoundDisabled) {
			button.image.sprite = Sprite_Off; 
		}
		else {
			button.image.sprite = Sprite_On;
		}
	}

	public static void LoadApplySoundState() {
		AudioListener.volume = PlayerPrefs.GetInt("SoundDisabled") == 1 ? 0 : 1;
	}

}
