/*
 * Runs a gauntlet challenge room. Entering its trigger forces the room into combat. Looting the
 * child powerup, which reports back through IReactToItem, hides the room, shows a separate realm
 * and spawns enemy waves. When every spawned enemy has reported back, the room returns, the player
 * is moved to the powerup's spot, the reward appears and combat ends. OnRoomLoaded must run first,
 * because the trigger and the waves both use the stored room.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class GauntletManager : AppBase, IReactToRoom, IReactToItem
{
    Room room;

    [SerializeField]
    GameObject otherRealm;

    [SerializeField]
    GameObject reward;

    Powerup item;

    bool enteredGauntlet = false;
    private NavMeshSurface navMeshSurface;

    [SerializeField]
    private Transform[] waves;

    private void Awake()
    {
        // Registers for the powerup's loot callback and keeps the powerup hidden until the player
        // first enters the room.
        item = GetComponentInChildren<Powerup>();
        item.AddListenter(this);
        item.gameObject.SetActive(false);
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" && !enteredGauntlet)
        {
            enteredGauntlet = true;
            // After unparenting, changes to the former parent's active state no longer affect this
            // object.
            gameObject.transform.SetParent(null);

            SoundManager.Instance.PlayEnvSound(Assets.doorClose);
            room.ForceStartCombat(true);
        }
    }

    public void OnRoomLoaded(Room _room, System.Random _rnd)
    {
        room = _room;
        item.OnRoomLoaded(_room, _rnd);
    }

    public void OnRoomEvent(E.RoomEvent _event, IntVector2 _gridPos)
    {
        if (_event == E.RoomEvent.Entered)
        {
            if (!enteredGauntlet)
            {
                item.gameObject.SetActive(true);
            }
        }

        if(_event == E.RoomEvent.GenerationDone)
        {
            // Searches inactive children too, and builds the NavMesh before otherRealm and reward
            // are hidden.
            navMeshSurface = GetComponentInChildren<NavMeshSurface>(true);
            navMeshSurface.BuildNavMesh();

            otherRealm.gameObject.SetActive(false);
            reward.gameObject.SetActive(false);
        }
    }

    public void OnLooted()
    {
        otherRealm.gameObject.SetActive(true);
        room.gameObject.SetActive(false);
        SoundManager.Instance.PlayMusic(Assets.idleMusicDark);
        StartCoroutine(SpawnWaves());
    }

    public IEnumerator SpawnWaves()
    {
        // Each spawner's callback lowers this counter, so it reaches zero only after every enemy
        // from every wave has called back.
        int totalSpawns = 0;

        for (int w = 0; w < waves.Length; w++)
        {
            waves[w].gameObject.SetActive(true);
            EnemySpawner[] spawnWave = waves[w].GetComponentsInChildren<EnemySpawner>();
            for (int i = 0; i < spawnWave.Length; i++)
            {
                spawnWave[i].SpawnEnemyFromSetup(() => { totalSpawns--; }, otherRealm.transform);
                totalSpawns++;
            }

            // Waves start ten seconds apart whether or not the previous wave is cleared; with
            // three waves, the last starts after 20 s.
            yield return new WaitForSeconds(10);
        }

        while (totalSpawns != 0)
        {
            yield return new WaitForSeconds(1);
        }

        yield return new WaitForSeconds(2);

        room.gameObject.SetActive(true);
        // Returns the player from the other realm to where the powerup stood.
        Player.GetPlayer().transform.position = item.transform.position;

        otherRealm.gameObject.SetActive(false);
        reward.gameObject.SetActive(true);

        SoundManager.Instance.PlayEnvSound(Assets.onRoomClear);
        SoundManager.Instance.PlayMusic(Assets.idleMusic);

        yield return new WaitForSeconds(1.5f);

        SoundManager.Instance.PlayEnvSound(Assets.doorClose);
        room.ForceStartCombat(false);
    }
}
