using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Determines the hp for this game object and handles all functions relevant to the amount of hp
/// </summary>
public class Stats : AppBase
{
    [SerializeField]
    protected float minHP, maxHP;

    protected List<IDamageable> iDamageableInterfaces;
    protected List<IHealable> iHealableInterfaces;
    protected List<IInvulnerable> iInvulnerableInterfaces = new List<IInvulnerable>();

    private bool hasInterface, hasDied;
    private Collider collider;

    [SerializeField]
    private bool canBecomeInvulnerable;
    private bool invulnerable;

    //properties
    public float MinHP { get { return minHP; } }
    public float MaxHP { get { return maxHP; } }
    public bool Invulnerable { get { return invulnerable; } }

    private void Awake()
    {
        //if enemy, add health bonus per floor
        if (gameObject.tag == "Enemy") {
            // Enemies get a health bonus from the saved level "lv". Above 0, maxHP is scaled by 1
            // + (level+1)*0.25, so 100 at level 2 becomes 175. Level 0 or unset keeps the base
            // value.
            int currentLevel = PlayerPrefs.GetInt("lv");
            if (currentLevel > 0) {
                    maxHP = maxHP + (maxHP * ((currentLevel + 1) * 0.25f));
            }
        }

        // Current HP always starts full, after any bonus.
        minHP = maxHP;

        //store all interfaces on this game object OR on any children game objects so the player can disable children
        //components that use these interfaces on death
        iDamageableInterfaces = new List<IDamageable>(GetComponentsInChildren<IDamageable>(true));
        iHealableInterfaces = new List<IHealable>(GetComponentsInChildren<IHealable>(true));

        //store invulnerable interface
        if (canBecomeInvulnerable)
        {
            // Left empty when canBecomeInvulnerable is off; SetInvulnerable fills it on the first
            // call.
            iInvulnerableInterfaces = new List<IInvulnerable>(GetComponentsInChildren<IInvulnerable>(true));
        }

        //if the damageable list has atleast one element
        hasInterface = iDamageableInterfaces.Count > 0;

        //get first located childd collider
        collider = gameObject.GetComponentInChildren<Collider>();
        if (!hasInterface)
        {   //if a stats component is somehow attached with no class that implements IDamageable send a error
            Debug.LogFormat("{0} has a stats component, but no component uses the IDamageable interface.", gameObject.name);
        }
    }
    public void AddListener(IDamageable _iDamageable, IHealable _iHealable, IInvulnerable _iInvulnerable)
    {
        //when helath bar is added, add it to the list of iDamageable and iHealable interfaces
        if (_iDamageable != null)
        {
            this.iDamageableInterfaces.Add(_iDamageable);
            hasInterface = true;
        }
        if (_iHealable != null)
        {
            this.iHealableInterfaces.Add(_iHealable);
        }
        if (_iInvulnerable != null)
        {
            this.iInvulnerableInterfaces.Add(_iInvulnerable);
        }
    }

    //sets this character to be invulnerable for x amount of seconds, ex: when dashing or iframes.
    public void SetInvulnerable(float _time, bool _state = true)
    {
        if (!canBecomeInvulnerable)
        {
            Debug.LogFormat("The stats component of {0} does not have canBecomeInvulnerable set as true.", this.transform.root);
            // This search skips inactive children, unlike Awake, which includes them.
            this.iInvulnerableInterfaces.AddRange(GetComponentsInChildren<IInvulnerable>());
            this.canBecomeInvulnerable = true;
        }

        invulnerable = _state;
        for (int i = 0; i < iInvulnerableInterfaces.Count; i++)
        {
            iInvulnerableInterfaces[i].BecameInvulnerable(_state);
        }
        // A zero time keeps the state until the next call. Otherwise invulnerability resets to
        // false after _time seconds, whatever _state was.
        if (_time == 0) { return; }
        StartCoroutine(CoroutineUtils.WaitForSeconds(() =>
        {
            this.invulnerable = false;
            for (int i = 0; i < iInvulnerableInterfaces.Count; i++)
            {
                iInvulnerableInterfaces[i].BecameInvulnerable(false);
            }
        }, _time));
    }

    void OnTriggerEnter(Collider other)
    {
        //if player hits dealers
        if (other.gameObject.CompareTag("DamageVolume"))
        {
            //if already dead, invulnerable, return
            if(hasDied || invulnerable)
            {
                return;
            }
            
            //get damage volume component, this will always get called
            DamageVolume dv = other.gameObject.GetComponent<DamageVolume>();

            //request damage from owner
            float damage = dv.RequestDamage(gameObject);

            //calculate a point of intersection for the sprite flash of on this gameobject
            Vector3 outPoint = collider.ClosestPoint((other.transform.position - transform.position) * 0.5f + transform.position);
            // The flash point is the midpoint between both centers pulled onto this collider, at a
            // fixed height of 0.5.
            outPoint.y = 0.5f;

            if (damage > 0)
            {
                Damage(damage, outPoint, dv.owner);
            }
        }
    }

    /// <summary>
    /// for healing, not damaging
    /// </summary>
    public void Heal(float _amount) {

        //heal
        minHP = Mathf.Clamp(minHP + _amount, 0, maxHP);

        //notify listeners
        for (int i = 0; i < iHealableInterfaces.Count; i++)
        {
            // HP was clamped to 0..maxHP first, so 90 of 100 healed by 25 gives 100, and listeners
            // get the clamped value.
            iHealableInterfaces[i].OnHealed(minHP, maxHP);
        }

        //fire event
        OnHealthChanged();
    }

    /// <summary>
    /// Death listeners and OnDeath run before OnDamaged, which then still receives MinHP at or
    /// below zero. hasDied stops death firing twice.
    /// </summary>
    private void Damage(float _amount, Vector3 _hitlocation, GameObject _cause)
    {
        //remove health
        minHP -= _amount;

        //dont let the character die more than once
        if (minHP <= 0 && !hasDied)
        {
            //notify listeners that the character is dead
            if (hasInterface)
            {
                for (int i = 0; i < iDamageableInterfaces.Count; i++)
                {
                    iDamageableInterfaces[i].OnDeath();
                }
            }
            // Disabling the collider stops further trigger hits.
            collider.enabled = false;
            hasDied = true;
            OnDeath();
        }

        //notify listeners that the character has been damaged
        if (hasInterface)
        {
            for (int i = 0; i < iDamageableInterfaces.Count; i++)
            {
                iDamageableInterfaces[i].OnDamaged(new DamageInfo(minHP, maxHP, _hitlocation, _cause.transform.position, _cause.name));
            }

            //call to override to fire event
            OnHealthChanged();
        }
    }
    
    /// <summary>
    /// True whenever HP is below max, including after death.
    /// </summary>
    public bool IsDamaged{get{return minHP < maxHP;}}

    /// <summary>
    /// only of noteworthy use for the player script, as damage/heal text is declared seperatly for all characters
    /// </summary>
    public virtual void OnHealthChanged() { }

    /// <summary>
    /// overridable, ei is used to trigger boss spawn and door open in boss room and screenfade/scene name change in bossroom
    /// </summary>
    public virtual void OnDeath() { }
}
