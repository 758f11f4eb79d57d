namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Derived from Generic Menu with a template that ensures child is singleton of its own type 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class SimpleMenu<T> : Menu<T> where T : SimpleMenu<T>
    {
        /// <summary>
        /// Static open method, calling instance Open() method 
        /// </summary>
        public static void Show()
        {
            // A public static entry point for the protected Open, so callers write
            // TypeName.Show().
            Open();
        }

        /// <summary>
        /// Static close method, calling instance Close() method
        /// </summary>
        public static void Hide()
        {
            // Uses the same path as Close, so hiding a menu that is not open logs an error.
            Close();
        }
    }
}
