/*
 * Plays a sprite sequence on one renderer through a coroutine that steps a frame index every
 * _frameDuration seconds. The renderer is shown only while the coroutine runs. Play resets to the
 * first frame and starts the coroutine. Stop only clears _isPlaying, so the coroutine ends after
 * its current wait and hides the renderer.
 */
using System.Collections;
using UnityEngine;

public class AnimateSprite : MonoBehaviour
{
    [SerializeField] SpriteRenderer _spritesRenderer = null;
    [SerializeField] private Sprite[] _sprites = null;
    [SerializeField] private float _frameDuration = 0.03f;
    [SerializeField] private bool _loop = true;
    [SerializeField] private bool _playOnStart = true;

    private int _frameIndex = 0;
    private bool _isPlaying = false;
    private Coroutine _animationCoroutine = null;

    void Start()
    {
        _isPlaying = false;
        _frameIndex = 0;
        // Kept hidden until a coroutine starts, so nothing shows when _playOnStart is false.
        _spritesRenderer.enabled = false;

        if (_playOnStart)
        {
            Play();
        }
    }

    public void Play()
    {
        // Ignored while already playing. A coroutine left waiting by Stop is ended here, so only
        // one animation coroutine runs.
        if (_isPlaying == false)
        {
            _isPlaying = true;
            _frameIndex = 0;
            _spritesRenderer.sprite = _sprites[0];
            if (_animationCoroutine != null)
            {
                StopCoroutine(_animationCoroutine);
            }
            _animationCoroutine = StartCoroutine(UpdateAnimation());
        }
    }

    public void Stop()
    {
        _isPlaying = false;
    }

    private IEnumerator UpdateAnimation()
    {
        _spritesRenderer.enabled = true;

        // The wait is built once per coroutine, so a changed _frameDuration only applies from the
        // next Play.
        WaitForSeconds wait = new WaitForSeconds(_frameDuration);

        while(_isPlaying)
        {
            yield return wait;

            if (_loop)
            {
                // Wraps, e.g. with 4 sprites index 3 goes to 0, so a looping animation ends only
                // through Stop.
                _frameIndex = (_frameIndex + 1) % _sprites.Length;
            }
            else
            {
                // Without looping, 4 sprites show frames 0 to 3; the step to index 4 ends the loop
                // below.
                ++_frameIndex;
            }

            if (_frameIndex < _sprites.Length)
            {
                _spritesRenderer.sprite = _sprites[_frameIndex];
            }
            else
            {
                _isPlaying = false;
            }
        }

        _spritesRenderer.enabled = false;
    }
}
