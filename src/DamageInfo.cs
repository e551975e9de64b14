using UnityEngine;

/// <summary>
/// What a hit did: the health left and the maximum after it, where it landed, where it came from
/// and who dealt it. Stats builds one for every listener.
/// </summary>
public class DamageInfo
{
    private float minHP, maxHP;
    private Vector3 hitlocation, causeLocation;
    private string attackerName;

    public float MinHP { get { return minHP; } }
    public float MaxHP { get { return maxHP; } }
    public Vector3 Hitlocation { get { return hitlocation; } }
    public Vector3 Causelocation { get { return causeLocation; } }
    public string AttackerName { get { return attackerName; } }

    public DamageInfo(float _minHP, float _maxHP, Vector3 _hitlocation, Vector3 _causeLocation, string _attackerName)
    {
        minHP = _minHP;
        maxHP = _maxHP;
        hitlocation = _hitlocation;
        causeLocation = _causeLocation;
        attackerName = _attackerName;
    }
}
