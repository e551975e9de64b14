/*
 * Updates the HUD key and coin counts and adds one icon for each collected powerup by cloning a
 * template image. Powerups picked up live, not restored from a save, also announce their text: it
 * fades in with a scale shake, holds for 1.5 seconds, then fades out and is hidden.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Player_InventoryIndicator : AppBase, IListenToInventory
{
    [SerializeField]
    private Text coinIndicator;
    [SerializeField]
    private Text keyIndicator;
    [SerializeField]
    private Image powerupImageTemplate;
    [SerializeField]
    private Text powerupText;

    public void OnKeyCountChange(int _keyCount)
    {
        keyIndicator.text = string.Format("{0}", _keyCount);
    }

    public void OnCoinCountChange(int _coinCount)
    {
        coinIndicator.text = string.Format("{0}", _coinCount);
    }

    public void OnRetrievePowerup(Powerup_Data _data, bool _fromSave)
    {
        // The clone goes under the template's parent, so the icons collect beside it while the
        // template itself stays unchanged.
        Image newImage = Instantiate(powerupImageTemplate, powerupImageTemplate.transform.parent);
        newImage.sprite = _data.sprite;
        newImage.gameObject.SetActive(true);

        if (!_fromSave)
        {
            // A newer announcement takes over from one still showing.
            StopAllCoroutines();
            powerupText.DOKill();
            StartCoroutine(DisplayPowerupText(_data.powerupText));
        }
    }

    private IEnumerator DisplayPowerupText(string _text)
    {
        powerupText.text = _text;
        powerupText.gameObject.SetActive(true);
        // Forcing white at zero alpha makes each fade-in start from invisible, even when an
        // earlier fade was cut off.
        powerupText.color = new Color(1, 1, 1, 0);
        Tweener newTween = powerupText.DOFade(1f, 1f);
        powerupText.transform.DOShakeScale(0.5f, 0.25f);

        // Waits only for the one-second fade; the shake is not awaited.
        yield return new WaitUntil(delegate
        {
            return !newTween.IsPlaying();
        });

        yield return new WaitForSeconds(1.5f);
        newTween = powerupText.DOFade(0f, 1f);
        yield return new WaitUntil(delegate
        {
            return !newTween.IsPlaying();
        });
        powerupText.gameObject.SetActive(false);
    }
}
