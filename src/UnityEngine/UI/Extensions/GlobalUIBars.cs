namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// The menu scene's global bars. Show does nothing in a scene without them.
    /// </summary>
    public class GlobalUIBars : Singleton<GlobalUIBars>
    {
        public static void Show(bool show)
        {
            if (Instance != null)
            {
                Instance.gameObject.SetActive(show);
            }
        }
    }
}
