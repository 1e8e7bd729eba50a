/*
 * Drives the player's ship each frame from its InputDevice: pause toggling, movement clamped to
 * the camera view, firing, weapon swapping and picking up bonuses. Update runs UpdateSpeedFactor
 * first, then returns early when there is no device, when paused or when controls are locked, so
 * movement and attacks run only while the ship is free. Weapons are instantiated as children in
 * Start. Only one of the two slots runs at a time: StartWeapon and StopWeapon bracket every change
 * of CurrentWeapon, and the HUD is refreshed after it. HealthScript events drive the hit feedback,
 * death and the invincibility blink, which shares the blink coroutine with ShieldBlink.
 */
using System;
using System.Collections;
using Fenrirex;
using Fenrirex.Steredenn;
using InControl;
using UnityEngine;

/// <summary>
/// The player's ship: input, weapons, movement, pause and control lock.
/// </summary>
public class PlayerScript : MonoBehaviour
{
    /// <summary>
    /// Start weapon, never dropped as a bonus.
    /// </summary>
    public WeaponEnum startWeapon1 = WeaponEnum.None;

    /// <summary>
    /// Second start weapon, None for an empty slot.
    /// </summary>
    public WeaponEnum startWeapon2 = WeaponEnum.None;

    /// <summary>
    /// Ship speed at full stick, in units per second.
    /// </summary>
    public float speed = 6f;

    /// <summary>
    /// Time between two blinks of the ship while it is invincible.
    /// </summary>
    private const float BLINK_RATE = 0.08f;
    /// <summary>
    /// How long ShieldBlink keeps the ship blinking before it stops the blink, unless invincibility
    /// is still on.
    /// </summary>
    private const float SHIELD_BLINK_DURATION = 0.2f;
    /// <summary>
    /// Animator clip name; UpgradePickedAnimation plays it only when the animator has it.
    /// </summary>
    private const string UPGRADE_ANIMATION = "upgrade";

    private SpriteRenderer spriteRenderer;
    private SimpleAnimator animator;
    private Rumbler rumbler;
    /// <summary>
    /// The running Blink coroutine, or null. OnInvincibilityStart and ShieldBlink start a blink
    /// only when this is null, so two blinks never toggle the sprite against each other.
    /// </summary>
    private Coroutine blink;

    // ReduceSpeed: the speed factor goes from slowFrom to slowPercent over slowInterpolation, and
    // back to 1 once slowTimeLeft runs out.
    private float speedFactor = 1f;
    private float slowFrom = 1f;
    private float slowPercent = 1f;
    private float slowInterpolation;
    /// <summary>
    /// Seconds since ReduceSpeed was called. Divided by slowInterpolation, it gives the Lerp
    /// progress, which Mathf.Lerp clamps at 1.
    /// </summary>
    private float slowElapsed;
    /// <summary>
    /// Counts down in UpdateSpeedFactor; at or below zero the factor returns to 1.
    /// </summary>
    private float slowTimeLeft;

    // StopMovements: directions blocked for the next movement only.
    private bool blockTop, blockRight, blockBottom, blockLeft;
    /// <summary>
    /// Multiplies the move together with speedFactor and is reset to 1 after each Move, like the
    /// block flags.
    /// </summary>
    private float blockSpeedPercent = 1f;

    /// <summary>
    /// Raised after each attack with the weapon and its shot count.
    /// </summary>
    public event Action<WeaponScript, int> OnAttack;

    /// <summary>
    /// Raised with the new locked state.
    /// </summary>
    public event Action<bool> OnControlLock;

    /// <summary>
    /// Raised with the new paused state.
    /// </summary>
    public event Action<bool> OnPause;

    /// <summary>
    /// The logical scrolling layer (spawn/cull trigger rect and per-frame scroll).
    /// </summary>
    public static LogicalScrollingScript Scrolling { get; private set; }

    /// <summary>
    /// Read in Awake, which subscribes to its events, so the ship's object must carry a
    /// HealthScript.
    /// </summary>
    public HealthScript Health { get; private set; }

    /// <summary>
    /// Either Weapon1 or Weapon2; the other slot is stopped and, if disableWhenInactive, inactive.
    /// </summary>
    public WeaponScript CurrentWeapon { get; private set; }

    public WeaponScript Weapon1 { get; private set; }

    /// <summary>
    /// Second weapon slot, null when empty.
    /// </summary>
    public WeaponScript Weapon2 { get; private set; }

    /// <summary>
    /// The device that drives this player.
    /// </summary>
    public InputDevice InputDevice { get; set; }

    public bool ControlsLocked { get; private set; }

    public bool IsPaused { get; private set; }

    public bool IsAttacking { get; private set; }

    /// <summary>
    /// Attacking on the previous frame.
    /// </summary>
    public bool WasAttacking { get; private set; }

    /// <summary>
    /// Charged weapons release on their own at full charge.
    /// </summary>
    public bool AutoAttack { get; private set; }

    /// <summary>
    /// Stick input, -1..1 per axis.
    /// </summary>
    public Vector2 Direction { get; private set; }

    /// <summary>
    /// The stick input after blocks, speedFactor and the attack penalty, before speed and
    /// deltaTime. LockControls and StopMovement zero it.
    /// </summary>
    public Vector3 Movement { get; private set; }

    /// <summary>
    /// The pickable currently touched, or null.
    /// </summary>
    public PickableScript Pickable { get; private set; }

    #region Unity

    void Awake()
    {
        Health = GetComponent<HealthScript>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        animator = GetComponent<SimpleAnimator>();
        // Static, so every PlayerScript shares the scrolling layer found by the latest Awake.
        Scrolling = FindObjectOfType<LogicalScrollingScript>();

        // The run's start weapons come from the menu when the scene has its parameters.
        LevelGeneratorParameters parameters = FindObjectOfType<LevelGeneratorParameters>();
        if (parameters != null)
        {
            startWeapon1 = parameters.weapon1;
            startWeapon2 = parameters.weapon2;
        }

        // These handlers stay subscribed for the ship's lifetime; OnDeath destroys the ship.
        Health.OnDamage += OnHit;
        Health.Destroyed += OnDeath;
        Health.OnInvincibilityStart += OnInvincibilityStart;
        Health.OnInvincibilityStop += OnInvincibilityStop;
    }

    void Start()
    {
        rumbler = FindObjectOfType<Rumbler>();

        // Weapons are built once every bank is awake.
        Weapon1 = CreateWeapon(startWeapon1);
        // A None slot gives null. Weapon2 may also be a weapon whose value is Empty, which
        // HasSecondWeapon treats as no second weapon.
        Weapon2 = CreateWeapon(startWeapon2);

        if (Weapon2 != null)
        {
            // The idle second weapon stays active only when it is not meant to be hidden while
            // unused.
            Weapon2.gameObject.SetActive(!Weapon2.disableWhenInactive);
        }

        CurrentWeapon = Weapon1;
        if (CurrentWeapon != null)
        {
            StartWeapon(CurrentWeapon);
            RefreshWeaponView();
        }
    }

    void Update()
    {
        // Copied before any early return, so WasAttacking holds the previous frame's value even on
        // paused or locked frames.
        WasAttacking = IsAttacking;

        // Runs before the device check, so a slow keeps counting down with no device. While
        // paused, Time.deltaTime is 0, so the slow does not advance.
        UpdateSpeedFactor();

        if (InputDevice == null)
        {
            return;
        }

        // Start pauses through the game UI, and resumes when pressed again.
        if (InputDevice.MenuWasPressed && GameUI.instance != null && !GameUI.instance.BlockPlayerPause)
        {
            // The menu press is read before the pause return below, so the same button resumes
            // play while Update otherwise stops.
            if (IsPaused)
            {
                GameUI.instance.DismissPause();
                Unpause();
            }
            else
            {
                Pause();
                GameUI.instance.SetPause();
            }
        }

        // Swapping, picking, moving and firing are skipped here; only the pause toggle reaches a
        // paused or locked ship.
        if (IsPaused || ControlsLocked)
        {
            return;
        }

        Move();
        UpdateAttack();

        // The options swap the swap and pick buttons of a gamepad, as the settings show them.
        bool inverse = !InputDevice.IsKeyboard() && GameSaveHandler.Settings.gamepadInverseXY;
        InputControl swapButton = inverse ? InputDevice.Action4 : InputDevice.Action3;
        InputControl pickButton = inverse ? InputDevice.Action3 : InputDevice.Action4;

        if (swapButton.WasPressed)
        {
            SwapWeapons();
        }

        if (pickButton.WasPressed)
        {
            Pick();
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Touch(other);
    }

    void OnTriggerStay2D(Collider2D other)
    {
        Touch(other);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        PickableScript pickable = other.GetComponent<PickableScript>();
        if (pickable != null && pickable == Pickable)
        {
            Pickable = null;
            pickable.HideContent();
        }
    }

    #endregion

    #region Movement

    void Move()
    {
        // Direction always holds the raw stick, even when blocks or slows change the applied move.
        Direction = new Vector2(InputDevice.LeftStickX.Value, InputDevice.LeftStickY.Value);

        Vector2 move = Direction;
        // Only the blocked sign of an axis is cut. Example: blockTop with stick (0.3, 0.8) gives
        // (0.3, 0), while (0.3, -0.8) passes unchanged.
        if ((blockTop && move.y > 0) || (blockBottom && move.y < 0))
        {
            move.y = 0;
        }
        if ((blockRight && move.x > 0) || (blockLeft && move.x < 0))
        {
            move.x = 0;
        }
        // Example: stick (1, 0.5) with blockRight gives (0, 0.5); blockSpeedPercent 0.5 and
        // speedFactor 1 give (0, 0.25). Firing with a penalty of 0.2 then gives (0, 0.2), and
        // speed 6 makes 1.2 units per second upward.
        move *= blockSpeedPercent * speedFactor;

        // The weapon in use may weigh the ship down while it fires.
        if (IsAttacking && CurrentWeapon != null)
        {
            move *= 1f - CurrentWeapon.playerMovementPenaltyPercent;
        }

        // StopMovements lasts for this one Move; a caller must call it again each frame to keep
        // the block.
        blockTop = blockRight = blockBottom = blockLeft = false;
        blockSpeedPercent = 1f;

        Movement = move;

        Vector3 position = transform.position + (Vector3)(move * speed * Time.deltaTime);
        if (Scrolling != null)
        {
            // Adds the layer's scroll for this frame, so the ship keeps its place on screen while
            // the world scrolls.
            position += Scrolling.ScrollFrameValue;
        }

        // The ship stays inside the view.
        Camera cam = Camera.main;
        if (cam != null)
        {
            Rect view = cam.GetRect();
            // Half the sprite's size, so the whole sprite, not only its centre, stays inside the
            // camera rect.
            Vector3 extents = spriteRenderer != null ? spriteRenderer.bounds.size / 2f : Vector3.zero;
            position.x = Mathf.Clamp(position.x, view.xMin + extents.x, view.xMax - extents.x);
            position.y = Mathf.Clamp(position.y, view.yMin + extents.y, view.yMax - extents.y);
        }

        transform.position = position;
    }

    void UpdateSpeedFactor()
    {
        if (slowTimeLeft > 0)
        {
            slowTimeLeft -= Time.deltaTime;
            slowElapsed += Time.deltaTime;
            // Example: ReduceSpeed(3, 0.5, 1) from factor 1 gives 0.75 after 0.5 s and 0.5 from 1
            // s on, held until the 3 s run out, then 1.
            speedFactor = slowInterpolation > 0 ? Mathf.Lerp(slowFrom, slowPercent, slowElapsed / slowInterpolation) : slowPercent;
        }
        else
        {
            speedFactor = 1f;
        }
    }

    public void StopMovement()
    {
        // UpdateSpeedFactor sets the factor again at the start of the next Update, before Move
        // reads it.
        speedFactor = 0f;
        Movement = Vector3.zero;
    }

    /// <summary>
    /// Slows the ship to percent of its speed for duration seconds.
    /// </summary>
    public void ReduceSpeed(float duration, float percent, float interpolationDuration = 0f)
    {
        // Starts from the current factor, so a new slow during an old one eases on from where the
        // old one stands.
        slowFrom = speedFactor;
        slowPercent = percent;
        slowInterpolation = interpolationDuration;
        slowElapsed = 0f;
        slowTimeLeft = duration;
        if (interpolationDuration <= 0)
        {
            speedFactor = percent;
        }
    }

    /// <summary>
    /// Blocks movement in the given directions, the rest at speedPercent.
    /// </summary>
    public void StopMovements(bool top, bool right, bool bottom, bool left, float speedPercent)
    {
        blockTop = top;
        blockRight = right;
        blockBottom = bottom;
        blockLeft = left;
        blockSpeedPercent = speedPercent;
    }

    #endregion

    #region Weapons

    void UpdateAttack()
    {
        WeaponScript weapon = CurrentWeapon;
        if (weapon != null)
        {
            // Weapons with TriggerOnIsPressed fire on every frame the button is held; others fire
            // once per press.
            bool attack = weapon.TriggerOnIsPressed ? InputDevice.Action1.IsPressed : InputDevice.Action1.WasPressed;
            if (attack)
            {
                int count = weapon.Attack();
                EventEx.Raise(OnAttack, weapon, count);
            }

            if (InputDevice.Action1.WasReleased)
            {
                // Lets a weapon end a held attack, for example a charge, when the button comes up.
                weapon.StopAttack();
            }
        }

        // Follows the button even with no weapon; Move uses it to apply the weapon's movement
        // penalty.
        IsAttacking = InputDevice.Action1.IsPressed;
    }

    void StopAttacking()
    {
        if (CurrentWeapon != null)
        {
            CurrentWeapon.StopAttack();
        }
        IsAttacking = false;
    }

    WeaponScript CreateWeapon(WeaponEnum weapon)
    {
        if (weapon == WeaponEnum.None)
        {
            return null;
        }

        WeaponScript prefab = WeaponBank.GetWeapon(weapon);
        if (prefab == null)
        {
            return null;
        }

        // Instantiate appends "(Clone)" to the name, so the prefab's name is restored. Setting the
        // parent keeps the world position, so the prefab's local offset is set again afterwards.
        GameObject go = Instantiate(prefab.gameObject);
        go.name = prefab.name;
        go.transform.parent = transform;
        go.transform.localPosition = prefab.transform.localPosition;
        WeaponScript created = go.GetComponent<WeaponScript>();

        // A weapon armed later gets the weapon part of each upgrade already owned.
        if (UpgradesListScript.instance != null)
        {
            foreach (Upgrade upgrade in UpgradesListScript.instance.upgrades)
            {
                // Each owned upgrade is applied in list order to the new weapon.
                upgrade.ApplyToWeapon(created);
            }
        }
        return created;
    }

    void StartWeapon(WeaponScript weapon)
    {
        weapon.gameObject.SetActive(true);
        weapon.StartWeapon();
    }

    void StopWeapon(WeaponScript weapon)
    {
        weapon.StopWeapon();

        // A Bay Gun charging when its weapon stops must not fire later.
        foreach (BaygunCannonScript cannon in weapon.GetComponentsInChildren<BaygunCannonScript>())
        {
            cannon.Disable();
        }

        if (weapon.disableWhenInactive)
        {
            weapon.gameObject.SetActive(false);
        }
    }

    bool HasSecondWeapon
    {
        get { return Weapon2 != null && Weapon2.weapon != WeaponEnum.Empty; }
    }

    void SwapWeapons()
    {
        if (CurrentWeapon == null || !HasSecondWeapon)
        {
            return;
        }

        WeaponScript previous = CurrentWeapon;
        StopWeapon(previous);
        // Example: Weapon1 A in use and Weapon2 B: A stops, B starts, and the HUD shows B active
        // with A as the other slot.
        CurrentWeapon = previous == Weapon1 ? Weapon2 : Weapon1;
        StartWeapon(CurrentWeapon);

        // Reads CurrentWeapon.chassis, which is safe because HasSecondWeapon guaranteed a non-null
        // Weapon2.
        ChangeWeaponAnimation(previous.chassis, CurrentWeapon.chassis);
        RefreshWeaponView();
    }

    /// <summary>
    /// The picked weapon fills the empty slot, else replaces the weapon in use.
    /// </summary>
    void TakeWeapon(WeaponEnum weaponValue)
    {
        WeaponScript picked = CreateWeapon(weaponValue);
        if (picked == null)
        {
            return;
        }

        WeaponScript previous = CurrentWeapon;
        if (previous != null)
        {
            StopWeapon(previous);
        }

        // With two real weapons, the one in use is replaced. Otherwise slot 2 is replaced, whether
        // it is null or an Empty weapon. Example: A in slot 1 and no slot 2 gives replaced null,
        // so the pick goes to slot 2 and A is kept.
        WeaponScript replaced = HasSecondWeapon ? previous : Weapon2;
        // A missing Weapon1 is filled first. Otherwise the pick takes slot 1 only when the weapon
        // it replaces is Weapon1.
        if (Weapon1 == null || replaced == Weapon1)
        {
            Weapon1 = picked;
        }
        else
        {
            Weapon2 = picked;
        }

        if (replaced != null)
        {
            // Only the replaced weapon is destroyed; a kept previous weapon stays stopped in its
            // slot.
            Destroy(replaced.gameObject);
        }

        CurrentWeapon = picked;
        StartWeapon(picked);

        if (previous != null)
        {
            ChangeWeaponAnimation(previous.chassis, picked.chassis);
        }
        RefreshWeaponView();
    }

    void RefreshWeaponView()
    {
        if (GameUI.instance != null && GameUI.instance.hudWeaponView != null)
        {
            // The second argument is whichever slot is not in use, which may be null.
            GameUI.instance.hudWeaponView.SetActiveSlot(CurrentWeapon, CurrentWeapon == Weapon1 ? Weapon2 : Weapon1);
        }
    }

    #endregion

    #region Pickables

    void Touch(Collider2D other)
    {
        // Keeps the first touched pickable until OnTriggerExit2D clears it; OnTriggerStay2D then
        // lets an overlapping one take over.
        if (Pickable != null)
        {
            return;
        }

        PickableScript pickable = other.GetComponent<PickableScript>();
        // Disabled pickables are ignored, so their content is never shown.
        if (pickable != null && pickable.Enabled)
        {
            Pickable = pickable;
            pickable.DisplayContent();
        }
    }

    void Pick()
    {
        PickableScript pickable = Pickable;
        if (pickable == null || !pickable.Enabled)
        {
            return;
        }

        // Cleared before the pick is handled, so the pickable is not held after being taken.
        Pickable = null;

        BonusScript bonus = pickable as BonusScript;
        if (bonus != null)
        {
            TakeWeapon(bonus.weaponValue);
            // Records the picked weapon and its class in the save's unlocks.
            GameSaveHandler.Save.unlocks.UnlockWeapon(bonus.weaponValue, bonus.weaponClass);
        }

        pickable.Picked(this);
    }

    #endregion

    #region Health

    void OnHit(float damage, GameObject source)
    {
        SoundsBank.PlayOneShot(SoundsList.PlayerHurt, transform);
        CameraShaker.ShakeCamera(1f, 0.3f);
        Rumble(0.5f, 0.5f, 0.3f);
    }

    void OnDeath(HealthScript health, GameObject source)
    {
        // Weapon attacks end before the ship's object, with its weapon children, is destroyed.
        StopAttacking();
        SoundsBank.PlayOneShot(SoundsList.PlayerDestroyed, transform);
        Rumble(1f, 1f, 0.5f);
        Destroy(gameObject);
    }

    void OnInvincibilityStart()
    {
        if (spriteRenderer != null && blink == null)
        {
            blink = StartCoroutine(Blink());
        }
    }

    void OnInvincibilityStop()
    {
        // Also ends a blink started by ShieldBlink, and always leaves the sprite visible, even if
        // it was mid-blink.
        if (blink != null)
        {
            StopCoroutine(blink);
            blink = null;
        }
        if (spriteRenderer != null)
        {
            spriteRenderer.enabled = true;
        }
    }

    IEnumerator Blink()
    {
        while (true)
        {
            spriteRenderer.enabled = !spriteRenderer.enabled;
            // WaitForSeconds uses scaled time, so the blink freezes while the game is paused.
            yield return new WaitForSeconds(BLINK_RATE);
        }
    }

    #endregion

    public void LockControls(bool locked = true)
    {
        ControlsLocked = locked;
        // Unlocking only clears the flag; input resumes on the next Update.
        if (locked)
        {
            StopAttacking();
            Direction = Vector2.zero;
            Movement = Vector3.zero;
        }
        EventEx.Raise(OnControlLock, locked);
    }

    public void Pause()
    {
        if (IsPaused)
        {
            return;
        }

        // Stops the attack first so no held fire resumes after the pause.
        StopAttacking();
        IsPaused = true;
        Time.timeScale = 0f;
        EventEx.Raise(OnPause, true);
    }

    public void Unpause()
    {
        if (!IsPaused)
        {
            return;
        }

        IsPaused = false;
        // Always restores a time scale of 1, not the value in place before Pause.
        Time.timeScale = 1f;
        EventEx.Raise(OnPause, false);
    }

    /// <summary>
    /// The part of an upgrade that the ship itself holds: its shields and its trigger.
    /// </summary>
    public void ApplyUpgradeSpecials(UpgradeType type)
    {
        switch (type)
        {
            case UpgradeType.MiniShield:
                foreach (MinishieldScript minishield in GetComponentsInChildren<MinishieldScript>())
                {
                    minishield.UpgradePicked();
                }
                break;

            case UpgradeType.InvincibilityLaser:
                foreach (LaserInvincibilityScript laserShield in GetComponentsInChildren<LaserInvincibilityScript>())
                {
                    laserShield.UpgradePicked();
                }
                break;

            case UpgradeType.OneShotPerPressConstraint:
                // AutoAttack is only ever set here; nothing in this class clears it.
                AutoAttack = true;
                break;
        }
    }

    /// <summary>
    /// Plays the upgrade animation, then calls onEnd.
    /// </summary>
    public void UpgradePickedAnimation(Action onEnd)
    {
        SoundsBank.PlayOneShot(SoundsList.UpgradePicked, transform);

        // onEnd follows the animation's length, even if another animation cuts it.
        float duration = 0f;
        if (animator != null && animator.Contains(UPGRADE_ANIMATION))
        {
            animator.Play(UPGRADE_ANIMATION, true, true);
            duration = animator.Current.Duration;
        }
        StartCoroutine(Timer.Start(duration, onEnd));
    }

    public void ChangeWeaponAnimation(WeaponChassis from, WeaponChassis to)
    {
        SoundsBank.PlayOneShot(SoundsList.PlayerTransform, transform);

        // The ship's look follows the chassis of the weapon in use.
        if (from != to && animator != null && animator.Contains(to.GetFilename()))
        {
            animator.Play(to.GetFilename());
            // Stored as the default, so RestoreDefault after a warp returns to the current
            // chassis.
            animator.SetDefault(to.GetFilename());
        }
    }

    /// <summary>
    /// Counterback retaliation for the given damage.
    /// </summary>
    public void Backfire(float damage)
    {
        EnemyTargeter targeter = FindObjectOfType<EnemyTargeter>();
        HealthScript target = targeter != null ? targeter.AcquireTarget(gameObject) : null;
        if (target != null)
        {
            // The damage is scaled by the summed Counterback value. Example: 10 damage with a
            // value of 0.5 deals 5 to the target.
            target.Damage(damage * UpgradesListScript.GetCumulatedValue(UpgradeType.Counterback), gameObject, DamageTypes.Fusion);
        }
    }

    public void ShieldBlink()
    {
        SoundsBank.PlayOneShot(SoundsList.ShieldBlinkBlue, transform);
        if (spriteRenderer != null && blink == null)
        {
            blink = StartCoroutine(Blink());
            StartCoroutine(Timer.Start(SHIELD_BLINK_DURATION, () =>
            {
                // When invincibility is still on, its own stop event ends the blink instead.
                if (!Health.IsInvincible)
                {
                    OnInvincibilityStop();
                }
            }));
        }
    }

    public void Rumble(float leftMotor, float rightMotor, float duration)
    {
        // Without a Rumbler in the scene or a device, rumble is skipped.
        if (rumbler != null && InputDevice != null)
        {
            rumbler.Vibrate(InputDevice, leftMotor, rightMotor, duration);
        }
    }

    public void PrepareWarp()
    {
        StopAttacking();
        foreach (MinishieldScript minishield in GetComponentsInChildren<MinishieldScript>())
        {
            // The shields are switched off for the warp, and EndWarp turns them back on.
            minishield.Disable();
        }
        foreach (LaserInvincibilityScript laserShield in GetComponentsInChildren<LaserInvincibilityScript>())
        {
            laserShield.Disable();
        }
        PlayAnimation("warpPrepare");
    }

    public void StartWarp()
    {
        SoundsBank.PlayOneShot(SoundsList.PlayerBoost, transform);
        PlayAnimation("warp");
    }

    public void EndWarp(float duration)
    {
        PlayAnimation("warpEnd");
        foreach (MinishieldScript minishield in GetComponentsInChildren<MinishieldScript>())
        {
            minishield.Enable();
        }
        foreach (LaserInvincibilityScript laserShield in GetComponentsInChildren<LaserInvincibilityScript>())
        {
            laserShield.Enable();
        }
        // The shields return at once; the default animation returns only after the duration.
        StartCoroutine(Timer.Start(duration, () =>
        {
            if (animator != null)
            {
                animator.RestoreDefault();
            }
        }));
    }

    void PlayAnimation(string name)
    {
        if (animator != null && animator.Contains(name))
        {
            animator.Play(name);
        }
    }
}
