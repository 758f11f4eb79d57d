/*
 * Holds lifetime play statistics: best score, total coins, longest time, play and completed-run
 * counts, and a list of best-score entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StatState
{
    public int BestScore;
    public int TotalCoins;
    public float LongestTime;

    public int TotalPlays;
    public int RunsCompleted;

    [Serializable]
    public class BestScoreData
    {
        public int Score;
        public float PlayTime;
        public string DateSet = "";
    }

    public List<BestScoreData> BestScores = new List<BestScoreData>();
}
