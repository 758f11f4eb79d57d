/*
 * Keeps a loading screen across scenes and runs scene changes behind it. The target scene is
 * loaded, three seconds pass, and for the Gameplay scene the load waits until a LevelGenerator
 * exists and reports its level loaded. Only then is the screen hidden and the fade-in played.
 * Starting a new load stops the previous routine.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : PersistentSingleton<LevelManager>
{
    [SerializeField] private RectTransform _loadingScreen = null;

    private Coroutine _loadLevelRoutine = null;

    protected void Awake()
    {
        base.Awake();
        _loadingScreen.gameObject.SetActive(false);
    }

    public void LoadNextLevel(string sceneName)
    {
        if (_loadLevelRoutine != null)
        {
            StopCoroutine(_loadLevelRoutine);
        }

        _loadLevelRoutine = StartCoroutine(LoadLevel(sceneName));
    }

    private IEnumerator LoadLevel(string sceneName)
    {
        _loadingScreen.gameObject.SetActive(true);
        // The scene changes on a following frame. The coroutine survives the change because this
        // object persists across loads.
        SceneManager.LoadScene(sceneName);

        yield return new WaitForSeconds(3f); // Wait for 3 seconds

        if (sceneName == "Gameplay")
        {
            while (LevelGenerator.Instance == null)
            {
                yield return null; // Wait for the LevelGenerator to be initialized
            }

            while (!LevelGenerator.Instance.IsLevelLoaded())
            {
                yield return null; // Wait until the level is fully loaded
            }
        }

        _loadingScreen.gameObject.SetActive(false);

        // Start animation
        if (EnterLevelFadeIn.Instance != null)
        {
            // The fade-in is skipped when the new scene has no EnterLevelFadeIn.
            EnterLevelFadeIn.Instance.PlayFadeIn();
        }
    }

    public void QuitApplication()
    {
        Application.Quit();
    }

}
