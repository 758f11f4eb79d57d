/*
 * Runs a creature's behaviour as a state machine on a NavMesh agent. Each frame, Update hands
 * control to the update method for the current state. The Start methods switch state and set the
 * agent's destination and the speed to move at. Gunshot events and damage can interrupt a state:
 * creatures marked as food flee, and others investigate or attack. The wander, investigate and
 * flee states share _previousPosition and _stuckTime to notice when the creature is stuck. While
 * an attack animation plays, the attack coroutine sets _isAttacking, which holds the creature
 * still and pauses all state updates.
 */
using NavMeshPlus.Extensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class AIController : DamageableEntity
{
  private enum BehaviorState
  {
    Idle = 0,
    Wander = 1,
    Investigate = 2,
    Flee = 3,
    Attack = 4,
  }

  [SerializeField]
  private float _wanderRange = 30f;
  [SerializeField]
  private float _hearDistance = 10f;
  [SerializeField]
  private float _viewDistance = 10f;
  [SerializeField]
  private float _viewFOV = 60f;
  [SerializeField]
  private FloatRange _idleDuration = new FloatRange(1f, 2f);
  [SerializeField]
  private FloatRange _wanderDuration = new FloatRange(5f, 10f);
  [SerializeField]
  private FloatRange _timeBeforeIdle = new FloatRange(20f, 30f);
  [SerializeField]
  private float _attackDistance = 10f;
  [SerializeField]
  private float _attackDuration = 0.5f;
  [SerializeField]
  private float _moveSpeed = 3.5f;
  [SerializeField]
  private int _damage = 10;
  [SerializeField]
  private int _health = 10;
  [SerializeField]
  private Animator _animator;
  [SerializeField]
  private NavMeshAgent _navMeshAgent;

  [SerializeField]
  private List<HurtBox> _hurtBoxes = new List<HurtBox>();
  [SerializeField]
  private List<GameObject> _dropItems = new List<GameObject>();

  [SerializeField]
  private bool _isFood;

  [SerializeField]
  private bool _canAttackEitherSide;

  /// <summary>
  /// Start calls StartWander, so Wander is also the state the creature begins in.
  /// </summary>
  private BehaviorState _behaviorState = BehaviorState.Wander;
  private Vector3 _previousPosition = Vector3.zero;
  private Vector3 _investigateTarget = Vector3.zero;
  private Vector3 _fleeTarget = Vector3.zero;

  private bool _isAttacking;

  /// <summary>
  /// These countdowns are reduced by Time.deltaTime inside the state updates, so they stop while
  /// the game is paused or an attack is playing.
  /// </summary>
  private float _idleTime;
  private float _wanderTime;
  private float _wanderToIdleTime;
  private float _stuckTime;
  /// <summary>
  /// Update copies this onto the agent on each frame the creature is active, so the Start methods
  /// set this instead of the agent's speed.
  /// </summary>
  private float _targetSpeed;

  private Coroutine _attackCoroutine;

  #region UnityInternalFunctions

  /// <summary>
  /// Subscribing here and unsubscribing in OnDestroy keeps a destroyed creature from still
  /// receiving gunshot events.
  /// </summary>
  private void Awake()
  {
    EventManager.AddListener<GameEvents.GunShotSound>(OnGunShotSound);
  }

  private void OnDestroy()
  {
    EventManager.RemoveListener<GameEvents.GunShotSound>(OnGunShotSound);
  }

  void Start()
  {
    // Every hurt box gets the same shared damage data with a fixed amount of 30, and this object
    // set as its owner.
    HurtBox.DamageData data = new HurtBox.DamageData();
    data.amount = 30;
    data.damageType = HurtBox.DamageType.Normal;
    data.owner = gameObject;

    for (int i = 0; i < _hurtBoxes.Count; i++)
    {
      _hurtBoxes[i].SetDamageData(data);
    }

    StartWander();
  }

  void Update()
  {
    // A paused game, a dead creature or a playing attack all set the agent's speed to zero and
    // skip the state update, so the creature stays where it is.
    if (Singleton<GameplayManager>.Instance.IsPaused() ||
        !CanBeDamaged() ||
        _isAttacking)
    {
      _navMeshAgent.speed = 0.0f;
      return;
    }

    _navMeshAgent.speed = _targetSpeed;

    switch (_behaviorState)
    {
      case BehaviorState.Idle:
        UpdateIdle();
        break;

      case BehaviorState.Wander:
        UpdateWander();
        break;

      case BehaviorState.Investigate:
        UpdateInvestigate();
        break;

      case BehaviorState.Flee:
        UpdateFlee();
        break;

      case BehaviorState.Attack:
        UpdateAttack();
        break;
    }

    float currentSpeed = _navMeshAgent.velocity.magnitude;
    // An idle agent has a speed of zero, which would divide zero by zero.
    float normalisedSpeed = _navMeshAgent.speed > 0f ? currentSpeed / _navMeshAgent.speed : 0f;
    _animator.SetFloat("Speed", normalisedSpeed);
    // The playback rate never drops below 1. For example, fleeing at 7 with a _moveSpeed of 3.5
    // gives a rate of 2.
    _animator.speed = Mathf.Max(currentSpeed / _moveSpeed, 1.0f);
  }

  #endregion

  #region DamageableEntity_Functions

  public override bool CanBeDamaged()
  {
    return _health > 0;
  }

  public override void DoDamage(HurtBox.DamageData data)
  {
    // Damage only changes behaviour while wandering. Food then flees toward whatever _fleeTarget
    // last held, and other creatures switch to attacking.
    if (_health > 0)
    {
      _health -= data.amount;
      if (_health <= 0)
      {
        OnKill();
      }
      else if (_behaviorState == BehaviorState.Wander)
      {
        if (_isFood)
        {
          StartFlee();
        }
        else
        {
          StartAttack();
        }
      }
    }
  }

  #endregion

  public void SpawnPickups()
  {
    for (int i = 0; i < _dropItems.Count; i++)
    {
      // Random.insideUnitCircle lies in the XY plane, so each drop lands within one unit of the
      // creature with z unchanged.
      Vector3 offset = Random.insideUnitCircle;
      Vector3 spawnLocation = transform.position + offset;

      Instantiate(_dropItems[i], spawnLocation, Quaternion.identity);
    }
  }

  public void OnKill()
  {
    // Setting health to zero makes CanBeDamaged false, so Update stops running state logic and
    // ignores gunshots. Pickups are not spawned here.
    _health = 0;

    _animator.SetBool("Dead", true);
    _navMeshAgent.enabled = false;
  }

  private void OnGunShotSound(GameEvents.GunShotSound data, object target)
  {
    Vector3 pos = data.soundLocation;

    // Comparing squared distances avoids a square root. A shot heard while dead is ignored, and
    // one heard in any other state interrupts it.
    if (CanBeDamaged() &&
        Vector3.SqrMagnitude(pos - transform.position) <= _hearDistance * _hearDistance)
    {
      if (_isFood)
      {
        _fleeTarget = data.soundLocation;
        StartFlee();
      }
      else
      {
        _investigateTarget = data.soundLocation;
        StartInvestigate();
      }
    }
  }

  private bool CanSeePlayer()
  {
    PlayerController player = Singleton<GameplayManager>.Instance.GetPlayer();
    if (player != null &&
        player.CanBeDamaged() &&
        Vector3.SqrMagnitude(player.transform.position - transform.position) <= _viewDistance * _viewDistance)
    {
      // Assigning to a Vector2 drops z, so the angle is measured in the XY plane. The distance
      // check above still uses 3D positions.
      Vector2 playerDir = player.transform.position - transform.position;
      playerDir.Normalize();
      float angle = Vector2.Angle(playerDir, transform.right);

      // Vector2.Angle returns a value from 0 to 180 measured off transform.right, so the cone
      // spans twice _viewFOV. With 60, that is 120 degrees.
      if (angle <= _viewFOV)
      {
        return true;
      }
    }

    return false;
  }

  private void StartIdle()
  {
    _behaviorState = BehaviorState.Idle;
    _idleTime = _idleDuration.GetRandomValue();
    _targetSpeed = 0f;
  }

  private void UpdateIdle()
  {
    _idleTime -= Time.deltaTime;

    if (_idleTime < 0f)
    {
      StartWander();
    }
  }

  private void StartWander()
  {
    _behaviorState = BehaviorState.Wander;
    _wanderTime = _wanderDuration.GetRandomValue();

    // The countdown is only refilled once it has expired, so picking a new wander target keeps the
    // time left before the next idle.
    if (_wanderToIdleTime <= 0f)
    {
      _wanderToIdleTime = _timeBeforeIdle.GetRandomValue();
    }

    // The destination is a point exactly _wanderRange away in a random XY direction. The
    // navigation agent decides how to reach it.
    Vector3 randomDir = Random.insideUnitCircle.normalized;
    _navMeshAgent.destination = transform.position + randomDir * _wanderRange;
    _previousPosition = transform.position;
    _stuckTime = 0f;
    _targetSpeed = _moveSpeed;
  }

  private void UpdateWander()
  {
    if (CanSeePlayer())
    {
      if (_isFood)
      {
        PlayerController player = Singleton<GameplayManager>.Instance.GetPlayer();
        _fleeTarget = player.transform.position;
        StartFlee();
      }
      else
      {
        StartAttack();
      }

      return;
    }

    // Seeing the player is checked first, so it takes priority over both timers.
    _wanderTime -= Time.deltaTime;
    _wanderToIdleTime -= Time.deltaTime;

    // Wander for a while, then idle for a while
    if (_wanderToIdleTime <= 0f)
    {
      StartIdle();
      return;
    }

    // Let's start wandering again if we have already arrived at our destination.
    // or she's been stuck for a while. We don't want to let her get stuck for too long :D
    if (_wanderTime < 0f || _stuckTime > 3f || Vector3.SqrMagnitude(_navMeshAgent.destination - transform.position) < 4f)
    {
      StartWander();
      return;
    }

    // If we are going slower than expected, assume we are stuck!
    if (Vector3.SqrMagnitude(_previousPosition - transform.position) < 1f)
    {
      _stuckTime += Time.deltaTime;
      return;
    }

    _stuckTime = 0f;
    _previousPosition = transform.position;
  }

  private void StartInvestigate()
  {
    _behaviorState = BehaviorState.Investigate;
    _navMeshAgent.destination = _investigateTarget;
    _previousPosition = transform.position;
    _stuckTime = 0f;
    _targetSpeed = _moveSpeed;
  }

  private void UpdateInvestigate()
  {
    if (CanSeePlayer())
    {
      StartAttack();
      return;
    }

    // Let's start wandering again if we have already arrived at the central point.
    // or she's been stuck for a while. We don't want to let her get stuck for too long :D
    if (_stuckTime > 4.0f ||
        Vector3.Distance(_navMeshAgent.destination, transform.position) < _viewDistance * 0.8f)
    {
      StartWander();
      return;
    }

    // If we are going slower than expected, assume we are stuck!
    if (Vector3.SqrMagnitude(_previousPosition - transform.position) < 1f)
    {
      _stuckTime += Time.deltaTime;
      return;
    }

    _stuckTime = 0f;
    _previousPosition = transform.position;
  }

  private void StartFlee()
  {
    _behaviorState = BehaviorState.Flee;
    // Flee reuses _wanderTime as its time limit.
    _wanderTime = _wanderDuration.GetRandomValue();

    Vector3 randomDir = Random.insideUnitCircle.normalized;
    // The destination is _wanderRange from the threat in a random direction, not directly away
    // from it. The creature runs at double speed.
    _navMeshAgent.destination = _fleeTarget + randomDir * _wanderRange;
    _previousPosition = transform.position;
    _stuckTime = 0f;
    _targetSpeed = _moveSpeed * 2f;
  }

  private void UpdateFlee()
  {
    _wanderTime -= Time.deltaTime;

    // Let's start wandering again if we have already arrived at our destination.
    // or she's been stuck for a while. We don't want to let her get stuck for too long :D
    if (_wanderTime < 0f || _stuckTime > 1f || Vector3.SqrMagnitude(_navMeshAgent.destination - transform.position) < 100f)
    {
      StartWander();
    }

    // If we are going slower than expected, assume we are stuck!
    else if (Vector3.SqrMagnitude(_previousPosition - transform.position) < 10f)
    {
      _stuckTime += Time.deltaTime;
    }
    else
    {
      _stuckTime = 0f;
      _previousPosition = transform.position;
    }
  }

  private void StartAttack()
  {
    _behaviorState = BehaviorState.Attack;
    // Attack only sets the state and speed. UpdateAttack drives the chase on later frames.
    _targetSpeed = _moveSpeed * 1.5f;
  }

  private IEnumerator DoAttackRoutine()
  {
    _isAttacking = true;

    string attackTrigger = "Attack";
    if (_canAttackEitherSide)
    {
      // Random.Range with integer bounds excludes the upper bound, so each side is picked with
      // equal chance.
      attackTrigger = Random.Range(0, 2) == 0 ? "RightAttack" : "LeftAttack";
    }

    _animator.SetTrigger(attackTrigger);
    // Resetting the trigger after the wait stops a trigger the animator has not used from firing a
    // second attack later.
    yield return new WaitForSeconds(_attackDuration + 0.1f);
    _animator.ResetTrigger(attackTrigger);
    _isAttacking = false;
  }

  private void UpdateAttack()
  {
    PlayerController player = Singleton<GameplayManager>.Instance.GetPlayer();
    if (player != null &&
        player.CanBeDamaged())
    {
      // The chase target is refreshed every frame, so the agent follows a moving player.
      _navMeshAgent.destination = player.transform.position;

      // Attacking sequence is somewhat crude but this should do the job for now!
      float distToPlayer = Vector3.Distance(player.transform.position, transform.position);
      // With the default view distance of 10, the creature gives up at 12 units. That is a little
      // beyond sight range, so it does not switch back and forth at the edge.
      if (distToPlayer >= _viewDistance * 1.2f)
      {
        StartWander();
      }
      else if (distToPlayer < _attackDistance)
      {
        // Any stored routine is stopped before the new handle is stored, so at most one attack
        // routine runs.
        if (_attackCoroutine != null)
        {
          StopCoroutine(_attackCoroutine);
        }

        _attackCoroutine = StartCoroutine(DoAttackRoutine());
      }
    }
    else
    {
      StartWander();
    }
  }
}
