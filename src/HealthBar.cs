/*
 * Shows health as the fill of an image, as a fraction of the maximum set by Initialize.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    [SerializeField] private Image _healthBar = null;

    private int _maxHealth = 0;
    private int _health = 0;

    public void Initialize(int maxHealth)
    {
        _maxHealth = maxHealth;
        _health = maxHealth;

        UpdateDisplay();
    }

    public void UpdateHealth(int health)
    {
        _health = health;

        UpdateDisplay();
    }

    private void UpdateDisplay()
    {
        // E.g. 30 of 120 fills 0.25. Health above the maximum or below zero is clamped to a full
        // or empty bar.
        _healthBar.fillAmount = Mathf.Clamp((float)_health / _maxHealth, 0.0f, 1.0f);
    }
}
