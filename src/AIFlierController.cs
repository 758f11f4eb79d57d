using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controller class for flying enemies. This is meant to be attached to a single enemy.
/// </summary>
public class AIFlierController : DamageableEntity {

	/// <summary>
	/// Enemy AI states; Update dispatches on the current one, and the Start methods are the only
	/// places that switch between them.
	/// </summary>
	private enum BehaviorState {
		Idle,
		Wander,
		Investigate,
		Attack
	}

	[SerializeField] private Animator _animator = null;

	// Wander parameters
	[SerializeField] private float _wanderRange = 30f; // How far away enemy likes to wander
	[SerializeField] private float _hearDistance = 10f; // How far away enemy can hear
	[SerializeField] private float _viewDistance = 10f; // How far can the enemy see
	[SerializeField] private float _viewFOV = 60f; // How wide is the enemy's FOV
	[SerializeField] private FloatRange _idleDuration = new FloatRange(1, 2); // Min and max duration of idle time
	[SerializeField] private FloatRange _wanderDuration = new FloatRange(5, 10); // Min and max time to wander for
	[SerializeField] private FloatRange _timeBeforeIdle = new FloatRange(20, 30); // Min and max time that they'll wait before going idle again

	// Attack parameters
	[SerializeField] private float _attackDistance = 10f; // Distance before the enemy will attack
	[SerializeField] private float _attackDuration = 0.5f; // How long to play attack animation

	// Other parameters
	[SerializeField] private float _moveSpeed = 3.5f; // How fast the enemy moves
	[SerializeField] private float _rotationSpeed = 90f; // How fast speed can rotate
	[SerializeField] private int _damage = 10; // How much damage does the enemy do
	[SerializeField] private int _health = 10; // How much health the enemy has

	// Hurt boxes attached to this enemy
	[SerializeField] private List<HurtBox> _hurtBoxes = new List<HurtBox>();

	/// <summary>
	/// Start calls StartIdle, so this initial Wander value only holds until the first frame.
	/// </summary>
	private BehaviorState _behaviorState = BehaviorState.Wander;

	private Vector3 _destination = Vector3.zero;
	private Vector3 _previousPosition = Vector3.zero;
	private Vector3 _investigateTarget = Vector3.zero;

	private float _idleTime;
	private float _wanderTime;
	private float _wanderToIdleTime;
	private float _stuckTime;
	/// <summary>
	/// Copied straight into _currentSpeed each unpaused frame, with no smoothing in between.
	/// </summary>
	private float _targetSpeed; // The target speed. The lerp will smooth between current speed and target speed
	private float _currentSpeed; // The current speed

	private bool _isAttacking = false;
	private Coroutine _attackCoroutine; // A reference to the attack coroutine so we can stop it

	private void Awake() {
		EventManager.AddListener<GameEvents.GunShotSound>(OnGunShotSound);
	}

	private void OnDestroy() {
		EventManager.RemoveListener<GameEvents.GunShotSound>(OnGunShotSound);
	}

	private void Start() {
		// Setup weapon data
		HurtBox.DamageData damageData = new HurtBox.DamageData();
		damageData.amount = 30;
		damageData.damageType = HurtBox.DamageType.Normal;
		damageData.owner = gameObject;
		// Set up all hurt boxes
		for (int i = 0; i < _hurtBoxes.Count; i++) {
			_hurtBoxes[i].SetDamageData(damageData);
		}
		// Start with idle
		StartIdle();
		// Start with current position
		_destination = transform.position;
	}

	private void Update() {
		// While paused, dead or mid-attack the enemy stands still and no state logic runs, so
		// timers such as _idleTime and _stuckTime freeze as well.
		if (Singleton<GameplayManager>.Instance.IsPaused() || !CanBeDamaged() || _isAttacking) {
			_currentSpeed = 0f;
			return;
		}
		// Update speed
		_currentSpeed = _targetSpeed;
		// Handle behavior states
		switch (_behaviorState) {
			case BehaviorState.Idle:
				UpdateIdle();
				break;
			case BehaviorState.Wander:
				UpdateWander();
				break;
			case BehaviorState.Investigate:
				UpdateInvestigate();
				break;
			case BehaviorState.Attack:
				UpdateAttack();
				break;
		}
		MoveAgent();
		// Update animator
		_animator.SetFloat("Speed", _currentSpeed);
		// Animation never plays slower than normal; chasing at 1.5x move speed plays it at 1.5x.
		_animator.speed = Mathf.Max(_currentSpeed / _moveSpeed, 1);
	}

	/// <summary>
	/// Moves the agent around
	/// </summary>
	private void MoveAgent() {
		if (!CanBeDamaged() || _currentSpeed <= 0) {
			return;
		}
		// Move the agent
		Vector3 movement = _destination - transform.position;
		// Flattened to the XY plane so the heading angle comes only from x and y.
		movement.z = 0;
		movement.Normalize();
		float desiredAngle = Mathf.Atan2(movement.y, movement.x) * Mathf.Rad2Deg;
		Quaternion desiredRotation = Quaternion.Euler(new Vector3(0, 0, desiredAngle));
		// Turns by at most _rotationSpeed degrees per second, then always moves along its facing,
		// so it flies curved paths rather than sliding straight to the destination.
		transform.rotation = Quaternion.RotateTowards(transform.rotation, desiredRotation, _rotationSpeed * Time.deltaTime);
		transform.position += transform.right * _currentSpeed * Time.deltaTime;
	}

	#region Implements DamageableEntity

	public override bool CanBeDamaged() {
		return _health > 0;
	}

	public override void DoDamage(HurtBox.DamageData data) {
		if (_health > 0) {
			_health -= data.amount;
			// Killed enemy
			if (_health <= 0) {
				OnKill();
				return;
			}
			// Only a hit taken while wandering starts a chase; a hit while idle or investigating
			// leaves the state unchanged.
			if (_behaviorState == BehaviorState.Wander)
				StartAttack();
		}
	}

	#endregion Implements DamageableEntity

	/// <summary>
	/// Death only sets health and the animator flag; the object is not destroyed, and CanBeDamaged
	/// turning false stops Update and movement.
	/// </summary>
	public void OnKill() {
		_health = 0;
		_animator.SetBool("Dead", true);
	}

	/// <summary>
	/// Respond to gunshot noise
	/// </summary>
	private void OnGunShotSound(GameEvents.GunShotSound data, object target) {
		// Squared distances are compared so no square root is needed; hearing 10 units means a
		// threshold of 100.
		if (Vector3.SqrMagnitude(data.soundLocation - transform.position) <= _hearDistance * _hearDistance) {
			// Set destination
			_investigateTarget = data.soundLocation;
			// A shot within range interrupts any state, including Attack.
			StartInvestigate();
		}
	}

	#region Sight Detection

	/// <summary>
	/// Checks if the player is in view and visible.
	/// </summary>
	/// <returns>True if the player is visible, false otherwise</returns>
	private bool CanSeePlayer() {
		// Requires the player to be alive, within _viewDistance, and within _viewFOV degrees of
		// the facing on either side, so 60 gives a 120-degree cone; walls do not block sight.
		PlayerController player = Singleton<GameplayManager>.Instance.GetPlayer();
		// If the player is not in range do not proceed
		if (player != null && player.CanBeDamaged() && Vector3.SqrMagnitude(player.transform.position - transform.position) <= _viewDistance * _viewDistance) {
			// Convert to Vector2
			Vector2 directionToTarget = player.transform.position - transform.position;

			// Normalize it so that it is a direction
			directionToTarget.Normalize();

			// Make sure it is within the FOV
			if (Vector2.Angle(directionToTarget, transform.right) <= _viewFOV) {
				return true;
			}
		}
		// Not visible
		return false;
	}

	#endregion Sight Detection

	#region Idle

	/// <summary>
	/// Begin the idle phase
	/// </summary>
	private void StartIdle() {
		Vector3 randomOffset = Random.insideUnitCircle;
		_destination = Singleton<LevelGenerator>.Instance.GetRandomTreeLocationInRange(transform.position, 40f);
		// A result near the origin is treated as no tree found, and the search is retried with a
		// wider range of 100.
		if (_destination.sqrMagnitude <= 0.1f) {
			_destination = Singleton<LevelGenerator>.Instance.GetRandomTreeLocationInRange(transform.position, 100f);
		}
		// Scatters the idle spot by up to 2 units so several enemies don't stack on the same tree.
		_destination += randomOffset * 2; // Apply offset
		_behaviorState = BehaviorState.Idle;
		_idleTime = _idleDuration.GetRandomValue();
		_targetSpeed = _moveSpeed;
	}

	/// <summary>
	/// Performs the enemy's idle behavior
	/// </summary>
	private void UpdateIdle() {
		// Arrival means within 2 units (squared distance 4); idle time only counts down after
		// arriving.
		if (Vector3.SqrMagnitude(_destination - transform.position) < 4) {
			_targetSpeed = 0f;
			_idleTime -= Time.deltaTime;
			// Time to wander
			if (_idleTime < 0) {
				StartWander();
			}
		} else {
			// Check if player is visible
			if (CanSeePlayer()) {
				StartAttack();
			} else {
				_targetSpeed = _moveSpeed;
			}
		}
	}

	#endregion Idle

	#region Wander

	/// <summary>
	/// Begin wander phase, sets a random destination
	/// </summary>
	private void StartWander() {
		_behaviorState = BehaviorState.Wander;
		_wanderTime = _wanderDuration.GetRandomValue();
		// Set only once it has run out, so the countdown keeps going across the repeated
		// StartWander calls that pick new destinations.
		if (_wanderToIdleTime <= 0) {
			_wanderToIdleTime = _timeBeforeIdle.GetRandomValue();
		}
		Vector3 randomOffset = Random.insideUnitCircle.normalized;
		_destination = Singleton<LevelGenerator>.Instance.ClampPointInRegion(transform.position + randomOffset * _wanderRange);
		_previousPosition = transform.position; // Restart this
		_stuckTime = 0f;
		_targetSpeed = _moveSpeed;
	}

	/// <summary>
	/// Performs the enemy's wander behavior
	/// </summary>
	private void UpdateWander() {
		// Check if player is visible
		if (CanSeePlayer()) {
			StartAttack();
		} else {
			_wanderTime -= Time.deltaTime;
			_wanderToIdleTime -= Time.deltaTime;
			if (_wanderToIdleTime <= 0) {
				StartIdle();
			// Reached destination
			} else if (_wanderTime < 0 || _stuckTime > 3 || Vector3.SqrMagnitude(_destination - transform.position) < 4) {
				StartWander();
			// Check if stuck
			} else if (Vector3.SqrMagnitude(_previousPosition - transform.position) < 1) {
				_stuckTime += Time.deltaTime;
			// Not stuck
			} else {
				_stuckTime = 0;
				_previousPosition = transform.position;
			}
		}
	}

	#endregion Wander

	#region Investigate

	/// <summary>
	/// Begin investigate phase, heads to the investigate target
	/// </summary>
	private void StartInvestigate() {
		_behaviorState = BehaviorState.Investigate;
		_destination = _investigateTarget;
		_previousPosition = transform.position; // Restart this
		_stuckTime = 0f;
		_targetSpeed = _moveSpeed;
	}

	/// <summary>
	/// Performs the enemy's investigate behavior
	/// </summary>
	private void UpdateInvestigate() {
		if (CanSeePlayer()) {
			StartAttack();
		// Gives up or reached target
		} else if (_stuckTime > 4 || Vector3.Distance(_destination, transform.position) < _viewDistance * 0.8f) {
			StartWander();
		// Check if stuck
		} else if (Vector3.SqrMagnitude(_previousPosition - transform.position) < 1) {
			_stuckTime += Time.deltaTime;
		// Not stuck
		} else {
			_stuckTime = 0;
			_previousPosition = transform.position;
		}
	}

	#endregion Investigate

	#region Attack

	/// <summary>
	/// Begin attack phase
	/// </summary>
	private void StartAttack() {
		_behaviorState = BehaviorState.Attack;
		// Target speed is faster when chasing
		_targetSpeed = _moveSpeed * 1.5f;
	}

	/// <summary>
	/// Release a bat attack to the target
	/// </summary>
	private IEnumerator DoAttackRoutine() {
		_isAttacking = true;
		string attackTrigger = "Attack";
		// Update animator
		_animator.SetTrigger(attackTrigger);
		// Wait for animation to end, also giving a small buffer for animation start
		yield return new WaitForSeconds(_attackDuration + 0.1f);
		// Reset attack so it doesn't continue to play
		_animator.ResetTrigger(attackTrigger);
		_isAttacking = false;
	}

	/// <summary>
	/// Performs the enemy's attack behavior
	/// </summary>
	private void UpdateAttack() {
		// Check if player is visible
		PlayerController player = Singleton<GameplayManager>.Instance.GetPlayer();
		if (player != null && player.CanBeDamaged()) {
			// Run to player
			_destination = player.transform.position;
			float distanceToPlayer = Vector3.Distance(player.transform.position, transform.position);
			// When player runs too far, give up
			if (distanceToPlayer >= _viewDistance * 1.2f) {
				StartWander();
			// When player is close enough, release attack
			} else if (distanceToPlayer < _attackDistance) {
				// Stop any current attacks
				if (_attackCoroutine != null) {
					// Restarts the attack routine; Update skips state logic while _isAttacking, so
					// this only runs once the previous attack has finished.
					StopCoroutine(_attackCoroutine);
				}
				// Start attacking
				_attackCoroutine = StartCoroutine(DoAttackRoutine());
			}
		} else {
			// Lost sight of player
			StartWander();
		}
	}

	#endregion Attack
}
