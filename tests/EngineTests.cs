using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using static Example.Make;

/// <summary>The game's own classes on the stand-in engine, each test building its few objects.</summary>
public class EngineTests
{
    public EngineTests() => Play.Setup();

    /// <summary>The sound manager, screen fade and camera rig, which the hero and the doors call on.</summary>
    static void Stage()
    {
        Scenes.Sound();
        Scenes.ScreenFade();
        Scenes.CameraRig();
    }

    static (Stats stats, Recorder log) Target(string name, string tag, float x)
    {
        var go = Obj(name, null, x, 0, 0, tag: tag);
        go.Box(1, 2, 1, 1);
        go.Add<Rigidbody>();
        var log = go.Add<Recorder>();
        return (go.Add<Stats>("maxHP", 3f, "canBecomeInvulnerable", true), log);
    }

    /// <summary>
    /// A sphere of radius 0.5 at height 1, tagged DamageVolume; the tag argument goes to Configure
    /// after the damage and defaults to "Enemy".
    /// </summary>
    static DamageVolume Hit(float damage, float x, string tag = "Enemy")
    {
        var v = Obj("Volume", null, x, 0, 0, tag: "DamageVolume");
        v.Sphere(0.5f, cy: 1);
        var volume = v.Add<DamageVolume>();
        volume.Configure(damage, 0, 0.5f, 0.5f, tag, v);
        return volume;
    }

    [Fact]
    public void StatsTakeDamageFromVolumesAsTheRulesSay()
    {
        (Stats stats, Recorder log) enemy = default, player = default;
        // The enemy stands at x 0 and the player at x 5, so each volume below overlaps only one of
        // them.
        Host.Build(() => { enemy = Target("Enemy", "Enemy", 0); player = Target("Player", "Player", 5); });
        Hit(1, 0);
        Hit(1, 5);
        Host.Run(1);
        // 3 − 1 gives 2 for the enemy. The player's volume carries the "Enemy" tag, so the player
        // is expected to stay at 3.
        Assert.Equal(2, enemy.stats.MinHP);
        Assert.Equal(3, player.stats.MinHP);
        Assert.Equal(new[] { "damaged 2" }, enemy.log.Log);

        // While invulnerable, a further hit of 1 must leave the enemy at 2.
        enemy.stats.SetInvulnerable(0, true);
        Hit(1, 0);
        Host.Run(1);
        Assert.Equal(2, enemy.stats.MinHP);

        enemy.stats.SetInvulnerable(0, false);
        enemy.log.Log.Clear();
        Hit(5, 0);
        Host.Run(1);
        Hit(5, 0);
        Host.Run(1);
        // 2 − 5 = −3. The test expects exactly these two entries after both volumes, with "death"
        // logged before the damage, so the second volume adds none.
        Assert.Equal(new[] { "death", "damaged -3" }, enemy.log.Log);

        // Healing 10 is expected to stop at maxHP, giving 3/3.
        player.stats.Heal(10);
        Assert.Equal(3, player.stats.MinHP);
        Assert.Equal("healed 3/3", player.log.Log.Last());
        Play.NoErrors();
    }

    [Fact]
    public void LockedDoorStaysShutWithNoKeyAndAfterCombat()
    {
        Door treasure = null;
        Host.Build(() => { Stage(); treasure = Scenes.Door("Treasure", null, 0, 0, 0); });
        // The hero is placed at (20, 0, 20), far from the door at the origin, and the next frame
        // lets it start.
        var hero = Object.Instantiate(Prefabs.Player, new Vector3(20, 0, 20), Quaternion.identity);
        Host.Frame();
        var collision = Play.Part(treasure, "Collision");

        treasure.SetType(RoomType.Treasure);
        // Neither the interaction nor the CombatEnd event below may switch off the Collision child
        // or change the door's tag.
        treasure.OnInteracton(hero);
        Assert.True(collision.activeSelf);
        Assert.Equal("Interactable", treasure.tag);
        treasure.OnRoomEvent(E.RoomEvent.CombatEnd, default);
        Assert.True(collision.activeSelf);
        Play.NoErrors();
    }

    [Fact]
    public void InventoryTellsSavesRestoresAndWipes()
    {
        Inventory Make(int level, out Recorder log)
        {
            // The level is set before the bag is built, because it decides what the bag does on
            // start: 0 wipes the saved inventory, and 1 restores it.
            PlayerPrefs.SetInt("lv", level);
            GameObject go = null;
            Host.Build(() => { go = Obj("Bag"); go.Add<Inventory>(); go.Add<Recorder>(); });
            Host.Frame();
            log = go.GetComponent<Recorder>();
            return go.GetComponent<Inventory>();
        }

        var first = Make(0, out var firstLog);
        first.AddCoin(2);
        first.AddKey(1);
        Assert.Equal(new[] { "coins 2", "keys 1" }, firstLog.Log);
        Assert.Contains("\"coins\":2", PlayerPrefs.GetString("inventory"));

        var carried = Make(1, out var carriedLog);
        Assert.Equal((2, 1), (carried.Coins, carried.Keys));
        // On restore the Recorder sees keys before coins, the reverse of the order they were
        // added.
        Assert.Equal(new[] { "keys 1", "coins 2" }, carriedLog.Log);

        var fresh = Make(0, out _);
        Assert.Equal((0, 0), (fresh.Coins, fresh.Keys));
        // GetString gives "" for a missing key, so this passes whether the key was deleted or set
        // empty.
        Assert.Equal("", PlayerPrefs.GetString("inventory"));
    }

    [Fact]
    public void RoomCountsSpawnersAndEndsCombatASecondAfterTheLastDies()
    {
        Player.isAlive = false;
        Host.Build(() => { Stage(); Scenes.Room(RoomType.Battle); });
        var room = Play.All<Room>().Single();
        var log = room.gameObject.AddComponent<Recorder>();
        // A fixed seed keeps the generated room the same on every run.
        room.Init(new System.Random(1));
        room.OnGenerationDone();
        room.AddListener(log);
        Assert.Equal(2, Play.Field<int>(room, "enemySpawners"));

        room.ForceStartCombat(true);
        Host.Run(4);
        var enemies = room.GetComponentsInChildren<EnemySpawner>().Select(s => Play.Field<EnemyBase>(s, "spawnedEnemy")).ToList();
        Assert.All(enemies, e => Assert.True(e.gameObject.activeSelf));
        // Each kill drops a damage volume of 99, aimed at "Enemy", on the enemy's position.
        void Kill(EnemyBase e) => Object.Instantiate(Prefabs.Assets.prefabDamageVolume, e.transform.position, Quaternion.identity).Configure(99, 0, 0.1f, 1, "Enemy", room.gameObject);

        Kill(enemies[0]);
        Host.Run(2);
        Assert.Equal(1, Play.Field<int>(room, "enemySpawners"));
        Assert.DoesNotContain("CombatEnd", log.Log);
        Kill(enemies[1]);
        // Half a second after the last kill, combat must not have ended yet; by 1.5 seconds it
        // has.
        Host.Run(0.5f);
        Assert.DoesNotContain("CombatEnd", log.Log);
        Host.Run(1);
        Assert.Equal("CombatEnd", log.Log.Last());
        Play.NoErrors();
    }
}
