/*
 * Hides this object when its room loads and shows it again once the room reports that combat has
 * ended.
 */
using UnityEngine;

public class EnableOnRoomClear : MonoBehaviour, IReactToRoom
{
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
