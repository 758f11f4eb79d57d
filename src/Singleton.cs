using UnityEngine;

/// <summary>
/// First instance wins; later copies destroy their whole GameObject. Setup goes in OnAwake, which
/// only the kept instance runs.
/// </summary>
public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    private static T _instance;

    public static T Instance
    {
        get { return _instance; }
        protected set { _instance = value; }
    }

    protected void Awake()
    {
        if (_instance != null)
        {
            Destroy(gameObject); // Destroy duplicate instance
        }
        else
        {
            _instance = (T)this;
            OnAwake(); // Call instance initialization function
        }
    }

    protected virtual void OnAwake()
    {
        // Override this function in derived class for instance awake function instead of Awake()
    }

    protected virtual void OnDestroy()
    {
        // Only the kept instance clears the slot, so a destroyed duplicate can't null it.
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
