using System.Collections;
using UnityEngine;

/// <summary>
/// A trigger that hurts what it touches: Stats asks it for the damage when a target with the
/// target tag enters it. Swords, ground hits and pits use it.
/// </summary>
public class DamageVolume : MonoBehaviour
{
    [SerializeField]
    private float damage;

    [SerializeField]
    private string targetTag;

    /// <summary>
    /// Who dealt the damage; Stats reads its name and position.
    /// </summary>
    public GameObject owner;

    private float pushback;
    private IDamageCallback callback;

    public void SetCallBack(IDamageCallback _callback)
    {
        callback = _callback;
    }

    /// <summary>
    /// Sets the volume up and switches it on for _seconds, sized to _radius. When the time ends a
    /// volume of its own (no parent) is destroyed; one that is part of another object is switched off.
    /// </summary>
    public void Configure(float _damage, float _pushback, float _seconds, float _radius, string _targetTag, GameObject _owner)
    {
        damage = _damage;
        pushback = _pushback;
        targetTag = _targetTag;
        owner = _owner;
        GetComponent<SphereCollider>().radius = _radius;

        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(CoroutineUtils.WaitForSeconds(() =>
        {
            if (transform.parent == null) Destroy(gameObject);
            else gameObject.SetActive(false);
        }, _seconds));
    }

    /// <summary>
    /// The damage for _target, 0 when it does not carry the target tag.
    /// </summary>
    public float RequestDamage(GameObject _target)
    {
        if (!_target.CompareTag(targetTag))
        {
            return 0;
        }

        OnDamageRequested(_target);
        return damage;
    }

    /// <summary>
    /// A hit player is pushed away from the owner, and the callback hears of the hit.
    /// </summary>
    public virtual void OnDamageRequested(GameObject _target)
    {
        Player player = _target.GetComponent<Player>();
        if (player != null && pushback > 0)
        {
            player.ApplyPushback((_target.transform.position - owner.transform.position).normalized, pushback);
        }

        if (callback != null)
        {
            callback.OnDamageDone(_target);
        }
    }
}
