using UnityEngine;

/// <summary>
/// Registers the singleton, then keeps its object alive across scene loads.
/// </summary>
public class PersistentSingleton<T> : Singleton<T> where T : Singleton<T>
{
    protected void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }
}
