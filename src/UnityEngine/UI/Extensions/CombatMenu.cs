/*
 * Menu that passes false to GlobalUIBars.Show both when it opens and when it becomes the top menu
 * again after another menu closes.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public class CombatMenu : SimpleMenu<CombatMenu>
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
