/*
 * Menu that passes true to GlobalUIBars.Show on open and on refresh, so the bars come back after a
 * menu above it closes.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public class CustomizeMenu : SimpleMenu<CustomizeMenu>
    {
        protected override void OnOpen()
        {
            base.OnOpen();
            GlobalUIBars.Show(true);
        }

        public override void OnRefresh()
        {
            base.OnRefresh();
            GlobalUIBars.Show(true);
        }
    }
}
