/*
 * Drives the single player character from touch input. Each FixedUpdate turns input into
 * camera-relative movement with eased speed, constant gravity and turning. Attack, Roll, Warp,
 * WalkTo, hit and pushback each run a coroutine that uses the shared isAttacking, isRolling and
 * isControllable flags to block or take over movement. SetControllable clears stored input
 * whenever control changes hands. Damage and death come in through the IDamageable callbacks and
 * freeze or end control.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RootMotion.FinalIK;
using DG.Tweening;
using UnityStandardAssets.ImageEffects;

[RequireComponent(typeof(Stats))]
public class Player : AppBase, IDamageable, IDamageCallback
{
    private enum PlayerState
    {
        Movement,
        Attacking
    }

    /// <summary>
    /// Last direction moved or aimed, camera-relative. When input stops it keeps the slide going,
    /// and it also aims attacks and sets facing.
    /// </summary>
    PlayerState playerState;
    PlayerStats stats;
    Inventory inventory;

    Animator animator;
	CharacterController characterController;
    SkinnedMeshRenderer skinnedMeshRenderer;
	Camera camera;

	Vector3 movementVector;
	Vector3 lastInput;
    /// <summary>
    /// Raw touch direction on the XZ plane, stored until the next FixedUpdate reads it.
    /// </summary>
    Vector3 mobileInput;
    /// <summary>
    /// Cleared by hits, warps, walk-tos and pushbacks; FixedUpdate and Attack do nothing while it
    /// is false.
    /// </summary>
    bool isControllable = true;

	[SerializeField]
	float velocityMultiplier;

	Vector3 gravity;
	bool leftAttack;

    [SerializeField]
    FullBodyBipedIK fullBodyIK;

    [SerializeField]
    GameObject sword;
    /// <summary>
    /// Handle of the running swing, kept so a new attack can stop the old one.
    /// </summary>
    Animation swordAnimation;
    IEnumerator swordCoroutine;

    bool isAttacking;
    bool isRolling;

    /// <summary>
    /// Static, so other code can check for a live player without a reference. Awake sets it and
    /// OnDeath clears it.
    /// </summary>
    public static bool isAlive;

    /// <summary>
    /// Seconds of standing still before a random bored animation; the first wait is 25, later waits
    /// 20 to 29.
    /// </summary>
    float randomIdleTime = 25;
    float idleTime;

    DamageVolume playerDamageVolume;

    /// <summary>
    /// `new` hides the inherited rigidbody member with this cached lookup.
    /// </summary>
    new Rigidbody rigidBody;

    /// <summary>
    /// Cached so each room warp reuses one 3-second wait.
    /// </summary>
    WaitForSeconds roomWarpWaitTime = new WaitForSeconds(3);

    [SerializeField]
    GameObject canvasContainer;

    IReactToPlayer[] playerInterfaces;
    /// <summary>
    /// Found with includeInactive, so disabled children such as hidden menus still get pause calls.
    /// </summary>
    IReactToPause[] pauseInterfaces;

    [SerializeField]
    GameObject swordMesh;

    /// <summary>
    /// Unscaled sword size, so each swing scales from this base and sizes don't compound.
    /// </summary>
    Vector3 swordStartScale;


    /// <summary>
    /// First instance to wake becomes the shared player; any later one destroys its own GameObject.
    /// </summary>
    static Player player;

    public PlayerStats Stats
    {
        get { return stats; }
    }

    public Inventory Inventory
    {
        get { return inventory; }
    }
    

    void OnEnable()
    {
        for (int a = 0; a < playerInterfaces.Length; a++)
        {
            playerInterfaces[a].OnSetActive(true);
        }
    }

    void OnDisable()
    {
        for (int a = 0; a < playerInterfaces.Length; a++)
        {
            playerInterfaces[a].OnSetActive(false);
        }
    }

    void Awake()
    {
        if (player == null)
        {
            player = this;
        }
        else {
            Destroy(gameObject);
        }

        skinnedMeshRenderer = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
        characterController = gameObject.GetComponent<CharacterController>();
        pauseInterfaces = GetComponentsInChildren<IReactToPause>(true);

        animator = gameObject.GetComponentInChildren<Animator>();
        playerDamageVolume = gameObject.GetComponentInChildren<DamageVolume>(true);
        playerDamageVolume.SetCallBack(this);

        stats = gameObject.GetComponent<PlayerStats>();
        inventory = gameObject.GetComponent<Inventory>();
        rigidBody = gameObject.GetComponent<Rigidbody>();

        playerInterfaces = gameObject.GetComponentsInChildren<IReactToPlayer>();

        swordStartScale = swordMesh.transform.localScale;

        camera = Camera.main;

        // Fixed downward push added on every move, since CharacterController applies no gravity
        // itself.
        gravity = Vector3.down * Config.playerGravity;
        swordAnimation = sword.GetComponent<Animation>();

        // Starts with the sword hidden and the left-hand IK released until the first swing.
        ActivateSword(false);
        

        isAlive = true;
    }

    public static Player GetPlayer()
    {
        return player;
    }

    /// <summary>
    /// Turns the left-hand IK weights on together with the sword, so the hand only follows the
    /// sword while it shows.
    /// </summary>
    void ActivateSword(bool _active)
    {
        // This prevents a nice IK/Anim interaction, but IK effector is messed up if you destroy the sword
        if (_active == false)
        {
            fullBodyIK.solver.leftHandEffector.positionWeight = 0;
            fullBodyIK.solver.leftHandEffector.rotationWeight = 0;
            sword.SetActive(false);
        }
        else
        {
            fullBodyIK.solver.leftHandEffector.positionWeight = 1;
            fullBodyIK.solver.leftHandEffector.rotationWeight = 1;
            sword.SetActive(true);
        }
    }

    void FixedUpdate()
    {
        if (!isControllable)
            return;

        Vector3 movement = new Vector3();

        // Attacking or rolling zeroes the input, so HandleMovement coasts along lastInput instead
        // of following the stick.
        if (!isAttacking && !isRolling)
        {
            if (mobileInput != new Vector3())
            {
                movement = mobileInput;
                movement.Normalize();

            }
        }
        
        HandleMovement(movement);

        // Play Random Idle Animations
        if (movement.sqrMagnitude <= 0)
        {
            // Inside FixedUpdate Time.deltaTime is the fixed step, so this counts seconds of
            // standing still.
            idleTime = idleTime + Time.deltaTime;
            if (idleTime > randomIdleTime)
            {
                // Random.Range(1, 5) with ints gives 1 to 4, playing one of Bored1 to Bored4.
                animator.CrossFade(string.Format("Bored{0}", Random.Range(1, 5)), 0.25f);
                idleTime = 0;
                randomIdleTime = Random.Range(20, 30);
            }
        } else
        {
            idleTime = 0;
        }
    }

    // New Touch Input is recieved
    public void RecieveInput(Vector3 _input)
    {
        // Maps stick x/y to world x/z; camera alignment happens later in HandleMovement.
        mobileInput = new Vector3(_input.x, 0, _input.y);
    }

    /// <summary>
    /// A later attack can start once the current swing passes 85 % and clears isAttacking.
    /// </summary>
    public void Attack()
    {
        if (isAttacking || isRolling)
            return;
        if (!isControllable)
        {
            return;
        }

        // Casts a radius-1 sphere at the player with zero travel to gather nearby colliders on the
        // enemy mask.
        RaycastHit[] hits = Physics.SphereCastAll(transform.position, 1, transform.position, 0, Config.enemyMask);
        int hitID = -1;

        float nearestToDot = float.NegativeInfinity;
        float tempDot = -1;

        for (int a = 0; a < hits.Length; a++)
        {
            if (hits[a].transform.tag == "Enemy")
            {
                // Scores each Enemy-tagged hit by how well its direction matches lastInput: 1 for
                // straight ahead, -1 for behind. The best score wins, so the player snaps to the
                // enemy nearest its aim.
                tempDot = Vector3.Dot((hits[a].transform.position - transform.position).normalized, lastInput);
                if (hitID == -1 || tempDot > nearestToDot)
                {
                    nearestToDot = tempDot;

                    hitID = a; 
                }
            }
        }
        if (hitID != -1)
            lastInput = (hits[hitID].transform.position - transform.position).normalized;


        LookAtInput();

        SoundManager.Instance.PlayPlayerSound(Assets.playerSwordAttack, Random.Range(0.95f, 1.05f));
        isAttacking = true;
        animator.PlayInFixedTime("Movement");
        animator.SetFloat("MovementSpeed", 0);
        // With movement zeroed during the attack, the 1.5× factor decays through HandleMovement
        // into a short forward lunge.
        velocityMultiplier *= 1.5f;
        leftAttack = !leftAttack;

        // Stops an unfinished swing first so two swing coroutines never share the sword and damage
        // volume.
        if (swordCoroutine != null) StopCoroutine(swordCoroutine);
        swordCoroutine = DisplaySword();
        StartCoroutine(swordCoroutine);
        CameraManager.Instance.ApplySwingShake(0.5f);
    }

    IEnumerator DisplaySword()
    {
        ActivateSword(true);
        swordAnimation.Stop();
        swordAnimation.Play();
        // The swing plays faster as AttackSpeed rises; normalizedTime thresholds below keep the
        // same timing share at any speed.
        swordAnimation["SwingAnimation"].speed = stats.AttackSpeed;

        bool spawnedDamageVolume = false;
        playerDamageVolume.gameObject.SetActive(false);
        while (swordAnimation.isPlaying)
        {
            // At 20 % of the swing, scales the sword and arms the damage volume once. The fourth
            // Configure argument grows with SwordSize, matching the mesh.
            if (!spawnedDamageVolume && swordAnimation["SwingAnimation"].normalizedTime > 0.2f)
            {
                swordMesh.transform.localScale = swordStartScale * stats.SwordSize;
                playerDamageVolume.Configure(stats.Damage, 0.0f, 0.1f, 0.45f * stats.SwordSize, "Enemy", gameObject);
                playerDamageVolume.transform.position = sword.transform.position + (transform.forward * 0.5f);
                spawnedDamageVolume = true;
            }
            // From 85 % on, the player can move or attack again while the tail of the swing still
            // plays.
            if (swordAnimation["SwingAnimation"].normalizedTime > 0.85f)
            {
                isAttacking = false;
            }
            yield return null;
        }
        ActivateSword(false);
        isAttacking = false;
    }

    void LookAtInput()
    {
        Vector3 movement = Vector3.zero;
        // With no live touch input it faces the last flattened direction, so standing attacks keep
        // their aim.
        if (mobileInput.Equals(Vector3.zero))
        {
            lastInput.y = 0;
            movement = lastInput;
        } else
        {
            movement = mobileInput;
        }
        // Sets Player rotation incase player is attacking without movement input
        transform.LookAt(transform.position + movement);
    }

    public void Roll()
    {
        if (isRolling || !isControllable)
            return;
        LookAtInput();

        isRolling = true;

        // Rolls along the freshly set facing for Config.playerRollDistance units.
        Vector3 targetPosition = transform.forward;
        targetPosition *= Config.playerRollDistance;

        StartCoroutine(RollCoroutine(targetPosition));
    }

	IEnumerator RollCoroutine(Vector3 targetPosition)
	{
        animator.PlayInFixedTime("Roll");

        // Invulnerable for the first 0.25 s of the roll.
        stats.SetInvulnerable(0.25f, true);

        // Ends once under about 0.32 units remain (squared length 0.1).
        while (targetPosition.sqrMagnitude > 0.1f)
		{
			yield return null;
			// Each frame moves a share of what is left, so the roll starts fast and slows down.
			// With distance 4, RollSpeed 10 and a 0.02 s frame, the first step is 0.8 and 3.2 is
			// left.
			Vector3 move = targetPosition * Time.deltaTime * stats.RollSpeed;
			characterController.Move(move);
			targetPosition -= move;
		}
		isRolling = false;
	}

	void HandleMovement(Vector3 input)
	{
        // Turns stick axes into a world direction relative to the camera view.
        input = CameraUtility.AxisToRelative(input);

        if (input.sqrMagnitude > 0)
        {
            velocityMultiplier = Mathf.MoveTowards(velocityMultiplier, 1, Time.fixedDeltaTime * stats.WalkAccSpeed);
            lastInput = input;
        }
        else
        {
            // With no input, speed eases to 0 while still moving along lastInput, so the player
            // glides to a stop.
            velocityMultiplier = Mathf.MoveTowards(velocityMultiplier, 0, Time.fixedDeltaTime * stats.WalkAccSpeed);
            input = lastInput;
        }
        input *= velocityMultiplier;

        // The animator gets the eased speed, roughly 0 to 1 and higher right after an attack.
        animator.SetFloat("MovementSpeed", input.magnitude);

        movementVector = input * Stats.WalkSpeed * Time.fixedDeltaTime;

        if (input.sqrMagnitude > 0)
        {
            Vector3 lookAt = (transform.position + input) - transform.position;
            if (lookAt != Vector3.zero)
            {
                Quaternion look = Quaternion.LookRotation(lookAt);
                // Turns at most RotationSpeed degrees per second toward the move direction instead
                // of snapping.
                transform.rotation = Quaternion.RotateTowards(transform.rotation, look, stats.RotationSpeed * Time.fixedDeltaTime);
            }
        }

		// Gravity and walking share one Move call each step.
		characterController.Move(gravity * Time.fixedDeltaTime + movementVector);
	}

    public void SetControllable(bool _set)
    {
        // Clearing both inputs on every change keeps stale stick input from moving the player once
        // control returns.
        mobileInput = Vector3.zero;
        lastInput = Vector3.zero;
		isControllable = _set;
    }
	
	public void Warp(Vector3 _targetLocation, bool _isRoomWarp = true)
	{
		SetControllable(false);
		SetVisible(false);
		velocityMultiplier = 0;
		lastInput = Vector3.zero;
		// Cancels any roll, swing, hit or pushback coroutine so none can restore control or
		// visibility mid-warp.
		StopAllCoroutines();
		ActivateSword(false);
		StartCoroutine(WarpCoroutine(_targetLocation, _isRoomWarp));
	}

    IEnumerator WarpCoroutine(Vector3 _targetLocation, bool _isRoomWarp = true)
    {
		Vector3 startPostion = transform.position;
		startPostion.y = 0;
		// The target height is forced to 0, so the tween lands on the ground plane.
		_targetLocation.y = 0;
		float time = 0;

        ScreenFadeManager.Instance.Display(0.2f);

		// The 0.55 s tween runs on its own; only room warps hold for the 3 s wait before the fade
		// and control come back.
		var tween = transform.DOMove(_targetLocation, 0.55f);
		if (_isRoomWarp == true)
		{
			yield return roomWarpWaitTime;
		}

        ScreenFadeManager.Instance.Fade(0.2f);
        

        SetVisible(true);
        SetControllable(true);
	}

	public void SetVisible(bool _visible)
	{
		skinnedMeshRenderer.gameObject.SetActive(_visible);
		animator.gameObject.SetActive(_visible);
		// Resets the attack and roll flags because the coroutines that would clear them may have
		// been stopped.
		isAttacking = false;
		isRolling = false;
	}

    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (hit.gameObject.CompareTag("Interactable"))
        {
            // Every Interactable-tagged object must carry an IInteractable component.
            hit.gameObject.GetComponent<IInteractable>().OnInteracton(this);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Interactable"))
        {
            other.gameObject.GetComponent<IInteractable>().OnInteracton(this);
        }
    }


    /// <summary>
    /// Hands the player to a scripted 0.5 s walk to a point, then gives control back.
    /// </summary>
    public void WalkTo(Vector3 _position)
    {
        SetControllable(false);
        ScreenFadeManager.Instance.Fade(0.2f);
        SetVisible(true);
        StopAllCoroutines();
        ActivateSword(false);
        StartCoroutine(WalkToCoroutine(_position));
    }

    IEnumerator WalkToCoroutine(Vector3 _position)
    {
        animator.SetFloat("MovementSpeed", 0.75f);
        // Keeps the current height so LookAt and the tween stay level.
        _position.y = transform.position.y;
        transform.LookAt(_position);
        var tweener = transform.DOMove(_position, 0.5f);

        while (tweener.IsPlaying())
        {
            // Walk blend goes from 1 down toward 0 as the tween finishes, slowing the animation to
            // a stop.
            animator.SetFloat("MovementSpeed", 1 - tweener.ElapsedPercentage(true));
            yield return null;
        }
        yield return new WaitUntil(() => !tweener.IsPlaying());
        SetControllable(true);
    }

    // IDamagable
    public void OnDamaged(DamageInfo _damageInfo)
    {
        // Reacts only when the damage info's MinHP is above zero.
        if (_damageInfo.MinHP > 0)
        {
            CameraManager.Instance.ApplyHitShake(0.3f);
            // Invulnerable for DamageRecoveryTime while the 0.25 s hit stagger plays.
            stats.SetInvulnerable(stats.DamageRecoveryTime, true);
            StartCoroutine(GetHit());
        }
    }

    IEnumerator GetHit()
    {
        SetControllable(false);
        animator.PlayInFixedTime("Hit");
        yield return new WaitForSeconds(0.25f);
        SetControllable(true);
    }
    
    // IDamagable
    public void OnDeath()
    {
        // Stopping coroutines keeps any pending SetControllable(true) from reviving control.
        StopAllCoroutines();
        ActivateSword(false);
        animator.CrossFade("Death", 0.1f);
        isAlive = false;
        // Disabling the component stops FixedUpdate and, through OnDisable, tells each
        // IReactToPlayer child.
        enabled = false;

        SoundManager.Instance.PlayEnvSound(Assets.sound_Defeat);
        SoundManager.Instance.PlayMusic(Assets.defeatMusic);
    }

    public void OnDamageDone(GameObject _target)
    {
        CameraManager.Instance.ApplyHitShake(0.2f);
    }

    public void ApplyPushback(Vector3 _direction, float _distance)
    {
        // Flattens the push so it never lifts or sinks the player.
        _direction.y = 0;
        StartCoroutine(ApplyPushbackCoroutine(_direction, _distance));
    }

    IEnumerator ApplyPushbackCoroutine(Vector3 _direction, float _distance)
    {
        SetControllable(false);
        
        // The full push is one instant Move; control then stays locked for 0.5 s.
        characterController.Move(_direction * _distance);
        yield return new WaitForSeconds(0.5f);
        SetControllable(true);
    }

    public void OnApplicationPause(bool pause)
    {
        // Pauses only when the app goes to the background with MinHP above zero; coming back does
        // not unpause.
        if (pause)
        {
            if (stats.MinHP > 0)
            {
                PauseGame(true);
            }
        }
    }

    public void PauseGame(bool _set)
    {
        for (int a = 0; a < pauseInterfaces.Length; a++)
        {
            pauseInterfaces[a].OnSetGamePaused(_set);
        }
        // timeScale 0 freezes time-scaled updates and coroutine waits until PauseGame(false).
        Time.timeScale = _set ? 0 : 1;
    }


    public void DisplayFallAnimation()
    {
        StartCoroutine(DisplayFallAnimationCoroutine());
    }

    public IEnumerator DisplayFallAnimationCoroutine()
    {
        isControllable = false;
        Vector3 animatorStartPosition = animator.transform.position;
        // A world position 9 units above the origin, not above the player.
        Vector3 upPosition = Vector3.zero + (Vector3.up * 9);
        animator.transform.position = upPosition;
        animator.PlayInFixedTime("Falling");

        Quaternion startRotation = animator.transform.rotation;
        Quaternion rotation = new Quaternion();
        rotation.eulerAngles = new Vector3(-48, 144, 28);
        animator.transform.rotation = rotation;

        yield return new WaitForSeconds(0.5f);

        float t = 0;
        // Adding 2 × deltaTime makes the drop take about 0.5 s after the 0.5 s hang.
        while (t < 1)
        {
            animator.transform.position = Vector3.Lerp(upPosition, animatorStartPosition, t);
            yield return null;
            t = t + (Time.deltaTime * 2);
        }

        animator.transform.position = animatorStartPosition;

        SoundManager.Instance.PlayPlayerSoundMinimal(Assets.playerFallStep);


        animator.transform.rotation = startRotation;
        animator.CrossFade("Landing", 0.1f);
        // Sets the flag directly, so stored input is not cleared as SetControllable would do.
        isControllable = true;
    }
}
