/*
 * Checks two small pieces without loading a scene: RoomData door slots set from direction vectors,
 * and a seeded list shuffle. The assembly attribute below turns off xUnit's parallel runs, since
 * the scene tests share the static Host and global state such as PlayerPrefs and Time.timeScale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RoomDataTests
{
    [Fact]
    public void SetDoorOpensTheSlotOfEachUnitDirectionAndRefusesDiagonals()
    {
        var room = new RoomData();
        room.SetDoor(new IntVector2(-1, 0));
        room.SetDoor(new IntVector2(0, -1));
        Assert.Equal(new[] { true, true, false, false }, room.doors);
        room.SetDoor(new IntVector2(1, 0));
        room.SetDoor(new IntVector2(0, 1));
        Assert.Equal(4, room.GetActiveDoorCount());

        var diagonal = new RoomData();
        diagonal.SetDoor(new IntVector2(1, 1));
        Assert.False(diagonal.HasDoors());
        Assert.Equal(0, diagonal.GetActiveDoorCount());
    }

    [Fact]
    public void ShuffleGivesTheSameOrderForTheSameSeed()
    {
        var one = Enumerable.Range(0, 20).ToList();
        var two = Enumerable.Range(0, 20).ToList();
        one.Shuffle(new Random(7));
        two.Shuffle(new Random(7));
        Assert.Equal(one, two);
        // Together these show that equal seeds give equal orders, that the result differs from the
        // input, and that sorting restores the input, so the shuffle is a permutation.
        Assert.NotEqual(Enumerable.Range(0, 20), one);
        Assert.Equal(Enumerable.Range(0, 20), one.OrderBy(x => x));
    }
}
