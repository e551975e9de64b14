/*
 * Drives the game through the Play, Host and Walking helpers and checks scenes, player
 * preferences, printed log lines and component state. StartJobTests covers the menu, muting,
 * seeded floor generation, building rooms as scenes, the minimap and hero movement. CombatJobTests
 * covers sword attacks and battle-room doors. Every test after the first opens with Play.Menu or
 * Play.Floor and then runs scripted steps through Play.Do, such as typing, pressing, waiting or
 * moving the stick. Most tests end with Play.NoErrors. Minimap cells are read from a flat list at
 * gridY times width plus gridX, so on a 7-wide grid cell x 2, y 3 is index 23.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 1 to 8, each from the start's own scenes and prefabs.</summary>
public class StartJobTests
{
    /// <summary>
    /// Turns each generation debug cell into one string: its label followed by a 0 or 1 per door
    /// image, with 1 where that image's GameObject is active. Comparing two of these arrays
    /// compares both room layout and doors between runs.
    /// </summary>
    static string[] DebugGrid() =>
        Play.Find("GenerationDebug").GetComponentsInChildren<DrawGenerationDebugData>().Select(d => d.text.text + string.Concat(d.doorImages.Select(i => i.gameObject.activeSelf ? 1 : 0))).ToArray();

    [Fact]
    public void StartMenuStoresTheSeedUpperCaseFadesAndLoadsTheDungeon()
    {
        Play.Setup();
        // Setting the pref before the menu opens checks that the menu reads it and starts muted.
        PlayerPrefs.SetInt("SoundDisabled", 1);
        Play.Menu(false);
        Assert.Equal(0, AudioListener.volume);
        Play.Do("type abc", "press Start", "wait 1");
        // The seed is typed in lower case but stored upper case.
        Assert.Equal("ABC", PlayerPrefs.GetString("Seed"));
        var fade = Play.Find("Fade").GetComponent<Image>();
        // One second in, the fade must be part way, neither faint nor fully opaque, and the
        // Dungeon scene not yet loaded, so the load follows the fade.
        Assert.True(fade.enabled && fade.color.a > 0.3f && fade.color.a < 1);
        Assert.Equal(0, Play.Loaded("Dungeon"));
        Play.Do("wait 1");
        Assert.Equal(1, Play.Loaded("Dungeon"));
        Play.NoErrors();
    }

    [Fact]
    public void MuteSwitchesAllSoundOffAndOnAndIsRemembered()
    {
        Play.Menu();
        Play.Do("press Mute");
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal("SoundOff", Play.Find("Mute").GetComponent<Image>().sprite.name);
        // Muting has to survive entering the dungeon: the volume stays 0 and no "[sound]" line is
        // printed.
        Play.Do("press Start", "wait 3");
        Assert.Equal(0, AudioListener.volume);
        Assert.False(Play.Printed("[sound]"));
        // Reloading scene 0 checks that the muted state is restored from the saved preference.
        SceneManager.LoadScene(0);
        Host.Run(0.1f);
        Assert.Equal(0, AudioListener.volume);
        Play.Do("press Mute");
        Assert.Equal((1f, 0), (AudioListener.volume, PlayerPrefs.GetInt("SoundDisabled")));
    }

    [Fact]
    public void FloorFollowsTheRulesAndRepeatsForTheSameSeed()
    {
        Play.Floor("abc3");
        var grid = Play.Grid;
        var cells = grid.Cast<RoomData>().ToList();
        var start = cells.Single(c => c.roomType == RoomType.Start).location;
        var boss = cells.Single(c => c.roomType == RoomType.Boss).location;
        // The start room has to lie on the border of the 7 by 7 grid, whose indices run from 0 to
        // 6.
        Assert.True(start.x == 0 || start.y == 0 || start.x == 6 || start.y == 6);
        Assert.True(IntVector2.Distance(start, boss) >= 3);
        // Occupied cells need at least one door and empty cells must have none, so no room is cut
        // off and no door leads nowhere.
        Assert.All(cells.Where(c => c.roomType != RoomType.Empty), c => Assert.True(c.HasDoors()));
        Assert.All(cells, c => Assert.True(c.roomType != RoomType.Empty || !c.HasDoors()));
        Assert.True(cells.Count(c => c.roomType == RoomType.Treasure) == 1);
        var first = DebugGrid();
        // Stripping the door digits leaves the bare label, so one of the cells must read Start.
        Assert.Contains("Start", first.Select(s => s.TrimEnd('0', '1')));

        // Regenerating from the same seed has to give an identical grid. A null seed then yields a
        // fresh 8-character seed and a different floor.
        Play.Floor("abc3");
        Assert.Equal(first, DebugGrid());
        Play.Floor(null);
        Assert.Equal(8, PlayerPrefs.GetString("Seed").Length);
        Assert.NotEqual(first, DebugGrid());
        Play.NoErrors();

        // A start far from the origin corner still gets a boss room of its own draw.
        Play.Floor("abc");
        // The grid is indexed [gridY, gridX], so this is the cell at x 6, y 0.
        Assert.Equal(RoomType.Start, Play.Grid[0, 6].roomType);
        Assert.NotEqual(RoomType.Boss, Play.Grid[0, 0].roomType);
    }

    [Fact]
    public void FloorIsBuiltOneRoomSceneACellWithDoorsFittedLinkedAndTyped()
    {
        Play.Menu();
        Play.Do("type abc3", "press Start", "wait 2.2");
        var slider = Play.Find("Progress").GetComponent<Slider>();
        // 49 is the 7 by 7 cell count. At 2.2 seconds the bar must be part way through.
        Assert.Equal(49, slider.maxValue);
        Assert.InRange(slider.value, 1, 48);
        Play.Do("wait 9");
        var grid = Play.Grid;
        var rooms = Play.All<Room>().ToList();
        var start = rooms.Single(r => r.roomType == RoomType.Start);
        Assert.Equal(grid.Cast<RoomData>().Count(c => c.roomType != RoomType.Empty), rooms.Count);
        // There is one Room per non-empty cell and one "(additive)" line per room, so each room
        // arrives as its own additively loaded scene.
        Assert.Equal(rooms.Count, Host.Lines.Count(l => l.EndsWith("(additive)")));
        Assert.Contains(rooms, r => r.doors.GetDoorArray().Contains(null) && r.transform.forward != Vector3.forward);
        int besideTreasure = 0;
        float apart = Play.Field<float>(Play.All<LevelRoomGenerator>().Single(), "spawnDistance");
        foreach (var room in rooms)
        {
            var data = grid[room.gridY, room.gridX];
            Assert.Equal(data.roomType, room.roomType);
            // The start room sits at the origin, and other rooms are offset by spawnDistance per
            // cell, with x following gridX and z running against gridY. For example, with the
            // start at gridX 1, gridY 4, a room at gridX 3, gridY 2 lands at (2, 0, 2) times
            // apart.
            Assert.Equal(new Vector3(room.gridX - start.gridX, 0, start.gridY - room.gridY) * apart, room.transform.position);
            for (int k = 0; k < 4; k++)
            {
                var door = room.doors.GetDoor(k);
                // Door indices map to directions: 0 is -x, 1 is +z (gridY minus 1), 2 is +x and 3
                // is -z.
                var step = new Vector3(k == 0 ? -1 : k == 2 ? 1 : 0, 0, k == 1 ? 1 : k == 3 ? -1 : 0) * apart;
                var neighbour = rooms.SingleOrDefault(r => r.transform.position == room.transform.position + step);
                if (!data.doors[k])
                {
                    // A side without a door has either no door object or a walled,
                    // non-interactable one. Walled doors facing a treasure room are counted for
                    // the check further down.
                    Assert.True(door == null || Play.Part(door, "Wall").activeSelf && door.tag != "Interactable");
                    if (door != null && neighbour?.roomType == RoomType.Treasure) besideTreasure++;
                    continue;
                }
                Assert.True(Vector3.Dot(door.transform.position - room.transform.position, step) > 0);
                bool wall = Play.Part(door, "Wall").activeSelf;
                // The wall shows only toward secret rooms, and only doors into treasure rooms are
                // tagged Interactable.
                Assert.Equal(neighbour.roomType == RoomType.Secret, wall);
                Assert.Equal(neighbour.roomType == RoomType.Treasure, door.tag == "Interactable");
                var target = Play.Field<Transform>(door.GetComponentInChildren<TeleportVolume>(true), "targetPosition");
                // Each door teleports to the centre of the neighbour's opposite door, which links
                // the two rooms both ways.
                Assert.Same(neighbour.doors.GetDoorOpposite(k).center, target);
                if (neighbour.roomType == RoomType.Boss)
                {
                    Assert.Equal(Color.red.r, door.GetComponentInChildren<SpriteRenderer>(true).color.r);
                    Assert.Equal("material_BossDoor", door.GetComponentInChildren<MeshRenderer>(true).material.name);
                }
            }
        }
        // At least one walled door has to back onto the treasure room.
        Assert.True(besideTreasure > 0);
        Assert.Null(Play.Find("Splash"));

        // The hero spawns at the origin, the start room's centre, landing with the fall sound.
        Assert.Equal(Vector3.zero, Play.Hero.transform.position);
        Assert.Equal("Landing", Play.Hero.GetComponentInChildren<Animator>().state);
        Assert.True(Play.Printed("[sound] PlayerSoundMinimal: playerFallStep"));
        Play.NoErrors();
    }

    [Fact]
    public void FloorOnAGridWiderThanTallIsGeneratedBuiltLinkedAndMapped()
    {
        Play.Menu();
        // Resizes the generator to 7 wide by 4 tall as the Dungeon scene loads.
        SceneManager.sceneLoaded += (scene, mode) => { if (scene.name == "Dungeon") Play.All<LevelDataGenerator>().Single().gridSize = new IntVector2(7, 4); };
        Play.Do("type gauntlet116", "press Start", "wait 11");
        Play.NoErrors();
        var grid = Play.Grid;
        // GetLength(0) gives 4 rows and GetLength(1) gives 7 columns, matching the [gridY, gridX]
        // layout.
        Assert.Equal((4, 7), (grid.GetLength(0), grid.GetLength(1)));
        var rooms = Play.All<Room>().ToList();
        Assert.Equal(grid.Cast<RoomData>().Count(c => c.roomType != RoomType.Empty), rooms.Count);
        foreach (var room in rooms)
        {
            Assert.Equal(grid[room.gridY, room.gridX].roomType, room.roomType);
            for (int k = 0; k < 4; k++)
                if (grid[room.gridY, room.gridX].doors[k])
                    Assert.NotNull(Play.Field<Transform>(room.doors.GetDoor(k).GetComponentInChildren<TeleportVolume>(true), "targetPosition"));
        }
        var cells = Play.Find("MiniMap").GetComponentInChildren<GridLayoutGroup>().GetComponentsInChildren<DrawGenerationDebugData>();
        var start = Play.RoomOf(RoomType.Start);
        // 28 is 7 times 4 cells.
        Assert.Equal(28, cells.Length);
        Assert.Equal(Color.white, cells[start.gridY * 7 + start.gridX].image.color);
        Assert.NotNull(Play.Hero);
    }

    [Fact]
    public void MinimapLightsTheRoomEnteredShowsItsNeighboursAndCentresOnIt()
    {
        Play.Floor("abc3");
        var map = Play.Find("MiniMap");
        var cells = map.GetComponentInChildren<GridLayoutGroup>().GetComponentsInChildren<DrawGenerationDebugData>();
        var startRoom = Play.RoomOf(RoomType.Start);
        Image Cell(Room r) => cells[r.gridY * 7 + r.gridX].image;
        Assert.Equal(Color.white, Cell(startRoom).color);
        Assert.Equal("sprite_MinimapIconStart", Cell(startRoom).sprite.name);
        var next = Walking.GoThrough(Play.OpenDoor(startRoom));
        Assert.NotSame(startRoom, next);
        Assert.Equal(Color.white, Cell(next).color);
        var grid = Play.Grid;
        for (int k = 0; k < 4; k++)
            if (grid[next.gridY, next.gridX].doors[k])
            {
                // The neighbour's cell uses the same direction mapping as the door indices, with y
                // falling for k 1 and rising for k 3.
                int x = next.gridX + (k == 0 ? -1 : k == 2 ? 1 : 0), y = next.gridY + (k == 1 ? -1 : k == 3 ? 1 : 0);
                Assert.NotEqual(0, cells[y * 7 + x].image.color.a);
                // Neighbours are visible, but ones not yet entered show no doors. The start room
                // is skipped because it has already been visited.
                if (x != startRoom.gridX || y != startRoom.gridY) Assert.DoesNotContain(cells[y * 7 + x].doorImages, i => i.gameObject.activeSelf);
            }
        var anchor = ((RectTransform)map.GetComponentInChildren<GridLayoutGroup>().transform).anchoredPosition;
        // Cells are 20 units apart with a half-cell offset of 10. For a room at gridX 2, gridY 3
        // this gives (20 * -3 + 10, 20 * 4 - 10) = (-50, 70).
        Assert.Equal(new Vector2(20 * -(next.gridX + 1) + 10, 20 * (next.gridY + 1) - 10), anchor);
        Play.NoErrors();
    }

    [Fact]
    public void JoystickMovesAndTurnsTheHeroRollDodgesAndIdleAnimationsPlay()
    {
        Play.Floor("abc3");
        var hero = Play.Hero;
        Play.Do("stick 1 0", "wait 0.1");
        float early = hero.transform.position.x;
        // After 0.3 seconds of stick to the right, the hero has moved over half a unit along +x
        // and faces +x.
        Play.Do("wait 0.2");
        Assert.True(hero.transform.position.x - early > 0.5f);
        Assert.True(Vector3.Dot(hero.transform.forward, Vector3.right) > 0.99f);
        Play.Do("stick 0 0", "wait 0.05");
        float released = hero.transform.position.x;
        Play.Do("wait 1");
        // After release the hero keeps drifting for a while, then stops.
        Assert.True(hero.transform.position.x > released);
        float rest = hero.transform.position.x;
        Play.Do("wait 1");
        Assert.Equal(rest, hero.transform.position.x);

        Play.Do("press Roll", "wait 0.1");
        Assert.True(hero.Stats.Invulnerable);
        Assert.Equal("Roll", hero.GetComponentInChildren<Animator>().state);
        Play.Do("wait 1");
        Assert.False(hero.Stats.Invulnerable);
        // The roll grants invulnerability only while it lasts and carries the hero 2.5 to 3 units
        // along x.
        Assert.InRange(hero.transform.position.x - rest, 2.5f, 3f);
        Play.Do("wait 30");
        // 30 seconds idle switches to one of the Bored states.
        Assert.StartsWith("Bored", hero.GetComponentInChildren<Animator>().state);
        Play.NoErrors();
    }
}

public class CombatJobTests
{
    [Fact]
    public void SwordSnapsToTheEnemyInFrontHitsEnemiesOnlyAndShakesTheCamera()
    {
        Play.Floor("abc3");
        var battle = Walking.GoThrough(Play.OpenDoor(Play.RoomOf(RoomType.Start)));
        Assert.Equal(RoomType.Battle, battle.roomType);
        var pot = battle.GetComponentInChildren<Pot>();
        Vector3 fromCentre = pot.transform.position - battle.transform.position;
        Walking.WalkTo(battle.transform.position, 2);
        // The hero stops 1.1 units short of the pot, on the line from the room centre, before
        // swinging at it.
        Walking.WalkTo(pot.transform.position - fromCentre.normalized * 1.1f, 2);
        Play.Do("press Attack", "wait 0.3");
        // A broken pot hides its Regular part.
        Assert.False(Play.Part(pot, "Regular").activeSelf);
        static Vector3 Heading(Enemy_EvilKnight k) => k.GetComponent<UnityEngine.AI.NavMeshAgent>().velocity;
        Assert.True(Play.Until(() => Play.All<Enemy_EvilKnight>().Any(k => k.gameObject.activeInHierarchy && Heading(k) != Vector3.zero)));
        var knight = Play.All<Enemy_EvilKnight>().First(k => k.gameObject.activeInHierarchy);
        var hero = Play.Hero;
        hero.transform.position = knight.transform.position + Heading(knight).normalized * 1.2f;
        // The hero is put 1.2 units ahead of a moving knight and turned to face away from it. The
        // dot check after the swing then shows the attack turned the hero back toward the knight.
        hero.transform.rotation = Quaternion.LookRotation(hero.transform.position - knight.transform.position);
        float heroHealth = hero.Stats.MinHP;
        Play.Do("press Attack", "wait 0.05");
        Assert.True(Play.Find("CM Swing").activeSelf);
        Assert.Equal(200, Play.Find("CM Swing").GetComponent<Cinemachine.CinemachineVirtualCamera>().Priority);
        Vector3 toKnight = (knight.transform.position - hero.transform.position).normalized;
        Assert.True(Vector3.Dot(hero.transform.forward, toKnight) > 0.9f);
        Play.Do("wait 0.1");
        // The hit takes the knight to 2 HP and leaves the hero's HP unchanged.
        Assert.Equal(2, knight.GetComponent<Stats>().MinHP);
        Assert.Equal(200, Play.Find("CM Hit").GetComponent<Cinemachine.CinemachineVirtualCamera>().Priority);
        Assert.Equal(heroHealth, hero.Stats.MinHP);
        Play.Do("wait 1");
        // The swing camera is gone a second after the attack.
        Assert.Null(Play.Find("CM Swing"));
        Play.NoErrors();
    }

    [Fact]
    public void DoorsWarpTheHeroInBattlesCloseThemUntilEveryEnemyIsDeadAndClearedRoomsStayOpen()
    {
        Play.Floor("abc3");
        var start = Play.RoomOf(RoomType.Start);
        var door = Play.OpenDoor(start);
        var battle = Walking.GoThrough(door);
        var hero = Play.Hero;
        // Going through a door warps the hero to within 4 units of the next room's centre.
        Assert.True(Vector3.Distance(hero.transform.position, battle.transform.position) < 4, hero.transform.position + " " + battle.transform.position);
        Assert.True(Play.Closed(battle));
        Assert.True(Play.Printed("[sound] EnvSound: doorClose") && Play.Printed("[sound] Music: battleMusic"));
        // Only the room the hero is in has its first child active.
        Assert.False(start.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(battle.transform.GetChild(0).gameObject.activeSelf);

        Play.Do("wait 4");
        Assert.Equal(2, Play.All<EnemyBase>().Count(e => e.gameObject.activeInHierarchy));
        Assert.True(Play.Printed("[sound] EnvSound: sound_endspawn"));
        var back = battle.doors.GetClosestDoor(hero.transform.position);
        Walking.WalkTo(back.transform.position - back.transform.forward * 0.2f, 2);
        // Walking into a door of a locked battle room leaves the hero inside it.
        Assert.True(Vector3.Distance(hero.transform.position, battle.transform.position) < 6);

        Play.Do("key 1", "wait 0.5");
        Assert.True(Play.Printed("[sound] EnvSound: onRoomClear"));
        // Half a second after the clear sound the doors are still closed. A second later their
        // collision parts are off, the banner shows and idle music returns.
        Assert.True(Play.Closed(battle));
        Play.Do("wait 1");
        Assert.False(battle.doors.GetDoorArray().Any(d => d != null && Play.Part(d, "Collision").activeSelf));
        Assert.True(Play.Find("ClearedBanner") != null);
        Assert.Equal("idleMusic", Play.Find("Music").GetComponent<AudioSource>().clip.name);

        var returned = Walking.GoThrough(battle.doors.GetClosestDoor(hero.transform.position));
        Assert.Same(start, returned);
        Walking.GoThrough(Play.OpenDoor(start));
        // Re-entering a cleared room does not close it again.
        Assert.False(Play.Closed(battle));
        Play.NoErrors();
    }
}
