/*
 * Holds shared asset references in one ScriptableObject created from the Game/Assets menu: music
 * and sound clips, player and pickup prefabs, hit and invisibility shaders, door materials, heart
 * sprites and minimap icons. The minimap reads its room icons through fields with these names, and
 * the room generator reads the player prefab it spawns the same way.
 */
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "Assets", menuName = "Game/Assets")]
public class Resources_Assets : ScriptableObject
{
    public AudioClip idleMusic;
    public AudioClip idleMusicDark;
    public AudioClip battleMusic;
    public AudioClip defeatMusic;
    public AudioClip bossMusic;
    public AudioClip treasureMusic;

    public AudioClip[] playerSteps;
    public AudioClip playerSwordAttack;
    public AudioClip[] playerRolls;
    public AudioClip playerFallStep;
    public DamageVolume prefabDamageVolume;
    public DamageVolume prefabDamageVolume_GroundHit;
    public Player prefabPlayer;

    public AudioClip onRoomClear;
    public AudioClip[] onHit;
    public AudioClip onEnemyDeath;
    public AudioClip doorClose;
    public AudioClip sound_Defeat;
    public AudioClip sound_DoorOpen;
    public Shader hitShader;
    public Shader invisShader;
    public Material material_TreasureDoor;
    public Material material_BossDoor;
    public Sprite heartEmpty;
    public Sprite heartHalf;
    public Sprite heartFull;
    public GameObject prefabCoin;
    public GameObject prefabKey;
    public GameObject prefabHeart;
    public EnemySpawner prefabEnemySpawner;

    public Sprite sprite_MinimapIconTreasure;
    public Sprite sprite_MinimapIconStart;
    public Sprite sprite_MinimapIconBoss;
    public Sprite sprite_MinimapIconGauntlet;
    public Sprite sprite_MinimapIconShop;

    public AudioClip sound_startspawn;
    public AudioClip sound_endspawn;
    public AudioClip sound_uiButton;

    /// <summary>
    /// Odin fills this list in the editor with the Powerup_Data assets found under the given path.
    /// </summary>
    [AssetList(Path = "Resources/PowerupData", AutoPopulate = true)] public Powerup_Data[] powerups;
}
