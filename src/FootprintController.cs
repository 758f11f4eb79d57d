using System.Collections.Generic;
using UnityEngine;

public class FootprintController : MonoBehaviour {

	[SerializeField] private GameObject _footprintPrefab = null;
	[SerializeField] private float _spacing = 0.5f;
	[SerializeField] private float _stepDistance = 1f;
	[SerializeField] private int _footprintCap = 10;

	/// <summary>
	/// Fixed ring buffer of _footprintCap prints; once full, the oldest print is reused even if
	/// still fading.
	/// </summary>
	private List<Footprint> _footprints = new List<Footprint>();
	private Vector3 _previousPosition = Vector3.zero;
	private int _nextAvailableIndex = 0;
	private float _lastStepDirection = -1f;

	private void Awake() {
		for (int i = 0; i < _footprintCap; i++) {
			GameObject prefabInstance = Instantiate(_footprintPrefab);
			// Detached so the prints stay in the world where they were dropped instead of
			// following the character.
			prefabInstance.transform.parent = null;
			Footprint footprint = prefabInstance.GetComponent<Footprint>();
			// Default to inactive
			prefabInstance.SetActive(false);
			_footprints.Add(footprint);
		}
		_previousPosition = transform.position;
		_nextAvailableIndex = 0;
		// 50/50 chance of first step 
		_lastStepDirection = Random.Range(0, 2) == 0 ? -1f : 1f;
	}

	private void Update() {
		// When the distance moved is far enough, make a footprint
		if (_stepDistance > 0 && Vector3.SqrMagnitude(transform.position - _previousPosition) >= _stepDistance * _stepDistance) {
			DropFootprint();
		}
	}

	/// <summary>
	/// Drops a footprint, alternating sides each step
	/// </summary>
	public void DropFootprint() {
		DropFootprintOnSide(_lastStepDirection);
		_lastStepDirection *= -1f;
	}

	/// <summary>
	/// Drops a footprint on the given side
	/// </summary>
	public void DropFootprintOnSide(float stepDirection) {
		// Get the next item in the footstep pool
		Footprint footstep = _footprints[_nextAvailableIndex];
		// Offsets sideways along the local up axis, since the character faces along right; the
		// result is truncated to 2D.
		Vector2 footprintPosition = transform.position + transform.up * stepDirection * _spacing;
		// Start the fade behavior
		footstep.DropFootprint(footprintPosition, transform.rotation);
		// Update the available index of the pool
		_nextAvailableIndex = (_nextAvailableIndex + 1) % _footprintCap;
		// Distance for the next step is measured from here, so manual calls also reset the step
		// spacing.
		_previousPosition = transform.position;
	}

	public void DoStepCameraShake(float maxIntensity) {
		Singleton<GameplayManager>.Instance.DoStompCameraShake(transform, maxIntensity);
	}
}
