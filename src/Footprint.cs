/*
 * Shows a pooled footprint sprite that fades out over its lifetime, then deactivates itself so its
 * owner can reuse it.
 */
using UnityEngine;

public class Footprint : MonoBehaviour {

	[SerializeField] private SpriteRenderer _sprite = null;
	[SerializeField] private float _lifeTime = 2f;

	private float _currentLife = 0f;
	private bool _isActive = false;

	public void DropFootprint(Vector3 position, Quaternion rotation) {
		gameObject.SetActive(true);
		_currentLife = 0;
		transform.position = position;
		transform.rotation = rotation;
		_isActive = true;
	}

	private void Update() {
		if (!_isActive || Singleton<GameplayManager>.Instance.IsPaused()) {
			return;
		}
		// Time only advances while active and unpaused, so a pause freezes the fade. With a
		// lifetime of 2, alpha stays 1 until 1 second, is 0.5 at 1.5 seconds and reaches 0 at 2.
		_currentLife += Time.deltaTime;

		// Update transparency
		// Opaque for the first half of its life, then fading out.
		float alpha = 1f - Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(0.5f, 1f, _currentLife / _lifeTime));
		Color color = _sprite.color;
		color.a = alpha;
		_sprite.color = color;

		if (_currentLife >= _lifeTime) {
			_isActive = false;
			gameObject.SetActive(false);
		}
	}
}
