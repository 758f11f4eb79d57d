/*
 * Drives a UI cursor image in a canvas, keeps it inside the canvas, and turns its position into a
 * world point each frame. That point is used to find the nearest interactable collider in range.
 * Moving between objects raises a HighlightedObject event. Entering or leaving the overlapping
 * state tweens the cursor's size, rotation and colour. Outside an active game the cursor always
 * shows its highlighted look.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

public class CustomCursor : Singleton<CustomCursor>
{
    [SerializeField] private Image _cursorImage = null;
    [SerializeField] private RectTransform _canvasTransform = null;

    private RectTransform _cursorTransform = null;
    private VirtualMouseInput _virtualMouseInput = null;
    private Camera _mainCamera = null;

    private PlayerInput _playerInput = null;
    private InputAction _lookAction = null;
    /// <summary>
    /// The rotation used when nothing is overlapped. Awake sets it to 45 degrees; overlapping
    /// tweens it to 0.
    /// </summary>
    private float _baseRotation = 0.0f;

    [SerializeField] private LayerMask _layersToInteractWith = ~0;
    [SerializeField] private Color _highlightColor = Color.white;
    [SerializeField] private float _highlightRange = 1.0f;

    private bool _isOverlappingTarget = false;
    /// <summary>
    /// _isOverlappingTarget is the state the tweens were last started for.
    /// _isDesiredOverlappingTarget is this frame's result, and a tween runs only when they differ.
    /// </summary>
    private bool _isDesiredOverlappingTarget = false;

    private Vector2 _worldCursorPosition = Vector2.zero;
    private Vector2 _baseSize = Vector2.zero;

    private GameObject _overlappedObject = null;
    private GameObject _previousOverlappedObject = null;

    protected void Awake()
    {
        base.Awake();

        _cursorTransform = this.transform as RectTransform;
        _virtualMouseInput = GetComponent<VirtualMouseInput>();
        _mainCamera = Camera.main;

        // Confines the OS pointer to the game window and hides it, so only the image is seen.
        Cursor.lockState = CursorLockMode.Confined;
        Cursor.visible = false;
        _baseSize = _cursorTransform.sizeDelta;
        _baseRotation = 45.0f;
    }

    private void Update()
    {
        // The cursor follows the hardware mouse only on frames it moved; otherwise its anchored
        // position is left as it was.
        if (Mouse.current.delta.magnitude > 0.0f)
        {
            UpdatePosition(Mouse.current.position.value);
        }

        UpdateWorldPosition();

        CheckInteractions();
    }

    private void UpdatePosition(Vector2 mousePos)
    {
        Vector2 position;
        // A null camera suits a screen-space overlay canvas. If the point can't be mapped, the
        // cursor stays where it was.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
            _canvasTransform,
            mousePos,
            null,
            out position))
        {
            _cursorTransform.anchoredPosition = position;
        }
    }

    private void UpdateWorldPosition()
    {
        Vector2 canvasSize = _canvasTransform.rect.size * 0.5f;
        Vector2 newCursorPos = _cursorTransform.anchoredPosition;

        // Limits the cursor to half the canvas size each way from its centre, e.g. a 1920 by 1080
        // canvas allows x from -960 to 960.
        newCursorPos.x = Mathf.Clamp(newCursorPos.x, -canvasSize.x, canvasSize.x);
        newCursorPos.y = Mathf.Clamp(newCursorPos.y, -canvasSize.y, canvasSize.y);

        if (newCursorPos != _cursorTransform.anchoredPosition)
        {
            // Update position displayed
            _cursorTransform.anchoredPosition = newCursorPos;
            // Change real mouse position to be displayed. The mouse takes a screen point, which on
            // an overlay canvas is the transform's world position.
            InputState.Change(_virtualMouseInput.virtualMouse.position, (Vector2)_cursorTransform.position);
        }

        // This cursor point is cached for GetWorldLocation; CheckInteractions computes the same
        // point again for its overlap test.
        _worldCursorPosition = _mainCamera.ScreenToWorldPoint(_cursorTransform.position);
    }

    public Vector2 GetWorldLocation()
    {
        return _worldCursorPosition;
    }

    private void CheckInteractions()
    {
        _overlappedObject = null;
        // With no manager, or the game not active, nothing is overlapped, so any highlighted
        // object is reported as cleared.
        if (Singleton<GameplayManager>.Instance != null && Singleton<GameplayManager>.Instance.IsGameActive())
        {
            Collider2D coll = Physics2D.OverlapCircle(_mainCamera.ScreenToWorldPoint(_cursorTransform.position), _highlightRange, _layersToInteractWith);
            _isDesiredOverlappingTarget = coll != null;

            if (coll != null)
            {
                _overlappedObject = coll.gameObject;
            }
        }
        else
        {
            _isDesiredOverlappingTarget = true;
        }

        // The event fires only when the overlapped object changes, including the change to null.
        if (_previousOverlappedObject != _overlappedObject)
        {
            EventManager.Raise(new GameEvents.HighlightedObject(_overlappedObject));
            _previousOverlappedObject = _overlappedObject;
        }

        if (_isDesiredOverlappingTarget != _isOverlappingTarget)
        {
            const float duration = 0.25f;
            Vector3 desiredRotation = Vector3.zero;
            desiredRotation.z = _isDesiredOverlappingTarget ? 0.0f : _baseRotation;

            // Highlighted means 1.5 times the base size, no rotation and _highlightColor.
            // Otherwise the base size, _baseRotation and white are used.
            Vector2 desiredSize = _isDesiredOverlappingTarget ? _baseSize * 1.5f : _baseSize;
            Color desiredColor = _isDesiredOverlappingTarget ? _highlightColor : Color.white;

            // Running tweens are killed first, so a quick enter and exit doesn't leave two tweens
            // pulling against each other.
            _cursorTransform.DOKill();
            _cursorImage.DOKill();

            _cursorTransform.DOSizeDelta(desiredSize, duration);
            _cursorTransform.DORotate(desiredRotation, duration);
            _cursorImage.DOColor(desiredColor, duration);

            _isOverlappingTarget = _isDesiredOverlappingTarget;
        }
    }
}
