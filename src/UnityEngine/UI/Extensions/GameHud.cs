/*
 * HUD menu whose lifecycle hooks do nothing. Its pause handler opens OptionsMenu on top through
 * the shared MenuManager flow, rather than opening PauseMenu.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public class GameHud : SimpleMenu<GameHud>
    {
        protected override void OnOpen()
        {
            
        }

        public override void OnRefresh()
        {
            
        }

        public override void OnLeaveScreen()
        {
            
        }

        protected override void OnClose()
        {
            
        }

        public void OnPausePressed()
        {
            OptionsMenu.Show();
        }
    }
}
