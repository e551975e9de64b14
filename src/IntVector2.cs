using System;
using UnityEngine;

/// <summary>
/// A cell of the level grid: x is the column, y the row.
/// </summary>
[Serializable]
public struct IntVector2
{
    public int x;
    public int y;

    public IntVector2(int _x, int _y)
    {
        x = _x;
        y = _y;
    }

    public static IntVector2 operator +(IntVector2 _one, IntVector2 _two)
    {
        return new IntVector2(_one.x + _two.x, _one.y + _two.y);
    }

    public static IntVector2 operator -(IntVector2 _one, IntVector2 _two)
    {
        return new IntVector2(_one.x - _two.x, _one.y - _two.y);
    }

    /// <summary>
    /// The unit step from _from toward _to on each axis, so a cell up and to the right gives (1, 1).
    /// </summary>
    public static IntVector2 Direction(IntVector2 _from, IntVector2 _to)
    {
        return new IntVector2(Math.Sign(_to.x - _from.x), Math.Sign(_to.y - _from.y));
    }

    public static float Distance(IntVector2 _one, IntVector2 _two)
    {
        return (_two - _one).Length();
    }

    /// <summary>
    /// A diagonal step is longer than 1, a straight one is exactly 1.
    /// </summary>
    public float Length()
    {
        return Mathf.Sqrt(x * x + y * y);
    }

    /// <summary>
    /// Turns a diagonal step into a straight one: true keeps the x axis, false the y axis.
    /// </summary>
    public void RemoveDiagonal(bool _keepX)
    {
        if (x != 0 && y != 0)
        {
            if (_keepX)
                y = 0;
            else
                x = 0;
        }
    }

    /// <summary>
    /// Columns run along +x and rows toward -z, so the grid reads like the minimap from above and
    /// door slot 1 (row - 1) is the room's forward side.
    /// </summary>
    public Vector3 ToVector3()
    {
        return new Vector3(x, 0, -y);
    }
}
