/*
 * Drives fights on the "shop36" floor: a helper enters the battle room nearest the origin, and the
 * enemy tests then wait for its two enemies to appear. Each test steps frames while sampling
 * positions, spawned clones, shaders and stats, then asserts on enemy behaviour, on how the hero
 * shows being hurt, and on hit and death feedback. Damage comes either from the enemies themselves
 * or from damage volume prefabs spawned on a target. Every test ends with Play.NoErrors, so any
 * logged error fails it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 9 to 11: enemies, the hero hurt, hit and death feedback.</summary>
public class FightJobTests
{
    /// <summary>
    /// Picks the battle room whose position has the smallest magnitude, so the choice depends only
    /// on the generated layout. It sets the hero at that room's linked door for 1.2 seconds, then
    /// walks it toward the room centre for at most one second. The room is returned for tests that
    /// need its parts.
    /// </summary>
    static Room Battle()
    {
        Play.Floor("shop36");
        var room = Play.All<Room>().Where(r => r.roomType == RoomType.Battle).OrderBy(r => r.transform.position.magnitude).First();
        Play.Enter(room, 1.2f);
        Walking.WalkTo(room.transform.position, 1);
        return room;
    }

    /// <summary>
    /// Waits up to Play.Until's default five seconds (300 frames) until exactly two EnemyBase
    /// components sit on active objects, and fails if that count is never reached.
    /// </summary>
    static void Spawned()
    {
        Assert.True(Play.Until(() => Play.All<EnemyBase>().Count(e => e.gameObject.activeInHierarchy) == 2));
    }

    /// <summary>
    /// Steps up to 600 frames, stopping early once the skull has lunged and the hero has been
    /// pushed. Each flag is latched with |=, so a state seen in any single frame counts. Creeping
    /// counts only before the lunge: agent speed under 1 while the agent still moves. A lunge is
    /// agent speed exactly 3 with the skull's Hit part active. A push is any hero move of more than
    /// 1.5 units between two frames.
    /// </summary>
    [Fact]
    public void KnightChasesAndLandsThreeGroundHitsThatPushTheHeroBackAndTheSkullCreepsThenLunges()
    {
        Battle();
        Spawned();
        var hero = Play.Hero;
        var knight = Play.All<Enemy_EvilKnight>().First(k => k.gameObject.activeInHierarchy);
        var skull = Play.All<Enemy_Skully>().First(k => k.gameObject.activeInHierarchy);
        var skullAgent = skull.GetComponent<UnityEngine.AI.NavMeshAgent>();
        float start = Vector3.Distance(knight.transform.position, hero.transform.position);
        bool lunged = false, crept = false, pushed = false;
        Vector3 last = hero.transform.position;
        float closest = start;
        // A set, so GroundHit clones seen across many frames are counted once each; the test later
        // expects exactly three distinct ones.
        var groundHits = new System.Collections.Generic.HashSet<GameObject>();
        var skullHit = Play.Part(skull, "Hit");
        for (int i = 0; i < 600 && !(lunged && pushed); i++)
        {
            Host.Frame();
            groundHits.UnionWith(Host.Objects.Where(o => o.name == "GroundHit(Clone)"));
            crept |= !lunged && skullAgent.speed < 1 && skullAgent.velocity.magnitude > 0;
            lunged |= skullAgent.speed == 3f && skullHit.activeSelf;
            pushed |= Vector3.Distance(last, hero.transform.position) > 1.5f;
            last = hero.transform.position;
            // Keeps the smallest knight-to-hero distance over the loop, which must drop below 1.05
            // units and below the starting distance to show the knight chased the hero.
            closest = System.Math.Min(closest, Vector3.Distance(knight.transform.position, last));
        }
        Assert.True(crept && lunged && pushed, $"{crept} {lunged} {pushed}");
        Assert.Equal(3, groundHits.Count);
        Assert.True(closest < 1.05f && closest < start);
        Assert.True(hero.Stats.MinHP < 3);
        // One second later every ground hit clone must be destroyed; Unity's overloaded == makes a
        // destroyed object compare equal to null, which the check relies on.
        Play.Do("wait 1");
        Assert.All(groundHits, h => Assert.True(h == null));
        Play.NoErrors();
    }

    /// <summary>
    /// Waits up to 10 seconds (600 frames) for the first enemy hit, which must take MinHP from 3 to
    /// exactly 2.5, then checks feedback at set times. Right after the hit, the hit camera has
    /// priority 200 and the damage indicator exists. By 0.3 s the hero body uses the see-through
    /// shader. By 1.1 s invulnerability, the hit camera, the indicator and that shader have all
    /// ended.
    /// </summary>
    [Fact]
    public void HurtHeroShowsHeartsTurnsSeeThroughForAWhilePulsesTheScreenAndShakes()
    {
        Battle();
        var hero = Play.Hero;
        var hearts = Play.Find("Hearts").GetComponentsInChildren<Image>();
        Assert.Equal(3, hero.Stats.MinHP);
        Assert.True(Play.Until(() => hero.Stats.MinHP < 3, 10));
        Assert.Equal(2.5f, hero.Stats.MinHP);
        // The heart images are read in child order; 2.5 HP shows as two full hearts and one half
        // heart.
        Assert.Equal(new[] { "heartFull", "heartFull", "heartHalf" }, hearts.Select(h => h.sprite.name));
        Assert.True(hero.Stats.Invulnerable);
        Assert.Equal(200, Play.Find("CM Hit").GetComponent<Cinemachine.CinemachineVirtualCamera>().Priority);
        Assert.Null(Play.Find("CM Swing"));
        Assert.True(Play.Find("DamageIndicator") != null);
        Play.Do("wait 0.1");
        Assert.True(Play.Find("DamageIndicator").GetComponent<CanvasGroup>().alpha > 0);
        Play.Do("wait 0.2");
        Assert.Equal("invisShader", Play.Find("HeroBody").GetComponent<Renderer>().material.shader.name);
        Play.Do("wait 0.8");
        Assert.False(hero.Stats.Invulnerable);
        Assert.Null(Play.Find("CM Hit"));
        Assert.Equal("Hero", Play.Find("HeroBody").GetComponent<Renderer>().material.name);
        Assert.Null(Play.Find("DamageIndicator"));
        // Lets enemies keep hitting for up to 1200 frames, until MinHP is 1 or less, so at least
        // one heart must show as empty.
        for (int i = 0; i < 1200 && hero.Stats.MinHP > 1; i++) Host.Frame();
        Play.Do("wait 0.2");
        Assert.Contains("heartEmpty", hearts.Select(h => h.sprite.name));
        Play.NoErrors();
    }

    /// <summary>
    /// Damages the knight, skull and pot with spawned volumes and checks feedback in time order.
    /// The knight flashes and emits particles within 0.05 s, and after 0.5 s its material is
    /// restored, its bar reads 2 and it has been knocked back. Then come the death and break
    /// sounds, the hidden shadow and bar, the pot's swap to its breakable part with a coin left in
    /// place, the skull sinking, and the two enemies deactivated at 3 and 5 s.
    /// </summary>
    [Fact]
    public void HitsAndDeathsShowEachFeedback()
    {
        var room = Battle();
        Spawned();
        var knight = Play.All<Enemy_EvilKnight>().First(k => k.gameObject.activeInHierarchy);
        var skull = Play.All<Enemy_Skully>().First(k => k.gameObject.activeInHierarchy);
        var pot = room.GetComponentInChildren<Pot>();
        var hero = Play.Hero;
        // The room decal starts partly transparent; replaying the room entry later must set its
        // alpha to 1 and fade it again within 1.5 s.
        var decal = Play.Part(room, "Decal").GetComponentInChildren<MeshRenderer>().material;
        Assert.True(decal.color.a < 1);
        // Spawns a damage volume at the target with the given damage, passing "Enemy" as the side
        // to hurt and the hero as owner; the hero-hurting helpers in the other files pass "Player"
        // instead.
        void Hit(Component target, float damage) =>
            Object.Instantiate(Prefabs().prefabDamageVolume, target.transform.position, Quaternion.identity).Configure(damage, 0, 0.1f, 0.2f, "Enemy", hero.gameObject);

        Vector3 before = knight.transform.position;
        Hit(knight, 1);
        Play.Do("wait 0.05");
        Assert.Equal("hitShader", knight.GetComponentInChildren<SkinnedMeshRenderer>().material.shader.name);
        Assert.True(knight.GetComponentInChildren<ParticleSystem>().isPlaying);
        // The knight's health bar is a root-level active HealthBar object right after the first
        // hit. The reference is kept because that same object must be inactive once the knight
        // dies.
        var bar = Host.Objects.First(o => o.name == "HealthBar" && o.transform.parent == null && o.GetComponent<HealthBar>() != null && o.activeSelf);
        Assert.True(Play.Printed("[sound] EnemySound: Knight_Hit"));
        Play.Do("wait 0.5");
        Assert.Equal("Knight", knight.GetComponentInChildren<SkinnedMeshRenderer>().material.name);
        Assert.Equal(2, bar.GetComponentInChildren<Slider>().value);
        Assert.NotEqual(before, knight.transform.position);

        // Five damage each is enough that all three die or break within the same half second, as
        // the sound checks that follow require.
        Hit(knight, 5);
        Hit(skull, 5);
        Hit(pot, 5);
        Play.Do("wait 0.5");
        Assert.True(Play.Printed("[sound] EnemySound: Knight_Death") && Play.Printed("[sound] EnemySound: Skull_Death") && Play.Printed("[sound] EnemySound: Pot_Break"));
        Assert.False(Play.Part(knight, "Shadow").activeSelf);
        Assert.False(bar.activeSelf);
        Assert.Contains(skull.GetComponentsInChildren<ParticleSystem>(true), p => p.isPlaying);
        Assert.False(Play.Part(pot, "Regular").activeSelf);
        Assert.True(Play.Part(pot, "Breakable").activeSelf);
        Assert.StartsWith("Break", pot.GetComponent<Animator>().state);
        Assert.Contains(Host.Objects, o => o.name == "Coin(Clone)" && Vector3.Distance(o.transform.position, pot.transform.position) < 0.1f);
        float skullHeight = skull.transform.position.y;
        Play.Do("wait 3");
        Assert.True(skull.transform.position.y < skullHeight);
        Assert.False(knight.gameObject.activeSelf);
        Play.Do("wait 2");
        Assert.False(skull.gameObject.activeSelf);
        // Turns off the room's first child and calls OnPlayerEnter directly, replaying the room
        // entry in place without walking out and back in.
        room.transform.GetChild(0).gameObject.SetActive(false);
        room.OnPlayerEnter(hero);
        Assert.Equal(1, decal.color.a);
        Play.Do("wait 1.5");
        Assert.True(decal.color.a < 1);
        Play.NoErrors();
    }

    /// <summary>
    /// Shared prefab asset table, used here for the damage volume prefab.
    /// </summary>
    static Resources_Assets Prefabs() => Example.Prefabs.Assets;
}
