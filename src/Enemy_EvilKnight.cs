/*
 * Melee enemy driven by one coroutine that checks on the player four times a second. Beyond
 * attackDistance it walks toward them. In range and facing them, it runs a three-hit ground
 * attack. In range but turned away, it rotates frame by frame until nearly facing them or until
 * they leave range. OnDeath stops the loop, plays the death crossfade and raises OnDestroyed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

public class Enemy_EvilKnight : EnemyBase, IDamageable
{
    private Animator    animator;
    private NavMeshAgent navAgent;
    private AudioSource audioSource;

    [SerializeField]
    private float attackDistance;

    /// <summary>
    /// One cached WaitForSeconds is reused for every tick.
    /// </summary>
    private WaitForSeconds updateWaitTime = new WaitForSeconds(0.25f);
    private Vector3 playerLocation;

    private bool isAlive = true;
    [SerializeField]
    private float attackTime;

    [SerializeField]
    private float attackDamage;

    private void Start()
    {
        animator        = base.gameObject.GetComponentInChildren<Animator>();
        navAgent        = base.gameObject.GetComponent<NavMeshAgent>();
        audioSource     = base.gameObject.GetComponent<AudioSource>();

        StartCoroutine(AIUpdate());
    }

    /// <summary>
    /// LOOP
    /// </summary>
    /// <returns></returns>
    private IEnumerator AIUpdate()
    {
        while (isAlive && Player.isAlive)
        {
            yield return updateWaitTime;
            playerLocation = Player.GetPlayer().transform.position;
            // Each tick gives rotation control back to the agent; the manual-turning branch takes
            // it away again.
            navAgent.updateRotation = true;
            if (Vector3.Distance(transform.position, playerLocation) > attackDistance)
            {
                navAgent.isStopped = false;
                animator.SetFloat("Speed", navAgent.velocity.magnitude);
                navAgent.SetDestination(Player.GetPlayer().transform.position);
            }
            else
            {
                animator.SetFloat("Speed", navAgent.velocity.magnitude);
                // Attacking needs only about 26 degrees of alignment (0.90), but turning continues
                // to about 11 degrees (0.98), so after a turn the knight sits well inside the
                // attack cone.
                bool isFacingPlayer = Vector3.Dot(transform.forward, (playerLocation - transform.position).normalized) >= 0.90f;

                if (isFacingPlayer)
                {
                    // Yielding on the nested coroutine pauses this loop until the whole attack has
                    // finished.
                    yield return StartCoroutine(Attack());
                }
                else
                {
                    navAgent.updateRotation = false;
                    while (Vector3.Dot(transform.forward, (playerLocation - transform.position).normalized) < 0.98f)
                    {
                        // Stops turning once the player leaves range, so the next tick goes back
                        // to chasing.
                        if (Vector3.Distance(transform.position, playerLocation) > attackDistance)
                            break;

                        playerLocation = Player.GetPlayer().transform.position;
                        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(playerLocation - transform.position), 5f * Time.fixedDeltaTime);
                        yield return null;
                    }
                }
            }
        }
    }

    private IEnumerator Attack()
    {
        animator.CrossFade("Attack2", 0.15f);
        animator.SetFloat("Speed", 0);
        navAgent.isStopped = true;

        // intitial hit
        yield return new WaitForSeconds(attackTime * 0.2f);

        // Three volumes are placed 1, 2 and 3 units ahead, 0.1 × attackTime apart. With attackTime
        // 2, hits land at 0.6, 0.8 and 1.0 s, and the attack ends at 2.0 s.
        for (int i = 0; i < 3; i++)
        {
            yield return new WaitForSeconds(attackTime * 0.1f);
            // Created without a parent, each volume stays where it was placed while the knight
            // moves.
            var damageVolume = Instantiate(Assets.prefabDamageVolume_GroundHit, null, true);
            damageVolume.Configure(attackDamage, 2f, 0.5f, 0.4f, "Player", gameObject);
            damageVolume.transform.position = transform.position + transform.forward * (i + 1);
        }

        yield return new WaitForSeconds(attackTime * 0.5f);
    }

    private IEnumerator DeathState()
    {
        animator.CrossFade("Death", 0.1f);
        yield return new WaitForSeconds(15);
    }

    public void OnDamaged(DamageInfo _damageInfo)
    {

    }

    /// <summary>
    /// Handles tasks that is to be run on enemy death, subscribed to stats component
    /// </summary>
    public void OnDeath()
    {
        StopAllCoroutines();
        navAgent.isStopped = true;
        isAlive = false;
        StartCoroutine(DeathState());
        OnDestroyed.Invoke();
    }
}
