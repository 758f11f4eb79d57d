/*
 * Tracks a crate's health and, when it reaches zero, swaps to the inactive display, turns off its
 * collider and shadow, and spawns loot. Damage comes in through DoDamage, which calls OnKill only
 * once, because later hits find no health left.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;

/// <summary>
/// Simple controller class for crates
/// </summary>
public class Crate : DamageableEntity {
	
	[SerializeField] private int _health = 10;
	[SerializeField] private GameObject _activeDisplay = null;
	[SerializeField] private GameObject _inactiveDisplay = null;
	[SerializeField] private Collider2D _collider = null;
	[SerializeField] private ShadowCaster2D _shadowCaster = null;
	[SerializeField] private List<GameObject> _dropItems = new List<GameObject>();
	[SerializeField] private List<IntRange> _dropAmounts = new List<IntRange>();
	[SerializeField] private List<float> _dropItemsWeights = new List<float>();

	/// <summary>
	/// Initialize the crate
	/// </summary>
	public void Initialize() {
	}
	
	#region Implements DamageableEntity

	public override bool CanBeDamaged() {
		return _health > 0;
	}

	public override void DoDamage(HurtBox.DamageData data) {
		if (_health > 0) {
			_health -= data.amount;
			// Destroyed crate
			if (_health <= 0) {
				OnKill();
			}
		}
	}

	#endregion Implements DamageableEntity

	public void OnKill() {
		_health = 0;
		_activeDisplay.SetActive(false);
		_inactiveDisplay.SetActive(true);
		_shadowCaster.enabled = false;
		_collider.enabled = false;
		// Drop items on death (loop through possible prefabs)
		int numDropped = 0;
		if (_dropItems.Count > 0) {
			for (int i = 0; i < _dropItems.Count; i++) {
				// The three drop lists are read by the same index, so each must have at least as
				// many entries as _dropItems. A weight of 0.25 passes about a quarter of the time,
				// and a weight of 1 or more always passes.
				if (Random.Range(0f, 1f) < _dropItemsWeights[i]) {
					int amount = _dropAmounts[i].GetRandomValue();
					for (int count = 0; count < amount; count++) {
						// Each copy lands at a random point within one unit of the crate's center.
						Vector3 dropCirclePosition = Random.insideUnitCircle;
						Vector3 dropPosition = transform.position + dropCirclePosition;
						Instantiate(_dropItems[i], dropPosition, Quaternion.identity);
						numDropped++;
					}
				}
			}
			// Give the base drop if nothing was dropped
			if (numDropped <= 0) {
				// Falls back to the first item and its amount range, and forces at least one copy
				// even when that range rolls zero.
				int amount = Mathf.Max(_dropAmounts[0].GetRandomValue(), 1);
				for (int count = 0; count < amount; count++) {
					Vector3 dropCirclePosition = Random.insideUnitCircle;
					Vector3 dropPosition = transform.position + dropCirclePosition;
					Instantiate(_dropItems[0], dropPosition, Quaternion.identity);
					numDropped++;
				}
			}
		}
	}
}
