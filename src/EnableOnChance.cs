/*
 * When the room loads, keeps this object active with roughly a chance-in-100 probability drawn
 * from the room's generator.
 */
using UnityEngine;

public class EnableOnChance : MonoBehaviour, IReactToRoom
{
    [SerializeField]
    [Range(0, 100)]
    private float chance;

    public void OnRoomLoaded(Room _room, System.Random _rnd)
    {
        gameObject.SetActive(_rnd.Next(0, 100) < chance);
    }

    public void OnRoomEvent(E.RoomEvent _event, IntVector2 _gridPos)
    {
    }
}
