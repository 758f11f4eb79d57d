/*
 * Asset listing spawnable environment prefabs: one crate entry plus water, tree and rock lists,
 * each item tagged with a terrain type and clearance distances.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Tuning/Environment", fileName = "New Environment Tuning")]
public class EnvironmentTuning : ScriptableObject
{
    [System.Serializable]
    public class TerrainObjects
    {
        public GameObject _prefab;
        public Globals.TerrainType _terrainType;
        /// <summary>
        /// Both distances stay zero unless set in the inspector.
        /// </summary>
        public float _safeSpawnDistance = 0.0f;
        public float _safeCrateSpawnDistance = 0.0f;
    }

    [System.Serializable]
    public class CrateData
    {
        public GameObject _prefab;
        public float _safeSpawnDistance = 0.0f;
    }

    public CrateData _crateData = new();
    public List<TerrainObjects> _waterObjects = new();
    public List<TerrainObjects> _treeObjects = new();
    public List<TerrainObjects> _rockObjects = new();
}
