/*
 * Main menu that passes true to GlobalUIBars.Show on open and on refresh, and opens CombatMenu,
 * CustomizeMenu or OptionsMenu from its buttons. Pressing back here quits the application instead
 * of closing the menu.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public class MainMenu : SimpleMenu<MainMenu>
    {
        protected override void OnOpen()
        {
            base.OnOpen();
            GlobalUIBars.Show(true);
        }

        public override void OnRefresh()
        {
            GlobalUIBars.Show(true);
        }

        public void OnPlayGame()
        {
            CombatMenu.Show();
        }

        public void OnCustomize()
        {
            CustomizeMenu.Show();
        }

        public void OnOptionsPressed()
        {
            OptionsMenu.Show();
        }

        public override void OnBackPressed()
        {
            Application.Quit();
        }
    }
}
