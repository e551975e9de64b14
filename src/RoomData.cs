/*
 * A serializable record of one room: its type, scene object, crucial-path flag, grid location and
 * four door flags. SetDoor maps a grid direction to a door slot, and the two helpers count or
 * detect set doors.
 */
using System;
using UnityEngine;

[Serializable]
public class RoomData
{
    public RoomType roomType;
    public Room roomObject;
    public bool crucialPath;
    public IntVector2 location;
    public bool[] doors = new bool[4];

    /// <summary>
    /// Counts true flags, so four doors give 4 and none give 0.
    /// </summary>
    public int GetActiveDoorCount()
    {
        int count = 0;
        for (int i = 0; i < doors.Length; i++)
        {
            if (doors[i])
                ++count;
        }
        return count;
    }

    public bool HasDoors()
    {
        bool result = false;
        for (int i = 0; i < doors.Length; i++)
        {
            if (doors[i])
            {
                result = true;
                break;
            }
        }
        return result;
    }

    public void SetDoor(IntVector2 _direction)
    {
        // A direction whose Length exceeds 1 is refused with a log and sets nothing.
        if (_direction.Length() > 1)
        {
            Debug.Log("Detected requirement to set door on diagonals., this has been stopped.");
            return;
        }

        // Slots are -x 0, -y 1, +x 2 and +y 3; for example, (1, 0) sets doors[2], and (0, 0) sets
        // nothing.
        if (_direction.x > 0)
        {
            doors[2] = true;
        }
        else if(_direction.x < 0)
        {
            doors[0] = true;
        }

        if (_direction.y > 0)
        {
            doors[3] = true;
        }
        else if (_direction.y < 0)
        {
            doors[1] = true;
        }
    }
}
