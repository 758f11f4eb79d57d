/*
 * Drives the player: Update reads move input and advances the explore, hunger and sprint timers,
 * turning expired timers into damage. FixedUpdate then turns and moves the rigidbody toward the
 * cursor from the values Update left. Start reads upgrade levels from ModalCharacter and picks
 * each per-level tuning entry at index level − 1, so levels start at 1. Input callbacks wired in
 * Awake handle shooting, reloading, weapon cycling, melee, sprint, pause and inventory, and a
 * short melee window blocks the weapon actions. At zero health the player raises PlayerKilled and
 * disables itself, which stops both update loops.
 */
using System.Collections.Generic;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public class PlayerController : DamageableEntity
{
    [SerializeField]
    private CinemachineCamera _cinCamera;

    [SerializeField]
    private Light2D _viewLight;

    [SerializeField]
    private float _moveSpeed = 10f;

    [SerializeField]
    private float _rotationSpeed = 0.1f;

    [SerializeField]
    private float _sprintSpeedScale = 1.2f;

    [SerializeField]
    private float _sprintDuration = 5f;

    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private HurtBox _meleeHurtBox;

    [SerializeField]
    private List<Weapon> _weapons = new List<Weapon>();

    [SerializeField]
    private Transform _visorDisplay;

    [SerializeField]
    private Transform _intakeDisplay;

    [SerializeField]
    private Transform _filterDisplay;

    /// <summary>
    /// -1 means unarmed; otherwise an index into _weapons that is also cast to
    /// CharacterTuning.WeaponType, so the list order must follow that enum.
    /// </summary>
    private int _activeWeaponIndex = -1;
    private Weapon _activeWeapon = null;

    private Vector2 _moveDirection = Vector2.up;
    private Vector2 _aimDirection = Vector2.up;

    /// <summary>
    /// True for 0.15 s after a melee starts; shooting, reloading and weapon switching are ignored
    /// meanwhile.
    /// </summary>
    private bool _isDoingMeleeAttack = false;

    /// <summary>
    /// Grows while sprinting and drains otherwise. It can go below zero while idle, and starting a
    /// sprint raises it back to 0.
    /// </summary>
    private float _sprintTime = 0f;
    private bool _isSprinting = false;
    /// <summary>
    /// Set when a sprint reaches _sprintDuration; no new sprint can start until _sprintTime drains
    /// to 0.
    /// </summary>
    private bool _sprintCooldown = false;

    private int _health = 0;
    private int _maxHealth = 0;

    /// <summary>
    /// Counts down each frame; once it passes -5, the player takes damage.
    /// </summary>
    private float _exploreDuration = 0f;
    private float _maxExploreDuration = 0f;

    private float _hungerDuration = 0f;
    private float _maxHungerDuration = 0f;

    private Coroutine _doingMeleeAttackCoroutine = null;

    private Rigidbody2D _rigidBody;

    private PlayerInput _playerInput;
    private InputAction _moveAction;
    private InputAction _shootAction;
    private InputAction _reloadAction;
    private InputAction _prevAction;
    private InputAction _nextAction;
    private InputAction _meleeAction;
    private InputAction _sprintAction;
    private InputAction _pauseAction;
    private InputAction _inventoryAction;

    private void Awake()
    {
        // Actions are created and subscribed here because OnEnable, which runs after Awake,
        // enables them.
        _playerInput = new PlayerInput();

        _moveAction = _playerInput.Player.Move;
        _shootAction = _playerInput.Player.Attack;
        _reloadAction = _playerInput.Player.Reload;
        _prevAction = _playerInput.Player.Previous;
        _nextAction = _playerInput.Player.Next;
        _meleeAction = _playerInput.Player.Melee;
        _sprintAction = _playerInput.Player.Sprint;
        _pauseAction = _playerInput.Player.Pause;
        _inventoryAction = _playerInput.Player.Inventory;

        _shootAction.performed += OnShootAction;
        _reloadAction.performed += OnReloadAction;
        _prevAction.performed += OnPreviousWeapon;
        _nextAction.performed += OnNextWeapon;
        _meleeAction.performed += OnMeleeAttack;
        _sprintAction.started += OnSprintStart;
        _sprintAction.canceled += OnSprintEnd;
        // Pause and inventory fire on release (canceled), not on press.
        _pauseAction.canceled += OnPausePressed;
        _inventoryAction.canceled += OnInventoryPressed;

        _rigidBody = GetComponent<Rigidbody2D>();

        // Melee hits deal 10 Normal damage with the player as owner.
        HurtBox.DamageData meleeData = new HurtBox.DamageData();
        meleeData.amount = 10;
        meleeData.damageType = HurtBox.DamageType.Normal;
        meleeData.owner = gameObject;

        _meleeHurtBox.SetDamageData(meleeData);
    }

    private void Start()
    {
        int visorLevel = ModalCharacter.GetLevel(CharacterTuning.UpgradeType.Visor);
        int intakeLevel = ModalCharacter.GetLevel(CharacterTuning.UpgradeType.Intake);
        int filterLevel = ModalCharacter.GetLevel(CharacterTuning.UpgradeType.Filter);

        // Each display has one child per upgrade level; only the child for the current level is
        // switched on.
        _visorDisplay.GetChild(visorLevel - 1).gameObject.SetActive(true);
        _intakeDisplay.GetChild(intakeLevel - 1).gameObject.SetActive(true);
        _filterDisplay.GetChild(filterLevel - 1).gameObject.SetActive(true);

        CharacterTuning.VisorData visorData = Tuning._character._visorData;
        CharacterTuning.IntakeData intakeData = Tuning._character._intakeData;
        CharacterTuning.FilterData filterData = Tuning._character._filterData;

        _maxHealth = ModalCharacter.GetMaxHealth();
        _health = ModalCharacter.GetCurrentHealth();

        _viewLight.pointLightOuterAngle = visorData._fovAngle[visorLevel - 1]._value;
        _viewLight.pointLightInnerAngle = visorData._fovAngle[visorLevel - 1]._value;
        _viewLight.pointLightOuterRadius = visorData._viewDistance[visorLevel - 1]._value;
        _cinCamera.Lens.OrthographicSize = visorData._cameraSize[visorLevel - 1]._value;

        _moveSpeed = intakeData._movementSpeed[intakeLevel - 1]._value;
        _sprintSpeedScale = intakeData._sprintSpeed[intakeLevel - 1]._value;

        _maxExploreDuration = filterData._exploreDuration[filterLevel - 1]._value;
        _exploreDuration = _maxExploreDuration;

        // Hunger starts from the remaining time stored on ModalCharacter, and that remainder is
        // also the cap, so food cannot raise it above the starting value.
        _maxHungerDuration = ModalCharacter.GetRemainingHungerTime();
        _hungerDuration = _maxHungerDuration;

        for (int i = 0; i < _weapons.Count; ++i)
        {
            _weapons[i].Init();
        }

        // _activeWeaponIndex is still -1 here, so the player starts unarmed and an EquipWeapon(-1)
        // event is raised.
        SetActiveWeapon(_activeWeaponIndex);
    }

    private void OnEnable()
    {
        _moveAction.Enable();
        _shootAction.Enable();
        _reloadAction.Enable();
        _prevAction.Enable();
        _nextAction.Enable();
        _meleeAction.Enable();
        _sprintAction.Enable();
        _pauseAction.Enable();
        _inventoryAction.Enable();
    }

    private void OnDisable()
    {
        _moveAction.Disable();
        _shootAction.Disable();
        _reloadAction.Disable();
        _prevAction.Disable();
        _nextAction.Disable();
        _meleeAction.Disable();
        _sprintAction.Disable();
        _pauseAction.Disable();
        _inventoryAction.Disable();
    }

    private void Update()
    {
        // Cleared first so FixedUpdate sees no movement while paused or dead.
        _moveDirection = Vector2.zero;
        if (Singleton<GameplayManager>.Instance.IsPaused() || !CanBeDamaged())
        {
            return;
        }

        // Hunger drains at half speed when standing still, full speed when moving and 1.2× when
        // sprinting. Example: 10 s idle uses 5 s of hunger.
        float hungerScale = 0.5f;
        _moveDirection = _moveAction.ReadValue<Vector2>();
        if (_moveDirection.sqrMagnitude > 0f)
        {
            _moveDirection.Normalize();
            hungerScale = _isSprinting ? 1.2f : 1f;
        }

        _exploreDuration -= Time.deltaTime;
        _hungerDuration -= Time.deltaTime * hungerScale;

        Vector2 cursorLoc = Singleton<CustomCursor>.Instance.GetWorldLocation();
        Vector2 currLoc = new Vector2(transform.position.x, transform.position.y);

        // Aim follows the cursor in world space; FixedUpdate turns the body toward it.
        _aimDirection = (cursorLoc - currLoc).normalized;

        // During cooldown the meter drains back to 0 before sprint can start again; while
        // sprinting it fills, and at _sprintDuration it forces cooldown. Example with duration 5:
        // 5 s of sprint, then 5 s of cooldown.
        if (_sprintCooldown)
        {
            _sprintTime -= Time.deltaTime;
            if (_sprintTime <= 0f)
            {
                _sprintCooldown = false;
            }
        }
        else
        {
            if (_isSprinting)
            {
                _sprintTime += Time.deltaTime;
                if (_sprintTime >= _sprintDuration)
                {
                    _sprintCooldown = true;
                    _isSprinting = false;
                   
                }
            }
            else
            {
                // Drains with no lower bound; OnSprintStart clamps it to 0.
                _sprintTime -= Time.deltaTime;
            }
        }

        // Once explore time is 5 s past zero, 5 damage is dealt and the timer resets to 0, so an
        // empty timer costs 5 health every 5 s.
        if (_exploreDuration <= -5f)
        {
            _exploreDuration = 0f;
            HurtBox.DamageData damageData = new HurtBox.DamageData();
            damageData.amount = 5;
            DoDamage(damageData);
        }

        // Hunger follows the same rule, but its drain rate depends on movement.
        if (_hungerDuration <= -5f)
        {
            _hungerDuration = 0f;
            HurtBox.DamageData damageData = new HurtBox.DamageData();
            damageData.amount = 5;
            DoDamage(damageData);
        }
    }

    private void FixedUpdate()
    {
        if (Singleton<GameplayManager>.Instance.IsPaused() || !CanBeDamaged())
        {
            return;
        }

        float angle = Mathf.Atan2(_aimDirection.y, _aimDirection.x) * Mathf.Rad2Deg;
        // LerpAngle takes the shorter way around and closes a fraction _rotationSpeed ×
        // fixedDeltaTime of the gap each physics step.
        float rot = Mathf.LerpAngle(_rigidBody.rotation, angle, _rotationSpeed * Time.fixedDeltaTime);
        _rigidBody.MoveRotation(rot);

        // The aim-facing dot product eases from 0 at 0.5 to 1 when facing the aim. The result is
        // then mapped into 0.5..1.
        float speedScale = 
            _aimDirection.sqrMagnitude > 0f 
            ? Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(0.5f, 1f, Vector2.Dot(_aimDirection, transform.right))) 
            : 0f;

        // Example: a dot of 0.75 gives InverseLerp 0.5, SmoothStep 0.5 and a scale of 0.75; facing
        // away from the aim gives 0.5.
        speedScale = 0.5f + 0.5f * speedScale;

        if (_isSprinting)
        {
            speedScale = speedScale * _sprintSpeedScale;
        }

        // Movement is relative to facing: input y moves along transform.right, the facing
        // direction, and input x strafes along -transform.up, the right-hand side of that facing.
        Vector2 moveDir = transform.right * _moveDirection.y + transform.up * -_moveDirection.x;

        _rigidBody.MovePosition(_rigidBody.position + moveDir * _moveSpeed * speedScale * Time.fixedDeltaTime);

        _animator.SetFloat("Speed", _moveDirection.y);
        // The animation speeds up only while sprinting and actually moving.
        _animator.speed = _isSprinting && moveDir.sqrMagnitude > 0.1f ? _sprintSpeedScale : 1f;
    }

    private void DoMeleeAttack()
    {
        if (!CanBeDamaged())
        {
            return;
        }

        // Any earlier melee coroutine is stopped so only one controls the flag and trigger.
        if (_doingMeleeAttackCoroutine != null)
        {
            StopCoroutine(_doingMeleeAttackCoroutine);
        }
        _doingMeleeAttackCoroutine = StartCoroutine(OnDoMeleeAttack());
    }

    /// <summary>
    /// Holds _isDoingMeleeAttack for 0.15 s while the Melee trigger is set, then resets the trigger
    /// so it does not fire again.
    /// </summary>
    private System.Collections.IEnumerator OnDoMeleeAttack()
    {
        _isDoingMeleeAttack = true;
        _animator.SetTrigger("Melee");

        yield return new WaitForSeconds(0.15f);

        _animator.ResetTrigger("Melee");
        _isDoingMeleeAttack = false;
    }

    public int GetHealth()
    {
        return _health;
    }

    public float GetHealthRatio()
    {
        return (float)_health / _maxHealth;
    }

    public float GetSprintRatio()
    {
        return _sprintTime / _sprintDuration;
    }

    public bool IsCoolingDown()
    {
        return _sprintCooldown;
    }

    public float GetExploreRatio()
    {
        return _exploreDuration / _maxExploreDuration;
    }

    public float GetHungerRatio()
    {
        return _hungerDuration / _maxHungerDuration;
    }

    public float GetRemainingHungerDuration()
    {
        return _hungerDuration;
    }

    /// <summary>
    /// Also serves as the alive check that gates Update, FixedUpdate and melee.
    /// </summary>
    public override bool CanBeDamaged()
    {
        return _health > 0;
    }

    public override void DoDamage(HurtBox.DamageData data)
    {
        // Damage after death is ignored, so DoDamage calls OnKill only once.
        if (_health > 0)
        {
            _health -= data.amount;
            if (_health <= 0)
            {
                OnKill();
            }
        }
    }

    public void OnKill()
    {
        _health = 0;
        EventManager.Raise(new GameEvents.PlayerKilled(), null);
        // Disabling the component stops Update and FixedUpdate and, through OnDisable, all input
        // actions.
        enabled = false;
    }

    /// <summary>
    /// Wraps and skips unowned weapons, recursing in the given direction. Below -1 wraps to the
    /// last weapon and past the end to -1, and -1 is always accepted, so the search ends. Example
    /// with three weapons where only 0 is owned: next from 0 tries 1, then 2, then 3, which becomes
    /// -1.
    /// </summary>
    private int GetValidEquipIndex(int index, int direction)
    {
        if (index < -1)
        {
            index = _weapons.Count - 1;
        }
        else if (index >= _weapons.Count)
        {
            index = -1;
        }

        if (index >= 0 && !ModalCharacter.OwnsWeapon((CharacterTuning.WeaponType)index))
        {
            return GetValidEquipIndex(index + direction, direction);
        }

        return index;
    }

    private void SetActiveWeapon(int index)
    {
        // Switching is refused mid-melee, leaving the current weapon in place.
        if (_isDoingMeleeAttack)
        {
            return;
        }

        _activeWeapon = null;
        for (int i = 0; i < _weapons.Count; ++i)
        {
            _weapons[i].gameObject.SetActive(index == i);
            if (index == i)
            {
                _activeWeapon = _weapons[i];
            }
        }
        // The event is raised for every accepted request, including -1.
        EventManager.Raise(new GameEvents.EquipWeapon(index), null);

        _activeWeaponIndex = index;

        if (_activeWeapon != null)
        {
            _activeWeapon.Equip();
        }
    }

    #region
    private void OnShootAction(InputAction.CallbackContext context)
    {
        if (_activeWeapon != null && !_isDoingMeleeAttack)
        {
            // Pressing fire while reloading cancels the reload instead of shooting.
            if (_activeWeapon.IsReloading())
            {
                _activeWeapon.CancelReload();
            }
            else if (_activeWeapon.CanShoot())
            {
                _activeWeapon.Shoot();
            }
        }
    }

    private void OnReloadAction(InputAction.CallbackContext callbackContext)
    {
        if (_activeWeapon != null && _activeWeapon.CanReload() && !_isDoingMeleeAttack)
        {
            _activeWeapon.ForceReload();
        }
    }

    private void OnPreviousWeapon(InputAction.CallbackContext callbackContext)
    {
        int index = GetValidEquipIndex(_activeWeaponIndex - 1, -1);
        SetActiveWeapon(index);
    }

    private void OnNextWeapon(InputAction.CallbackContext callbackContext)
    {
        int index = GetValidEquipIndex(_activeWeaponIndex + 1, 1);
        SetActiveWeapon(index);
    }

    private void OnMeleeAttack(InputAction.CallbackContext callbackContext)
    {
        if (!_isDoingMeleeAttack)
        {
            DoMeleeAttack();
        }
    }

    private void OnSprintStart(InputAction.CallbackContext callbackContext)
    {
        if (!_sprintCooldown && !_isSprinting)
        {
            _isSprinting = true;
            _sprintTime = Mathf.Max(_sprintTime, 0f);
        }
       
    }

    private void OnSprintEnd(InputAction.CallbackContext callbackContext)
    {
        _isSprinting = false;
    }

    private void OnPausePressed(InputAction.CallbackContext callbackContext)
    {
        Singleton<GameplayManager>.Instance.ShowPauseMenu();
    }

    private void OnInventoryPressed(InputAction.CallbackContext callbackContext)
    {
        Singleton<GameplayManager>.Instance.ShowInventoryMenu();
    }
    #endregion

    /// <summary>
    /// Health adds 25, Berry 60 s of hunger and Meat 180 s, each capped at its maximum; other
    /// pickup types do nothing.
    /// </summary>
    public void ConsumeFoodItem(Globals.PickupType pickupType)
    {
        switch (pickupType)
        {
            case Globals.PickupType.Health:
                {
                    _health = Mathf.Min(_health + 25, _maxHealth);
                    break;
                }
            case Globals.PickupType.Berry:
                {
                    _hungerDuration = Mathf.Min(_hungerDuration + 60, _maxHungerDuration);
                    break;
                }
            case Globals.PickupType.Meat:
                {
                    _hungerDuration = Mathf.Min(_hungerDuration + 180, _maxHungerDuration);
                    break;
                }
        }
    }
}
