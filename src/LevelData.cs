/*
 * Exposes five serialized audio clips, grouped in the inspector under one Odin tab, and a room
 * event handler with an empty body.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class LevelData : AppBase
{
    [SerializeField, TabGroup("Override Room Music")]
    private AudioClip musicIdle;
    [SerializeField, TabGroup("Override Room Music")]
    private AudioClip musicBattle;
    [SerializeField, TabGroup("Override Room Music")]
    private AudioClip musicBoss;
    [SerializeField, TabGroup("Override Room Music")]
    private AudioClip musicTreasure;
    [SerializeField, TabGroup("Override Room Music")]
    private AudioClip musicSecret;


    /// <summary>
    /// Unlike IReactToRoom.OnRoomEvent, this receives the Room itself rather than a grid position.
    /// </summary>
    public void OnRoomEvent(E.RoomEvent _event, Room _room)
    {
    }
}
