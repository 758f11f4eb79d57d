using System.Collections;
using UnityEngine;

/// <summary>
/// Runs the inherited death effect _time seconds after Start. SetTime only has effect if called
/// before Start runs.
/// </summary>
public class TimedDeathEffect : DeathEffect
{
    [SerializeField] private float _time = 1.0f;

    public void SetTime(float time)
    {
        _time = time;
    }

    private void Start()
    {
        StartCoroutine(TimeDelay());
    }

    private IEnumerator TimeDelay()
    {
        yield return new WaitForSeconds(_time);
        OnDeath();
    }
}
