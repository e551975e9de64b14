/*
 * Builds each template object once, for scenes to place later. Build creates a holder kept across
 * scene loads and makes the particles, damage volumes and pickups first. Enemies and the player
 * come next, because they refer to those earlier objects. Build then fills a Resources_Assets
 * instance with placeholder art by field name and with the built prefabs, loads the powerup data
 * files and registers the instance under "Assets". The static fields hold the templates and stay
 * null until Build has run, and Scenes reads them while it builds rooms.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Cinemachine;
using RootMotion.FinalIK;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using static Example.Make;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// The prefabs the editor would hold, under an inactive holder that scene loads keep, and the
    /// Assets resource that names them.
    /// </summary>
    public static class Prefabs
    {
        public static Resources_Assets Assets;
        public static Player Player;
        public static EnemyBase Knight, Skull, Boss;
        public static GameObject Coin, Key, Heart, ShopPowerup, Flame;
        public static ParticleSystem HitParticle;

        public static void Build()
        {
            // Because the holder is inactive, nothing under it is active in the hierarchy;
            // DontDestroyOnLoad keeps it across scene loads.
            var holder = Obj("Prefabs", active: false);
            Object.DontDestroyOnLoad(holder);
            Transform h = holder.transform;

            // HitParticle and Flame come first because the enemies and the battle room's torches
            // refer to them.
            HitParticle = Particles("HitParticle", h);
            Flame = Particles("Flame", h).gameObject;
            // The shared volumes deal 0 damage and have no target tag or owner.
            var damageVolume = Volume("DamageVolume", h, 0, null, null);
            var groundHit = Volume("GroundHit", h, 0, null, null);

            // Prices are Coin 0, Key 3, Heart 2 and the shop powerup 5.
            Coin = Item<Coin>("Coin", h, 0);
            Key = Item<Key>("Key", h, 3);
            Heart = Item<Heart>("Heart", h, 2);
            ShopPowerup = PowerupItem("ShopPowerup", h, 5);

            // The spawner template has roomBased false and a SpawnEffect child, and it is handed
            // to Assets as prefabEnemySpawner.
            var spawner = Obj("EnemySpawner", h).Add<EnemySpawner>("roomBased", false);
            Particles("SpawnEffect", spawner.transform);

            // Skull must exist before Boss, which takes it as its minion, and HitParticle must
            // exist before both Skull and Knight.
            Skull = BuildSkull(h);
            Knight = BuildKnight(h, groundHit);
            Boss = BuildBoss(h);
            Player = BuildPlayer(h);

            Assets = ScriptableObject.CreateInstance<Resources_Assets>();
            // Each public field of Resources_Assets is filled by its type. AudioClip, Sprite,
            // Shader and Material fields get the placeholder named after the field, through
            // Make.Art made generic for that type by reflection.
            foreach (var f in typeof(Resources_Assets).GetFields())
            {
                if (f.FieldType == typeof(AudioClip) || f.FieldType == typeof(Sprite) || f.FieldType == typeof(Shader) || f.FieldType == typeof(Material))
                    f.SetValue(Assets, typeof(Make).GetMethod("Art").MakeGenericMethod(f.FieldType).Invoke(null, new object[] { f.Name }));
                // A clip-array field named F gets two clips, "F_1" and "F_2".
                if (f.FieldType == typeof(AudioClip[]))
                    f.SetValue(Assets, new[] { Art<AudioClip>(f.Name + "_1"), Art<AudioClip>(f.Name + "_2") });
            }
            Assets.prefabDamageVolume = damageVolume;
            Assets.prefabDamageVolume_GroundHit = groundHit;
            Assets.prefabPlayer = Player;
            Assets.prefabCoin = Coin;
            Assets.prefabKey = Key;
            Assets.prefabHeart = Heart;
            Assets.prefabEnemySpawner = spawner;
            // Powerup data comes from the .json files in Resources/PowerupData beside the program.
            // The files are sorted by path, and each file name without its extension is loaded
            // under "PowerupData/" and cast to Powerup_Data.
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", "PowerupData");
            Assets.powerups = Directory.GetFiles(folder, "*.json").OrderBy(f => f)
                .Select(f => (Powerup_Data)Resources.Load("PowerupData/" + Path.GetFileNameWithoutExtension(f))).ToArray();
            Host.RegisterResource("Assets", Assets);
        }

        static DamageVolume Volume(string name, Transform parent, float damage, string targetTag, GameObject owner, bool active = true)
        {
            // Every damage volume is tagged "DamageVolume" and uses a trigger sphere of radius 0.5
            // raised by 0.5, so it rests on the ground.
            var go = Obj(name, parent, active: active, tag: "DamageVolume");
            go.Sphere(0.5f, cy: 0.5f);
            return go.Add<DamageVolume>("damage", damage, "targetTag", targetTag, "owner", owner);
        }

        /// <summary>
        /// Each item gets a Rigidbody, a trigger sphere, a pickup clip named "Pickup_" plus the
        /// item name (for example Pickup_Coin), a pitch varied between 0.9 and 1.1, and a Model
        /// with an Animator and a shadow. The item component T comes last, with its price.
        /// </summary>
        static GameObject Item<T>(string name, Transform parent, int price) where T : ItemBase
        {
            var go = Obj(name, parent);
            go.Add<Rigidbody>();
            go.Sphere(0.5f, cy: 0.5f);
            go.Audio("Pickup_" + name);
            go.Add<RandomizeSoundPitchOnEnable>("minPitch", 0.9f, "maxPitch", 1.1f);
            var model = Obj("Model", go.transform);
            model.Add<Animator>();
            Obj("Shadow", model.transform).Mesh<SpriteRenderer>("Shadow");
            go.Add<T>("price", price);
            return go;
        }

        /// <summary>
        /// Public so rooms can place their own powerups; the Treasure and Gauntlet rooms pass price
        /// 0. The indicator sits 1 unit up and holds the icon renderer, and it goes to Powerup
        /// along with the Obtained particles.
        /// </summary>
        public static GameObject PowerupItem(string name, Transform parent, int price)
        {
            var go = Obj(name, parent);
            go.Add<Rigidbody>();
            go.Sphere(0.6f, cy: 0.5f);
            var indicator = Obj("Indicator", go.transform, y: 1);
            var icon = Obj("Icon", indicator.transform).AddComponent<SpriteRenderer>();
            Particles("Sparkle", go.transform);
            var obtained = Particles("Obtained", go.transform);
            go.Add<Powerup>("price", price, "powerupIndicator", indicator, "powerupSprite", icon, "particleSystem_Obtained", obtained);
            return go;
        }

        /// <summary>
        /// A slider whose red HealthFill image is handed to HealthBar.
        /// </summary>
        static HealthBar HealthBar(Transform parent)
        {
            var bar = UI("HealthBar", parent);
            var slider = UI("Slider", bar.transform);
            slider.Add<Slider>();
            slider.Add<CanvasGroup>();
            var fill = UI("Fill", slider.transform).Image("HealthFill");
            fill.color = Color.red;
            return bar.Add<HealthBar>("healthBarImage", fill);
        }

        /// <summary>
        /// Gives every enemy the same body: tag and layer "Enemy", a capsule of height 2 centred at
        /// y 1 so it spans from 0 to 2, a kinematic Rigidbody, the agent's speed and stopping
        /// distance, Stats with maxHP, and hit and death clips named after the enemy, such as
        /// Knight_Hit and Knight_Death.
        /// </summary>
        static GameObject Enemy(string name, Transform parent, float radius, float hp, float speed, float stopping)
        {
            var go = Obj(name, parent, tag: "Enemy");
            go.layer = LayerMask.NameToLayer("Enemy");
            var capsule = go.AddComponent<CapsuleCollider>();
            capsule.radius = radius;
            capsule.height = 2;
            capsule.center = new Vector3(0, 1, 0);
            go.Add<Rigidbody>("isKinematic", true);
            var agent = go.AddComponent<NavMeshAgent>();
            agent.speed = speed;
            agent.stoppingDistance = stopping;
            go.Audio();
            go.Add<Stats>("maxHP", hp);
            go.Add<DamageFeedback>("hitSounds", new[] { Art<AudioClip>(name + "_Hit") }, "deathSound", Art<AudioClip>(name + "_Death"));
            return go;
        }

        static EnemyBase BuildSkull(Transform h)
        {
            // The Skull has radius 0.35, 2 HP, speed 1 and a stopping distance of 0.5.
            var go = Enemy("Skull", h, 0.35f, 2, 1, 0.5f);
            Obj("SkullModel", go.transform).Add<Animator>();
            // The attack volume starts inactive, deals 0.5 to "Player" and is owned by the skull;
            // Enemy_Skully receives its GameObject.
            var hit = Volume("Hit", go.transform, 0.5f, "Player", go, active: false);
            go.Add<DamageFeedback_DeathParticle>("particlePrefab", HitParticle, "particles", 3f, "playTime", 1f, "loops", 3);
            go.Add<SinkOnDeath>("waitTime", 2f, "heightOffset", -1f);
            go.Add<DamageEffect_PushBack>("distance", 0.5f);
            HealthBar(go.transform);
            return go.Add<Enemy_Skully>("EnemyName", "Skull", "damageVolume", hit.gameObject);
        }

        static EnemyBase BuildKnight(Transform h, DamageVolume groundHit)
        {
            // The Knight has radius 0.4, 3 HP, speed 2 and a stopping distance of 1.
            var go = Enemy("Knight", h, 0.4f, 3, 2, 1);
            var model = Obj("KnightModel", go.transform);
            model.Add<Animator>();
            // This one body renderer feeds both the hit flash and the fade on death.
            var body = Obj("KnightBody", model.transform).Mesh<SkinnedMeshRenderer>("Knight");
            model.Add<Enemy_EvilKnight_AnimationSounds>("steps", new[] { Art<AudioClip>("Knight_Step") }, "fallHit", Art<AudioClip>("Knight_FallHit"));
            // The shadow hangs from the root rather than the model and carries DisableOnDeath.
            Obj("Shadow", go.transform).Mesh<SpriteRenderer>("Shadow").gameObject.Add<DisableOnDeath>();
            go.Add<DamageFeedback_HitFlash>("renderer", body);
            go.Add<DamageFeedback_HitParticle>("particlePrefab", HitParticle);
            go.Add<DamageFeedback_FadeOnDeath>("minTime", 1f, "maxTime", 2f, "renderers", new Renderer[] { body });
            go.Add<DamageEffect_PushBack>("distance", 0.5f);
            HealthBar(go.transform);
            return go.Add<Enemy_EvilKnight>("EnemyName", "Knight", "attackDistance", 1.5f, "attackTime", 1.5f, "attackDamage", 0.5f);
        }

        static EnemyBase BuildBoss(Transform h)
        {
            var go = Enemy("Boss", h, 0.8f, 10, 2, 1.5f);
            // Enemy has already added Stats, so invulnerability is switched on afterwards through
            // Host.Set.
            Host.Set(go.GetComponent<Stats>(), "canBecomeInvulnerable", true);
            var model = Obj("BossModel", go.transform);
            model.Add<Animator>();
            Obj("BlobShadow", model.transform).Mesh<SpriteRenderer>("Shadow");
            var body = Obj("BossBody", model.transform).Mesh<SkinnedMeshRenderer>("Boss");
            // The Slam and Air volumes start inactive, each dealing 0.5 to "Player" with the boss
            // as owner.
            var slam = Volume("Slam", go.transform, 0.5f, "Player", go, active: false);
            var air = Volume("Air", go.transform, 0.5f, "Player", go, active: false);
            go.Add<DamageFeedback_HitFlash>("renderer", body);
            // The Boss has jumpSpeed 8 and baseSpeed 2, and its minion is the Skull template.
            return go.Add<Enemy_Boss_OneEye>("EnemyName", "One Eye", "jumpSpeed", 8f, "baseSpeed", 2f,
                "damageVolumeSlam", slam, "damageVolumeAir", air, "spawnMinion", Skull);
        }

        static Player BuildPlayer(Transform h)
        {
            // The player root is tagged "Player" and gets a CharacterController of radius 0.3
            // centred at y 1, a kinematic Rigidbody, PlayerStats with 3 HP and invulnerability,
            // and an Inventory.
            var root = Obj("Player", h, tag: "Player");
            var controller = root.AddComponent<CharacterController>();
            controller.radius = 0.3f;
            controller.center = new Vector3(0, 1, 0);
            root.Add<Rigidbody>("isKinematic", true);
            root.Add<PlayerStats>("maxHP", 3f, "canBecomeInvulnerable", true);
            root.Add<Inventory>();

            var model = Obj("HeroModel", root.transform);
            model.Add<Animator>();
            model.Audio();
            var feet = Particles("Dust", model.transform);
            // Both feet use the same Dust system.
            model.Add<Player_AnimatorFeedback>("leftFeetDust", feet, "rightFeetDust", feet);
            var ik = model.Add<FullBodyBipedIK>();
            var body = Obj("HeroBody", model.transform).Mesh<SkinnedMeshRenderer>("Hero");
            var sword = Obj("Sword", model.transform, 0.4f, 0.5f, 0.3f);
            // The sword's Animation holds an empty SwingAnimation clip that lasts 0.5 seconds.
            sword.Add<Animation>().AddClip(new AnimationClip { length = 0.5f }, "SwingAnimation");
            var swordMesh = Obj("SwordMesh", sword.transform);
            swordMesh.Mesh<MeshRenderer>("Sword");
            // An inactive SwordVolume with 0 damage, no target and no owner hangs from the root.
            Volume("SwordVolume", root.transform, 0, null, null, active: false);
            Obj("Shadow", root.transform).Mesh<SpriteRenderer>("Shadow").gameObject.Add<FollowObject>("targetObject", model);

            // The HUD is made before Player so that Player can take it as canvasContainer; its
            // Canvas and other parts are added afterwards.
            var hud = UI("HUD", root.transform);
            var player = root.Add<Player>("fullBodyIK", ik, "sword", sword, "swordMesh", swordMesh, "canvasContainer", hud);
            root.Add<DamageFeedback_Invulnerable>("renderer", body);
            root.Add<LootFeedback_HitFlash>("renderer", body);
            root.Add<Player_Analytics>();
            root.Add<Player_PlayAdOnDeath>();
            root.Add<Player_CameraDeathEffect>();
            root.Add<GameplayDebugTools>();

            hud.Add<Canvas>();
            hud.Add<CanvasGroup>();
            hud.Add<Player_FadeCanvasOnDeath>();
            var hearts = UI("Hearts", hud.transform);
            // The three heart images match the player's 3 maxHP.
            for (int i = 0; i < 3; i++) UI("Heart" + (i + 1), hearts.transform).Image("heartFull");
            hearts.Add<Player_HeartIndicator>();
            var inventory = UI("InventoryIndicator", hud.transform);
            // The coin and key counters start at "0", and the powerup icon template and text start
            // inactive.
            inventory.Add<Player_InventoryIndicator>(
                "coinIndicator", Text("Coins", inventory.transform, "0"), "keyIndicator", Text("Keys", inventory.transform, "0"),
                "powerupImageTemplate", UI("PowerupIcon", inventory.transform, false).Image(),
                "powerupText", Text("PowerupText", inventory.transform, "", false));

            var controls = UI("Controls", hud.transform);
            controls.Add<Player_HideOnPause>("showOnPause", false);
            controls.Add<Player_HideOnPlayerDisable>();
            var joystick = UI("Joystick", controls.transform);
            var stick = (RectTransform)joystick.transform;
            // The joystick is 200 by 200 at (150, 150). Commands.Stick reads this rect, so a full
            // deflection drags 100 units.
            stick.sizeDelta = new Vector2(200, 200);
            stick.position = new Vector3(150, 150, 0);
            var knob = UI("Knob", joystick.transform);
            joystick.Add<UI_Joystick>("knob", knob.transform, "rect", stick);
            UI("Attack", controls.transform).Image("Attack").gameObject.Add<UI_Button>("action", UI_Button.Action.Attack);
            UI("Roll", controls.transform).Image("Roll").gameObject.Add<UI_Button>("action", UI_Button.Action.Roll);

            // The damage indicator starts inactive with alpha 0.
            var indicator = UI("DamageIndicator", hud.transform, false);
            indicator.Add<CanvasGroup>("alpha", 0f);
            indicator.Add<Player_ScreenDamageIndicator>();
            var pause = UI("PauseMenu", hud.transform, false);
            pause.Add<Player_HideOnPause>("showOnPause", true);
            // Resume calls PauseGame on Player with false.
            UI("Resume", pause.transform).Button(player, "PauseGame", false);

            var gameOver = UI("GameOverMenu", root.transform);
            gameOver.Add<CanvasGroup>("alpha", 0f);
            var seed = UI("Seed", gameOver.transform).Add<TextMeshProUGUI>();
            var menu = gameOver.Add<Player_GameOverMenu>("seedText", seed);
            // Restart and MainMenu start non-interactable, so a press command does not click them
            // while that holds.
            UI("Restart", gameOver.transform).Button(menu, "Restart").interactable = false;
            UI("MainMenu", gameOver.transform).Button(menu, "LoadMainMenu").interactable = false;

            var deathCamera = Obj("DeathCamera", root.transform, 0, 4, -4);
            // The death camera sits at (0, 4, -4) with priority 0.
            deathCamera.Add<CinemachineVirtualCamera>("m_Priority", 0);
            deathCamera.Add<CinemachineOrbitalTransposer>();
            deathCamera.Add<Player_CameraDeathZoom>();
            return player;
        }

        /// <summary>
        /// Makes a UI object that carries a Text with the given string.
        /// </summary>
        static Text Text(string name, Transform parent, string text, bool active = true)
        {
            var t = UI(name, parent, active).Add<Text>();
            t.text = text;
            return t;
        }
    }
}
