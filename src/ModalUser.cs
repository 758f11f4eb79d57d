/*
 * Reads and updates the user stats in a shared GameState, kept in a static field. Init or Load
 * must run before any other call. Init resets play stats on the given state, and Load only
 * attaches it. Coin changes raise a CoinsUpdated event and save the game at once.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class ModalUser
{
    private static int cMaxCoins = 999999999;

    static GameState _gs = null;

    public static void Init(GameState gs)
    {
        _gs = gs;
        _gs.Stats.LongestTime = 0.0f;
        _gs.Stats.TotalPlays = 0;

        _gs.Stats.BestScores = new List<StatState.BestScoreData>();
    }

    public static void Load(GameState gs)
    {
        _gs = gs;
    }

    public static void AddHighScore(int score, float timePlayed)
    {
        if (timePlayed > _gs.Stats.LongestTime)
        {
            _gs.Stats.LongestTime = timePlayed;
        }

        ++_gs.Stats.TotalPlays;

        StatState.BestScoreData scoreData = new StatState.BestScoreData();
        scoreData.DateSet = DateTime.Now.ToString("yyyy-MM-dd");
        scoreData.PlayTime = timePlayed;
        scoreData.Score = score;

        // Inserts by carrying a score down the list: at each slot a higher carried score swaps
        // with the stored one. E.g. scores 50 and 30, new 40, with 3 slots: slot 1 takes 40 and
        // carries 30, which is appended at slot 2. Equal scores don't swap, so an older entry
        // stays ahead. Slots beyond the list up to the limit are filled by appends, later ones
        // with new blank entries.
        int n = Tuning._game._maxHighScores;
        for (int i = 0; i < n; ++i)
        {
            if (i < _gs.Stats.BestScores.Count)
            {
                // If this outranks the high score
                if (_gs.Stats.BestScores[i].Score < scoreData.Score)
                {
                    StatState.BestScoreData tempData = new StatState.BestScoreData();
                    tempData.DateSet = _gs.Stats.BestScores[i].DateSet;
                    tempData.PlayTime = _gs.Stats.BestScores[i].PlayTime;
                    tempData.Score = _gs.Stats.BestScores[i].Score;

                    // Set to new score
                    _gs.Stats.BestScores[i].DateSet = scoreData.DateSet;
                    _gs.Stats.BestScores[i].PlayTime = scoreData.PlayTime;
                    _gs.Stats.BestScores[i].Score = scoreData.Score;

                    // Replace new score
                    scoreData.DateSet = tempData.DateSet;
                    scoreData.PlayTime = tempData.PlayTime;
                    scoreData.Score = tempData.Score;
                }
            }
            else
            {
                _gs.Stats.BestScores.Add(scoreData);
                scoreData = new StatState.BestScoreData();
            }
        }
    }

    public static bool CanAfford(int cost)
    {
        return cost <= _gs.Stats.TotalCoins;
    }

    public static int GetCoins()
    {
        return _gs.Stats.TotalCoins;
    }

    public static void AddCoins(int coins)
    {
        // The total stays between 0 and cMaxCoins, so a negative amount can't take it below zero.
        _gs.Stats.TotalCoins = Mathf.Clamp(_gs.Stats.TotalCoins + coins, 0, cMaxCoins);
        EventManager.Raise(new GameEvents.CoinsUpdated(_gs.Stats.TotalCoins));
        SaveManager.Save();
    }

    public static void SubCoins(int coins)
    {
        _gs.Stats.TotalCoins -= coins;
        // Floored at zero, so subtracting more than is held leaves zero.
        _gs.Stats.TotalCoins = Math.Max(_gs.Stats.TotalCoins, 0);
        EventManager.Raise(new GameEvents.CoinsUpdated(_gs.Stats.TotalCoins));
        SaveManager.Save();
    }
}
