using UnityEngine;

/// <summary>
/// Shown while the player stands in the start area. Starts hidden.
/// </summary>
public class EndRunScreen : MonoBehaviour
{
    private void Awake()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
