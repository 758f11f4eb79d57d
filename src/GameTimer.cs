/*
 * Counts a time limit down once per frame, drives a progress bar with the fraction left and raises
 * TimeExpired when it runs out. Setup has to be called before Run so that the start time, which
 * the fraction divides by, is set. A MovedStep event with a COLLIDE result shows a second flicker
 * bar for one second, frozen at the fraction that remained at the impact.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameTimer : MonoBehaviour
{
    [SerializeField]
    private ProgressBar _progressBar;

    [SerializeField]
    private Image _flickerProgressBar;

    [SerializeField]
    private Image _raceIcon;

    private float _timeRemaining;

    private float _startTime;

    private Coroutine _runCoroutine;

    private Coroutine _updateMoveCoroutine;

    private Tween _impactTween;

    private void Start()
    {
        EventManager.AddListener<GameEvents.MovedStep>(OnCollide);
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<GameEvents.MovedStep>(OnCollide);
    }

    /// <summary>
    /// Setup the timer with the total time.
    /// </summary>
    public void Setup(float totalTime)
    {
        // Example: Setup(60) followed by 30 seconds of running leaves 30, so the bar shows 0.5.
        _timeRemaining = totalTime;
        _startTime = totalTime;

        _flickerProgressBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// Run the timer.
    /// </summary>
    public void Run()
    {
        // Stopping first keeps only one countdown running; Stop leaves the remaining time as it
        // is, so Run after Stop resumes instead of restarting.
        Stop();
        _runCoroutine = StartCoroutine(UpdateRun());
    }

    /// <summary>
    /// Stop the timer.
    /// </summary>
    public void Stop()
    {
        if (_runCoroutine != null)
        {
            StopCoroutine(_runCoroutine);
        }

        _runCoroutine = null;
    }

    private IEnumerator UpdateRun()
    {
        // With zero or less left, TimeExpired is raised at once. The last frame can take the time
        // below zero, so the final ratio shown can be slightly negative.
        while (_timeRemaining > 0f)
        {
            _timeRemaining -= Time.deltaTime;
            UpdateDisplay();
            yield return null;
        }

        EventManager.Raise(new GameEvents.TimeExpired());
    }

    private void OnCollide(GameEvents.MovedStep data, object target)
    {
        var collideTime = 0f;
        if (data.stepResult == GameEvents.MovedStep.StepResult.COLLIDE)
        {
            // A new collision restarts the one-second flicker instead of stacking a second one.
            if (_updateMoveCoroutine != null)
            {
                StopCoroutine(_updateMoveCoroutine);
            }

            _updateMoveCoroutine = StartCoroutine(UpdateCollide(1f));
            _timeRemaining -= collideTime;
        }
    }

    private IEnumerator UpdateCollide(float duration)
    {
        if (_impactTween != null)
        {
            _impactTween.Kill();
        }

        _flickerProgressBar.gameObject.SetActive(true);

        _flickerProgressBar.fillAmount = Mathf.Clamp(_timeRemaining / _startTime, 0f, 1f);

        // The tween animates nothing; it only serves as a one-second wait that can be killed.
        _impactTween = DOTween.To(t => { }, 0f, 1f, duration)
            .Pause();

        yield return _impactTween.Play().WaitForCompletion();

        _flickerProgressBar.gameObject.SetActive(false);
    }

    private void UpdateDisplay()
    {
        _progressBar.SetProgress(_timeRemaining / _startTime);
    }
}
