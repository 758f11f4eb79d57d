/*
 * Popup that closes when back is pressed, the same as the base behaviour.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public class GenericPopup : SimpleMenu<GenericPopup>
    {
        public override void OnBackPressed()
        {
            Close();
        }
    }
}
