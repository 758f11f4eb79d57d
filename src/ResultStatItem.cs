/*
 * Shows one result row, a display name next to its value string.
 */
using TMPro;
using UnityEngine;

public class ResultStatItem : MonoBehaviour
{
    [SerializeField]
    private TMP_Text _displayNameText;

    [SerializeField]
    private TMP_Text _valueText;

    /// <summary>
    /// Setup the Item
    /// </summary>
    public void SetData(string displayName, string valueStr)
    {
        _displayNameText.text = displayName;
        _valueText.text = valueStr;
    }
}
