/*
 * A scene-wide singleton that prepares saved data and loads the level on startup. It then holds
 * the player reference, the pause flag and the last highlighted object for other scripts to query.
 * Tuning and save data are set up only when they are not already ready, and a failed load falls
 * back to fresh save data. The player-killed event ends the active game and shows the game-over
 * screen.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI.Extensions;

public class GameplayManager : Singleton<GameplayManager> {

	[SerializeField] private Camera _camera = null;
	[SerializeField] private CameraShake _cameraShake = null;
	[SerializeField] private PlayerController _player = null;
	[SerializeField] private Transform _viewAreaMin = null;
	[SerializeField] private Transform _viewAreaMax = null;
	[SerializeField] private Transform _viewRangeDisplay = null;
	[SerializeField] private TMP_Text _gameTimeText = null;
	[SerializeField] private PauseMenu _pauseMenu = null;
	[SerializeField] private GameObject _inventoryScreen = null;
	[SerializeField] private GameOverScreen _gameOverScreen = null;
	
	private GameObject _highlightedObject = null;

	private bool _isPaused = false;
	private bool _isStarted = false;
	private bool _gameIsActive = false;
	private bool _isDebug = false;

	private int _revivesLeft;
	private int _score;
	private int _coins;
	private float _gameTime;
	private float _maxSize = 25;

	private Coroutine _startCoroutine;

	protected override void OnAwake() {
		if (Tuning._game == null || !SaveManager.IsInitialized()) {
			Tuning.Init();
			if (!SaveManager.Load()) {
				SaveManager.Init();
			}
		}
		// Load a new level
		int levelSeed = ModalCharacter.GetLevelSeed();
		Singleton<LevelGenerator>.Instance.LoadLevel(levelSeed);
		// Begin the level
		_gameIsActive = true;
		// Each listener added here has a matching removal in OnDestroy. Adding one without the
		// other leaves a handler registered after the manager is destroyed.
		EventManager.AddListener<GameEvents.HighlightedObject>(OnObjectHighlighted);
		EventManager.AddListener<GameEvents.PlayerKilled>(OnPlayerKilled);
	}

	protected override void OnDestroy() {
		EventManager.RemoveListener<GameEvents.HighlightedObject>(OnObjectHighlighted);
		EventManager.RemoveListener<GameEvents.PlayerKilled>(OnPlayerKilled);
		base.OnDestroy();
	}

	private void Update() {

	}

	public void ShowPauseMenu() {
		// Pressing while playing pauses, and pressing while paused resumes. After the game has
		// ended, with no pause active, nothing happens.
		if (IsGameActive()) {
			_pauseMenu.OnPausePressed();
		} else if (_isPaused) {
			_pauseMenu.OnResumePressed();
		}
	}

	public void ShowInventoryMenu() {
		if (IsGameActive()) {
			_inventoryScreen.SetActive(!_inventoryScreen.activeSelf);
		}
	}

	public void SetIsPaused(bool isPaused) {
		_isPaused = isPaused;
	}

	public bool IsPaused() {
		return _isPaused;
	}

	public bool IsGameActive() {
		// Being paused counts as inactive here, and this is what gates the pause and inventory
		// buttons.
		return _gameIsActive && !_isPaused;
	}

	public PlayerController GetPlayer() {
		return _player;
	}

	private void OnObjectHighlighted(GameEvents.HighlightedObject data, object target) {
		_highlightedObject = data.highlightedObject;
	}

	public void OnPlayerKilled(GameEvents.PlayerKilled data, object target) {
		_gameIsActive = false;
		_gameOverScreen.Show();
	}

	public GameObject GetHighlightedObject() {
		return _highlightedObject;
	}

	public void DoStompCameraShake(Transform trans, float maxIntensity) {
		float range = 40f;
		float distance = Vector3.Distance(trans.position, _player.transform.position);
		if (distance < range) {
			// The shake weakens linearly with distance from the player. At 10 units the intensity
			// is 0.75 of the maximum, and at 40 or more no shake plays.
			float distancePercentage = 1f - distance / range;
			_cameraShake.DoShake(1f, maxIntensity * distancePercentage);
		}
	}

	public void DoCameraShake(float maxIntensity) {
		_cameraShake.DoShake(1f, maxIntensity);
	}
}
