/*
 * Game-over screen. On death it locks its buttons, shows the saved seed, sets 'lv' to 0 and fades
 * in after a delay before unlocking the buttons. Restart and LoadMainMenu play a click, reset the
 * time scale and load a scene half a second later.
 */
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Player_GameOverMenu : AppBase, IDamageable
{
    private CanvasGroup canvasGroup;
    [SerializeField]
    private TMP_Text seedText;
    private string seed;
    private Button[] buttons;

    public void Restart()
    {
        SoundManager.Instance.PlayPlayerSound(Assets.sound_uiButton, 1f);
        // The time scale is static and survives scene loads, so it is reset before leaving.
        Time.timeScale = 1f;
        // Runs on the player's MonoBehaviour; the 0.5 s delay gives the click sound time to play
        // before the load.
        Player.GetPlayer().StartCoroutine(CoroutineUtils.WaitForSeconds(delegate
        {
            PlayerPrefs.SetString("Seed", string.Empty);
            SceneManager.LoadScene(1);
        }, 0.5f));
    }

    public void LoadMainMenu()
    {
        Time.timeScale = 1f;
        SoundManager.Instance.PlayPlayerSound(Assets.sound_uiButton, 1f);
        Player.GetPlayer().StartCoroutine(CoroutineUtils.WaitForSeconds(delegate
        {
            SceneManager.LoadScene(0);
        }, 0.5f));
    }

    public void OnDamaged(DamageInfo _damageInfo)
    {
    }

    public void OnDeath()
    {
        // includeInactive finds the buttons even while the menu is still hidden.
        buttons = this.GetComponentsInChildren<Button>(true);
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].interactable = false;
        }

        canvasGroup = gameObject.GetComponent<CanvasGroup>();
        seedText = gameObject.GetComponentInChildren<TMP_Text>();
        seed = PlayerPrefs.GetString("Seed");
        seedText.text = seed;

        // PlayerStats.Start reads 'lv' 0 as the signal to delete saved health.
        PlayerPrefs.SetInt("lv", 0);
        gameObject.SetActive(true);
        // Alpha is zeroed right after activation so the menu does not appear at full opacity
        // before the fade.
        canvasGroup.alpha = 0;
        StartCoroutine(ActivationCoroutine());
    }

    private IEnumerator ActivationCoroutine()
    {
        yield return new WaitForSeconds(1.5f);
        // DOFade returns at once, so the buttons unlock as the fade begins rather than after it
        // ends.
        canvasGroup.DOFade(1f, 2f);

        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].interactable = true;
        }
    }
}
