using UnityEngine;

/// <summary>
/// Shown when the player is killed. Starts hidden; its buttons call LevelManager.
/// </summary>
public class GameOverScreen : MonoBehaviour
{
    private void Awake()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }
}
