/*
 * Asset holding game-wide settings, here the high-score limit, three by default.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Tuning/Game", fileName = "New Game Tuning")]
public class GameTuning : ScriptableObject
{
    public int _maxHighScores = 3;
}
