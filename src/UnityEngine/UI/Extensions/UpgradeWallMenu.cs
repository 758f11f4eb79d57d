/*
 * Upgrade menu that passes true to GlobalUIBars.Show on open and on refresh. Pressing back opens
 * MainMenu instead of closing this menu.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public class UpgradeWallMenu : SimpleMenu<UpgradeWallMenu>
    {
        public override void OnRefresh()
        {
            base.OnRefresh();
            GlobalUIBars.Show(true);
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            GlobalUIBars.Show(true);
        }

        public override void OnBackPressed()
        {
            MainMenu.Show();
        }
    }
}
