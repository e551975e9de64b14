/*
 * On death, stops this canvas group from taking clicks or raycasts and fades it out over one
 * second with DOTween.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class Player_FadeCanvasOnDeath : MonoBehaviour, IDamageable
{
    private CanvasGroup canvasGroup;

    private void Awake()
    {
        canvasGroup = gameObject.GetComponent<CanvasGroup>();
    }

    public void OnDamaged(DamageInfo _damageInfo)
    {
    }

    public void OnDeath()
    {
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.DOFade(0f, 1f);
    }
}
