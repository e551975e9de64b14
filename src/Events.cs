using UnityEngine;
using System;
using E = Events;

public interface IDamageCallback
{
	void OnDamageDone(GameObject _target);
}

public interface IInteractable
{
	void OnInteracton(Player _player);
}

public interface IListenToInventory
{
	void OnKeyCountChange(int _keyCount);
	void OnCoinCountChange(int _coinCount);
	void OnRetrievePowerup(Powerup_Data _data, bool _fromSave);
}

public interface IReactToPause
{
	void OnSetGamePaused(bool _set);
}

public interface IReactToPlayer
{
	void OnSetActive(bool _set);
}

public interface IReactToRoom
{
	/// <summary>
	/// Written as System.Random because UnityEngine and System both declare Random, so the bare
	/// name would be ambiguous here.
	/// </summary>
	void OnRoomLoaded(Room _room, System.Random _rnd);
	void OnRoomEvent(E.RoomEvent _event, IntVector2 _gridPos);
}

public enum RoomType
{
	Empty,
	Start,
	Battle,
	Treasure,
	Secret,
	Gauntlet,
	Boss,
	Shop,
}
