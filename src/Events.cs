/*
 * Declares the interfaces through which game objects receive damage, healing, looting, level-data,
 * interaction, inventory, pause, player-activation and room callbacks, plus the kinds of room a
 * level can hold.
 */
using UnityEngine;
using System;

public interface IDamageCallback
{
	void OnDamageDone(GameObject _target);
}

public interface IDamageable
{
	void OnDamaged(DamageInfo _damageInfo);
	void OnDeath();
}

public interface IHealable
{
	void OnHealed(float _minhp, float _maxhp);
}

public interface IInvulnerable
{
	void BecameInvulnerable(bool _isInvulnerable);
}

public interface IReactToItem
{
	void OnLooted();
}

public interface IRecieveLevelData
{
	void OnDataGenerated(RoomData[,] _roomData, System.Random _rnd, string _seed, IntVector2 _startLocation);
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
	void OnRoomLoaded(Room _room, System.Random _rnd);
	void OnRoomEvent(E.RoomEvent _event, IntVector2 _gridPos);
}

/// <summary>
/// Empty is the first member, so it is the default value of any uninitialised RoomType field.
/// </summary>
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
