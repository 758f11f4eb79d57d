using UnityEngine;

/// <summary>
/// Destroys its object _timeDestroy seconds after Start.
/// </summary>
public class TimedRemove : MonoBehaviour
{
    [SerializeField] private float _timeDestroy = 1.0f;

    private void Start()
    {
        Destroy( this.gameObject, _timeDestroy );
    }
}
