/*
 * Builds the level by loading one additive scene per non-empty cell of the generated room data,
 * then connects the doors and spawns the player. A coroutine walks the cells one at a time. Two
 * shared fields keep scene loads from overlapping: async is set while a load is pending, and
 * lastloadedRoom is set by the sceneLoaded handler and cleared once the room has been placed. Each
 * loaded room is placed at its offset from the start cell, rotated until its doors cover the
 * cell's doors, and has its unneeded door slots walled off. Once every cell is handled, facing
 * doors are linked as warp pairs, the loading canvas is destroyed and the player is spawned.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using System;
using UnityEngine.UI;

public class LevelRoomGenerator : AppBase, IRecieveLevelData
{
    [TabGroup("Scenes")]
    public SceneField[] start;

    [TabGroup("Scenes")]
    public SceneField[] battle;

    [TabGroup("Scenes")]
    public SceneField[] boss;

    [TabGroup("Scenes")]
    public SceneField[] gauntlet;

    [TabGroup("Scenes")]
    public SceneField[] secret;

    [TabGroup("Scenes")]
    public SceneField[] treasure;

    [TabGroup("Scenes")]
    public SceneField[] shop;

    public RoomData[,] roomData;
    private System.Random rnd;
    /// <summary>
    /// Seeded from the seed string and passed to each room's Init in load order. The rooms
    /// therefore share one stream, and the draws each room gets depend on that order.
    /// </summary>
    private System.Random rndRoom;
    private Room lastloadedRoom;
    public Room[,] allRooms;
    private IntVector2 startLocation;
    /// <summary>
    /// Non-null while a scene load started by LoadScene is pending; LoadRoom waits for it to clear.
    /// </summary>
    private AsyncOperation async;
    [SerializeField] private float spawnDistance;
    [SerializeField] private GameObject[] globalRoomListeners;
    private List<Scene> loadedScenes = new List<Scene>();

    private void Awake()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// Every loaded scene is recorded. The first root object tagged Room becomes lastloadedRoom,
    /// which is the signal LoadScene waits on.
    /// </summary>
    private void OnSceneLoaded(Scene _scene, LoadSceneMode _mode)
    {
        loadedScenes.Add(_scene);
        var rootObjects = _scene.GetRootGameObjects();
        for (int i = 0; i < rootObjects.Length; i++)
        {
            if (rootObjects[i].gameObject.CompareTag("Room"))
            {
                lastloadedRoom = rootObjects[i].GetComponent<Room>();
                break;
            }
        }
    }

    public void OnDataGenerated(RoomData[,] _roomData, System.Random _rnd, string _seed, IntVector2 _startLocation)
    {
        //Init starting variables
        rnd = _rnd;
        // rnd, the level generator, picks among matching scene variants, while rooms draw from
        // this separate generator derived from the seed.
        rndRoom = new System.Random(_seed.StableHashCode());
        allRooms = new Room[_roomData.GetLength(0), _roomData.GetLength(1)];
        startLocation = _startLocation;
        roomData = _roomData;

        //Start spawning all the rooms
        StartCoroutine(GenerationCoroutine());
    }

    private IEnumerator GenerationCoroutine()
    {
        Slider getSlider = gameObject.GetComponentInChildren<Slider>(true);
        int totalRoomCount = roomData.GetLength(1) * roomData.GetLength(0);
        getSlider.maxValue = totalRoomCount;

        // Here i walks columns and j walks rows, so location is (x = i, y = j) and cells load
        // column by column. The slider counts every cell, empty ones included, so it reaches its
        // maximum after the last cell.
        for (int i = 0; i < roomData.GetLength(1); i++)
        {
            for (int j = 0; j < roomData.GetLength(0); j++)
            {
                var location = new IntVector2(i, j);

                yield return new WaitUntil(delegate { return lastloadedRoom == null; });

                // The offset from the start cell puts the start room at the world origin. For
                // example, start (2, 1) and cell (3, 1) give offset (1, 0).
                yield return StartCoroutine(LoadRoom(location, location - startLocation));
                getSlider.value++;
            }
        }

        //Link all previously generated rooms together
        for (int i = 0; i < roomData.GetLength(0); i++)
        {
            for (int j = 0; j < roomData.GetLength(1); j++)
            {
                // Here i is the row and j the column. Cells that are Empty, or for which no scene
                // was found, have no room and are skipped.
                if (allRooms[i, j] != null)
                {
                    Door[] allRoomDoors = allRooms[i, j].doors.GetDoorArray();

                    for (int k = 0; k < allRoomDoors.Length; k++)
                    {
                        // Slots walled off because the cell has no door there are not linked.
                        if (allRoomDoors[k] != null && roomData[i, j].doors[k])
                        {
                            // Slot 0 is x - 1, 1 is y - 1, 2 is x + 1 and 3 is y + 1. Each facing
                            // pair is visited from both rooms, so both doors have their type and
                            // warp target set again from the other side.
                            switch (k)
                            {
                                case 0:
                                    LinkDoors(k, new IntVector2(j - 1, i), allRoomDoors[k]);
                                    break;
                                case 1:
                                    LinkDoors(k, new IntVector2(j, i - 1), allRoomDoors[k]);
                                    break;
                                case 2:
                                    LinkDoors(k, new IntVector2(j + 1, i), allRoomDoors[k]);
                                    break;
                                case 3:
                                    LinkDoors(k, new IntVector2(j, i + 1), allRoomDoors[k]);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
        }

        //Destroy splashcanvas and spawn player
        Destroy(gameObject.GetComponentInChildren<Canvas>(true).gameObject);

        //Garbage collection
        System.GC.Collect();

        //Spawn player
        Player spawnPlayer = Instantiate(Assets.prefabPlayer);
        spawnPlayer.Stats.AddListener(CameraManager.Instance, null, null);
        spawnPlayer.DisplayFallAnimation();
    }

    private void LinkDoors(int _doorIndex, IntVector2 _location, Door _door)
    {
        // A neighbour off the grid or without a loaded room leaves the door unlinked.
        if (!IsLocationValid(_location) || allRooms[_location.y, _location.x] == null) return;

        Door oppositeDoor = allRooms[_location.y, _location.x].doors.GetDoorOpposite(_doorIndex);

        //Turn door into warppoint
        _door.SetType(allRooms[_location.y, _location.x].roomType);

        // The door takes the neighbour's room type even when the neighbour has no opposite door;
        // only the warp targets need both doors.
        if (oppositeDoor == null) return;

        _door.SetWarpTarget(oppositeDoor.center);
        oppositeDoor.SetWarpTarget(_door.center);
    }

    private string GetScene(RoomType _roomType, RoomDoorAlignment _alignment, int _doors)
    {
        switch (_roomType)
        {
            case RoomType.Start:
                return IterateScenes(ref start, _alignment, _doors);
            case RoomType.Battle:
                return IterateScenes(ref battle, _alignment, _doors);
            case RoomType.Treasure:
                return IterateScenes(ref treasure, _alignment, _doors);
            case RoomType.Secret:
                return IterateScenes(ref secret, _alignment, _doors);
            case RoomType.Gauntlet:
                return IterateScenes(ref gauntlet, _alignment, _doors);
            case RoomType.Boss:
                return IterateScenes(ref boss, _alignment, _doors);
            case RoomType.Shop:
                return IterateScenes(ref shop, _alignment, _doors);
            default:
                return null;
        }
    }

    private string IterateScenes(ref SceneField[] _targetScene, RoomDoorAlignment _alignment, int _doors)
    {
        List<int> matchingIndex = new List<int>();

        for (int i = 0; i < _targetScene.Length; i++)
        {
            // Scene names need at least four '_'-separated fields, or this index throws. The
            // fourth field's first character is read as the door count and its third as the
            // alignment letter, A or C. A non-digit gives -1, which never qualifies.
            string splitName = ((string)_targetScene[i]).Split('_')[3];
            int doorCount = (int)char.GetNumericValue(splitName[0]);

            // A scene qualifies when it has at least the needed door count and either four doors
            // or a matching alignment letter. For example, when 2 doors in Cross are needed, a
            // 4-door scene always matches, a 3-door one only with C, and a 1-door one never.
            if (doorCount >= _doors)
            {
                bool isValid = false;

                if (doorCount == 4) isValid = true;

                switch (_alignment)
                {
                    case RoomDoorAlignment.Aside:
                        if (splitName[2] == 'A')
                            isValid = true;
                        break;
                    case RoomDoorAlignment.Cross:
                        if (splitName[2] == 'C')
                            isValid = true;
                        break;
                    default:
                        break;
                }

                if(isValid) matchingIndex.Add(i);
            }
        }

        // A single match is returned without drawing from rnd, so the level stream only advances
        // when there is a real choice.
        if(matchingIndex.Count == 1)
        {
            return _targetScene[matchingIndex[0]];
        }
        else if(matchingIndex.Count > 0)
        {
            return _targetScene[matchingIndex[rnd.Next(0, matchingIndex.Count)]];
        }

        Debug.LogWarning("Found no proper room setup");
        // An empty name makes LoadRoom log and skip the cell, so that cell stays without a room.
        return string.Empty;
    }

    private RoomDoorAlignment getRoomDoorAlignment(bool[] _activeDoors)
    {
        // Cross means at least one opposite pair is open. For example, doors 1 and 3 give Cross,
        // while doors 0 and 1 give Aside.
        bool isCross = false;

        if (_activeDoors[0] && _activeDoors[2])
        {
            isCross = true;
        }

        if (_activeDoors[1] && _activeDoors[3])
        { 
            isCross = true;
        }

        if (isCross) return RoomDoorAlignment.Cross;
        return RoomDoorAlignment.Aside;
    }

    private bool IsLocationValid(IntVector2 _location)
    {
        return _location.y < roomData.GetLength(0) && _location.x < roomData.GetLength(1) && _location.x >= 0 && _location.y >= 0;
    }

    private enum RoomDoorAlignment
    {
        Aside = 0, 
        Cross = 1
    }

    private IEnumerator LoadRoom(IntVector2 _location, IntVector2 _offset)
    {
        // Cells off the grid and Empty cells return at once with no scene, leaving allRooms null
        // there.
        if (!IsLocationValid(_location)) yield break;

        RoomData data = roomData[_location.y, _location.x];

        if (data.roomType == RoomType.Empty) yield break;

        bool[] roomDoors = data.doors;
        int doorCount = data.GetActiveDoorCount();
        RoomType roomType = data.roomType;
        RoomDoorAlignment alignment = getRoomDoorAlignment(roomDoors);
        // A four-slot copy of the cell's doors, which the callback reads after the load.
        bool[] doorStates = new List<bool>()
        {
            roomDoors[0],
            roomDoors[1],
            roomDoors[2],
            roomDoors[3],
        }.ToArray();
        // Waits for any pending scene load so that async is not overwritten.
        yield return new WaitUntil(delegate { return async == null;  });

        var scene = GetScene(roomType, alignment, doorCount);

        if(string.IsNullOrEmpty(scene))
        {
            Debug.LogFormat("Could not find map with specification Type: {0}, DoorCount: {1}", roomType, doorCount);
        }
        else
        {
            yield return StartCoroutine(LoadScene(scene, Vector3.zero + _offset.ToVector3() * spawnDistance, delegate (Room _room) {
                allRooms[_location.y, _location.x] = _room;

                _room.gridY = _location.y;
                _room.gridX = _location.x;
                
                // Init draws from the shared rndRoom, so each room's result depends on how many
                // rooms were initialised before it.
                _room.Init(rndRoom);

                
                bool isRotating = true;
                int infinityLoop = 10;

                // Each pass finds the first slot the cell needs but the room lacks a door for. It
                // turns the room -90 degrees about Y, shifts the door slots to match and checks
                // again from slot 0. It stops once every needed slot has a door. The counter caps
                // this at ten passes, since a scene that fits no orientation would otherwise keep
                // rotating.
                while (isRotating)
                {
                    int requiredRotations = 0; 

                    for (int i = 0; i < doorStates.Length; i++)
                    {
                        if(doorStates[i] && _room.doors.GetDoor(i) == null)
                        {
                            _room.transform.Rotate(new Vector3(0, -90, 0));
                            _room.doors.ShiftDoors(true);
                            requiredRotations++;
                            break;
                        }
                    }

                    if (requiredRotations == 0) isRotating = false;

                    infinityLoop--;
                    if(infinityLoop == 0)
                    {
                        Debug.LogWarning("Infinite loop detected");
                        break;
                    }
                }

                //Turn room into a wall incase no connection to another room is valid
                for (int k = 0; k < 4; k++)
                {
                    // Slots the cell does not need become walls, and needed slots stay open; slots
                    // with no door object are skipped.
                    if (_room.doors.GetDoor(k) != null)
                    {
                        _room.doors.GetDoor(k).ChangeToWall(!doorStates[k]);
                    }
                }

                _room.OnGenerationDone();

                // Listeners are registered after OnGenerationDone. Objects without IReactToRoom
                // are only logged.
                for (int i = 0; i < globalRoomListeners.Length; i++)
                {
                    var listener = globalRoomListeners[i].GetComponent<IReactToRoom>();

                    if (listener != null)
                    {
                        _room.AddListener(globalRoomListeners[i].GetComponent<IReactToRoom>());
                    }
                    else
                    {
                        Debug.LogFormat("Object {0} added to Global Room Listeners does not inherit IReactToRoom interface", globalRoomListeners[i].name);
                    }
                }
            }));
        }
    }

    private IEnumerator LoadScene(string _scene, Vector3 _targetPosition, Action<Room> _callback)
    {
        // Setting async holds any other LoadRoom at its wait until this load ends.
        async = SceneManager.LoadSceneAsync(_scene, LoadSceneMode.Additive);

        // Each room scene needs a root object tagged Room, or this wait never finishes.
        yield return new WaitUntil(delegate { return lastloadedRoom != null && async.isDone;  });

        async = null;

        lastloadedRoom.gameObject.transform.position = _targetPosition;

        _callback(lastloadedRoom);
        // Clearing lastloadedRoom after the callback releases the wait in GenerationCoroutine for
        // the next cell.
        lastloadedRoom = null;
    }

}
