using System.Collections.Generic;
using UnityEngine.InputSystem;

namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// One per scene: holds the scene's menu prefabs and the stack of open menus. The enabled manager
    /// is the Instance, so an additively loaded scene's manager takes over while the other is off.
    /// </summary>
    public class MenuManager : MonoBehaviour
    {
        [SerializeField] private List<Menu> _menuPrefabs = new List<Menu>();

        private List<Menu> _menuStack = new List<Menu>();

        public static MenuManager Instance { get; private set; }

        private void OnEnable()
        {
            Instance = this;
        }

        private void OnDisable()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Instantiates the prefab whose type has this name under the manager.
        /// </summary>
        public void CreateInstance(string menuName)
        {
            Menu prefab = _menuPrefabs.Find(menu => menu.GetType().Name == menuName);
            if (prefab == null)
            {
                Debug.LogErrorFormat("No menu prefab of type {0}", menuName);
                return;
            }

            Menu menu = Instantiate(prefab, transform);
            menu.InitiateInstance();
        }

        /// <summary>
        /// A menu already on the stack moves to the top instead of being stacked twice.
        /// </summary>
        public void OpenMenu(Menu instance)
        {
            Menu top = GetTopMenu();
            if (top != null && top != instance)
            {
                top.OnLeaveScreen();
            }

            _menuStack.Remove(instance);
            _menuStack.Add(instance);
            instance.gameObject.SetActive(true);
        }

        /// <summary>
        /// A menu not on the stack is only deactivated; otherwise the menu beneath is refreshed.
        /// </summary>
        public void CloseMenu(Menu menu)
        {
            bool wasOpen = _menuStack.Remove(menu);
            menu.gameObject.SetActive(false);

            Menu top = GetTopMenu();
            if (wasOpen && top != null)
            {
                top.OnRefresh();
            }
        }

        public bool IsTopScreen(Menu menu)
        {
            return menu != null && GetTopMenu() == menu;
        }

        private Menu GetTopMenu()
        {
            return _menuStack.Count > 0 ? _menuStack[_menuStack.Count - 1] : null;
        }

        private void Update()
        {
            // Escape is the return key: the top menu decides what back does.
            Menu top = GetTopMenu();
            if (top != null && Keyboard.current.escapeKey.wasPressedThisFrame)
            {
                top.OnBackPressed();
            }
        }
    }
}
