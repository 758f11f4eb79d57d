/*
 * Plays a level-entry reveal by growing an overlay image from zero size back to its authored size
 * over 0.75 seconds. The object stays inactive between plays and turns itself off when the reveal
 * ends.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EnterLevelFadeIn : Singleton<EnterLevelFadeIn>
{
    [SerializeField] private Image _overlay = null;

    private Coroutine _loadLevelRoutine = null;

    private Vector2 _overlaySize = Vector2.zero;

    protected void Awake()
    {
        base.Awake();
        // The singleton is already registered, so Instance can still be found while the object is
        // inactive.
        gameObject.SetActive(false);

        // Cache overlay dimensions
        RectTransform overlayRect = _overlay.transform as RectTransform;
        // Cached before any fade shrinks it, so this is the size each reveal grows back to.
        _overlaySize = overlayRect.sizeDelta;
    }

    public void PlayFadeIn()
    {
        // Activated first because a coroutine can't start on an inactive object.
        gameObject.SetActive(true);

        // A second call restarts the reveal from zero size.
        if (_loadLevelRoutine != null)
        {
            StopCoroutine(_loadLevelRoutine);
        }

        _loadLevelRoutine = StartCoroutine(PlayFadeAnimation());
    }

    private IEnumerator PlayFadeAnimation()
    {
        // Wait for 1 frame to make sure things have loaded correctly
        yield return null;

        if (_overlay != null)
        {
            _overlay.enabled = true;
            (_overlay.transform as RectTransform).sizeDelta = Vector2.zero;
        }

        if (_overlay != null)
        {
            RectTransform overlayRect = _overlay.transform as RectTransform;
            float duration = 0.75f;

            overlayRect.DOSizeDelta(_overlaySize, duration);
            yield return new WaitForSeconds(duration);
        }

        this.gameObject.SetActive(false);
    }
}
