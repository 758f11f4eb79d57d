/*
 * Asset describing a level as a list of timed waves, each with spawn pacing and an enemy list with
 * per-entry chance and cap. GetWaveDataForTime picks the wave for a given game time.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Tuning/Level", fileName = "New Level Tuning")]
public class LevelTuning : ScriptableObject
{
    [System.Serializable]
    public class EnemyData
    {
        public EnemyTuning _enemyData;
        public int _maxSpawn;
        public float _chance;
        public int _level = 1;
    }

    [System.Serializable]
    public class WaveData
    {
        public float _minGameTime;
        public float _maxGameTime;

        public float _nextSpawnDelay;
        public int   _maxPerSpawn;
        public float _spawnOffset = 0.5f;

        public List<EnemyData> _enemiesToSpawn;
    }


    public List<WaveData> _waves;

    /// <summary>
    /// Scans in list order and returns the first wave whose half-open span [min, max) contains
    /// time, falling back to the last wave if none match. With waves 0–30 and 30–60, time 30
    /// selects the second and time 90 falls back to the last; an empty list throws.
    /// </summary>
    public WaveData GetWaveDataForTime(float time)
    {
        WaveData data = _waves[_waves.Count - 1];

        foreach (var wave in _waves)
        {
            if (time >= wave._minGameTime && time < wave._maxGameTime)
            {
                data = wave;
                break;
            }
        }

        return data;
    }
}
