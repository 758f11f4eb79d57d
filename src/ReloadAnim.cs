using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Animates a reload on a spinner with a set of shell images when a DoReloadAnimation event
/// arrives. Shells that count as already loaded appear at once, then each remaining one turns the
/// spinner a further 60 degrees and waits before it appears. A new event restarts the animation,
/// and a CancelReload event stops the loop before the next shell, after which the spinner hides
/// following a short settle delay.
/// </summary>
public class ReloadAnim : MonoBehaviour
{
    [SerializeField]
    private RectTransform _spinner;

    [SerializeField]
    private List<GameObject> _shells;
    
    private Coroutine _animRoutine;

    private bool _forceCancel;

    private void Start()
    {
        EventManager.AddListener<GameEvents.DoReloadAnimation>(OnDoReloadAnim);
        EventManager.AddListener<GameEvents.CancelReload>(OnCancelReload);

        _spinner.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<GameEvents.DoReloadAnimation>(OnDoReloadAnim);
        EventManager.RemoveListener<GameEvents.CancelReload>(OnCancelReload);
    }

    private void OnCancelReload(GameEvents.CancelReload data, object target)
    {
        _forceCancel = true;
    }

    private void OnDoReloadAnim(GameEvents.DoReloadAnimation data, object target)
    {
        if (_animRoutine != null)
        {
            StopCoroutine(_animRoutine);
        }

        _animRoutine = StartCoroutine(DoReloadAnim(data.duration, data.numRounds, data.maxRounds));
    }

    private IEnumerator DoReloadAnim(float duration, int numRounds, int maxRounds)
    {
        // Cleared at the start so a cancel from an earlier reload does not end this one.
        _forceCancel = false;
        
        _spinner.gameObject.SetActive(true);
        _spinner.DOKill();
        foreach (var shell in _shells)
        {
            shell.SetActive(false);
        }
        var settleTime = 0.25f;

        var totalDuration = numRounds * duration;
        // Example: duration 0.5 and numRounds 2 give a total of 1.0 second; with six shells that
        // is 1.0 / min(6, 2) = 0.5 seconds per shell.
        var eachShotDuration = totalDuration / Mathf.Min(_shells.Count, (float)numRounds);
        var waitDuration = new WaitForSeconds(eachShotDuration);
        var nextRotation = -60f;

        // Example: maxRounds 6, six shells and numRounds 2 give 4, so four shells appear at once
        // and two are animated.
        var shotsLoaded = Mathf.Min(maxRounds, _shells.Count) - numRounds;
        // Starting at -60 makes the first animated step turn the spinner to 0.
        _spinner.rotation = Quaternion.Euler(0f, 0f, nextRotation);
        nextRotation = 0f;
        foreach (var shell in _shells)
        {

            if (_forceCancel)
            {
                break;
            }

            if (shotsLoaded > 0)
            {
                --shotsLoaded;
                _spinner.rotation = Quaternion.Euler(0f, 0f, nextRotation);
            }
            else
            {
                _spinner.DORotateQuaternion(Quaternion.Euler(0f, 0f, nextRotation), eachShotDuration);
                yield return waitDuration;
            }

            shell.SetActive(true);
            nextRotation += 60;
        }

        yield return new WaitForSeconds(settleTime);
        _spinner.gameObject.SetActive(false);
    }
}
