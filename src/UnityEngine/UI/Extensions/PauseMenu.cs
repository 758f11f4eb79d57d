using UnityEngine;
using GameEvents;

namespace UnityEngine.UI.Extensions
{
	public class PauseMenu : SimpleMenu<PauseMenu>
	{
        /// <summary>
        /// Closes through the menu stack before destroying, while Instance is still set. OnDestroy
        /// then clears Instance, so the next Show creates a new one.
        /// </summary>
        public void OnQuitPressed()
        {
            Hide();
            Destroy(gameObject);
        }
    }
}
