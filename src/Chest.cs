/*
 * Chest that, once used by a player holding at least one key, spends one key and stops being
 * tagged Interactable.
 */
using UnityEngine;

public class Chest : MonoBehaviour, IInteractable {

    private void Awake()
    {
        base.gameObject.tag = "Interactable";
    }

    public void OnInteracton(Player _player)
    {
        if (_player.Inventory.Keys > 0)
        {
            Debug.Log("Opened Chest!");
            _player.Inventory.RemoveKey(1);
            base.gameObject.tag = "Untagged";
        }
    }

}
