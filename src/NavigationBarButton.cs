/*
 * Opens one of three upgrade menus and, each frame, disables its own button while the menu
 * matching its configured state is the top screen. The button's interactable flag is written only
 * when it changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class NavigationBarButton : MonoBehaviour
{
    public enum NavigationState
    {
        Weapon,
        Dynamite,
        Wall,
    }

    [SerializeField]
    private NavigationState _state;

    [SerializeField]
    private Button _button;

    /// <summary>
    /// These open their menus whatever _state is set to; _state affects only which menu disables
    /// this button.
    /// </summary>
    public void OnOpenWeaponUpgrade()
    {
        SimpleMenu<UpgradeWeaponMenu>.Show();
    }

    public void OnOpenDynamiteUpgrade()
    {
        SimpleMenu<UpgradeDynamiteMenu>.Show();
    }

    public void OnOpenWallUpgrade()
    {
        SimpleMenu<UpgradeWallMenu>.Show();
    }

    private void Update()
    {
        // A state without a case leaves the button non-interactable.
        var interactable = false;
        switch (_state)
        {
            case NavigationState.Weapon:
                interactable = !Menu<UpgradeWeaponMenu>.IsTopScreen();
                break;
            case NavigationState.Dynamite:
                interactable = !Menu<UpgradeDynamiteMenu>.IsTopScreen();
                break;
            case NavigationState.Wall:
                interactable = !Menu<UpgradeWallMenu>.IsTopScreen();
                break;
        }

        if (interactable != _button.interactable)
        {
            _button.interactable = interactable;
        }
    }
}
