/*
 * Drives a boss enemy through coroutines. AIUpdate chases the player every frame, now and then
 * leaps at them while invulnerable and strikes on landing, slams when close and facing them, and
 * otherwise turns toward them. The first hit that leaves health above zero but below half the
 * maximum stops that loop and runs SpawnMinionsCoroutine instead. That coroutine keeps the boss
 * airborne until four minions have all reported back, then lands and restarts AIUpdate. OnDeath
 * stops every coroutine. Start must run before any damage arrives, because both damage handlers
 * use the components it caches.
 */
using Sirenix.OdinInspector;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

public class Enemy_Boss_OneEye : EnemyBase, IDamageable
{
    private Vector3 playerLocation;

    private NavMeshAgent navAgent;
    private Animator animator;
    private AudioSource audioSource;

    private float attackDistance;

    private Rigidbody[] rigidBodys;
    private Collider[]  colliders;
    private Vector3     lastHitLocation;

    [SerializeField]
    private DamageVolume damageVolumeSlam;
    [SerializeField]
    private DamageVolume damageVolumeAir;


    [SerializeField]
    private float jumpSpeed;

    [SerializeField]
    private float baseSpeed;

    Collider collider;

    float baseStoppingDistance;

    bool attacking = false;
    bool jumping = false;

    bool hasSpawnedMinions = false;
    bool isSpawningMinions = false;

    Stats stats;

    SpriteRenderer blobShadow;

    [SerializeField]
    [AssetList(Path = "Prefabs/Enemies/")]
    [InlineEditor(InlineEditorModes.LargePreview)]
    private EnemyBase spawnMinion;


    private bool isAlive = true;

    /// <summary>
    /// Called on start. simple getting objects for reuse
    /// </summary>
    public void Start()
    {
        animator        = base.gameObject.GetComponentInChildren<Animator>();
        navAgent        = base.gameObject.GetComponent<NavMeshAgent>();
        audioSource     = base.gameObject.GetComponent<AudioSource>();
        // Replaces the serialized slam volume with the first DamageVolume found among the
        // children, inactive ones included.
        damageVolumeSlam   = base.gameObject.GetComponentInChildren<DamageVolume>(true);
        collider            = GetComponent<Collider>();
        // Treats the animator's first child as the blob shadow sprite, which is hidden while
        // minions are being summoned.
        blobShadow          = animator.gameObject.transform.GetChild(0).GetComponent<SpriteRenderer>();

        rigidBodys      = base.GetComponentsInChildren<Rigidbody>();
        colliders       = base.GetComponentsInChildren<Collider>();

        stats = GetComponent<Stats>();
        // Kept so the jump can set stoppingDistance to zero and restore it afterwards.
        baseStoppingDistance = navAgent.stoppingDistance;

        StartCoroutine(AIUpdate());
    }

    /// <summary>
    /// Main Ai loop coroutine
    /// </summary>
    /// <returns></returns>
    private IEnumerator AIUpdate()
    {
        // The loop exits once minion spawning begins, and SpawnMinionsCoroutine restarts it
        // afterwards.
        while (isAlive && Player.isAlive && !isSpawningMinions)
        {
            yield return null;

            playerLocation = Player.GetPlayer().transform.position;

            navAgent.SetDestination(Player.GetPlayer().transform.position);

            animator.SetFloat("MovementSpeed", navAgent.velocity.magnitude);

            // The int Random.Range excludes 101, so values below 5 come up with a chance of 5 in
            // 101. This is checked every frame while the boss is more than 3 units from the
            // player.
            if (navAgent.remainingDistance > 3 && Random.Range(0, 101) < 5)
            {
                jumping = true;

                // While leaping, the boss takes no damage, passes through bodies as a trigger and
                // leaves the Enemy layer.
                stats.SetInvulnerable(0f, true);
                collider.isTrigger = true;
                gameObject.layer = LayerMask.NameToLayer("Default");
                animator.PlayInFixedTime("JumpUp");

                yield return new WaitForSeconds(0.5f);

                // With zero stopping distance it lands on the player's position as sampled here,
                // not where the player moves during the flight.
                navAgent.stoppingDistance = 0;
                navAgent.speed = jumpSpeed;
                navAgent.SetDestination(Player.GetPlayer().transform.position);

                while (navAgent.remainingDistance > 0.5f)
                {
                    yield return null;
                }

                navAgent.isStopped = true;

                yield return new WaitForSeconds(0.25f);

                navAgent.speed = baseSpeed;
                navAgent.stoppingDistance = baseStoppingDistance;
                animator.PlayInFixedTime("JumpDown");

                yield return new WaitForSeconds(0.1f);

                stats.SetInvulnerable(0f, false);

                damageVolumeAir.Configure(0.5f, 0, 0.5f, 1.25f, "Player", gameObject);

                gameObject.layer = LayerMask.NameToLayer("Enemy");

                yield return new WaitForSeconds(1.5f);

                // The landing hitbox is switched off by hand 1.5 s after it was configured.
                damageVolumeAir.gameObject.SetActive(false);
                navAgent.isStopped = false;
                jumping = false;
                collider.isTrigger = false;
            }

            // Beyond 1.75 units it keeps chasing. Inside that range it slams only when facing
            // within about 18 degrees of the player (dot above 0.95); otherwise it turns toward
            // them.
            if (Vector3.Distance(transform.position, playerLocation) > 1.75f)
            {
                navAgent.isStopped = false;
                navAgent.SetDestination(Player.GetPlayer().transform.position);
            }
            else if (Vector3.Dot(transform.forward, (playerLocation - transform.position).normalized) > 0.95f)
            {
                attacking = true;
                navAgent.isStopped = true;
                
                animator.PlayInFixedTime("Attack");

                // The slam hitbox comes on 0.85 s into the attack animation and stays up for 1.5
                // s.
                yield return new WaitForSeconds(0.85f);

                damageVolumeSlam.Configure(0.5f, 0, 0.5f, 1.0f, "Player", gameObject);

                yield return new WaitForSeconds(1.5f);

                attacking = false;

                damageVolumeSlam.gameObject.SetActive(false);
            }
            else
            {
                // If fixedDeltaTime is 0.02, each frame closes 10% of the remaining angle to the
                // player.
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(playerLocation - transform.position), 5f * Time.fixedDeltaTime);
            }
        }
    }

    /// <summary>
    /// If not attacking or jumping the actor will play its hit animation, if damaged below 50% health enemy will enter SpawnMinion state
    /// </summary>
    /// <param name="_damageInfo"></param>
    public void OnDamaged(DamageInfo _damageInfo)
    {
        lastHitLocation = _damageInfo.Hitlocation;

        // The hit reaction is skipped mid-attack or mid-jump so it doesn't cut those animations
        // short.
        if (!attacking && !jumping)
            animator.PlayInFixedTime("OnHit");

        // Taking MinHP as current health: with MaxHP 100, a hit leaving 40 starts the summon and a
        // hit leaving 0 does not. hasSpawnedMinions lets this happen only once.
        if (_damageInfo.MinHP < _damageInfo.MaxHP / 2 && _damageInfo.MinHP > 0 && !hasSpawnedMinions)
        {
            hasSpawnedMinions = true;
            // This can interrupt a jump or slam midway, so the summon coroutine resets the layer,
            // the trigger and both damage volumes itself.
            StopAllCoroutines();
            StartCoroutine(SpawnMinionsCoroutine());
        }
    }

    private IEnumerator SpawnMinionsCoroutine()
    {
        isSpawningMinions = true;
        gameObject.layer = LayerMask.NameToLayer("Default");
        animator.PlayInFixedTime("JumpUp");

        collider.isTrigger = true;
        stats.SetInvulnerable(0f, true);

        damageVolumeAir.gameObject.SetActive(false);
        damageVolumeSlam.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.6f);

        blobShadow.enabled = false;
        int spawnedEnemies = 0;
        // The counter rises before each spawn, and each spawner's callback lowers it again.
        for (int i = 0; i < 4; i++)
        {
            spawnedEnemies++;
            EnemySpawner spawner = Instantiate(Assets.prefabEnemySpawner, animator.transform.position, new Quaternion());
            spawner.SpawnEnemy(spawnMinion, () => { spawnedEnemies--; });
        }

        // Polls once a second, so landing begins up to a second after the last minion reports
        // back.
        while (spawnedEnemies != 0)
        {
            yield return new WaitForSeconds(1);
        }


        blobShadow.enabled = true;
        stats.SetInvulnerable(0f, false);

        animator.PlayInFixedTime("JumpDown");

        yield return new WaitForSeconds(0.4f);

        collider.isTrigger = false;
        isSpawningMinions = false;
        gameObject.layer = LayerMask.NameToLayer("Enemy");

        // isSpawningMinions is false again, so the restarted loop's condition holds.
        StartCoroutine(AIUpdate());
    }

    /// <summary>
    /// Called by stats class on death, stop all ai coroutines and play death animation
    /// </summary>
    public void OnDeath()
    {
        // Halts every loop and the agent's movement, then notifies OnDestroyed listeners.
        StopAllCoroutines();
        animator.PlayInFixedTime("Death");
        navAgent.isStopped = true;
        OnDestroyed.Invoke();
    }
}
