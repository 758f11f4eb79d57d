using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one upgrade's level as a row of images and offers buying the next level. Start builds the
/// row, then the display refreshes each time a CoinsUpdated event arrives. Level and cost come from
/// ModalCharacter and the coin balance from ModalUser. A next-level cost of zero or less hides the
/// buy button and the cost text.
/// </summary>
public class UpgradeDisplay : MonoBehaviour
{
    [SerializeField]
    private CharacterTuning.UpgradeType _upgradeType = CharacterTuning.UpgradeType.AmmoCount;

    [SerializeField]
    private Button _upgradeButton;

    [SerializeField]
    private TMP_Text _costDisplay;

    [SerializeField]
    private GameObject _levelItemContainer;

    [SerializeField]
    private Image _levelImage;

    [SerializeField]
    private Color _emptyColor = Color.white;

    [SerializeField]
    private Color _fullColor = Color.yellow;

    [SerializeField]
    private int _maxLevels;

    private List<Image> _levelImages = new List<Image>();

    private void Start()
    {
        // The template image becomes the first entry and clones fill the row up to _maxLevels;
        // with _maxLevels of 1 or less only the template is used.
        _levelImages.Clear();
        _levelImages.Add(_levelImage);
        while (_levelImages.Count < _maxLevels)
        {
            var newImage = Instantiate(_levelImage, _levelItemContainer.transform);
            _levelImages.Add(newImage);
            newImage.color = _emptyColor;
        }

        EventManager.AddListener<GameEvents.CoinsUpdated>(OnCoinsUpdated);
        UpdateDisplay();
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<GameEvents.CoinsUpdated>(OnCoinsUpdated);
    }

    public void OnPurchaseUpdate()
    {
        var currentLevel = ModalCharacter.GetLevel(_upgradeType);
        // The price is the cost of the level above the current one; nothing changes if the coins
        // are too few.
        var cost = ModalCharacter.GetLevelCost(_upgradeType, currentLevel + 1);
        if (ModalUser.CanAfford(cost))
        {
            ModalCharacter.SetLevel(_upgradeType, currentLevel + 1);
            // This method does not call UpdateDisplay itself; the row and button change when a
            // CoinsUpdated event arrives or UpdateDisplay is called.
            ModalUser.SubCoins(cost);
        }
    }

    private void OnCoinsUpdated(GameEvents.CoinsUpdated data, object target)
    {
        UpdateDisplay();
    }

    public void UpdateDisplay()
    {
        var currentLevel = ModalCharacter.GetLevel(_upgradeType);
        for (var i = 0; i < _levelImages.Count; i++)
        {
            // Example: level 3 with five images fills images 0 to 2 and leaves 3 and 4 empty.
            _levelImages[i].color = (i < currentLevel) ? _fullColor : _emptyColor;
        }

        var cost = ModalCharacter.GetLevelCost(_upgradeType, currentLevel + 1);
        _upgradeButton.gameObject.SetActive(cost > 0);
        _costDisplay.gameObject.SetActive(cost > 0);
        _upgradeButton.interactable = (cost > 0 && ModalUser.CanAfford(cost));
        _costDisplay.text = cost.ToString();
    }
}
