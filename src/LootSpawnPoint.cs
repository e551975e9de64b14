/*
 * Rolls once for loot when a room's combat ends, using the room's own random generator. It may
 * spawn a coin, key or heart one unit above this point.
 */
using UnityEngine;

public class LootSpawnPoint : AppBase, IReactToRoom {

    /// <summary>
    /// The room's generator, handed over on load, so the loot rolls follow the room's random
    /// sequence.
    /// </summary>
    System.Random rnd;
    Vector3 spawnLocation;

    public void OnRoomLoaded(Room _room, System.Random _rnd) {
        rnd = _rnd;
    }

    public void OnRoomEvent(E.RoomEvent _event, IntVector2 _gridPos) {
        if (_event == E.RoomEvent.CombatEnd) {
            spawnLocation = transform.position + Vector3.up;
            // Next(0, 5) returns 0 to 4. Only 1, 2 and 3 spawn something, so each roll has a 3 in
            // 5 chance of loot.
            switch (rnd.Next(0, 5)) {
                case 1:
                    Instantiate(Assets.prefabCoin, spawnLocation, Assets.prefabCoin.transform.rotation);
                    break;
                case 2:
                    Instantiate(Assets.prefabKey, spawnLocation, Assets.prefabKey.transform.rotation);
                    break;
                case 3:
                    Instantiate(Assets.prefabHeart, spawnLocation, Assets.prefabHeart.transform.rotation);
                    break;
                default:
                    break;
            }
        }

    }
}
