/*
 * Covers room-level features on the "shop36" floor: the boss fight and its portal, pickups and
 * keys, powerups, a shop pedestal and the gauntlet. Tests speed things up with debug key commands
 * and with directly spawned damage volumes. The debug-key test shows that "key 1" drives every
 * active enemy to zero health, and that keys 3, 4 and 5 give a powerup, a key and a coin.
 * Assertions read scene objects, printed log lines, saved prefs and private fields through
 * Play.Field.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 12 to 16: the boss, pickups and keys, powerups, the shop, the gauntlet.</summary>
public class RoomJobTests
{
    /// <summary>
    /// Same damage volume setup as the fight tests' helper, except that the fourth Configure
    /// argument is 1 instead of 0.2; it targets the "Enemy" side with the hero as owner.
    /// </summary>
    static void Hit(Component target, float damage) =>
        Object.Instantiate(Example.Prefabs.Assets.prefabDamageVolume, target.transform.position, Quaternion.identity)
            .Configure(damage, 0, 0.1f, 1f, "Enemy", Play.Hero.gameObject);

    /// <summary>
    /// During the intro the hero is hidden, the boss script is disabled and the name card shows,
    /// and the boss must not move for the first second. The hero then reappears at the
    /// PlayerTeleport point, with boss music and a bar whose maximum is 10. The test waits up to 30
    /// s for both a leap and a slam, then wounds the boss to 4, expects four skulls with the boss
    /// invulnerable, and finally kills it to open the portal.
    /// </summary>
    [Fact]
    public void BossIntroFightMinionsAndDeathOpenThePortal()
    {
        Play.Floor("shop36");
        var room = Play.RoomOf(RoomType.Boss);
        Play.Enter(room, 1);
        var hero = Play.Hero;
        var boss = Play.All<Enemy_Boss_OneEye>().Single(b => b.gameObject.activeInHierarchy);
        Assert.False(hero.gameObject.activeSelf);
        Assert.False(boss.enabled);
        Assert.Equal("One Eye", Play.Find("BossName").GetComponent<TMP_Text>().text);
        var start = boss.transform.position;
        Play.Do("wait 1");
        Assert.Equal(start, boss.transform.position);

        Assert.True(Play.Until(() => hero.gameObject.activeSelf, 4));
        Assert.True(boss.enabled);
        Assert.Equal(Play.Part(room, "PlayerTeleport").transform.position, hero.transform.position);
        Assert.Equal("bossMusic", Play.Find("Music").GetComponent<AudioSource>().clip.name);
        var bar = Play.Find("BossHealthBar").GetComponent<Slider>();
        Assert.Equal(10, bar.maxValue);

        var stats = boss.GetComponent<Stats>();
        bool leapt = false, slammed = false;
        var slam = Play.Part(boss, "Slam");
        Assert.True(Play.Until(() =>
        {
            leapt |= boss.GetComponentInChildren<Animator>().state == "JumpUp";
            slammed |= slam.activeSelf;
            return leapt && slammed;
        }, 30));
        Assert.True(Play.Until(() => !Play.Field<bool>(boss, "jumping")));
        Assert.Equal(1.5f, boss.GetComponent<UnityEngine.AI.NavMeshAgent>().stoppingDistance);
        // A volume is spawned only while the boss is at 10 HP and can be hurt, so the loop does
        // not stack a volume every frame. One 6-point hit takes 10 to 4, under the 5 that ends the
        // wait, and the bar is then compared with 4 to one decimal place.
        Assert.True(Play.Until(() => { if (stats.MinHP == 10 && !stats.Invulnerable) Hit(boss, 6); return stats.MinHP < 5; }, 10));
        Play.Do("wait 0.5");
        Assert.Equal(4, bar.value, 1);
        Assert.True(Play.Until(() => Play.All<Enemy_Skully>().Count(s => s.gameObject.activeInHierarchy) == 4, 5));
        Assert.True(stats.Invulnerable);
        // The first key 1 clears the four skulls while the invulnerable boss stays at 4. Once
        // invulnerability ends, the second key 1 kills the boss, which must spawn the LevelPortal,
        // play the room-clear sound and reopen every door.
        Play.Do("key 1", "wait 2");
        Assert.Equal(4, stats.MinHP);
        Assert.True(Play.Until(() => !stats.Invulnerable, 3));
        Play.Do("wait 1", "key 1");
        Assert.True(Play.Until(() => Play.Find("LevelPortal") != null, 4));
        Assert.True(Play.Printed("[sound] EnvSound: onRoomClear"));
        Assert.False(Play.Closed(room));
        Play.NoErrors();
    }

    /// <summary>
    /// Spawns a coin, a key and a heart one unit up around the hero's start point and walks onto
    /// each in turn. The unhurt hero gets one coin and one key, while the heart stays on the
    /// ground, still tagged Interactable.
    /// </summary>
    [Fact]
    public void CoinsKeysAndHeartsArePickedUpAndKeysOpenLockedDoorsAndChests()
    {
        Play.Floor("shop36");
        var hero = Play.Hero;
        Vector3 at = hero.transform.position;
        Object.Instantiate(Example.Prefabs.Coin, at + new Vector3(-2, 1, 0), Quaternion.identity);
        Object.Instantiate(Example.Prefabs.Key, at + new Vector3(-2, 1, -2), Quaternion.identity);
        var heart = Object.Instantiate(Example.Prefabs.Heart, at + new Vector3(0, 1, -2), Quaternion.identity);
        Walking.WalkTo(at + new Vector3(-2, 0, 0));
        Walking.WalkTo(at + new Vector3(-2, 0, -2));
        Walking.WalkTo(at + new Vector3(0, 0, -2));
        Assert.Equal((1, 1), (hero.Inventory.Coins, hero.Inventory.Keys));
        Assert.Equal("1", Play.Find("Coins").GetComponent<Text>().text);
        Assert.Equal("1", Play.Find("Keys").GetComponent<Text>().text);
        // Right after the pickup, the inventory has already been saved as JSON to PlayerPrefs
        // under "inventory".
        Assert.Contains("\"keys\":1", PlayerPrefs.GetString("inventory"));
        Assert.Equal("Interactable", heart.tag);

        var treasure = Play.RoomOf(RoomType.Treasure);
        var grid = Play.Grid;
        // Finds the single locked door: tagged Interactable, not walled off, and outside the
        // secret room, whose vault door carries the same tag.
        var locked = Play.All<Door>().Single(d => d.tag == "Interactable" && !Play.Part(d, "Wall").activeSelf && d.GetComponentInParent<Room>().roomType != RoomType.Secret);
        var from = locked.GetComponentInParent<Room>();
        Play.Enter(from, 6);
        // Standing in front of the locked door with a key, its collision is still up. Only walking
        // into it spends exactly one key, untags the door and warps the hero to within 5 units of
        // the treasure room.
        Play.Do("key 1", "wait 2");
        Walking.WalkTo(locked.transform.position + locked.transform.forward * 1.5f);
        Assert.True(Play.Part(locked, "Collision").activeSelf);
        int keys = hero.Inventory.Keys;
        Walking.GoThrough(locked);
        Assert.Equal(keys - 1, hero.Inventory.Keys);
        Assert.Equal("Untagged", locked.tag);
        Assert.True(Vector3.Distance(hero.transform.position, treasure.transform.position) < 5);

        Play.Do("key 4");
        keys = hero.Inventory.Keys;
        var chest = treasure.GetComponentInChildren<Chest>();
        // Aims 0.3 units short of the chest, on the line toward the hero, so the walk ends against
        // it; key 4 first adds a key so one is there to spend.
        Walking.WalkTo(chest.transform.position - (chest.transform.position - hero.transform.position).normalized * 0.3f, 3);
        Assert.Equal(keys - 1, hero.Inventory.Keys);
        Assert.Equal("Untagged", chest.tag);
        Assert.True(Play.Printed("Opened Chest!"));
        Play.NoErrors();
    }

    /// <summary>
    /// Takes the treasure room's powerup by walking onto it, then a second one with key 3, giving
    /// two entries in the saved powerup IDs. The expected stats are the base values 1, 2, 4 and 1
    /// plus the summed modifiers of the powerups that have one, and the applied modifier count must
    /// equal how many of them have one.
    /// </summary>
    [Fact]
    public void PowerupsAddTheirStatsOnTopAndShowOnTheHud()
    {
        Play.Floor("shop36");
        var hero = Play.Hero;
        var treasure = Play.RoomOf(RoomType.Treasure);
        var powerup = treasure.GetComponentInChildren<Powerup>();
        var data = Play.Field<Powerup_Data>(powerup, "powerupData");
        hero.transform.position = treasure.transform.position;
        Play.Do("wait 1");
        Walking.WalkTo(powerup.transform.position);
        Assert.Equal("Untagged", powerup.tag);
        // The first pickup shows exactly one icon with the powerup's sprite, plus its text; after
        // 4 s the text is gone and the second powerup has added a second icon.
        Assert.Equal(data.sprite, Host.Objects.Single(o => o.name == "PowerupIcon(Clone)").GetComponent<Image>().sprite);
        Assert.Equal(data.powerupText, Play.Find("PowerupText").GetComponent<Text>().text);
        // Within 0.05 s of taking the key 3 powerup, the hero body shows the hit shader.
        Play.Do("key 3", "wait 0.05");
        Assert.Equal("hitShader", Play.Find("HeroBody").GetComponent<Renderer>().material.shader.name);
        var taken = hero.Inventory.saveData.powerupIDs.Select(id => Example.Prefabs.Assets.powerups[id]).ToList();
        Assert.Equal(2, taken.Count);
        // Sums modifiers with StatModifier's + operator, starting from a default StatModifier.
        var sum = taken.Where(p => p.hasStatModifier).Aggregate(new StatModifier(), (a, p) => a + p.statModifier);
        Assert.Equal(taken.Count(p => p.hasStatModifier), hero.Stats.StatModifierCount);
        Assert.Equal((1 + sum.damage, 2 + sum.attackSpeed, 4 + sum.walkSpeed, 1 + sum.swordSize), (hero.Stats.Damage, hero.Stats.AttackSpeed, hero.Stats.WalkSpeed, hero.Stats.SwordSize));
        Play.Do("wait 4");
        Assert.Null(Play.Find("PowerupText"));
        Assert.Equal(2, Host.Objects.Count(o => o.name == "PowerupIcon(Clone)"));
        Play.NoErrors();
    }

    /// <summary>
    /// The pedestal shows the item's price, and a visit without coins changes nothing. With Price +
    /// 1 coins from key 5, a visit buys the item, leaves exactly one coin, removes the price text
    /// and hides the item within 1.5 s. Leaving and re-entering the shop must not restock it, and a
    /// later visit with a new coin spends nothing.
    /// </summary>
    [Fact]
    public void ShopPedestalSellsItsItemOnceForEnoughCoins()
    {
        Play.Floor("shop36");
        var hero = Play.Hero;
        var shop = Play.RoomOf(RoomType.Shop);
        Play.Enter(shop);
        var pedestal = shop.GetComponentsInChildren<PurchaseItem>().First();
        var item = Play.Field<ItemBase>(pedestal, "spawnedItem");
        void Visit()
        {
            Walking.WalkTo(shop.transform.position, 2);
            Walking.WalkTo(pedestal.transform.position - pedestal.transform.forward * 0.2f, 2);
        }
        Assert.True(item.gameObject.activeSelf);
        Assert.Equal(item.Price.ToString(), pedestal.GetComponentInChildren<TextMesh>().text);
        Visit();
        Assert.True(item.gameObject.activeSelf && pedestal.GetComponentInChildren<TextMesh>() != null);

        // When the item is a heart, the hero is first hurt by half a point from a ground hit
        // volume aimed at the "Player" side, because an unhurt hero leaves hearts on the ground in
        // the pickup test; the wait lets the hurt state pass.
        if (item is Heart) { Object.Instantiate(Example.Prefabs.Assets.prefabDamageVolume_GroundHit, hero.transform.position, Quaternion.identity).Configure(0.5f, 0, 0.1f, 1, "Player", shop.gameObject); Play.Do("wait 1.5"); }
        for (int i = 0; i < item.Price + 1; i++) Play.Do("key 5");
        Visit();
        Assert.Equal(1, hero.Inventory.Coins);
        Assert.Null(pedestal.GetComponentInChildren<TextMesh>());
        Play.Do("wait 1.5");
        Assert.False(item.gameObject.activeSelf);
        Play.Enter(Play.RoomOf(RoomType.Start));
        Play.Enter(shop);
        Assert.False(item.gameObject.activeSelf);
        Play.Do("key 5");
        Visit();
        Assert.Equal(2, hero.Inventory.Coins);
        Play.NoErrors();
    }

    /// <summary>
    /// Walking near the room's middle closes the doors, and within a second the bridge has moved 2
    /// units. Touching the powerup hides the room and loads OtherRealm with two skulls. After key 1
    /// comes a single knight, and after another key 1 the room returns with the hero at the
    /// powerup's spot, a Reward object, and doors open again 2 s later.
    /// </summary>
    [Fact]
    public void GauntletClosesShowsThePowerupThenRunsItsWavesAndRewards()
    {
        Play.Floor("shop36");
        var hero = Play.Hero;
        var room = Play.RoomOf(RoomType.Gauntlet);
        Play.Enter(room);
        var manager = Play.All<GauntletManager>().Single();
        var powerup = manager.GetComponentInChildren<Powerup>(true);
        var bridge = room.GetComponentInChildren<GauntletBridge>();
        Vector3 bridgeAt = bridge.transform.position;
        Assert.True(powerup.gameObject.activeSelf);
        Assert.Null(Play.Find("OtherRealm"));
        Walking.WalkTo(room.transform.position + new Vector3(0.5f, 0, 0.5f), 3);
        Assert.True(Play.Closed(room));
        Play.Do("wait 1");
        // The precision argument 2 means the distance must round to 2.00 at two decimal places,
        // not that it may be off by 2.
        Assert.Equal(2, Vector3.Distance(bridgeAt, bridge.transform.position), 2);
        Walking.WalkTo(powerup.transform.position, 2);
        Assert.False(room.gameObject.activeSelf);
        Assert.NotNull(Play.Find("OtherRealm"));
        Assert.True(Play.Until(() => Play.All<Enemy_Skully>().Count(s => s.gameObject.activeInHierarchy) == 2, 4));
        Assert.Equal(0, Play.All<Enemy_EvilKnight>().Count(s => s.gameObject.activeInHierarchy));
        Play.Do("key 1");
        Assert.True(Play.Until(() => Play.All<Enemy_EvilKnight>().Count(s => s.gameObject.activeInHierarchy) == 1, 15));
        Play.Do("key 1");
        Assert.True(Play.Until(() => room.gameObject.activeSelf, 15));
        Assert.Equal(powerup.transform.position, hero.transform.position);
        Assert.NotNull(Play.Find("Reward"));
        Assert.Null(Play.Find("OtherRealm"));
        Play.Do("wait 2");
        Assert.False(Play.Closed(room));
        Play.NoErrors();
    }
}
