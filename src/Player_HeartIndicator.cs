/*
 * Shows one heart image per point of max health and picks an empty, half or full sprite for each
 * from the current health, refreshing whenever damage, healing or death reports new values.
 */
using UnityEngine;
using UnityEngine.UI;

public class Player_HeartIndicator : AppBase, IDamageable, IHealable
{
    [SerializeField]
    private Image[] heartImages;
    private float minHp;
    private float maxHP;

    private void Start()
    {
        heartImages = GetComponentsInChildren<Image>(true);
        Stats stats = transform.root.GetComponent<Stats>();
        UpdateHearts();
    }

    private void UpdateHearts()
    {
        // With minHp 2.5 and maxHP 4, hearts 0 and 1 are full, heart 2 is half because |2 - 2.5| =
        // 0.5, and heart 3 is empty because 3 >= 2.5; images from index 4 up are left as they
        // were.
        for (int i = 0; i < heartImages.Length; i++)
        {
            if (i < maxHP)
            {
                heartImages[i].gameObject.SetActive(true);
                if (i >= minHp)
                    heartImages[i].sprite = Assets.heartEmpty;
                else if (Mathf.Abs(i - minHp) == 0.5f)
                    heartImages[i].sprite = Assets.heartHalf;
                else
                    heartImages[i].sprite = Assets.heartFull;
            }
        }
    }

    public void OnDamaged(DamageInfo _damageInfo)
    {
        minHp = _damageInfo.MinHP;
        maxHP = _damageInfo.MaxHP;
        UpdateHearts();
    }

    public void OnDeath()
    {
        minHp = 0f;
        UpdateHearts();
    }

    public void OnHealed(float _minhp, float _maxhp)
    {
        minHp = _minhp;
        maxHP = _maxhp;
        UpdateHearts();
    }
}
