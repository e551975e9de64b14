/*
 * A warp point that moves the interacting player to targetPosition only while enabled. Entered and
 * CombatEnd enable it; Exited and CombatStart disable it.
 */
using System;
using UnityEngine;

public class TeleportVolume : MonoBehaviour, IInteractable, IReactToRoom
{

	[SerializeField] Transform targetPosition;

	/// <summary>
	/// It starts disabled, so nothing warps until the room sends Entered.
	/// </summary>
	bool teleportEnabled = false;

	public void SetWarpPoint(Transform _point) {
		targetPosition = _point;
	}
	public void OnInteracton(Player _player)
	{
		if (targetPosition != null && teleportEnabled)
			_player.Warp(targetPosition.transform.position, true); 
	}

	public void OnRoomLoaded(Room _room, System.Random _rnd)
	{
	}

	public void OnRoomEvent(E.RoomEvent _event, IntVector2 _gridPos)
	{
		switch(_event)
		{
			case E.RoomEvent.Entered: teleportEnabled = true; break;
			case E.RoomEvent.Exited: teleportEnabled = false; break;
			case E.RoomEvent.CombatStart: teleportEnabled = false; break;
			case E.RoomEvent.CombatEnd: teleportEnabled = true; break;
			default: break;
		}
	}
}
