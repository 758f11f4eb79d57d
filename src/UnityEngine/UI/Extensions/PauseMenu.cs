/*
 * Pause and resume handlers that open or close this menu, set GameplayManager's paused flag and
 * raise a matching GamePaused event.
 */
using UnityEngine;
using GameEvents;

namespace UnityEngine.UI.Extensions
{
	public class PauseMenu : SimpleMenu<PauseMenu>
	{
        /// <summary>
        /// Shows the menu and pauses the game; Weapon listens to GamePaused.
        /// </summary>
        public void OnPausePressed()
        {
            Show();
            GameplayManager.Instance.SetIsPaused(true);
            EventManager.Raise(new GamePaused(true));
        }

        public void OnResumePressed()
        {
            Hide();
            GameplayManager.Instance.SetIsPaused(false);
            EventManager.Raise(new GamePaused(false));
        }

        public void OnQuitPressed()
        {
            Hide();
            // After Hide, destroying the GameObject runs Menu<T>.OnDestroy, which clears Instance,
            // so a later Show makes MenuManager create a new instance.
            Destroy(gameObject);
        }
    }
}
