/*
 * Asset listing enemy kinds, each with a prefab, spawn clearance distance, tree-spawn flag, and
 * per-region chance and count-range lists.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Tuning/Enemy", fileName = "New Enemy Tuning")]
public class EnemyTuning : ScriptableObject
{
    [System.Serializable]
    public class EnemyData
    {
        public string _name = "";
        public GameObject _prefab;
        public float _safeSpawnDistance = 4.0f;
        public bool _spawnOnTrees = false;

        /// <summary>
        /// These are two separate lists, so nothing here keeps their lengths matched.
        /// </summary>
        public List<float> _regionChance = new();
        public List<IntRange> _regionFrequency = new();
    }

    public List<EnemyData> _enemies;
}
