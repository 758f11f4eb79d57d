/*
 * Menu that opens OptionsMenu from a button and quits the application when back is pressed.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public class SpeechMenu : SimpleMenu<SpeechMenu>
    {
        public void OnPlayPressed()
        {
            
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
