/*
 * Flashes this canvas group on damage while more than one health remains, then hides it again.
 */
using System.Collections;
using UnityEngine;

public class Player_ScreenDamageIndicator : MonoBehaviour, IDamageable
{
    private CanvasGroup canvasGroup;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void OnDamaged(DamageInfo _damageInfo)
    {
        if (_damageInfo.MinHP > 1f)
        {
            gameObject.SetActive(true);
            StartCoroutine(PulseCanvasGroup());
        }
    }

    private IEnumerator PulseCanvasGroup()
    {
        float time = 0f;
        while (time < 1f)
        {
            yield return null;
            canvasGroup.alpha = Mathf.PingPong(time, 0.5f);
            time += Time.deltaTime * 2f;
        }
        gameObject.SetActive(false);
    }

    public void OnDeath()
    {
    }
}
