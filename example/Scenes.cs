/*
 * Registers and builds each scene in code. Setup resets Host, builds the prefabs and registers a
 * builder for the menu, the dungeon and each entry of Rooms, reading a room's door count from its
 * scene name. Menu and Dungeon create the UI, managers and camera; Dungeon hands
 * LevelRoomGenerator the room scenes for each type through Fields. Room builds the shell, walls
 * and doors shared by every room, then adds the contents for its type from the Prefabs templates,
 * which Setup builds before any scene is registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Playables;
using UnityEngine.UI;
using UnityStandardAssets.CinematicEffects;
using static Example.Make;

namespace Example
{
    /// <summary>
    /// The scenes in build order: the menu, the dungeon, then one four-door room scene for each
    /// room type and a two-door battle room, named so that LevelRoomGenerator reads them: the
    /// fourth part of a name is the door count and the layout (Cross, or Aside for doors side by side).
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Battle has two entries, so the generator receives both the four-door and the two-door
        /// battle scenes; every other type has one.
        /// </summary>
        public static readonly (RoomType type, string scene)[] Rooms =
        {
            (RoomType.Start, "Room_Start_1_4-C"), (RoomType.Battle, "Room_Battle_1_4-C"), (RoomType.Boss, "Room_Boss_1_4-C"),
            (RoomType.Treasure, "Room_Treasure_1_4-C"), (RoomType.Secret, "Room_Secret_1_4-C"), (RoomType.Shop, "Room_Shop_1_4-C"),
            (RoomType.Gauntlet, "Room_Gauntlet_1_4-C"), (RoomType.Battle, "Room_Battle_2_2-A"),
        };

        /// <summary>Resets the world, builds the prefabs and registers every scene.</summary>
        public static void Setup()
        {
            // The reset comes first, and the prefabs are built before any scene is registered,
            // because room builders read Prefabs when they run.
            Host.Reset();
            Host.Build(Prefabs.Build);
            Host.RegisterScene("Menu", Menu);
            Host.RegisterScene("Dungeon", Dungeon);
            // "Room_Battle_2_2-A" splits on '_' into Room, Battle, 2 and 2-A; the first character
            // of the fourth part, '2', minus '0' gives 2 doors, and the "4-C" names give 4. Each
            // lambda captures its own type and scene.
            foreach (var (type, scene) in Rooms) Host.RegisterScene(scene, () => Room(type, scene.Split('_')[3][0] - '0'));
        }

        /// <summary>
        /// Makes a SceneField whose sceneName is set through Set.
        /// </summary>
        static SceneField Field(string scene) => Set(new SceneField(), "sceneName", scene);

        static void Menu()
        {
            UI("MenuCanvas").Add<Canvas>();
            var background = Obj("Background");
            background.Mesh<MeshRenderer>("MenuBackground");
            // The background texture scrolls at 0.05 along x.
            var scroll = background.Add<ScrollTexture>("speed", new Vector2(0.05f, 0));
            var character = Obj("Character").Add<Animator>();
            var fade = UI("Fade").Image("Fade");
            // The fade image starts fully transparent and disabled.
            fade.color = new Color(0, 0, 0, 0);
            fade.enabled = false;
            var seed = UI("Seed");
            // Seed carries both InputField and TMP_InputField. StartMenu gets the TMP one, which
            // the type command also writes to.
            seed.Add<InputField>();
            var input = seed.Add<TMP_InputField>();
            var menu = Obj("StartMenu").Add<StartMenu>("image", fade, "characterAnimator", character, "scrollTexture", scroll, "inputField", input);
            // Start calls StartGame on StartMenu; Mute toggles between its SoundOn and SoundOff
            // sprites.
            UI("Start").Button(menu, "StartGame");
            var mute = UI("Mute");
            mute.Image("SoundOn");
            mute.Add<Button>();
            mute.Add<UI_MuteSound>("Sprite_On", Art<Sprite>("SoundOn"), "Sprite_Off", Art<Sprite>("SoundOff"));
        }

        static GameObject Cell(string name, Transform parent)
        {
            // An inactive template whose Label child comes first, followed by the inactive Door0
            // to Door3; Commands.Grid maps the doors in that order to < ^ > v.
            var cell = UI(name, parent, false);
            var image = cell.Image("Cell");
            var label = UI("Label", cell.transform).Add<Text>();
            var doors = Enumerable.Range(0, 4).Select(k => UI("Door" + k, cell.transform, false).Image("CellDoor")).ToArray();
            cell.Add<DrawGenerationDebugData>("image", image, "text", label, "doorImages", doors);
            return cell;
        }

        static void Dungeon()
        {
            var generator = Obj("Generator");
            var splash = UI("Splash", generator.transform);
            splash.Add<Canvas>();
            UI("Progress", splash.transform).Add<Slider>();

            var minimap = UI("MiniMap");
            // Minimap cells are 20 units and debug cells 60. Each view gets its own Cell template,
            // placed beside its grid rather than in it.
            var mapGrid = UI("Grid", minimap.transform).Add<GridLayoutGroup>("cellSize", new Vector2(20, 20));
            minimap.Add<LevelMiniMap>("gridLayout", mapGrid, "dataTemplate", Cell("Cell", minimap.transform).GetComponent<DrawGenerationDebugData>());
            var debug = UI("GenerationDebug");
            var debugGrid = UI("Grid", debug.transform).Add<GridLayoutGroup>("cellSize", new Vector2(60, 60));
            debug.Add<DrawGenerationDebug>("gridLayout", debugGrid, "dataTemplate", Cell("Cell", debug.transform).GetComponent<DrawGenerationDebugData>());

            // Treasure rooms number exactly one; Secret, Gauntlet and Shop rooms number zero or
            // one.
            var limits = new[] { RoomType.Treasure, RoomType.Secret, RoomType.Gauntlet, RoomType.Shop }
                .Select(t => new LevelDataGenerator.SpecialRoomLimit { type = t, minSegments = t == RoomType.Treasure ? 1 : 0, maxSegments = 1 }).ToList();
            // spawnDistance is 36, the minimap listens to every room, and each type field gets the
            // scenes that Rooms lists for that type.
            generator.Add<LevelRoomGenerator>("spawnDistance", 36f, "globalRoomListeners", new[] { minimap },
                "start", Fields(RoomType.Start), "battle", Fields(RoomType.Battle), "boss", Fields(RoomType.Boss), "gauntlet", Fields(RoomType.Gauntlet),
                "secret", Fields(RoomType.Secret), "treasure", Fields(RoomType.Treasure), "shop", Fields(RoomType.Shop));
            // On a 7 by 7 grid with sensitivity 2, the generator, the minimap and the debug view
            // all receive the room data.
            generator.Add<LevelDataGenerator>("gridSize", new IntVector2(7, 7), "specialRooms", limits, "specialRoomSensitivity", 2,
                "roomDataRecievers", new[] { generator, minimap, debug });

            // These three helpers are public and build objects independent of the dungeon's own.
            Sound();
            ScreenFade();
            CameraRig();

            var demo = UI("DemoNotification");
            demo.Add<Text>().text = "Thanks for playing the demo!";
            demo.Add<DemoNotification>();
        }

        public static SoundManager Sound()
        {
            var sound = Obj("SoundManager");
            // Five sources in fixed order; index 4 is the music, which alone loops.
            var sources = new[] { "PlayerSound", "PlayerSoundMinimal", "EnvSound", "EnemySound", "Music" }.Select(n => Obj(n, sound.transform).Audio()).ToArray();
            sources[4].loop = true;
            return sound.Add<SoundManager>("playerSound", sources[0], "playerSoundMinimal", sources[1], "environmentSound", sources[2], "enemySound", sources[3], "music", sources[4]);
        }

        public static void ScreenFade()
        {
            var fade = UI("ScreenFade");
            fade.Add<Canvas>();
            // The screen fade starts opaque black.
            fade.Image("Fade").color = new Color(0, 0, 0, 1);
            fade.Add<ScreenFadeManager>();
        }

        public static CameraManager CameraRig()
        {
            var rig = Obj("CameraRig");
            // The main camera sits at (0, 12, -8), pitched 55 degrees down.
            var camera = Obj("Main Camera", rig.transform, 0, 12, -8, tag: "MainCamera");
            camera.transform.localRotation = Quaternion.Euler(55, 0, 0);
            camera.Add<Camera>();
            var brain = camera.Add<CinemachineBrain>();
            // Colour grading is present but disabled.
            camera.Add<TonemappingColorGrading>().enabled = false;
            var main = Obj("CM Main", rig.transform).Add<CinemachineVirtualCamera>();
            main.gameObject.Add<CinemachineBasicMultiChannelPerlin>();
            // Swing starts inactive, and Swing and Hit have priority 0, so CM Main keeps its
            // default priority over them.
            var swing = Obj("CM Swing", rig.transform, active: false).Add<CinemachineVirtualCamera>("m_Priority", 0);
            var hit = Obj("CM Hit", rig.transform).Add<CinemachineVirtualCamera>("m_Priority", 0);
            return rig.Add<CameraManager>("mainCamera", main, "swingCamera", swing, "hitCamera", hit, "brain", brain);
        }

        static SceneField[] Fields(RoomType type) => Rooms.Where(r => r.type == type).Select(r => Field(r.scene)).ToArray();

        // ---- rooms ---------------------------------------------------------------------------

        /// <summary>
        /// A 12 by 12 room: child 0 shows while the hero is inside, child 1 holds what reacts to the
        /// room. Door slots: Left -x, Forward +z, Right +x, Back -z, each facing into the room; a
        /// two-door room has only Left and Forward, and walls where the others would be.
        /// </summary>
        public static void Room(RoomType type, int doorCount = 4)
        {
            // A two-door battle room is named "Room_Battle_2Doors" and a four-door start room
            // "Room_Start"; every room root is tagged "Room".
            var root = Obj("Room_" + type + (doorCount < 4 ? "_" + doorCount + "Doors" : ""), tag: "Room");
            // The 12 by 4 by 12 trigger, centred at y 2, covers the floor up to height 4.
            var trigger = root.Box(12, 4, 12, 2, true);
            var inside = Obj("Inside", root.transform);
            Obj("Light", inside.transform).Mesh<MeshRenderer>("Light");
            var objects = Obj("Objects", root.transform);
            var decor = Obj("Decor", root.transform);
            decor.Add<BatchChildren>();
            Obj("Floor", decor.transform).Mesh<MeshRenderer>("Floor").gameObject.AddComponent<MeshCollider>();
            // Eight walls, each 5 long and 1 thick, sit 5.5 out on every side at ±3.5 along it, so
            // a side's two walls cover 1 to 6 and -6 to -1 and leave a gap from -1 to 1 for a
            // door. The walls are 3 tall and centred at 1.5.
            foreach (var (x, z, sx, sz) in new[] { (-3.5f, 5.5f, 5f, 1f), (3.5f, 5.5f, 5f, 1f), (-3.5f, -5.5f, 5f, 1f), (3.5f, -5.5f, 5f, 1f),
                (5.5f, -3.5f, 1f, 5f), (5.5f, 3.5f, 1f, 5f), (-5.5f, -3.5f, 1f, 5f), (-5.5f, 3.5f, 1f, 5f) })
                Obj("Wall", decor.transform, x, 0, z).Box(sx, 3, sz, 1.5f);
            // Two-door rooms fill the +x and -z gaps with 2-wide blocks, where Right and Back
            // would stand.
            if (doorCount == 2)
                foreach (var (x, z, sx, sz) in new[] { (5.5f, 0f, 1f, 2f), (0f, -5.5f, 2f, 1f) })
                    Obj("Wall", decor.transform, x, 0, z).Box(sx, 3, sz, 1.5f);

            // Each door stands 5 out, turned to face the centre: Left at x -5 with yaw 90 faces
            // +x, and Back at z -5 with yaw 0 faces +z. Right and Back are null in two-door rooms.
            var doors = new Room.Doors
            {
                Left = Door("Door_Left", objects.transform, -5, 0, 90),
                Forward = Door("Door_Forward", objects.transform, 0, 5, 180),
                Right = doorCount == 4 ? Door("Door_Right", objects.transform, 5, 0, -90) : null,
                Back = doorCount == 4 ? Door("Door_Back", objects.transform, 0, -5, 0) : null,
            };
            var room = root.Add<Room>("roomType", type, "doors", doors, "boxCollider", trigger);
            Transform o = objects.transform;

            switch (type)
            {
                case RoomType.Start:
                    var spots = Obj("SafeSpots", o);
                    Obj("Spot1", spots.transform, 1, 0, 3);
                    Obj("Spot2", spots.transform, 3, 0, 1);
                    // The pit at (3, 0, 3) is a trigger that deals 0.5 to "Player" and teleports
                    // it to a SafeSpots child.
                    var pit = Obj("Pit", o, 3, 0, 3, tag: "DamageVolume");
                    pit.Box(1.5f, 1, 1.5f, 0.5f, true);
                    pit.Add<DamagePit>("damage", 0.5f, "targetTag", "Player", "teleportLocations", spots);
                    break;
                case RoomType.Battle:
                    var decal = Obj("Decal", inside.transform);
                    decal.Add<DecalDestroyer>("fadeTime", 1f);
                    // The splat gets a new Material copied from the cached Decal one rather than
                    // the shared instance.
                    Obj("Splat", decal.transform).AddComponent<MeshRenderer>().material = new Material(Art<Material>("Decal"));
                    Spawner("Spawner_Knight", o, -2, 2, Prefabs.Knight);
                    Spawner("Spawner_Skull", o, 2, 2, Prefabs.Skull);
                    var pot = Pot(o, -3, -3);
                    // Stops the pot's box from colliding with the room's own trigger.
                    pot.Add<IgnoreCollisions>("colliderOne", pot.GetComponent<BoxCollider>(), "colliderTwo", trigger);
                    Obj("LootPoint", o).Add<LootSpawnPoint>();
                    Obj("ClearedBanner", o, 0, 0, -3).Add<EnableOnRoomClear>().gameObject.Mesh<MeshRenderer>("Banner");
                    // The barrel has a 50 chance of being enabled.
                    Obj("Barrel", o, 4, 0, -4).Add<EnableOnChance>("chance", 50f).gameObject.Mesh<MeshRenderer>("Barrel");
                    // The torches add Flame objects centred on themselves.
                    Obj("Torches", o, 0, 2, 4).Add<AddSubObjects>("AddableSubObjects", new[] { Prefabs.Flame }, "centerToObject", true);
                    break;
                case RoomType.Boss:
                    var spawner = Obj("BossSpawner", o, 0, 0, 2);
                    // The spawner sits at z 2 with a 3-second director, and its boss health bar
                    // starts inactive.
                    spawner.Add<PlayableDirector>("duration", 3f);
                    var bar = UI("BossHealthBar", spawner.transform, false);
                    var slider = bar.Add<Slider>();
                    var group = bar.Add<CanvasGroup>();
                    bar.Add<HealthBarBoss>("slider", slider, "canvasGroup", group);
                    var name = UI("BossName", spawner.transform).Add<TextMeshProUGUI>();
                    var point = Obj("SpawnPoint", spawner.transform);
                    // A local z of -5 under the spawner puts the player teleport at z -3 within
                    // Objects.
                    var teleport = Obj("PlayerTeleport", spawner.transform, 0, 0, -5);
                    spawner.Add<BossSpawner>("playerTeleportLocation", teleport.transform, "spawnBoss", Prefabs.Boss, "bossSpawnPoint", point.transform, "nameText", name);
                    // The portal is an Interactable trigger at the far side of the room.
                    var portal = Obj("LevelPortal", o, 0, 0, 4, tag: "Interactable");
                    portal.Box(1.5f, 2, 1.5f, 1, true);
                    portal.Add<LevelPortal>();
                    break;
                case RoomType.Treasure:
                    // The treasure room gives its powerup for free, at (0, 0, 1).
                    Prefabs.PowerupItem("Powerup", o, 0).transform.localPosition = new Vector3(0, 0, 1);
                    Chest(o, 3, 3);
                    break;
                case RoomType.Secret:
                    var random = Obj("RandomObjects", o);
                    Obj("Shrine", random.transform, 0, 0, 2).Mesh<MeshRenderer>("Shrine");
                    Chest(random.transform, 0, 3.5f).name = "SecretChest";
                    // OnValidate is called directly once the shrine and chest exist under
                    // RandomObjects.
                    random.Add<EnableRandomRoomObject>().OnValidate();
                    Obj("Bonus", o, -3, 0, 3).Add<EnableOnChance>("chance", 50f).gameObject.Mesh<MeshRenderer>("Bonus");
                    // The vault door comes from the same Door builder but stays outside
                    // Room.Doors, and carries SetDoor.
                    var vault = Door("VaultDoor", o, 3, 3, 180);
                    vault.gameObject.Add<SetDoor>();
                    break;
                case RoomType.Shop:
                    for (int i = 0; i < 3; i++)
                    {
                        // The pedestals stand at x -2.5, 0 and 2.5 and z 2.5, tagged Interactable
                        // with a solid box; each one offers a heart, a key or a shop powerup.
                        var pedestal = Obj("Pedestal" + (i + 1), o, -2.5f + 2.5f * i, 0, 2.5f, tag: "Interactable");
                        pedestal.Box(1, 1, 1, 0.5f);
                        Obj("Price", pedestal.transform, 0, 1.5f, 0).Add<TextMesh>();
                        Obj("Sign", pedestal.transform, 0, 1.2f, 0).Mesh<SpriteRenderer>("Coin");
                        pedestal.Add<PurchaseItem>("spawnableItems", new ItemBase[] { Prefabs.Heart.GetComponent<ItemBase>(), Prefabs.Key.GetComponent<ItemBase>(), Prefabs.ShopPowerup.GetComponent<ItemBase>() });
                    }
                    break;
                case RoomType.Gauntlet:
                    var manager = Obj("Gauntlet", o);
                    manager.Box(2, 2, 2, 1, true);
                    Prefabs.PowerupItem("Powerup", manager.transform, 0);
                    var realm = Obj("OtherRealm", manager.transform);
                    realm.Add<NavMeshSurface>();
                    Obj("Arena", realm.transform).Mesh<MeshRenderer>("Arena");
                    // Waves start inactive, and their spawners are not room-based. Wave one is two
                    // skulls and wave two one knight, handed to GauntletManager in that order.
                    var wave1 = Obj("Wave1", realm.transform, active: false);
                    Spawner("Wave1_Skull1", wave1.transform, -3, 3, Prefabs.Skull, false);
                    Spawner("Wave1_Skull2", wave1.transform, 3, 3, Prefabs.Skull, false);
                    var wave2 = Obj("Wave2", realm.transform, active: false);
                    Spawner("Wave2_Knight", wave2.transform, 0, -3, Prefabs.Knight, false);
                    var reward = Obj("Reward", manager.transform, 0, 0, 2);
                    reward.Mesh<MeshRenderer>("Reward");
                    manager.Add<GauntletManager>("otherRealm", realm, "reward", reward, "waves", new[] { wave1.transform, wave2.transform });
                    var bridge = Obj("Bridge", o, 0, 0, -3);
                    bridge.Mesh<MeshRenderer>("Bridge");
                    // The bridge has a closed offset of 2.
                    bridge.Add<GauntletBridge>("closedOffset", 2f);
                    break;
            }
        }

        /// <summary>
        /// The root is turned by yaw, so local +z points into the room: WalkPoint at z 2 lies
        /// inside, while Teleport and Center at z -0.6 lie toward the wall. The root's box starts
        /// disabled, Lock, Collision and Wall start inactive, and the Frame holds a 1-second
        /// DoorOpen clip.
        /// </summary>
        public static Door Door(string name, Transform parent, float x, float z, float yaw)
        {
            var d = Obj(name, parent, x, 0, z).Turn(yaw);
            d.Box(2, 2.5f, 0.4f, 1.25f, cz: 0.4f).enabled = false;
            var frame = Obj("Frame", d.transform);
            frame.Add<Animation>().AddClip(new AnimationClip { length = 1 }, "DoorOpen");
            Obj("Leaf", frame.transform).Mesh<MeshRenderer>("Door");
            var lockObject = Obj("Lock", d.transform, active: false);
            lockObject.Mesh<MeshRenderer>("Lock");
            var collision = Obj("Collision", d.transform, active: false);
            collision.Box(2, 2.5f, 0.4f, 1.25f);
            var wall = Obj("Wall", d.transform, active: false);
            wall.Box(2.5f, 3, 0.6f, 1.5f);
            wall.Mesh<MeshRenderer>("Wall");
            Obj("Arrow", d.transform, 0, 2.6f, 0.5f).AddComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.8f);
            var teleport = Obj("Teleport", d.transform, 0, 0, -0.6f, tag: "Interactable");
            teleport.Box(2, 2, 0.8f, 1, true);
            teleport.Add<TeleportVolume>();
            var center = Obj("Center", d.transform, 0, 0, -0.6f);
            var walk = Obj("WalkPoint", d.transform, 0, 0, 2);
            return d.Add<Door>("gameObjectLock", lockObject, "gameObjectCollision", collision, "wall", wall, "center", center.transform, "walkPoint", walk.transform);
        }

        static void Spawner(string name, Transform parent, float x, float z, EnemyBase template, bool roomBased = true)
        {
            // Spawners sit 1 above the floor, each with a SpawnEffect child.
            var go = Obj(name, parent, x, 1, z);
            Particles("SpawnEffect", go.transform);
            go.Add<EnemySpawner>("enemyTemplate", template, "roomBased", roomBased);
        }

        static GameObject Pot(Transform parent, float x, float z)
        {
            // The pot is tagged "Enemy" with 1 HP and always drops a Coin. Its Regular mesh shows,
            // and Breakable starts inactive.
            var pot = Obj("Pot", parent, x, 0, z, tag: "Enemy");
            pot.Box(0.8f, 1, 0.8f, 0.5f);
            pot.Add<Rigidbody>();
            pot.Add<Animator>();
            pot.Audio();
            var regular = Obj("Regular", pot.transform);
            regular.Mesh<MeshRenderer>("Pot");
            var broken = Obj("Breakable", pot.transform, active: false);
            broken.Mesh<MeshRenderer>("PotShards");
            pot.Add<Stats>("maxHP", 1f);
            pot.Add<DamageFeedback>("hitSounds", new[] { Art<AudioClip>("Pot_Hit") }, "deathSound", Art<AudioClip>("Pot_Break"));
            pot.Add<DamageEffect_DropItem>("droppableObjects", new[] { Prefabs.Coin }, "dropChance", 100f);
            pot.Add<Pot>("Breakable", broken, "Regular", regular);
            return pot;
        }

        static GameObject Chest(Transform parent, float x, float z)
        {
            // A chest is a solid 1.2 by 1 by 0.8 box carrying the Chest mesh and component.
            var chest = Obj("Chest", parent, x, 0, z);
            chest.Box(1.2f, 1, 0.8f, 0.5f);
            chest.Mesh<MeshRenderer>("Chest");
            chest.Add<Chest>();
            return chest;
        }
    }
}
