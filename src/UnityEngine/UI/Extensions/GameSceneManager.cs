/*
 * Persistent singleton that switches between a master scene and a game scene loaded additively on
 * top of it, hiding each switch behind a LoadingScreen. Each public call starts a coroutine that
 * shows the loading screen, loads or unloads _gameScene, and toggles the root objects of both
 * scenes so that only one scene is active. It then yields until the loading screen stops running.
 * The scene names come from serialized fields and must name scenes that LoadSceneAsync can find.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityEngine.UI.Extensions
{
    [DisallowMultipleComponent()]
    [AddComponentMenu("UI/Extensions/Game Scene Manager")]
    public class GameSceneManager : PersistentSingleton<GameSceneManager>
    {
        [SerializeField]
        private LoadingScreen _loadingScreen;

        [SerializeField] private string _masterScene = "";
        [SerializeField] private string _gameScene = "";

        /// <summary>
        /// Load the game scene
        /// </summary>
        public void GoToGameScene(LoadingScreen.TransitionType eType = LoadingScreen.TransitionType.Fade)
        {
            StartCoroutine(LoadGameScene(eType));
        }

        /// <summary>
        /// Load the master scene
        /// </summary>
        public void GoToMasterScene(LoadingScreen.TransitionType eType = LoadingScreen.TransitionType.Fade)
        {
            StartCoroutine(UnloadGameScene(eType));
        }

        /// <summary>
        /// Activates or deactivates every root object of the named scene, and does nothing if that
        /// scene is not loaded, such as the game scene before its first load.
        /// </summary>
        private void EnableRootObjects(string sceneName, bool enable)
        {
            Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(sceneName);
            if (scene.isLoaded)
            {
                foreach (GameObject gameObject in scene.GetRootGameObjects())
                {
                    gameObject.SetActive(enable);
                }
            }
        }

        private IEnumerator LoadGameScene(LoadingScreen.TransitionType eType)
        {
            _loadingScreen.Show(eType);
            // Additive mode keeps the master scene loaded, which is why its roots are deactivated
            // afterwards rather than the scene being unloaded.
            AsyncOperation asyncOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(this._gameScene, LoadSceneMode.Additive);

            // Wait for it to load
            yield return asyncOperation;

            EnableRootObjects(_gameScene, true);
            EnableRootObjects(_masterScene, false);

            while ( _loadingScreen.IsRunning() )
            {
                yield return null;
            }
        }

        private IEnumerator UnloadGameScene(LoadingScreen.TransitionType eType)
        {
            _loadingScreen.Show(eType);
            // Roots are switched before the unload starts, so the master scene is already active
            // again while the game scene is being removed.
            EnableRootObjects(_masterScene, true);
            EnableRootObjects(_gameScene, false);
            AsyncOperation asyncOperation = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(this._gameScene);

            yield return asyncOperation;

            while (_loadingScreen.IsRunning())
            {
                yield return null;
            }
        }
    }
}
