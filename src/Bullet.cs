using UnityEngine;

/// <summary>
/// Pooled bullet; moved by an external DoUpdate call rather than its own Update, and deactivated at
/// the end instead of destroyed.
/// </summary>
public class Bullet : MonoBehaviour {

	/// <summary>
	/// What objects do we ignore with our raycast check
	/// </summary>
	[SerializeField] private LayerMask _layersToIgnore = default;
	/// <summary>
	/// How long will the bullet move forward
	/// </summary>
	[SerializeField] private float _lifeTime = 2.0f;
	/// <summary>
	/// When the bullet can no longer move, how long until we return it to the pool
	/// </summary>
	[SerializeField] private float _cleanupTime = 0.1f;
	/// <summary>
	/// How fast does the bullet move
	/// </summary>
	[SerializeField] private float _bulletSpeed = 100f;

	private Vector3 _lastPosition = Vector3.zero;
	private float _remainingLifeTime;
	private float _remainingCleanUpTime;
	private Weapon.WeaponData _damageData;
	private int _targetLayer = -1;
	private TrailRenderer _trailRenderer;

	private void Start() {
		_trailRenderer = GetComponent<TrailRenderer>();
		// Inverts the ignore mask so the raycast hits every layer except the ignored ones.
		_targetLayer = ~((int)_layersToIgnore);
	}

	public void Fire(Vector3 position, Vector3 direction, Weapon.WeaponData data) {
		gameObject.SetActive(true);
		// Set values on our bullet to allow it to be fired
		_remainingLifeTime = _lifeTime;
		_remainingCleanUpTime = _cleanupTime;
		// Get the rotation that we are firing at
		Quaternion rotation = Quaternion.LookRotation(direction);

		// Set our positional data
		transform.position = position;
		transform.rotation = rotation;

		// Set our range and damage
		_damageData = data;
	}

	public void DoUpdate(float deltaTime) {
		if (!gameObject.activeSelf)
			return;

		// If we haven't passed the lifetime, move forward
		if (_remainingLifeTime > 0) {
			// Decrease remaining lifetime
			_remainingLifeTime -= deltaTime;

			// Increase the target distance we move
			float distanceToTravel = _bulletSpeed * deltaTime;

			// Now, move the bullet. raycast until our target distance to make sure we don't miss anything
			RaycastHit2D[] hitTargets = Physics2D.RaycastAll(transform.position, transform.forward, distanceToTravel + 0.5f, _targetLayer);

			// Loop through all targets, if they're not null, damage them and remove this bullet from movement
			foreach (RaycastHit2D hitTarget in hitTargets) {
				// Any collider stops the bullet, but only HitBoxes that can currently be hit take
				// damage; hits that can't be hit are passed over so the ray continues.
				if (hitTarget.collider != null) {
					// Only apply damage to hitboxes
					HitBox hitBox = hitTarget.collider.GetComponent<HitBox>();
					if (hitBox != null) {
						// Don't hit non-hittable objects
						if (!hitBox.CanBeHit()) {
							continue;
						}
						HurtBox.DamageData damageData = new HurtBox.DamageData();
						damageData.amount = _damageData._damage;
						// This object is the one that's highlighted
						if (hitTarget.collider.gameObject == _damageData._highlightedObject) {
							// Apply crit damage
							damageData.amount = Mathf.FloorToInt(damageData.amount * _damageData._critDamageScale);
						}
						damageData.owner = gameObject;
						hitBox.DoHit(damageData);
					}

					// Set the distance to travel to the distance we hit the target at
					distanceToTravel = hitTarget.distance;

					// Stop moving
					OnCleanup();
					break;
				}
			}

			// Move by the set distance
			transform.position += transform.forward * distanceToTravel;
			// Otherwise, if we have enough time to wait for clean up, do so
		} else if (_remainingCleanUpTime > 0) {
			_remainingCleanUpTime -= deltaTime;
			// Finally, clean up this bullet and return it to the pool
		} else {
			// Cleared before deactivating so a reused bullet doesn't draw a streak from its old
			// position.
			_trailRenderer.Clear();
			this.gameObject.SetActive(false);
		}
	}

	private void OnCleanup() {
		_remainingLifeTime = 0;
	}
}
