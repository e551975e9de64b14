/*
 * Uses DOTween to slide the bridge along its right axis by closedOffset over one second when
 * combat starts, and back to its recorded position when combat ends.
 */
using UnityEngine;
using DG.Tweening;

public class GauntletBridge : MonoBehaviour, IReactToRoom
{
    [SerializeField]
    private float closedOffset;

    Vector3 startPosition;
    bool closed = false;

    public void OnRoomLoaded(Room _room, System.Random _rnd)
    {

    }

    public void OnRoomEvent(E.RoomEvent _event, IntVector2 _gridPos)
    {
        // The closed flag stops a repeated CombatStart from recording the already-shifted position
        // as startPosition.
        if(_event == E.RoomEvent.CombatStart && !closed)
        {
            closed = true;
            startPosition = transform.position;
            transform.DOMove(transform.position + transform.right * closedOffset, 1.0f);
        }

        if(_event == E.RoomEvent.CombatEnd)
        {
            closed = false;
            transform.DOMove(startPosition, 1.0f);
        }
    }
}
