using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Displays progress as an image fill plus an optional text label.
/// </summary>
public class ProgressBar : MonoBehaviour
{
    [SerializeField] private Image _progressBar = null;
    [SerializeField] private TMP_Text _progressText = null;

    public void SetProgress(float progress)
    {
        // Values outside 0 to 1 show as an empty or full bar.
        _progressBar.fillAmount = Mathf.Clamp(progress, 0.0f, 1.0f);
    }

    public void SetProgress(int current, int target)
    {
        // E.g. 3 of 4 fills 0.75 and shows "3/4".
        SetProgress((float)current / target);
        SetProgressText(current, target);
    }

    private void SetProgressText(int current, int target)
    {
        // The label is optional; without one only the bar changes.
        if (_progressText != null)
        {
            _progressText.text = $"{current}/{target}";
        }
    }

    public void SetProgressText(string text)
    {
        if (_progressText != null)
        {
            _progressText.text = text;
        }
    }

    public void SetBarColour(Color32 color)
    {
        if (_progressBar != null)
        {
            _progressBar.color = color;
        }
    }
}
