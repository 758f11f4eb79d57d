/*
 * Shakes the camera with a strength that falls linearly from magnitude to zero over duration. It
 * uses the Cinemachine Perlin noise gains when that stage exists, or else jitters this transform's
 * local position. DoShake restarts the coroutine, so a new shake always begins at full strength.
 */
using System.Collections;
using Unity.Cinemachine;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    [SerializeField] private CinemachineCamera _cinemachineCamera = null;

    private CinemachineBasicMultiChannelPerlin _noise = null;

    private Coroutine _shakeRoutine = null;

    private void Awake()
    {
        if (_cinemachineCamera != null)
        {
            // _noise stays null when no camera is set or its noise stage is not basic Perlin,
            // which selects the position fallback.
            _noise = _cinemachineCamera.GetCinemachineComponent(CinemachineCore.Stage.Noise) as CinemachineBasicMultiChannelPerlin;
        }
    }

    public void DoShake(float duration, float magnitude)
    {
        if (_shakeRoutine != null)
        {
            StopCoroutine(_shakeRoutine);
        }

        _shakeRoutine = StartCoroutine(Shake(duration, magnitude));
    }

    private void Noise(float amplitudeGain, float frequencyGain)
    {
        _noise.AmplitudeGain = amplitudeGain;
        _noise.FrequencyGain = frequencyGain;
    }

    private IEnumerator Shake(float duration, float magnitude)
    {
        // The local origin is taken as the rest position; each frame's offset and the final reset
        // are relative to it.
        transform.localPosition = Vector3.zero;

        Vector3 offsetVector = Vector3.zero;

        float elapsedTime = 0;
        float amount = magnitude;
        float time = 1.0f;
        while (elapsedTime < duration)
        {
            // E.g. duration 1, magnitude 2 at elapsed 0.5: time 0.5 gives amplitude 1 and
            // frequency 1.5.
            time = Mathf.Clamp(1.0f - (elapsedTime / duration), 0.0f, 1.0f);
            amount = magnitude * time;

            if (_noise != null)
            {
                Noise(amount, 3.0f * time);
            }
            else
            {
                // Each axis lands within plus or minus half of amount, so amount 1 moves up to 0.5
                // units.
                offsetVector.x = UnityEngine.Random.Range(-0.5f, 0.5f) * amount;
                offsetVector.y = UnityEngine.Random.Range(-0.5f, 0.5f) * amount;

                transform.localPosition = offsetVector;
            }

            elapsedTime += Time.deltaTime;
            yield return null;
        }

        if (_noise != null)
        {
            // Zero gains end the noise, since Cinemachine keeps the last values set.
            Noise(0, 0);
        }
        else
        {
            transform.localPosition = Vector3.zero;
        }
    }
}
