/*
 * Builds the player's current stats from Config defaults plus the stat modifiers of collected
 * powerups, and saves health to PlayerPrefs on every change. Start restores that health unless the
 * 'lv' key is zero, in which case it deletes it. Each powerup adds its modifier, and
 * RecalculateStats sums every modifier onto the base values read by the properties.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerStats : Stats, IListenToInventory
{
    /// <summary>
    /// Set at the end of Start; RecalculateStats builds currentStats from this base each time
    /// rather than from the previous result.
    /// </summary>
    private StatModifier baseStats;
    [SerializeField]
    private StatModifier currentStats;
    /// <summary>
    /// Kept in pickup order; duplicates are kept and each one counts.
    /// </summary>
    private List<StatModifier> statModifiers = new List<StatModifier>();

    public float Damage { get { return currentStats.damage; } }
    public float AttackSpeed { get { return currentStats.attackSpeed; } }
    public float WalkSpeed { get { return currentStats.walkSpeed; } }
    public float WalkAccSpeed { get { return currentStats.walkAccSpeed; } }
    public float SwordSize { get { return currentStats.swordSize; } }
    public float RollSpeed { get { return currentStats.rollSpeed; } }
    public float DamageRecoveryTime { get { return currentStats.damageRecoveryTime; } }
    public float RotationSpeed { get { return currentStats.rotationSpeed; } }

    public int StatModifierCount { get { return statModifiers.Count; } }

    private void Start()
    {
        // GetInt returns 0 for a missing key, so a first run also takes this branch.
        if (PlayerPrefs.GetInt("lv") == 0)
        {
            PlayerPrefs.DeleteKey("StatHpMin");
            PlayerPrefs.DeleteKey("StatHpMax");
        }
        else
        {
            float loadMin = PlayerPrefs.GetFloat("StatHpMin");
            float loadMax = PlayerPrefs.GetFloat("StatHpMax");
            // GetFloat returns 0 for a missing key, so 0 means nothing was saved and the current
            // value stays; a stored 0 is ignored as well.
            if (loadMin != 0)
                minHP = loadMin;
            if (loadMax != 0)
                maxHP = loadMax;
            // Healable listeners get the restored values here, so their display matches before any
            // damage arrives.
            for (int i = 0; i < iHealableInterfaces.Count; i++)
            {
                iHealableInterfaces[i].OnHealed(minHP, maxHP);
            }
        }
        
        // Only health is saved; the other stats come from Config on every Start.
        currentStats.damage = Config.playerDamage;
        currentStats.attackSpeed = Config.playerAttackSpeed;
        currentStats.walkSpeed = Config.playerWalkSpeed;
        currentStats.walkAccSpeed = Config.playerAcceleration;
        currentStats.swordSize = Config.playerSwordSize;
        currentStats.rollSpeed = Config.playerRollSpeed;
        currentStats.damageRecoveryTime = Config.playerInvulnerableTime;
        currentStats.rotationSpeed = Config.playerRotationSpeed;
        baseStats = currentStats;
    }

    public void RecalculateStats()
    {
        // With no modifiers, currentStats becomes baseStats plus a default StatModifier.
        StatModifier newModifier = new StatModifier();
        for (int i = 0; i < statModifiers.Count; i++)
        {
            newModifier = newModifier + statModifiers[i];
        }
        currentStats = baseStats + newModifier;
    }

    public void OnKeyCountChange(int _keyCount)
    {
    }

    public void OnCoinCountChange(int _coinCount)
    {
    }

    public void OnRetrievePowerup(Powerup_Data _data, bool _fromSave)
    {
        // Saved and fresh powerups alike add their modifier.
        if (_data.hasStatModifier)
            statModifiers.Add(_data.statModifier);
        RecalculateStats();
    }

    public override void OnHealthChanged()
    {
        PlayerPrefs.SetFloat("StatHpMin", minHP);
        PlayerPrefs.SetFloat("StatHpMax", maxHP);
    }
}
