/*
 * Menu that passes false to GlobalUIBars.Show on open and on refresh, so the bars stay hidden
 * after any menu opened over it closes.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public class GameMenu : SimpleMenu<GameMenu>
    {
        protected override void OnOpen()
        {
            GlobalUIBars.Show(false);
        }

        public override void OnRefresh()
        {
            GlobalUIBars.Show(false);
        }

        public override void OnLeaveScreen()
        {
            
        }

        protected override void OnClose()
        {
            
        }
    }
}
