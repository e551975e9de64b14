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
        Host.Build(() => { enemy = Target("Enemy", "Enemy", 0); player = Target("Player", "Player", 5); });
        Hit(1, 0);
        Hit(1, 5);
        Host.Run(1);
        Assert.Equal(2, enemy.stats.MinHP);
        Assert.Equal(3, player.stats.MinHP);
        Assert.Equal(new[] { "damaged 2" }, enemy.log.Log);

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
        Assert.Equal(new[] { "death", "damaged -3" }, enemy.log.Log);

        player.stats.Heal(10);
        Assert.Equal(3, player.stats.MinHP);
        Assert.Equal("healed 3/3", player.log.Log.Last());
        Play.NoErrors();
    }

    [Fact]
    public void DoorsLockOpenWithAKeyCloseForCombatAndHideAsWalls()
    {
        Door treasure = null, plain = null, secret = null;
        Host.Build(() =>
        {
            Stage();
            treasure = Scenes.Door("Treasure", null, 0, 0, 0);
            plain = Scenes.Door("Plain", null, 4, 0, 0);
            secret = Scenes.Door("Secret", null, 8, 0, 0);
        });
        var hero = Object.Instantiate(Prefabs.Player, new Vector3(20, 0, 20), Quaternion.identity);
        Host.Frame();
        GameObject Part(Door d, string name) => d.transform.Find(name).gameObject;

        treasure.SetType(RoomType.Treasure);
        Assert.Equal("Interactable", treasure.tag);
        Assert.True(Part(treasure, "Lock").activeSelf && Part(treasure, "Collision").activeSelf);
        treasure.OnInteracton(hero);
        Assert.True(Part(treasure, "Collision").activeSelf);
        treasure.OnRoomEvent(E.RoomEvent.CombatEnd, default);
        Assert.True(Part(treasure, "Collision").activeSelf);
        hero.Inventory.AddKey(1);
        treasure.OnInteracton(hero);
        Assert.Equal(0, hero.Inventory.Keys);
        Assert.Equal("Untagged", treasure.tag);
        Assert.False(Part(treasure, "Collision").activeSelf || Part(treasure, "Lock").activeSelf);

        plain.OnRoomEvent(E.RoomEvent.CombatStart, default);
        Assert.True(Part(plain, "Collision").activeSelf);
        plain.OnRoomEvent(E.RoomEvent.CombatEnd, default);
        Assert.False(Part(plain, "Collision").activeSelf);

        secret.SetType(RoomType.Secret);
        Assert.True(Part(secret, "Wall").activeSelf);
        Assert.False(Part(secret, "Teleport").activeSelf);
        secret.OnRoomEvent(E.RoomEvent.CombatStart, default);
        Assert.False(Part(secret, "Collision").activeSelf);
        Play.NoErrors();
    }

    [Fact]
    public void InventoryTellsSavesRestoresAndWipes()
    {
        Inventory Make(int level, out Recorder log)
        {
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
        Assert.Equal(new[] { "keys 1", "coins 2" }, carriedLog.Log);

        var fresh = Make(0, out _);
        Assert.Equal((0, 0), (fresh.Coins, fresh.Keys));
        Assert.False(PlayerPrefs.HasKey("inventory"));
    }

    [Fact]
    public void RoomCountsSpawnersAndEndsCombatASecondAfterTheLastDies()
    {
        Player.isAlive = false;
        Host.Build(() => { Stage(); Scenes.Room(RoomType.Battle); });
        var room = Play.All<Room>().Single();
        var log = room.gameObject.AddComponent<Recorder>();
        room.Init(new System.Random(1));
        room.OnGenerationDone();
        room.AddListener(log);
        Assert.Equal(2, Play.Field<int>(room, "enemySpawners"));

        room.ForceStartCombat(true);
        Host.Run(4);
        var enemies = room.GetComponentsInChildren<EnemySpawner>().Select(s => Play.Field<EnemyBase>(s, "spawnedEnemy")).ToList();
        Assert.All(enemies, e => Assert.True(e.gameObject.activeSelf));
        void Kill(EnemyBase e) => Object.Instantiate(Prefabs.Assets.prefabDamageVolume, e.transform.position, Quaternion.identity).Configure(99, 0, 0.1f, 1, "Enemy", room.gameObject);

        Kill(enemies[0]);
        Host.Run(2);
        Assert.Equal(1, Play.Field<int>(room, "enemySpawners"));
        Assert.DoesNotContain("CombatEnd", log.Log);
        Kill(enemies[1]);
        Host.Run(0.5f);
        Assert.DoesNotContain("CombatEnd", log.Log);
        Host.Run(1);
        Assert.Equal("CombatEnd", log.Log.Last());
        Play.NoErrors();
    }

    [Fact]
    public void GeneratorStartedByItsSceneGivesTheSameFloorForTheSameSeedAndLevel()
    {
        (RoomType, int)[] Floor(int level, out string seed)
        {
            PlayerPrefs.SetString("Seed", "ABC");
            PlayerPrefs.SetInt("lv", level);
            Recorder log = null;
            Host.Build(() =>
            {
                log = Obj("Receiver").Add<Recorder>();
                var limits = new[] { new LevelDataGenerator.SpecialRoomLimit { type = RoomType.Treasure, minSegments = 1, maxSegments = 1 } }.ToList();
                Obj("Generator").Add<LevelDataGenerator>("gridSize", new IntVector2(7, 7), "specialRooms", limits, "roomDataRecievers", new[] { log.gameObject });
            });
            for (int i = 0; i < 300 && log.Floor == null; i++) Host.Frame();
            Play.NoErrors();
            seed = log.Seed;
            return log.Floor.Cast<RoomData>().Select(r => (r.roomType, r.GetActiveDoorCount())).ToArray();
        }

        var first = Floor(0, out var seed);
        Assert.Equal("ABC", seed);
        Assert.Single(first, r => r.Item1 == RoomType.Start);
        Assert.Single(first, r => r.Item1 == RoomType.Boss);
        Assert.Equal(first, Floor(0, out _));
        Assert.NotEqual(first, Floor(1, out _));
    }
}
