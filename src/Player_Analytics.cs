/*
 * Times each run from Awake and sends one custom analytics event on death. The event holds run
 * length, inventory, power-up count and the saved level and seed.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Analytics;

public class Player_Analytics : MonoBehaviour, IDamageable
{

    PlayerStats stats;
    Inventory inventory;
    Stopwatch stopwatch;
    string killedBy;

    public void Awake()
    {
        stats = GetComponent<PlayerStats>();
        inventory = GetComponent<Inventory>();
        stopwatch = new Stopwatch();
        stopwatch.Start();
        Analytics.enabled = true;
    }

    public void OnDamaged(DamageInfo _damageInfo)
    {
        // Overwritten on every hit, so it holds the attacker of the latest hit.
        killedBy = _damageInfo.AttackerName;
    }

    public void OnDeath()
    {
        stopwatch.Stop();

        string eventName = "PlayerDeath";
        Dictionary<string, object> _deathInfo = new Dictionary<string, object>();

        // Whole minutes, rounded down: a run of 4 min 59 s reports 4.
        _deathInfo.Add("time", (int)stopwatch.Elapsed.TotalMinutes);
        _deathInfo.Add("coins", inventory.Coins);
        _deathInfo.Add("keys", inventory.Keys);
        _deathInfo.Add("powerups", stats.StatModifierCount);
        _deathInfo.Add("level", PlayerPrefs.GetInt("lv"));
        // Read as stored; a missing key gives an empty string.
        _deathInfo.Add("seed", PlayerPrefs.GetString("Seed"));
        Analytics.CustomEvent(eventName, _deathInfo);
    }

    public void OnDestroy()
    {
        stopwatch.Stop();
    }
}
