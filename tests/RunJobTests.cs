/*
 * Covers a run across floors and its global states: the level portal, death and the game-over
 * menu, pausing, the damage pit, debug keys and small scene helpers, all starting from the
 * "shop36" floor. HitHero hurts the hero through a damage volume aimed at the "Player" side and
 * owned by the start room. Floor turns the room grid into strings of type and doors so that two
 * floors can be compared.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 17 to 22: the next floor, death and game over, pause, the damage pit, debug keys, scene helpers.</summary>
public class RunJobTests
{
    static void HitHero(float damage) =>
        Object.Instantiate(Example.Prefabs.Assets.prefabDamageVolume, Play.Hero.transform.position, Quaternion.identity)
            .Configure(damage, 0, 0.1f, 1, "Player", Play.RoomOf(RoomType.Start).gameObject);

    /// <summary>
    /// Each room becomes its type, a colon and its four door flags as 1 or 0, in the row-major
    /// order in which Cast enumerates a two-dimensional array; equal arrays mean the same layout.
    /// </summary>
    static string[] Floor() => Play.Grid.Cast<RoomData>().Select(r => r.roomType + ":" + string.Concat(r.doors.Select(d => d ? 1 : 0))).ToArray();

    /// <summary>
    /// Before the portal the hero gets a key, two coins and a powerup, and loses half a point. The
    /// boss dies to key 1 pressed whenever it can be hurt. Eleven seconds after walking into the
    /// portal, the level pref is 1 and the seed is kept as "SHOP36". The layout also differs,
    /// health, coins, keys, modifiers and the one icon carry over, and battle knights have 4.5 max
    /// HP.
    /// </summary>
    [Fact]
    public void PortalLeadsToATougherFloorOfTheSameSeedCarryingTheHeroOver()
    {
        Play.Floor("shop36");
        var first = Floor();
        Play.Do("key 4", "key 5", "key 5", "key 3");
        HitHero(0.5f);
        Play.Do("wait 1.5");
        int powerups = Play.Hero.Stats.StatModifierCount;
        Assert.Null(Play.Find("DemoNotification"));

        var boss = Play.RoomOf(RoomType.Boss);
        Play.Enter(boss, 1);
        Assert.True(Play.Until(() => Play.Hero.gameObject.activeSelf, 5));
        var stats = Play.All<Enemy_Boss_OneEye>().Single(b => b.gameObject.activeInHierarchy).GetComponent<Stats>();
        // Presses key 1 only while the boss can be hurt, as in the boss test's phases, until its
        // health reaches zero or the 10 s run out.
        Assert.True(Play.Until(() => { if (!stats.Invulnerable) Play.Do("key 1"); return stats.MinHP <= 0; }, 10));
        Assert.True(Play.Until(() => Play.Find("LevelPortal") != null, 4));
        Walking.WalkTo(Play.Find("LevelPortal").transform.position, 4);
        Play.Do("wait 11");

        Assert.Equal(1, PlayerPrefs.GetInt("lv"));
        Assert.Equal("SHOP36", PlayerPrefs.GetString("Seed"));
        Assert.NotEqual(first, Floor());
        var hero = Play.Hero;
        Assert.Equal(2.5f, hero.Stats.MinHP);
        Assert.Equal((2, 1), (hero.Inventory.Coins, hero.Inventory.Keys));
        Assert.Equal(powerups, hero.Stats.StatModifierCount);
        Assert.Equal(1, Host.Objects.Count(o => o.name == "PowerupIcon(Clone)"));
        Assert.NotNull(Play.Find("DemoNotification"));
        Play.Enter(Play.All<Room>().First(r => r.roomType == RoomType.Battle), 6);
        Assert.All(Play.All<Enemy_EvilKnight>().Where(k => k.gameObject.activeInHierarchy), k => Assert.Equal(4.5f, k.GetComponent<Stats>().MaxHP));
        Play.NoErrors();
    }

    /// <summary>
    /// After 5 damage, against the 3 the hero starts with, the hero script is disabled and the
    /// death animation plays. The defeat sounds and an analytics line with the run's counters are
    /// printed. The death camera takes priority 200 with a 3-second default blend, and stick input
    /// no longer moves the hero. By 3 s in, saturation is 0 to two decimals, the HUD is hidden, and
    /// the game-over menu shows the seed with Restart usable.
    /// </summary>
    [Fact]
    public void DeathStopsTheHeroPlaysItsEffectsReportsAndOffersRestartAndMenu()
    {
        Play.Floor("shop36");
        var hero = Play.Hero;
        Play.Do("key 5");
        HitHero(5);
        Play.Do("wait 0.1");
        Assert.False(hero.enabled);
        Assert.False(Player.isAlive);
        Assert.Equal("Death", hero.GetComponentInChildren<Animator>().state);
        Assert.True(Play.Printed("[sound] EnvSound: sound_Defeat") && Play.Printed("[sound] Music: defeatMusic"));
        Assert.True(Play.Printed("[analytics] PlayerDeath {time: 0, coins: 1, keys: 0, powerups: 0, level: 0, seed: SHOP36}"));
        Assert.Equal(200, Play.Find("DeathCamera").GetComponent<Cinemachine.CinemachineVirtualCamera>().m_Priority);
        Assert.Equal(3, Play.All<Cinemachine.CinemachineBrain>().Single().m_DefaultBlend.m_Time);
        Assert.Null(Play.Find("Controls"));
        Play.Do("stick 1 0", "wait 0.5", "stick 0 0");
        Assert.Equal(Vector3.zero, hero.transform.position);
        Play.Do("wait 2.5");
        Assert.True(Play.Printed("[ads] Unity Ads: no ad to show"));
        Assert.Equal(0, Play.All<UnityStandardAssets.CinematicEffects.TonemappingColorGrading>().Single().colorGrading.basics.saturation, 2);
        Assert.Equal(0, Play.Part(hero, "HUD").GetComponent<CanvasGroup>().alpha);
        var menu = Play.Find("GameOverMenu");
        Assert.Equal("SHOP36", menu.GetComponentInChildren<TMP_Text>().text);
        Assert.True(menu.GetComponent<CanvasGroup>().alpha > 0.5f);
        Assert.True(Play.Find("Restart").GetComponent<Button>().interactable);

        // Restart loads Dungeon a second time with a new 8-character seed. A second death followed
        // by MainMenu brings the Menu scene's load count to 2, the first load coming from
        // Play.Menu.
        Play.Do("press Restart", "wait 11");
        Assert.Equal(2, Play.Loaded("Dungeon"));
        Assert.NotEqual("SHOP36", PlayerPrefs.GetString("Seed"));
        Assert.Equal(8, PlayerPrefs.GetString("Seed").Length);
        Assert.True(Player.isAlive);
        HitHero(5);
        Play.Do("wait 4", "press MainMenu", "wait 1");
        Assert.Equal(2, Play.Loaded("Menu"));
        Play.NoErrors();
    }

    /// <summary>
    /// Pausing sets timeScale to 0, hides the controls and shows the pause menu, and a second of
    /// stick input leaves the hero where it stood. Resume undoes all three. Once a 5-point hit has
    /// killed the hero, pausing does nothing: timeScale stays 1 and no menu appears.
    /// </summary>
    [Fact]
    public void GoingToTheBackgroundPausesUnlessDeadAndResumeResumes()
    {
        Play.Floor("shop36");
        Play.Do("pause");
        Assert.Equal(0, Time.timeScale);
        Assert.Null(Play.Find("Controls"));
        Assert.NotNull(Play.Find("PauseMenu"));
        var hero = Play.Hero.transform.position;
        Play.Do("stick 1 0", "wait 1", "stick 0 0");
        Assert.Equal(hero, Play.Hero.transform.position);
        Play.Do("press Resume");
        Assert.Equal(1, Time.timeScale);
        Assert.NotNull(Play.Find("Controls"));
        Assert.Null(Play.Find("PauseMenu"));
        HitHero(5);
        Play.Do("wait 0.5", "pause");
        Assert.Equal(1, Time.timeScale);
        Assert.Null(Play.Find("PauseMenu"));
    }

    /// <summary>
    /// Steers the hero diagonally into the start room's pit. The fall costs half a point, and
    /// within 2 s the hero is placed exactly on the SafeSpots child nearest where it stood after
    /// falling. While invulnerable, a second walk in costs nothing but still moves the hero away
    /// from the pit. After a 1.5 hit takes it from 2.5 to 1, the next fall leaves 0.5 and the hero
    /// stays within a unit of the pit.
    /// </summary>
    [Fact]
    public void PitHurtsAndWarpsTheHeroToTheNearestSafeSpot()
    {
        Play.Floor("shop36");
        var start = Play.RoomOf(RoomType.Start);
        var pit = start.GetComponentInChildren<DamagePit>();
        var hero = Play.Hero;
        // Walking back out as soon as control returns still ends at the safe spot.
        Play.Do("stick 0.7 0.7", "wait 1.1", "stick 0 0", "stick -1 0", "wait 0.4", "stick 0 0");
        Assert.Equal(2.5f, hero.Stats.MinHP);
        Vector3 fell = hero.transform.position;
        Assert.True(Vector3.Distance(fell, pit.transform.position) > 1.5f);
        Play.Do("wait 2");
        // Enumerating a Transform yields its direct children, so the candidates are the SafeSpots
        // children, ranked by distance from the spot where the hero stood after falling.
        var nearest = Play.Part(start, "SafeSpots").transform.Cast<Transform>().OrderBy(t => Vector3.Distance(t.position, fell)).First();
        Assert.Equal(nearest.position, hero.transform.position);

        hero.Stats.SetInvulnerable(1, true);
        Walking.WalkTo(pit.transform.position, 3);
        Assert.Equal(2.5f, hero.Stats.MinHP);
        Play.Do("wait 2.5");
        Assert.NotEqual(pit.transform.position, hero.transform.position);
        Assert.True(Vector3.Distance(hero.transform.position, pit.transform.position) > 1.5f);
        Assert.Equal(2.5f, hero.Stats.MinHP);

        HitHero(1.5f);
        Play.Do("wait 1.5");
        Walking.WalkTo(pit.transform.position, 3);
        Play.Do("wait 2");
        Assert.Equal(0.5f, hero.Stats.MinHP);
        Assert.True(Vector3.Distance(hero.transform.position, pit.transform.position) < 1);
        Play.NoErrors();
    }

    /// <summary>
    /// Keys 3, 4 and 5 each give one powerup, one key and one coin. Key 2 adds entries to the start
    /// room's private roomObjects list, read by reflection. In the battle room, key 1 drives every
    /// active enemy's health to zero or below and breaks that room's pots only.
    /// </summary>
    [Fact]
    public void DebugKeysHitRestartTheRoomAndGivePowerupsKeysAndCoins()
    {
        Play.Floor("shop36");
        var hero = Play.Hero;
        Play.Do("key 3", "key 4", "key 5");
        Assert.Single(hero.Inventory.saveData.powerupIDs);
        Assert.Equal((1, 1), (hero.Inventory.Keys, hero.Inventory.Coins));
        var start = Play.RoomOf(RoomType.Start);
        int before = Play.Field<System.Collections.IList>(start, "roomObjects").Count;
        Play.Do("key 2");
        Assert.True(Play.Field<System.Collections.IList>(start, "roomObjects").Count > before);
        var battle = Play.All<Room>().First(r => r.roomType == RoomType.Battle);
        Play.Enter(battle, 6);
        Play.Do("key 1", "wait 0.2");
        Assert.All(Play.All<EnemyBase>().Where(e => e.gameObject.activeInHierarchy), e => Assert.True(e.GetComponent<Stats>().MinHP <= 0));
        // Each pot keeps its Regular part exactly when it lies outside the battle room, which
        // shows key 1 breaks only the current room's pots.
        Assert.All(Play.All<Pot>(), p => Assert.Equal(p.GetComponentInParent<Room>() != battle, Play.Part(p, "Regular").activeSelf));
        Play.NoErrors();
    }

    /// <summary>
    /// Pressing the seed field fires its event, and typing a seed then Start spawns the hero. On
    /// the next frame its model is about 9 units up, to one decimal, with the shadow under it on x.
    /// The test then checks torch flames on their anchor, static batching of the decor, that a pot
    /// taken out of the room enters no room trigger, the vault's lock, a coin's randomised pitch,
    /// and step and roll sounds sent to the models.
    /// </summary>
    [Fact]
    public void SceneHelpersEachDoTheirOneThing()
    {
        Play.Menu();
        bool pressed = false;
        Play.Find("Seed").GetComponent<InputField>().OnPressedEvent += () => pressed = true;
        Play.Do("press Seed");
        Assert.True(pressed);
        Play.Do("type shop36", "press Start");
        Assert.True(Play.Until(() => Play.Hero != null, 5));
        Host.Frame();
        var hero = Play.Hero;
        var shadow = Play.Part(hero, "Shadow").transform;
        var model = Play.Part(hero, "HeroModel").transform;
        Assert.Equal(9, model.position.y, 1);
        Assert.Equal(model.position.x, shadow.position.x, 3);
        Play.Do("wait 9");

        var battle = Play.All<Room>().First(r => r.roomType == RoomType.Battle);
        var torches = Play.Part(battle, "Torches").transform;
        Assert.Equal(torches.position, Play.Part(torches, "Flame(Clone)").transform.position);
        Assert.All(Play.Part(battle, "Decor").GetComponentsInChildren<MeshRenderer>(), r => Assert.True(r.isPartOfStaticBatch));
        var pot = battle.GetComponentInChildren<Pot>();
        var triggers = pot.gameObject.AddComponent<TriggerLog>();
        pot.transform.SetParent(null);
        Play.Do("wait 0.1");
        // Within 0.1 s of being unparented, the pot must not have entered a trigger bearing the
        // battle room's name.
        Assert.DoesNotContain(battle.name, triggers.Entered);
        var vault = Play.RoomOf(RoomType.Secret).GetComponentsInChildren<SetDoor>().Single();
        Assert.Equal("Interactable", vault.tag);
        Assert.True(Play.Part(vault, "Lock").activeSelf);

        var coin = Object.Instantiate(Example.Prefabs.Coin, new Vector3(50, 0, 50), Quaternion.identity);
        Assert.InRange(coin.GetComponent<AudioSource>().pitch, 0.9f, 1.1f);
        // Together with the range check, a pitch other than exactly 1 shows the coin's pitch was
        // drawn between 0.9 and 1.1 rather than left at its default.
        Assert.NotEqual(1, coin.GetComponent<AudioSource>().pitch);

        Play.Enter(battle, 6);
        Play.Do("send KnightModel Step", "send HeroModel StepLeft", "send HeroModel Roll");
        Assert.True(Play.Printed("[sound] Knight(Clone): Knight_Step"));
        Assert.True(Play.Printed("[sound] PlayerSoundMinimal: playerSteps_"));
        Assert.True(Play.Printed("[sound] PlayerSound: playerRolls_"));
        Play.NoErrors();
    }
}
