using System;
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Generic parent class with constraints ensuring children are both derived from Menu, and are the parent of their own Instance property
    /// Contains inherited and virtual methods that can be overriden that are called on certain MenuManager events
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class Menu<T> : Menu where T : Menu<T>
    {
        /// <summary>
        /// Gets the instance. This property for the instance is overriden for every child Instance property of menus. 
        /// </summary>
        /// <value>The instance.</value>
        public static T Instance { get; private set; }

        /// <summary>
        /// Base Awake method for menu to ensure singleton
        /// </summary>
        protected virtual void Awake()
        {
            if (Instance == null)
            {
                // A second copy does not replace the existing instance. InitiateInstance, however,
                // always overwrites it.
                Instance = (T)this;
            }
        }

        /// <summary>
        /// Base OnDestroy method for menu to ensure local singleton 
        /// </summary>
        protected virtual void OnDestroy()
        {
            // Cleared so that a later Open creates a new instance.
            Instance = null;
        }

        /// <summary>
        /// Base OnOpen method. Override to control when menu opens in existing menu flow
        /// </summary>
        protected virtual void OnOpen()
        {

        }

        /// <summary>
        /// Base OnClose method. Override to control when menu closes in existing menu flow
        /// </summary>
        protected virtual void OnClose()
        {

        }

        /// <summary>
        /// Open this instance. This opens the menu over the top of the existing menu
        /// Static and derived from Type and Generic Menu type, must call singleton through static type
        /// </summary>
        protected static void Open()
        {
            if (Instance == null)
            {
                // OpenMenu and OnOpen use Instance right after this, so creation must assign it,
                // through InitiateInstance.
                MenuManager.Instance.CreateInstance(typeof(T).Name);
            }

            // The manager registers the menu before OnOpen runs, so OnOpen sees this menu as
            // opened.
            MenuManager.Instance.OpenMenu(Instance);

            Instance.OnOpen();
        }

        /// <summary>
        /// Closes this instance.
        /// Static and derived from Type and Generic Menu type, must call singleton through static type
        /// </summary>
        protected static void Close()
        {
            // Closing a menu that was never opened, or was destroyed, logs an error and changes
            // nothing.
            if (Instance == null)
            {
                Debug.LogErrorFormat("Trying to close menu {0} but Instance is null", typeof(T));
                return;
            }

            // OnClose runs before the manager closes the menu.
            Instance.OnClose();
            MenuManager.Instance.CloseMenu(Instance);
        }

        //MenuManager can't call these methods on generic U, so have to do instance implementation in Menu class

        /// <summary>
        /// Initialise the instance. Called by MenuManager on creation 
        /// </summary>
        public override void InitiateInstance()
        {
            // Always overwrites Instance, unlike Awake.
            Instance = (T)this;
        }

        /// <summary>
        /// Base behaviour of on back pressed. Override to adjust behaviour of return key in certain menus
        /// </summary>
        public override void OnBackPressed()
        {
            // The default back action closes only this menu.
            Close();
        }

        /// <summary>
        /// Method called when menu is the topmost menu and another menu is closed
        /// </summary>
        public override void OnRefresh()
        {
            
        }

        /// <summary>
        /// Method called on the topmost menu when another menu is opened over this
        /// </summary>
        public override void OnLeaveScreen()
        {

        }

        /// <summary>
        /// This reads Instance without a null check.
        /// </summary>
        public static bool IsTopScreen()
        {
            return MenuManager.Instance.IsTopScreen(Instance);
        }
    }

    /// <summary>
    /// Non-generic base, so MenuManager can hold and call menus of any type.
    /// </summary>
    public abstract class Menu : MonoBehaviour
    {
        /// <summary>
        /// Initialise the instance. Called by MenuManager on creation
        /// </summary>
        public abstract void InitiateInstance();

        /// <summary>
        /// Called by MenuManager when back is pressed while this menu is the topmost menu
        /// </summary>
        public abstract void OnBackPressed();

        /// <summary>
        /// Called when this menu is the topmost menu and another menu is closed
        /// </summary>
        public abstract void OnRefresh();

        /// <summary>
        /// Called on the topmost menu when another menu is opened over this
        /// </summary>
        public abstract void OnLeaveScreen();
    }
}
