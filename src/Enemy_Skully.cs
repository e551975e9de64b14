/*
 * Enemy whose coroutine, every quarter second, may first wander loosely around the player and then
 * waits out any pause left by damage. After that it either re-aims at the player or, if it is
 * already facing its destination, charges with its hitbox on. A non-lethal hit stops it and queues
 * a pause. Death turns its child rigidbodies into pieces flung away from the last hit, then
 * freezes them after two seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

public class Enemy_Skully : EnemyBase, IDamageable
{
    private Vector3     playerLocation;
    
    private NavMeshAgent navAgent;
    private Animator animator;
    private AudioSource audioSource;

    private float attackDistance;

    private Rigidbody[] rigidBodys;
    private Collider[]  colliders;

    [SerializeField]
    private GameObject damageVolume;

    private Vector3 lastHitLocation;

    float attackPause = 0;

    bool isAlive = true;    

    WaitForSeconds updateWaitTime = new WaitForSeconds(0.25f);

    /// <summary>
    /// Called on start. simple getting objects for reuse
    /// </summary>
    public void Start()
    {
        animator        = base.gameObject.GetComponentInChildren<Animator>();
        navAgent        = base.gameObject.GetComponent<NavMeshAgent>();
        audioSource     = base.gameObject.GetComponent<AudioSource>();

        rigidBodys      = base.GetComponentsInChildren<Rigidbody>();
        colliders       = base.GetComponentsInChildren<Collider>();

        StartCoroutine(AIUpdate());
    }

    /// <summary>
    /// Main Ai loop coroutine
    /// </summary>
    /// <returns></returns>
    private IEnumerator AIUpdate()
    {
        while (isAlive && Player.isAlive)
        {
            yield return updateWaitTime;

            playerLocation = Player.GetPlayer().transform.position;

            navAgent.updateRotation = true;

            // Half of the ticks begin with a wander phase: slow, loose moves toward random points
            // within 2 units of the player.
            bool inWanderState = Random.Range(0, 2) == 0;
            int ticks = 0;
            while (inWanderState)
            {
                playerLocation = Player.GetPlayer().transform.position;
                // Wandering ends within 1 unit of the player, after more than 5 half-second steps
                // (about 3 s), or once the player is outside roughly 49 degrees of its facing (dot
                // below 0.65).
                if (Vector3.Distance(playerLocation, transform.position) < 1f)
                {
                    break;
                }

                navAgent.speed = 0.8f;
                navAgent.acceleration = 0.5f;
                navAgent.angularSpeed = 120;

                navAgent.SetDestination(playerLocation + Random.insideUnitSphere * 2);
                yield return new WaitForSeconds(0.5f);
                ticks++;

                if (ticks > 5)
                    inWanderState = false;

                if (Vector3.Dot(transform.forward, (playerLocation - transform.position).normalized) < 0.65f)
                    inWanderState = false;
            }

            // attackPause counts ticks, so the 5 set by OnDamaged means about 1.25 s of waiting.
            while (attackPause > 0)
            {
                attackPause--;
                yield return updateWaitTime;
            }

            // Low speed but high acceleration and turn rate, used while lining up on the target.
            navAgent.speed = 0.3f;
            navAgent.acceleration = 90.2f;
            navAgent.angularSpeed = 500;

            // Compares its facing with the agent's current destination, not the player. It charges
            // only when already heading within about 18 degrees of that point.
            if (Vector3.Dot(transform.forward, (navAgent.destination - transform.position).normalized) < 0.95f)
            {
                navAgent.isStopped = false;
                navAgent.SetDestination(Player.GetPlayer().transform.position);
            }
            else
            {
                animator.PlayInFixedTime("Skull_PrepareAttack");

                // One second of telegraph before the hitbox turns on.
                yield return new WaitForSeconds(1);

                damageVolume.gameObject.SetActive(true);

                animator.PlayInFixedTime("Skull_Attack");
                navAgent.SetDestination(Player.GetPlayer().transform.position);
                // Speed rises tenfold for the charge; the next tick's wander or line-up settings
                // overwrite it.
                navAgent.speed = 3.0f;
                navAgent.acceleration = 20;
                yield return new WaitForSeconds(0.75f);

                damageVolume.gameObject.SetActive(false);
                animator.CrossFade("Skull_Idle", 0.25f);
            }
        }
    }
    
    /// <summary>
    /// Called by stats class on enemy damage, stops the enemy and pauses its attacks while hp is above 0
    /// </summary>
    /// <param name="_damageInfo"></param>
    public void OnDamaged(DamageInfo _damageInfo)
    {
        lastHitLocation = _damageInfo.Hitlocation;

        // Only non-lethal hits land here. Targeting its own position halts the agent, and turning
        // off the hitbox cancels a charge in progress.
        if (_damageInfo.MinHP > 0)
        {
            navAgent.SetDestination(base.transform.position);
            damageVolume.gameObject.SetActive(false);

            attackPause = 5;
        }
    }

    /// <summary>
    /// Handles tasks that is to be run on enemy death, subscribed to stats component
    /// </summary>
    public void OnDeath()
    {
        StopAllCoroutines();
       
        damageVolume.gameObject.SetActive(false);

        // Colliders on all children are enabled so the loose parts collide as they fall.
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = true;
        }

        // The impulse adds a random offset of up to 7 units to the direction away from the last
        // hit, so pieces tend to fly from the blow. Clamping y to 0..0.5 keeps them from being
        // pushed down or launched high.
        Vector3 randDir = Random.insideUnitSphere * 7f + (transform.position - lastHitLocation);
        randDir.y = Mathf.Clamp(randDir.y, 0f, 0.5f);

        for (int i = 0; i < rigidBodys.Length; i++)
        {
            // The root's own Rigidbody is skipped; only the child parts are released.
            if (rigidBodys[i].gameObject != gameObject)
            {
                rigidBodys[i].isKinematic = false;
                rigidBodys[i].useGravity = true;
                rigidBodys[i].AddForce(randDir, ForceMode.Impulse);
            }
        }

        animator.enabled = false;
        navAgent.isStopped = true;
        OnDestroyed.Invoke();

        StartCoroutine(DeathState());
    }

    /// <summary>
    /// Keep physics active for a couple of seconds before removing it to lift some load of the physics system
    /// </summary>
    /// <returns></returns>
    private IEnumerator DeathState()
    {
        // After two seconds every Rigidbody, the root included, turns kinematic, freezing the
        // pieces where they lie.
        yield return new WaitForSeconds(2);
        for (int i = 0; i < rigidBodys.Length; i++)
        {
            rigidBodys[i].isKinematic = true;
        }
    }
}
