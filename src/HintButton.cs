using DG.Tweening;
using UnityEngine;

/// <summary>
/// Plays a looping sideways nudge on a hint graphic when a game starts and hides it on the first
/// tap. Each show kills any running sequence and resets the position to zero so that two loops
/// never fight over the same transform.
/// </summary>
public class HintButton : MonoBehaviour
{
    [SerializeField]
    private RectTransform _rectTransform;

    [SerializeField]
    private bool _tapLeft;

    private Sequence _animation;

    private void Start()
    {
        EventManager.AddListener<GameEvents.GameStarted>(OnGameStarted);
        EventManager.AddListener<GameEvents.FirstTap>(OnFirstTap);
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<GameEvents.GameStarted>(OnGameStarted);
        EventManager.RemoveListener<GameEvents.FirstTap>(OnFirstTap);
    }

    private void OnGameStarted(GameEvents.GameStarted data, object target)
    {
        ShowHint();
    }

    private void OnFirstTap(GameEvents.FirstTap data, object target)
    {
        HideHint();
    }

    private void ShowHint()
    {
        _rectTransform.gameObject.SetActive(true);
        if (_animation != null)
        {
            _animation.Kill();
        }

        _rectTransform.anchoredPosition = Vector2.zero;

        // The offset is a quarter of the width: a width of 200 moves the hint to -50 when _tapLeft
        // is set, or to 50 otherwise.
        var anchor = _tapLeft ? -0.25f : 0.25f;

        _animation = DOTween.Sequence();
        _animation.Append(_rectTransform.DOAnchorPosX(_rectTransform.sizeDelta.x * anchor, 1f).SetEase(Ease.OutBounce));
        _animation.Append(_rectTransform.DOAnchorPosX(0f, 0.5f).SetEase(Ease.Linear));
        // A loop count of -1 repeats the bounce out and the linear return until HideHint kills the
        // sequence.
        _animation.Play().SetLoops(-1);
    }

    private void HideHint()
    {
        if (_animation != null)
        {
            _animation.Kill();
        }

        _rectTransform.anchoredPosition = Vector2.zero;
        _rectTransform.gameObject.SetActive(false);
    }
}
