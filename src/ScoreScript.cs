using TMPro;
using UnityEngine;

/// <summary>
/// Shows the running score as "SCORE: " followed by the total of the points in each EnemyKilled
/// event.
/// </summary>
public class ScoreScript : MonoBehaviour
{
    [SerializeField]
    private TMP_Text _scoreText;

    private int _currentScore;

    private void Start()
    {
        // The listener stays registered while the object is disabled, so kills keep adding to the
        // score then, but OnEnable sets it back to zero.
        EventManager.AddListener<GameEvents.EnemyKilled>(OnPointsUpdated);
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<GameEvents.EnemyKilled>(OnPointsUpdated);
    }

    private void OnEnable()
    {
        _currentScore = 0;
        UpdateScore();
    }

    private void OnPointsUpdated(GameEvents.EnemyKilled data, object target)
    {
        _currentScore += data.points;
        UpdateScore();
    }

    private void UpdateScore()
    {
        _scoreText.text = "SCORE: " + _currentScore;
    }
}
