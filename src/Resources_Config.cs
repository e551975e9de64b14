/*
 * Holds tuning values in one ScriptableObject created from the Game/Config menu: player movement
 * and combat numbers, dungeon scenes, collision and enemy layer masks, camera shake presets and
 * minimap colours. The minimap reads the hidden and revealed colours through fields with these
 * names.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Cinemachine;

[CreateAssetMenu(fileName = "Config", menuName = "Game/Config")]
public class Resources_Config : ScriptableObject
{
    public float playerWalkSpeed;
    public float playerGravity;
    public float playerAcceleration;
    public float playerRollDistance;
    public float playerRollSpeed;
    public float playerInvulnerableTime;
    public float playerRotationSpeed;
    public float playerDamage;
    public float playerAttackSpeed;
    public float playerSwordSize;

    public SceneField[] dungeons;

    public LayerMask collisionMask;
    public LayerMask enemyMask;

    public CameraShakeSettings idleShake;
    public CameraShakeSettings hitShake;
    public CameraShakeSettings swingShake;

    public Color minimapCurrentColor;
    public Color minimapRevealedColor;
    public Color minimapHiddenColor;

    /// <summary>
    /// These starting values apply only when a new asset is created; values saved in the asset
    /// override them.
    /// </summary>
    public float hitFlashTime = 6f;
    public float hitFlashIntensity = 14f;

    [System.Serializable]
    public class CameraShakeSettings
    {
        public float amplitudeGain;
        public float frequencyGain;
        public NoiseSettings noiseSettings;
    }
}
