/*
 * Shows one randomly chosen child when the room loads and registers that child's room listeners
 * with the room, so they react as well.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnableRandomRoomObject : AppBase, IReactToRoom
{
    [SerializeField]
    private List<GameObject> children = new List<GameObject>();
    private System.Random rnd;

    /// <summary>
    /// Unity calls this in the editor on load or inspector change; it rebuilds the list from the
    /// direct children and deactivates them all, leaving activation to OnRoomLoaded.
    /// </summary>
    public void OnValidate()
    {
        children.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
            children.Add(transform.GetChild(i).gameObject);
        }
    }

    public void OnRoomLoaded(Room _room, System.Random _rnd)
    {
        // The upper bound is exclusive, so with three children the index is 0, 1 or 2.
        int index = _rnd.Next(0, children.Count);
        children[index].gameObject.SetActive(true);
        IReactToRoom[] interfaces = children[index].GetComponentsInChildren<IReactToRoom>();
        for (int i = 0; i < interfaces.Length; i++)
        {
            _room.AddListener(interfaces[i]);
            interfaces[i].OnRoomLoaded(_room, _rnd);
        }
    }

    public void OnRoomEvent(E.RoomEvent _event, IntVector2 _gridPos)
    {
    }
}
