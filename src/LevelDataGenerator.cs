/*
 * Builds a random dungeon layout on a grid of RoomData cells and hands it to listener objects.
 * Start seeds one System.Random, either from a saved or inspector seed plus the saved "lv" value,
 * or from a freshly made seed that it saves. GenerateMapAsync runs off the main thread: it picks
 * start, boss and two mid points, then draws paths between them with DrawPath. SpawnSpecialRooms
 * then converts cells beside battle rooms, a maze pass adds extra doors and doorless cells are
 * cleared. The coroutine then returns to Unity's main thread and passes the grid, the same
 * generator and the seed to each receiver. Every random draw comes from rnd in a fixed order, so
 * one seed reproduces one layout.
 */
using CielaSpike;
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//A file to control level generation
[System.Serializable]
[RequireComponent(typeof(LevelRoomGenerator))]
public class LevelDataGenerator : AppBase
{
    /// <summary>
    /// One inspector entry per special room kind. maxSegments is also used at runtime as the count
    /// of that kind still left to place.
    /// </summary>
    [System.Serializable]
    public class SpecialRoomLimit
    {
        /// <summary>
        /// Lower bound of the roll made in SpawnSpecialRooms; the roll is skipped when it equals
        /// maxSegments.
        /// </summary>
        public int minSegments;
        public int maxSegments;
        public RoomType type;
    }

    //Room geometry fetch (to be saved)
    [SerializeField]
    public RoomData[,] rooms;

    //Specifics
    public IntVector2 gridSize;
    /// <summary>
    /// Grid coordinates with x as column and y as row; they are set by GenerateMapAsync, and
    /// startPosition is also sent to the receivers.
    /// </summary>
    private IntVector2 startPosition, endPosition, midPosition, mid2Position;

    /// <summary>
    /// SpawnSpecialRooms edits these entries and removes used-up ones from this list, so a later
    /// Recalculate starts from the reduced values.
    /// </summary>
    [SerializeField]
    private List<SpecialRoomLimit> specialRooms;
    [SerializeField]
    private int specialRoomSensitivity = 2;//The amount of battle rooms neighbours must have to turn into Special one (Treasure, Secret...)

    [SerializeField]
    public bool useSeed;

    [EnableIf ("useSeed")]
    [SerializeField]
    private string randomSeed;
    /// <summary>
    /// Single generator for the whole run; reordering or adding any rnd call changes the layout a
    /// given seed produces.
    /// </summary>
    private System.Random rnd;

    /// <summary>
    /// Each object is expected to carry a component implementing IRecieveLevelData; others are only
    /// logged.
    /// </summary>
    [SerializeField]
    private GameObject[] roomDataRecievers;

    /// <summary>
    /// When set, the boss room may land on any cell instead of only on the grid border.
    /// </summary>
    [SerializeField]
    private bool smallDungeon;

    private void Start()
    {
        // A seed kept in PlayerPrefs overrides an unticked useSeed, so a saved run is rebuilt
        // rather than rerolled.
        if (!useSeed)
        {
            var savedSeed = PlayerPrefs.GetString("Seed");
            if (!String.IsNullOrEmpty(savedSeed))
            {
                useSeed = true;
                randomSeed = savedSeed;
            }
        }

        if (useSeed)
        {
            // The stored level number shifts the hash, so the same seed string yields a different
            // layout per level; a freshly made seed below gets no such offset.
            int plusSeed = PlayerPrefs.GetInt("lv");
            rnd = new System.Random(randomSeed.StableHashCode() + plusSeed);
        }
        else
        {
            // A new seed string is built from these characters and saved, so later starts reuse it
            // through the branch above.
            var chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            this.randomSeed = RandomUtils.Random(chars, 8);
            rnd = new System.Random(randomSeed.StableHashCode());
            PlayerPrefs.SetString("Seed", randomSeed);
        }
        ConfigureGrid();
    }

    //Link two rooms in both directions
    private void LinkRooms(RoomData _room1, RoomData _room2)
    {
        // Each room gets the door facing the other, so the doors always match in both directions.
        _room1.SetDoor(IntVector2.Direction(_room1.location, _room2.location));
        _room2.SetDoor(IntVector2.Direction(_room2.location, _room1.location));
    }

    //Easily access rooms
    private RoomData GetRoom(IntVector2 _location)
    {
        // The array is indexed row first, so y comes before x.
        return rooms[_location.y, _location.x];
    }

    //Get position in any corner
    private IntVector2 GetRandomCornerPosition()
    {
        //Pick corner or side
        IntVector2 position = new IntVector2(-1, -1);
        //Pick if on side

        if (rnd.Next(0, 2) == 0)
        {
            //Choose randomly if top or bottom
            position.y = rnd.Next(0, 2) == 0 ? 0 : gridSize.y - 1;
        }
        else
        {
            //X needs to be set if not on bottom / top
            position.x = rnd.Next(0, 2) == 0 ? 0 : gridSize.x - 1;
        }

        //Decide other position
        if (position.y == -1)
        {
            // The cell is on the left or right column, so a row index along it is picked here.
            // With gridSize.y of 4, rnd.Next(0, 3) gives 0, 1 or 2.
            position.y = rnd.Next(0, gridSize.y - 1);
        }
        else
        {
            // The cell is on the top or bottom row, so a column is picked. With gridSize.x of 5
            // this gives 0 to 3.
            position.x = rnd.Next(0, gridSize.x - 1);
        }

        return position;
    }

    private IntVector2 GetRandomPosition() {
        return new IntVector2(rnd.Next(0, gridSize.x), rnd.Next(0, gridSize.y));
    }

    private bool IsValidLocation(IntVector2 _location)
    {
        // True only for cells inside the grid; callers use it before any array access at an
        // offset.
        return (_location.x >= 0 && _location.y >= 0 && _location.x < gridSize.x && _location.y < gridSize.y);
    }

    //Path draw between two positions
    private void DrawPath(IntVector2 _start, IntVector2 _end, bool _crucialPath = false)
    {
        // Walks one cell at a time toward _end. Empty cells it enters become Battle; only crucial
        // paths set doors and the crucialPath flag.
        IntVector2 pos = _start;
        // Counts steps onto already filled cells and tries that left the grid. Past 30 the walk
        // stops, so a path can end before it reaches _end.
        int deadCounter = 0;
        while (IntVector2.Distance(pos, _end) > 0)
        {
            if (deadCounter > 30)
            {
                break;
            }

            //Move into right direction
            IntVector2 direction = IntVector2.Direction(pos, _end);

            //Elimate diagonal direction
            direction.RemoveDiagonal(rnd.Next(0, 2) == 0 ? true : false);

            //Find next room
            IntVector2 newPos = pos + direction;

            //If new position is valid
            if (IsValidLocation(newPos))
            {
                // Cells that are already filled keep their type. This is why Start and Boss
                // survive paths drawn through or into them.
                if (rooms[newPos.y, newPos.x].roomType != RoomType.Empty)//If next already has a room, link them, but don't update 
                {
                    //Link rooms together if needed

                    if (_crucialPath)
                    {
                        LinkRooms(GetRoom(pos), GetRoom(newPos));
                    }

                    pos = newPos;

                    // Stepping onto a filled cell still moves pos but counts toward the 30-step
                    // limit.
                    deadCounter += 1;

                    continue;
                }
                else//Otherwise update new room location (to be possibly update by other functions) and link
                {
                    // A non-crucial path leaves its new Battle rooms without doors. They keep a
                    // door only if the maze pass links them; otherwise the final pass empties
                    // them.
                    rooms[newPos.y, newPos.x].roomType = RoomType.Battle;
                    if (_crucialPath)
                    {
                        rooms[newPos.y, newPos.x].crucialPath = true;
                        LinkRooms(GetRoom(pos), GetRoom(newPos));
                    }

                    pos = newPos;
                    continue;
                }              
            }
            else
            {
                // pos is unchanged, and the next loop pass draws another random axis to drop, so
                // the walk can leave the edge.
                deadCounter += 1;
                continue;
            }
        }
    }

    private void SpawnSpecialRooms()
    {
        for (int i = 0; i < specialRooms.Count; i++)
        {
            // The rolled count replaces maxSegments; a roll of 0 drops the kind so it is never
            // chosen.
            if (specialRooms[i].minSegments != specialRooms[i].maxSegments)
            {
                int ranSegs = rnd.Next(specialRooms[i].minSegments, specialRooms[i].maxSegments + 1);
                specialRooms[i].maxSegments = ranSegs;
                if (specialRooms[i].maxSegments == 0)
                {
                    // i is stepped back so the entry that shifts into this index is not skipped.
                    specialRooms.Remove(specialRooms[i]);
                    i--;
                }
            }
        }

        // Cells are scanned in row order, and each conversion changes the battle counts seen by
        // later cells. Crucial cells are never converted, but empty and off-path Battle cells can
        // be.
        for (int i = 0; i < gridSize.y; i++)
        {
            for (int j = 0; j < gridSize.x; j++)
            {
                if (rooms[i, j].crucialPath)
                {
                    continue;
                }
                else
                {
                    //Find how many battle rooms neighbour this square
                    int battles = 0;
                    // Counts all eight surrounding cells, diagonals included.
                    for (int x = -1; x != 2; x++)
                    {
                        for (int y = -1; y != 2; y++)
                        {
                            RoomType roomInNeighbour;//RoomType of currently checked neighbour

                            //If not current neighbour
                            if (IsValidLocation(new IntVector2(j + y, i + x)) && (x != 0 || y != 0))
                            {
                                // The offset on x is applied to the row and the offset on y to the
                                // column, matching rooms[row, column].
                                roomInNeighbour = rooms[i + x, j + y].roomType;
                            }                          
                            else
                            {
                                continue;
                            }

                            //Check for battle rooms
                            if (roomInNeighbour == RoomType.Battle)
                            {
                                battles++;
                                continue;
                            }
                        }
                    }
                    //Make room special if sensative enough
                    if (battles > specialRoomSensitivity && specialRooms.Count > 0)
                    {
                        //Pick random special room
                        int t = rnd.Next(0, specialRooms.Count);

                        //Change type
                        rooms[i, j].roomType = specialRooms[t].type;

                        //Advance room max if valid
                        specialRooms[t].maxSegments -= 1;
                        // A kind whose count reaches zero is removed, so it can no longer be
                        // picked. With the default sensitivity of 2, a cell needs at least 3
                        // Battle neighbours.
                        if (specialRooms[t].maxSegments == 0)
                        {
                            specialRooms.Remove(specialRooms[t]);
                        }
                    }
                }
            }
        }
    }

    [Button("Recalculate")]
    private void ConfigureGrid()
    {
        // Runs GenerateMapAsync through the CielaSpike coroutine extension, so the grid work
        // before Ninja.JumpToUnity happens off the main thread.
        this.StartCoroutineAsync(GenerateMapAsync());//Start generating level
    }

    private IEnumerator GenerateMapAsync()
    {
        // A new array each run, so Recalculate starts from an empty grid. Every cell stores its
        // own (column, row) location for LinkRooms.
        rooms = new RoomData[gridSize.y, gridSize.x];

        //Update locations
        for (int i = 0; i < gridSize.y; i++)
        {
            for (int j = 0; j < gridSize.x; j++)
            {
                rooms[i, j] = new RoomData();
                rooms[i, j].location = new IntVector2(j, i);
            }
        }

        //Get Positions
        GetRandomCornerPosition();

        //Start Point
        startPosition = GetRandomCornerPosition();

        //Calculate End
        endPosition = startPosition;
        // End is rerolled until it is at least 3 away from start, by IntVector2.Distance.
        while (IntVector2.Distance(startPosition, endPosition) < 3)
        {
            if (smallDungeon == false)
            {
                endPosition = GetRandomCornerPosition();
            }
            else
            {
                endPosition = GetRandomPosition();
            }
        }

        //Mid Point
        midPosition = GetRandomPosition();

        // The first mid point must be at least 2 away from both start and end.
        while (IntVector2.Distance(midPosition, startPosition) < 2 ||
            IntVector2.Distance(midPosition, endPosition) < 2)
        {
            midPosition = GetRandomPosition();
        }


        //MidPoint 2
        mid2Position = GetRandomPosition();

        // The second mid point must be at least 3 away from the first and at least 2 from start
        // and end, to spread the branches.
        while (IntVector2.Distance(mid2Position, midPosition) < 3 ||
            IntVector2.Distance(mid2Position, startPosition) < 2 ||
            IntVector2.Distance(mid2Position, endPosition) < 2)
        {
            mid2Position = GetRandomPosition();
        }

        //Set Positions
        rooms[startPosition.y, startPosition.x].roomType = RoomType.Start;
        // Marks the fixed rooms before any path is drawn, so DrawPath treats them as filled and
        // does not turn them into Battle.
        rooms[startPosition.y, startPosition.x].crucialPath = true;
        rooms[midPosition.y, midPosition.x].roomType = RoomType.Battle;
        rooms[midPosition.y, midPosition.x].crucialPath = true;
        rooms[mid2Position.y, mid2Position.x].roomType = RoomType.Battle;
        rooms[mid2Position.y, mid2Position.x].crucialPath = true;
        rooms[endPosition.y, endPosition.x].roomType = RoomType.Boss;
        rooms[endPosition.y, endPosition.x].crucialPath = true;

        //Draw route: START > MID > END
        DrawPath(startPosition, midPosition, true);
        // The start to mid to end chain is the only crucial route. Later paths add rooms but no
        // doors.
        DrawPath(midPosition, endPosition, true);
        // Coin flips add optional branches.
        DrawPath(startPosition, mid2Position, false);

        //Link Mid Rooms
        if (rnd.Next(0, 2) == 0)
            DrawPath(midPosition, mid2Position, false);

        //Link Mid To End
        if (rnd.Next(0, 2) == 0)
            DrawPath(mid2Position, endPosition, false);

        //Spawn special rooms
        SpawnSpecialRooms();

        //Basic maze generator
        //Get random number of cuts for each branch
        for (int i = 0; i < gridSize.y; i++)
        {
            // Only rooms off the crucial path get extra doors. roomType below is reused as the
            // count of doors to add.
            for (int j = 0; j < gridSize.x; j++)
            {
                //Skip empty rooms
                if (rooms[i,j].roomType == RoomType.Empty || rooms[i,j].crucialPath == true)
                {
                    continue;
                }

                //Room capasity
                int roomType = 0;

                // Treasure and Shop get one door, Secret and Gauntlet up to four. Any other type
                // gets none here.
                switch (rooms[i, j].roomType)
                {
                    case RoomType.Treasure:
                        roomType = 1;
                        break;

                    case RoomType.Secret:
                        roomType = 4;
                        break;

                    case RoomType.Gauntlet:
                        roomType = 4;
                        break;

                    case RoomType.Battle:
                        // The upper bound is exclusive, so this yields 2 while still using one
                        // draw from rnd.
                        roomType = rnd.Next(2, 3);
                        break;

                    case RoomType.Boss:
                        roomType = 1;
                        break;

                    case RoomType.Shop:
                        roomType = 1;
                        break;

                    default:
                        break;
                }

                //All possible locations to connect rooms
                List<RoomData> possibleNeighbours = new List<RoomData>();

                //Get all possible neighbours
                for (int x = -1; x != 2; x++)
                {
                    // Together, the x + y == 0 and x * y == 0 checks leave only the four
                    // orthogonal neighbours. They drop the centre cell and every diagonal.
                    for (int y = -1; y != 2; y++)
                    {
                        //Check if it is current neighbour
                        if (x + y == 0)
                        {
                            continue;
                        }

                        //Check if valid and if on same axis
                        if (IsValidLocation(new IntVector2(j + y, i + x)) && x * y == 0)
                        {
                            //Check that it isn't corner or secret
                            RoomType roomInNeighbour = rooms[i + x, j + y].roomType;
                            // Only Battle, Gauntlet and Start rooms are candidates, so special
                            // rooms never get doors to Treasure, Secret, Shop or Boss rooms.
                            if (roomInNeighbour == RoomType.Battle
                                || roomInNeighbour == RoomType.Gauntlet || roomInNeighbour == RoomType.Start)
                            {
                                possibleNeighbours.Add(rooms[i + x, j + y]);
                            }
                        }
                    }
                }

                if (possibleNeighbours.Count > 0)
                {
                    //Link Valid Neighbours
                    if (roomType == 1)
                    {
                        // Capacity 1 links a single neighbour drawn at random.
                        int targetNeighbour = rnd.Next(0, possibleNeighbours.Count);
                        LinkRooms(rooms[i, j], possibleNeighbours[targetNeighbour]);
                    }
                    else//Shuffle and link many
                    {
                        // Shuffling with rnd keeps the choice tied to the seed. Only the first
                        // roomType neighbours in the shuffled order are linked, e.g. 2 out of 3
                        // for a Battle room.
                        possibleNeighbours.Shuffle(rnd);
                        for (int x = 0; x < possibleNeighbours.Count; x++)
                        {
                            //If has path left
                            if (roomType > 0)
                            {
                                //Link
                                LinkRooms(rooms[i, j], possibleNeighbours[x]);

                                roomType -= 1;
                            }
                        }
                    }             
                }
            }
        }

        //Remove rooms with no doors
        for (int i = 0; i < gridSize.y; i++)
        {
            for (int j = 0; j < gridSize.x; j++)
            {
                //Skip empty rooms
                if (rooms[i, j].roomType == RoomType.Empty || rooms[i, j].HasDoors() == false)
                {
                    // Any cell that gained no door in the earlier passes becomes Empty, including
                    // off-path Battle rooms and special rooms with no valid neighbour.
                    rooms[i, j].roomType = RoomType.Empty;
                    continue;
                }
            }
        }

        // Switches the coroutine back to Unity's main thread before calling GetComponent and the
        // receivers.
        yield return Ninja.JumpToUnity;

        for (int i = 0; i < roomDataRecievers.Length; i++)
        {
            IRecieveLevelData roomReciever = roomDataRecievers[i].GetComponent<IRecieveLevelData>();

            if (roomReciever != null)
            {
                // Receivers get the same rnd instance, so their draws continue the seeded sequence
                // right after generation.
                roomDataRecievers[i].GetComponent<IRecieveLevelData>().OnDataGenerated(rooms, rnd, randomSeed, startPosition);

            }
            else
            {
                // Objects without the interface are only logged, and the loop goes on to the rest.
                Debug.LogFormat("Object {0} added to Room Data Receivers does not inherit IRecieveLevelData interface", roomDataRecievers[i].name);
            }
        }
    }
}
