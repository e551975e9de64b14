using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Handles health changes for the boss's health bar
/// </summary>
public class HealthBarBoss : AppBase, IDamageable, IHealable
{
    [SerializeField]
    private Slider slider;
    [SerializeField]
    private CanvasGroup canvasGroup;

    /// <summary>
    /// Awake runs before OnEnable, so the first fade-in starts from zero.
    /// </summary>
    private void Awake() {
        //start with invisbile canvas group
        canvasGroup.alpha = 0f;
    }

    private void OnEnable() {
        //fade in when boss bar is enabled
        canvasGroup.DOFade(1f, 1f);
    }

    /// <summary>
    /// Call this before any damage. The max is set only here; later updates move only the value.
    /// </summary>
    public void AddListener(Stats _stats) {

        //add self to stat listener to add/remove from health
        _stats.AddListener(this, this, null);

        //set slider max and initial values
        slider.maxValue = _stats.MaxHP;
        slider.value = _stats.MinHP;
    }

    public void OnDamaged(DamageInfo _damageInfo) {
        //move slider to new health value
        slider.DOValue(_damageInfo.MinHP, 0.25f);
    }

    public void OnDeath() {
        //when dead, fade out
        canvasGroup.DOFade(0f, 0.5f);
    }
    public void OnHealed(float _minhp, float _maxhp) {
        //move slider to new health value
        slider.DOValue(_minhp, 0.25f);
    }
}
