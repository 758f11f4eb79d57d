/*
 * Options menu that passes false to GlobalUIBars.Show on open. Only OnOpen does this, because
 * OnRefresh is inherited.
 */
using UnityEngine;
using DG.Tweening;

namespace UnityEngine.UI.Extensions
{
    public class OptionsMenu : SimpleMenu<OptionsMenu>
    {
        /// <summary>
        /// Public field so Unity can assign the slider in the inspector.
        /// </summary>
        public Slider Slider;

        protected override void OnOpen()
        {
            base.OnOpen();

            GlobalUIBars.Show(false);
        }

        public void OnMagicButtonPressed()
        {
        }

        public void OnToggleDebug()
        {
        }
    }
}
