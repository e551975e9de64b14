/*
 * Tracks the player's key and coin counts and a list of owned powerup IDs, stores them as JSON in
 * PlayerPrefs, and reports changes to the IListenToInventory components on this object or its
 * children. Start should run before the other methods, since it fills the listener array. Each
 * count change saves first and then notifies listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// Manage's a player's assets, both currency and items
/// </summary>
public class Inventory : AppBase
{
    [SerializeField]
    int keys;
    public int Keys { get { return keys; } }

    [SerializeField]
    int coins;
    public int Coins { get { return coins; } }

    IListenToInventory[] inventoryInterfaces;

    public InventorySaveData saveData;

    [Serializable]
    public class InventorySaveData
    {
        public int coins;
        public int keys;

        public List<int> powerupIDs = new List<int>();
    }

    void Start()
    {
        inventoryInterfaces = gameObject.GetComponentsInChildren<IListenToInventory>();

        // PlayerPrefs.GetInt returns 0 for a missing key, so a first run also clears the inventory
        // and starts empty.
        if (PlayerPrefs.GetInt("lv") == 0)
        {
            PlayerPrefs.DeleteKey("inventory");
            saveData = new InventorySaveData();
        }
        else
        {
            var saveJson = PlayerPrefs.GetString("inventory");
            // With no stored JSON, saveData keeps its current value, and the counts below are
            // copied from it.
            if (!string.IsNullOrEmpty(saveJson))
            {
                saveData = JsonUtility.FromJson<InventorySaveData>(saveJson);

                for (int i = 0; i < saveData.powerupIDs.Count; i++)
                {
                    for (int j = 0; j < inventoryInterfaces.Length; j++)
                    {
                        // Stored IDs index Assets.powerups directly, and true marks a restore,
                        // where AddPowerup passes false.
                        inventoryInterfaces[j].OnRetrievePowerup(Assets.powerups[saveData.powerupIDs[i]], true);
                    }
                }
            }

            coins = saveData.coins;
            keys = saveData.keys;
            // Adding zero leaves the counts unchanged, but it still saves and pushes the restored
            // counts to listeners.
            AddKey(0);
            AddCoin(0);
        }
    }

    public void AddKey(int _amount = 1)
    {
        keys += _amount;
        Save();
        NotifyKeyCountChange();
    }

    public void RemoveKey(int _amount = 1)
    {
        keys -= _amount;
        Save();
        NotifyKeyCountChange();
    }

    public void AddCoin(int _amount = 1)
    {
        coins += _amount;
        Save();
        NofifyCoinCountChange();
    }

    public void RemoveCoin(int _amount = 1)
    {
        coins -= _amount;
        Save();
        NofifyCoinCountChange();
    }

    void NotifyKeyCountChange()
    {
        for (int i = 0; i < inventoryInterfaces.Length; i++)
        {
            inventoryInterfaces[i].OnKeyCountChange(keys);
        }
    }

    void NofifyCoinCountChange()
    {
        for (int i = 0; i < inventoryInterfaces.Length; i++)
        {
            inventoryInterfaces[i].OnCoinCountChange(coins);
        }
    }

    public void AddPowerup(Powerup_Data _data, int _id)
    {
        for (int i = 0; i < inventoryInterfaces.Length; i++)
        {
            inventoryInterfaces[i].OnRetrievePowerup(_data, false);
        }

        // Start looks this ID up in Assets.powerups, so it must be that powerup's index there.
        saveData.powerupIDs.Add(_id);

        Save();
    }

    public void Save()
    {
        // The fields are the live values, so they are copied in before serializing.
        saveData.coins = coins;
        saveData.keys = keys;

        PlayerPrefs.SetString("inventory", JsonUtility.ToJson(saveData));
    }
}
