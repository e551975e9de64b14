/*
 * Defines powerup data: StatModifier is a serializable set of additive stat offsets, and
 * Powerup_Data is an asset pairing a sprite and text with one modifier. Modifiers combine field by
 * field through +, so several can be summed into one total.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[System.Serializable]
public struct StatModifier
{
    public float damage;
    public float attackSpeed;
    public float walkSpeed;
    public float walkAccSpeed;
    public float swordSize;
    public float rollSpeed;
    public float damageRecoveryTime;
    public float rotationSpeed;

    /// <summary>
    /// Each of the eight fields is summed on its own; for example, damage 1 plus damage 0.5 gives
    /// 1.5, and fields left unset stay 0.
    /// </summary>
    public static StatModifier operator+(StatModifier _one, StatModifier _two)
    {
        StatModifier newMod = new StatModifier()
        {
            attackSpeed = _one.attackSpeed + _two.attackSpeed,
            damage = _one.damage + _two.damage,
            damageRecoveryTime = _one.damageRecoveryTime + _two.damageRecoveryTime,
            rollSpeed = _one.rollSpeed + _two.rollSpeed,
            rotationSpeed = _one.rotationSpeed + _two.rotationSpeed,
            swordSize = _one.swordSize + _two.swordSize,
            walkAccSpeed = _one.walkAccSpeed + _two.walkAccSpeed,
            walkSpeed = _one.walkSpeed + _two.walkSpeed,
        };

        return newMod;
    }
}

/// <summary>
/// Adds a Create menu entry so powerup assets can be made in the editor.
/// </summary>
[CreateAssetMenu(fileName = "StatModifier", menuName = "Game/Statmodifier")]
public class Powerup_Data : ScriptableObject
{
    [InlineEditor(InlineEditorModes.LargePreview, DrawHeader = false, DrawGUI = false)]
    public Sprite sprite;
    public string powerupText;
    public StatModifier statModifier;

    /// <summary>
    /// New assets start with this flag set.
    /// </summary>
    public bool hasStatModifier = true;
}
