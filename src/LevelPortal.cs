/*
 * A portal that stays hidden until the room's combat ends; touching it then raises the saved level
 * counter and loads scene 1.
 */
using UnityEngine;

public class LevelPortal : MonoBehaviour, IInteractable, IReactToRoom {

    public void OnInteracton(Player _player)
    {
        // A missing "lv" key reads as 0, so the first use stores 1.
        PlayerPrefs.SetInt("lv", PlayerPrefs.GetInt("lv") + 1);

        UnityEngine.SceneManagement.SceneManager.LoadScene(1);
    }
    
    public void OnRoomLoaded(Room _room, System.Random _rnd)
    {
        gameObject.SetActive(false);
    }

    public void OnRoomEvent(E.RoomEvent _event, IntVector2 _gridPos)
    {
        if (_event == E.RoomEvent.CombatEnd)
        {
            gameObject.SetActive(true);
        }
    }
}
