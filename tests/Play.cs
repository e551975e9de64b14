using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Drives the start as a player would, in a fresh world for every test.</summary>
public static class Play
{
    public static void Setup()
    {
        Host.Quiet = true;
        Scenes.Setup();
        Random.InitState(0);
    }

    public static void Do(params string[] commands)
    {
        foreach (var c in commands) Commands.Execute(c);
    }

    /// <summary>The menu, then a floor from the seed, with the hero standing in the start room.</summary>
    public static void Menu(bool fresh = true)
    {
        if (fresh) Setup();
        SceneManager.LoadScene(0);
        Host.Run(0.1f);
    }

    public static void Floor(string seed)
    {
        Menu();
        if (seed != null) Do("type " + seed);
        Do("press Start", "wait 11");
    }

    public static Player Hero => Player.GetPlayer();

    /// <summary>Runs frames until the condition holds, for at most the given seconds.</summary>
    public static bool Until(System.Func<bool> condition, float seconds = 5)
    {
        for (int i = 0; i < seconds * 60 && !condition(); i++) Host.Frame();
        return condition();
    }
    public static void NoErrors() { if (Host.Errors.Count > 0) Xunit.Assert.Fail(string.Join("\n", Host.Errors)); }
    public static T Field<T>(object target, string field) => (T)Host.Get(target, field);
    public static bool Printed(string text) => Host.Lines.Any(l => l.Contains(text));
    public static GameObject Find(string name) => Host.Find(name);
    /// <summary>The part of that name in the object, active or not.</summary>
    public static GameObject Part(Component of, string name) => of.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
    /// <summary>Every door of the room that is not a wall has its collision up.</summary>
    public static bool Closed(Room room) => room.doors.GetDoorArray().Where(d => d != null && !Part(d, "Wall").activeSelf)
        .All(d => Part(d, "Collision").activeSelf);
    public static int Loaded(string scene) => Host.Lines.Count(l => l == "[scene] loaded " + scene);
    public static IEnumerable<T> All<T>() where T : Component => Host.Objects.Select(o => o.GetComponent<T>()).Where(c => c != null);
    public static Room RoomOf(RoomType type) => All<Room>().First(r => r.roomType == type);
    public static RoomData[,] Grid => All<LevelRoomGenerator>().Single().roomData;

    /// <summary>Sets the hero down at a linked door of the room, where a warp ends, and lets it walk in.</summary>
    public static void Enter(Room room, float seconds = 4)
    {
        Hero.transform.position = OpenDoor(room).center.position;
        Host.Run(seconds);
    }

    /// <summary>The first door of the room that leads somewhere: its teleport has a target.</summary>
    public static Door OpenDoor(Room room) => room.doors.GetDoorArray().First(d => d != null && d.tag != "Interactable" && Field<Transform>(d.GetComponentInChildren<TeleportVolume>(true), "targetPosition") != null);
}

/// <summary>A listener that writes down what it hears.</summary>
public class Recorder : MonoBehaviour, IDamageable, IHealable, IListenToInventory, IReactToRoom, IRecieveLevelData
{
    public List<string> Log = new List<string>();
    public RoomData[,] Floor;
    public string Seed;

    public void OnDamaged(DamageInfo _damageInfo) => Log.Add("damaged " + _damageInfo.MinHP);
    public void OnDeath() => Log.Add("death");
    public void OnHealed(float _minhp, float _maxhp) => Log.Add($"healed {_minhp}/{_maxhp}");
    public void OnKeyCountChange(int _keyCount) => Log.Add("keys " + _keyCount);
    public void OnCoinCountChange(int _coinCount) => Log.Add("coins " + _coinCount);
    public void OnRetrievePowerup(Powerup_Data _data, bool _fromSave) => Log.Add("powerup " + _data.name);
    public void OnRoomLoaded(Room _room, System.Random _rnd) { }
    public void OnRoomEvent(E.RoomEvent _event, IntVector2 _gridPos) => Log.Add(_event.ToString());
    public void OnDataGenerated(RoomData[,] _roomData, System.Random _rnd, string _seed, IntVector2 _startLocation) { Floor = _roomData; Seed = _seed; }
}

/// <summary>Writes down the triggers it enters.</summary>
public class TriggerLog : MonoBehaviour
{
    public List<string> Entered = new List<string>();
    void OnTriggerEnter(Collider other) => Entered.Add(other.name);
}

public static class Walking
{
    /// <summary>Holds the stick toward the point until the hero is near it, or the time is up.</summary>
    public static void WalkTo(Vector3 target, float seconds = 4, float near = 0.3f)
    {
        for (int i = 0; i < seconds * 60; i += 6)
        {
            Vector3 d = target - Play.Hero.transform.position;
            d.y = 0;
            if (d.magnitude < near) break;
            d = d.normalized;
            Play.Do($"stick {d.x.ToString(System.Globalization.CultureInfo.InvariantCulture)} {d.z.ToString(System.Globalization.CultureInfo.InvariantCulture)}");
            Host.Run(0.1f);
        }
        Play.Do("stick 0 0", "wait 0.5");
    }

    /// <summary>Walks into the door until a warp takes the hero out of the room, then lets it walk in.</summary>
    public static Room GoThrough(Door door)
    {
        Room from = door.GetComponentInParent<Room>();
        WalkTo(door.transform.position + door.transform.forward * 1.5f, 3);
        Vector3 d = -door.transform.forward;
        Play.Do($"stick {d.x.ToString(System.Globalization.CultureInfo.InvariantCulture)} {d.z.ToString(System.Globalization.CultureInfo.InvariantCulture)}");
        for (int i = 0; i < 180 && Vector3.Distance(Play.Hero.transform.position, from.transform.position) < 10; i++) Host.Frame();
        Play.Do("stick 0 0", "wait 3");
        return Play.All<Room>().OrderBy(r => Vector3.Distance(r.transform.position, Play.Hero.transform.position)).First();
    }
}
