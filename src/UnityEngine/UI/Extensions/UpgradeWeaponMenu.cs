/*
 * Upgrade menu that passes true to GlobalUIBars.Show on open and on refresh, and opens MainMenu on
 * back instead of closing itself. It keeps a serialized list of UpgradeDisplay entries that can be
 * refreshed together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public class UpgradeWeaponMenu : SimpleMenu<UpgradeWeaponMenu>
    {
        /// <summary>
        /// Assigned in the inspector; an unassigned list leaves it null.
        /// </summary>
        [SerializeField] private List<UpgradeDisplay> _upgradeDisplay;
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

        private void UpdateDisplay()
        {
            // Refreshes every entry in list order; an empty list does nothing.
            foreach (var display in _upgradeDisplay)
            {
                display.UpdateDisplay();
            }
        }
    }
}
