/*
 * Builds a level as a coroutine: a seeded pass places water, then rocks, then trees inside the box
 * between two marker transforms. The navigation mesh is then rebuilt, and a clock-seeded pass
 * places crates and then enemies in five horizontal bands. Every placement goes through
 * GetSafeSpawnPoint, which pushes a point away from earlier objects recorded in the four
 * SpawnedObject lists, so the order of the passes decides what avoids what. Other code later
 * queries the same lists for trees, and IsLevelLoaded reports when the whole sequence has
 * finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Globals;
using static Tuning;

/// <summary>
/// Single instance through Singleton; LoadLevel is the entry point, and calling it again stops the
/// running generation and starts a new one.
/// </summary>
public class LevelGenerator : Singleton<LevelGenerator>
{
    /// <summary>
    /// Lower corner of the spawn box; only its x and y are read.
    /// </summary>
    [SerializeField]
    private Transform _minRange;

    /// <summary>
    /// Upper corner of the spawn box. Random positions are inset from both corners by each object's
    /// safe distance.
    /// </summary>
    [SerializeField]
    private Transform _maxRange;

    [SerializeField]
    private Transform _levelParent;

    [SerializeField]
    private NavMeshPlus.Components.NavMeshSurface _navMeshSurfave;

    /// <summary>
    /// Record of one placed object, kept only for spacing checks and tree queries; it holds no
    /// reference to the spawned instance.
    /// </summary>
    public class SpawnedObject
    {
        /// <summary>
        /// Clearance this object demands from water and rock placements. A tree demands it from
        /// every placement type except None, and a crate from every placement.
        /// </summary>
        public float _safeSpawnDistance;
        /// <summary>
        /// Clearance demanded of None placements (crates and enemies); water and rocks also demand
        /// it of tree placements. Crates store their own safe distance here.
        /// </summary>
        public float _safeCrateSpawnDistance;
        public Vector2 _position = Vector2.zero;
    }

    /// <summary>
    /// Filled during generation and read by GetSafeSpawnPoint, GetTreesInRegion and
    /// GetRandomTreeLocationInRange; cleared at the start of each load.
    /// </summary>
    private List<SpawnedObject> _spawnedTrees = new List<SpawnedObject>();
    private List<SpawnedObject> _spawnedWater = new List<SpawnedObject>();
    private List<SpawnedObject> _spawnedRocks = new List<SpawnedObject>();
    private List<SpawnedObject> _spawnedCrates = new List<SpawnedObject>();

    /// <summary>
    /// The running generation coroutine, kept so a new LoadLevel can stop it.
    /// </summary>
    private Coroutine _loadCoroutine = null;
    private bool _isLevelLoaded = false;

    protected override void OnAwake()
    {
        _isLevelLoaded = false;
        _loadCoroutine = null;
    }

    public void LoadLevel(int levelSeed)
    {
        // Tuning is initialised lazily here because the passes below read _environment and _enemy.
        if (Tuning._game == null)
        {
            Tuning.Init();
        }

        if (_loadCoroutine != null)
        {
            // Stops an unfinished load so two coroutines never fill the lists at once.
            StopCoroutine(_loadCoroutine);
        }

        _loadCoroutine = StartCoroutine(LoadLevelAsync(levelSeed));
    }

    private IEnumerator LoadLevelAsync(int levelSeed)
    {
        _isLevelLoaded = false;

        // Seeding here makes the water, rock and tree layout repeat for the same levelSeed, as
        // long as the draws below keep their number and order.
        Random.InitState(levelSeed);

        // Cleared before placing, so spacing checks only see objects from this load.
        _spawnedTrees.Clear();
        _spawnedWater.Clear();
        _spawnedRocks.Clear();
        _spawnedCrates.Clear();

        // Integer Random.Range excludes its upper bound, so each count is 40 to 100 and crates 60
        // to 100. All four are drawn before the reseed, so the crate count also follows levelSeed.
        int numWater = Random.Range(40, 101);
        int numRocks = Random.Range(40, 101);
        int numTrees = Random.Range(40, 101);
        int numCrates = Random.Range(60, 101);

        Quaternion rot = Quaternion.identity;

        List<EnvironmentTuning.TerrainObjects> objs = _environment._waterObjects;
        // An empty prefab list skips the whole pass, including its frame yield.
        if (objs.Count > 0)
        {
            for (int i = 0; i < numWater; ++i)
            {
                int index = Random.Range(0, objs.Count);
                EnvironmentTuning.TerrainObjects objData = objs[index];

                Vector2 spawnPoint = Vector2.zero;
                // Each axis is inset by the prefab's safe distance so the object's clearance
                // starts inside the box before any adjustment.
                spawnPoint.x = Random.Range(_minRange.position.x + objData._safeSpawnDistance, _maxRange.position.x - objData._safeSpawnDistance);
                spawnPoint.y = Random.Range(_minRange.position.y + objData._safeSpawnDistance, _maxRange.position.y - objData._safeSpawnDistance);
                // Water placement measures other water by its _safeSpawnDistance.
                spawnPoint = GetSafeSpawnPoint(spawnPoint, objData._safeSpawnDistance, TerrainType.Water);

                // A random turn about z. Each call draws one random value, which keeps the seeded
                // sequence intact.
                rot = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
                Instantiate(objData._prefab, spawnPoint, rot, _levelParent);

                SpawnedObject spawnedObject = new SpawnedObject();
                spawnedObject._safeSpawnDistance = objData._safeSpawnDistance;
                spawnedObject._safeCrateSpawnDistance = objData._safeCrateSpawnDistance;
                spawnedObject._position = spawnPoint;
                _spawnedWater.Add(spawnedObject);
            }
            // One frame yield per batch spreads generation over several frames.
            yield return null;
        }

        objs = _environment._rockObjects;
        if (objs.Count > 0)
        {
            for (int i = 0; i < numRocks; ++i)
            {
                int index = Random.Range(0, objs.Count);
                EnvironmentTuning.TerrainObjects objData = objs[index];

                Vector2 spawnPoint = Vector2.zero;
                spawnPoint.x = Random.Range(_minRange.position.x + objData._safeSpawnDistance, _maxRange.position.x - objData._safeSpawnDistance);
                spawnPoint.y = Random.Range(_minRange.position.y + objData._safeSpawnDistance, _maxRange.position.y - objData._safeSpawnDistance);
                // Rocks avoid the water placed earlier as well as other rocks.
                spawnPoint = GetSafeSpawnPoint(spawnPoint, objData._safeSpawnDistance, TerrainType.Rock);

                rot = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
                Instantiate(objData._prefab, spawnPoint, rot, _levelParent);

                SpawnedObject spawnedObject = new SpawnedObject();
                spawnedObject._safeSpawnDistance = objData._safeSpawnDistance;
                spawnedObject._safeCrateSpawnDistance = objData._safeCrateSpawnDistance;
                spawnedObject._position = spawnPoint;
                _spawnedRocks.Add(spawnedObject);
            }
            yield return null;
        }

        objs = _environment._treeObjects;
        if (objs.Count > 0)
        {
            for (int i = 0; i < numTrees; ++i)
            {
                int index = Random.Range(0, objs.Count);
                EnvironmentTuning.TerrainObjects objData = objs[index];

                Vector2 spawnPoint = Vector2.zero;
                spawnPoint.x = Random.Range(_minRange.position.x + objData._safeSpawnDistance, _maxRange.position.x - objData._safeSpawnDistance);
                spawnPoint.y = Random.Range(_minRange.position.y + objData._safeSpawnDistance, _maxRange.position.y - objData._safeSpawnDistance);
                // With TerrainType.Tree, water and rocks are measured by their crate clearance and
                // other trees by their _safeSpawnDistance.
                spawnPoint = GetSafeSpawnPoint(spawnPoint, objData._safeSpawnDistance, TerrainType.Tree);

                rot = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
                Instantiate(objData._prefab, spawnPoint, rot, _levelParent);

                SpawnedObject spawnedObject = new SpawnedObject();
                spawnedObject._safeSpawnDistance = objData._safeSpawnDistance;
                spawnedObject._safeCrateSpawnDistance = objData._safeCrateSpawnDistance;
                spawnedObject._position = spawnPoint;
                _spawnedTrees.Add(spawnedObject);
            }
            yield return null;
        }

        _navMeshSurfave.BuildNavMeshAsync();
        // Waits for the navigation mesh to finish building from the terrain before crates and
        // enemies are placed.
        yield return _navMeshSurfave.BuildNavMeshAsync();

        // Reseeds from the system clock, so crate positions and enemy rolls differ between loads
        // even with the same levelSeed.
        Random.InitState((int)System.DateTime.Now.Ticks);
         EnvironmentTuning.CrateData crateData = _environment._crateData;
        for (int i = 0; i < numCrates; ++i)
        {
            Vector2 spawnPoint = Vector2.zero;
            spawnPoint.x = Random.Range(_minRange.position.x + crateData._safeSpawnDistance, _maxRange.position.x - crateData._safeSpawnDistance);
            spawnPoint.y = Random.Range(_minRange.position.y + crateData._safeSpawnDistance, _maxRange.position.y - crateData._safeSpawnDistance);
            // Crates use TerrainType.None, so they keep the crate clearance of every terrain
            // object and their own distance from each earlier crate.
            spawnPoint = GetSafeSpawnPoint(spawnPoint, crateData._safeSpawnDistance, TerrainType.None);

            rot = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
            Instantiate(crateData._prefab, spawnPoint, rot, _levelParent);

            SpawnedObject spawnedObject = new SpawnedObject();
            spawnedObject._safeSpawnDistance = crateData._safeSpawnDistance;
            // A crate's crate clearance is its own safe distance; GetSafeSpawnPoint reads crates
            // only through _safeSpawnDistance.
            spawnedObject._safeCrateSpawnDistance = crateData._safeSpawnDistance;
            spawnedObject._position = spawnPoint;
            _spawnedCrates.Add(spawnedObject);
        }
        yield return null;

        List<EnemyTuning.EnemyData> enemies = _enemy._enemies;

        // Spawn enemies in regions
        const float regionSize = 100f;
        // Every seven runs move the lowest band whose tuning is used up by one, capped at the last
        // of five. Example: 15 runs gives 15 / 7 = 2, so bands 0 and 1 roll enemies with band 2's
        // chances and counts.
        int numRuns = ModalCharacter.GetNumRuns();
        int minRegionIndex = Mathf.Min(numRuns / 7, 4);
        for (int region = 0; region < 5; ++region)
        {
            // Bands are 100 units tall along y; band 0 starts at 20 instead of 0, and band 4
            // covers 400 to 500.
            float minRegion = Mathf.Max(region * regionSize, 20f);
            float maxRegion = (region + 1) * regionSize;

            int spawnRegionIndex = Mathf.Max(region, minRegionIndex);
            // Trees are gathered once per band and shared by every enemy spawned in it.
            List<SpawnedObject> treesInRegion = GetTreesInRegion(minRegion, maxRegion);
            for (int i = 0; i < enemies.Count; ++i)
            {
                // An enemy whose _regionChance list is too short for this index is skipped;
                // otherwise one roll against the chance decides whether it appears, and the count
                // comes from the matching _regionFrequency entry.
                if (spawnRegionIndex < enemies[i]._regionChance.Count && Random.Range(0f, 1f) < (enemies[i]._regionChance[spawnRegionIndex]))
                {
                    int numEnemies = enemies[i]._regionFrequency[spawnRegionIndex].GetRandomValue();
                    for (int j = 0; j < numEnemies; ++j)
                    {
                        SpawnNPC(enemies[i], minRegion, maxRegion, treesInRegion);
                    }
                }
            }
            yield return null;
        }

        yield return null;

        // Set only after every pass has run; callers poll IsLevelLoaded for it.
        _isLevelLoaded = true;
    }


    /// <summary>
    /// Bounds are inclusive on all four sides.
    /// </summary>
    public bool IsPointInRegion(Vector2 point)
    {
        return 
            point.x >= _minRange.position.x &&
            point.y >= _minRange.position.y &&
            point.x <= _maxRange.position.x &&
            point.y <= _maxRange.position.y;
    }

    /// <summary>
    /// Each axis is clamped on its own, so a point beyond a corner lands on that corner.
    /// </summary>
    public Vector2 ClampPointInRegion(Vector2 point)
    {
        point.x = Mathf.Clamp(point.x, _minRange.position.x, _maxRange.position.x);
        point.y = Mathf.Clamp(point.y, _minRange.position.y, _maxRange.position.y);
        return point;
    }

    /// <summary>
    /// Collects trees within range of pos by comparing squared distances, then picks one with the
    /// shared Random state. With no tree in range it returns Vector2.zero.
    /// </summary>
    public Vector2 GetRandomTreeLocationInRange(Vector2 pos, float range)
    {
        List<SpawnedObject> inRange = new List<SpawnedObject>();
        for (int i = 0; i < _spawnedTrees.Count; ++i)
        {
            if (Vector3.SqrMagnitude(_spawnedTrees[i]._position - pos) <= range * range)
            {
                inRange.Add(_spawnedTrees[i]);
            }
        }

        if (inRange.Count == 0)
        {
            return Vector2.zero;
        }

        int index = Random.Range(0, inRange.Count);
        return inRange[index]._position;
    }

    /// <summary>
    /// Filters on y only, inclusive at both ends, so a tree exactly on a band edge belongs to both
    /// neighbouring bands.
    /// </summary>
    private List<SpawnedObject> GetTreesInRegion(float minRegion, float maxRegion)
    {
        List<SpawnedObject> treesInRegion = new List<SpawnedObject>();
        for (int i = 0; i < _spawnedTrees.Count; ++i)
        {
            if (_spawnedTrees[i]._position.y >= minRegion && _spawnedTrees[i]._position.y <= maxRegion)
            {
                treesInRegion.Add(_spawnedTrees[i]);
            }
        }
        return treesInRegion;
    }

    /// <summary>
    /// Places one enemy of the given type inside the band between minRegion and maxRegion.
    /// </summary>
    private void SpawnNPC(EnemyTuning.EnemyData enemyData, float minRegion, float maxRegion, List<SpawnedObject> treesInRegion)
    {
        Quaternion rot = Quaternion.identity;

        Vector2 spawnPoint = Vector2.zero;
        // Tree-bound enemies skip the spacing check and land near a random tree in the band; with
        // no trees in the band, nothing is spawned.
        if (enemyData._spawnOnTrees)
        {
            if (treesInRegion.Count == 0)
            {
                return;
            }

            int treeIndex = Random.Range(0, treesInRegion.Count);
            // insideUnitCircle times 2 offsets the point by up to 2 units in any direction from
            // the tree.
            spawnPoint = treesInRegion[treeIndex]._position + Random.insideUnitCircle * 2f;
        }
        else
        {
            // Other enemies get an x across the whole box and a y inside the band, both inset by
            // their safe distance.
            spawnPoint.x = Random.Range(_minRange.position.x + enemyData._safeSpawnDistance, _maxRange.position.x - enemyData._safeSpawnDistance);
            spawnPoint.y = Random.Range(minRegion + enemyData._safeSpawnDistance, maxRegion - enemyData._safeSpawnDistance);
            spawnPoint = GetSafeSpawnPoint(spawnPoint, enemyData._safeSpawnDistance, TerrainType.None);
        }
        rot = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
        Instantiate(enemyData._prefab, spawnPoint, rot, _levelParent);
    }

    public bool IsLevelLoaded()
    {
        return _isLevelLoaded;
    }

    /// <summary>
    /// Moves desiredPoint clear of the first recorded object it overlaps, checking water, rocks,
    /// trees, then crates. The point is pushed straight out from that object's centre to exactly
    /// the sum of both clearances and is not checked again. Example: water at (0,0) with crate
    /// clearance 3 and a crate of safe distance 2 wanted at (1,0): distance 1 is under 5, so (5,0)
    /// is returned.
    /// </summary>
    public Vector2 GetSafeSpawnPoint(Vector2 desiredPoint, float safeSpawnDistance, TerrainType terrainType = TerrainType.None)
    {
        Vector2 spawnPoint = desiredPoint;

        for (int i = 0; i < _spawnedWater.Count; ++i)
        {
            // Tree and None placements read water's crate clearance; Water and Rock placements
            // read its _safeSpawnDistance. Rocks follow the same rule below.
            float otherSafeDistance = (terrainType == TerrainType.None || terrainType == TerrainType.Tree) 
                ? _spawnedWater[i]._safeCrateSpawnDistance : _spawnedWater[i]._safeSpawnDistance;
            float dist = Vector2.Distance(desiredPoint, _spawnedWater[i]._position);

            if (dist < safeSpawnDistance + otherSafeDistance)
            {
                Vector2 dir = desiredPoint - _spawnedWater[i]._position;
                return _spawnedWater[i]._position + dir.normalized * (safeSpawnDistance + otherSafeDistance);
            }
        }

        for (int i = 0; i < _spawnedRocks.Count; ++i)
        {
            float otherSafeDistance = (terrainType == TerrainType.None || terrainType == TerrainType.Tree)
                ? _spawnedRocks[i]._safeCrateSpawnDistance : _spawnedRocks[i]._safeSpawnDistance;

            float dist = Vector2.Distance(desiredPoint, _spawnedRocks[i]._position);

            if (dist < safeSpawnDistance + otherSafeDistance)
            {
                Vector2 dir = desiredPoint - _spawnedRocks[i]._position;
                return _spawnedRocks[i]._position + dir.normalized * (safeSpawnDistance + otherSafeDistance);
            }
        }

        for (int i = 0; i < _spawnedTrees.Count; ++i)
        {
            // Only None placements read a tree's crate clearance; every other type uses its
            // _safeSpawnDistance.
            float otherSafeDistance = (terrainType == TerrainType.None) 
                ? _spawnedTrees[i]._safeCrateSpawnDistance : _spawnedTrees[i]._safeSpawnDistance;

            float dist = Vector2.Distance(desiredPoint, _spawnedTrees[i]._position);

            if (dist < safeSpawnDistance + otherSafeDistance)
            {
                Vector2 dir = desiredPoint - _spawnedTrees[i]._position;
                return _spawnedTrees[i]._position + dir.normalized * (safeSpawnDistance + otherSafeDistance);
            }
        }

        for (int i = 0; i < _spawnedCrates.Count; ++i)
        {
            float dist = Vector2.Distance(desiredPoint, _spawnedCrates[i]._position);

            // Crates are measured by their _safeSpawnDistance whatever type is being placed.
            if (dist < safeSpawnDistance + _spawnedCrates[i]._safeSpawnDistance)
            {
                Vector2 dir = desiredPoint - _spawnedCrates[i]._position;
                return _spawnedCrates[i]._position + dir.normalized * (safeSpawnDistance + _spawnedCrates[i]._safeSpawnDistance);
            }
        }

        // Keep spawns out of the player's start square
        if (desiredPoint.sqrMagnitude < 10f * 10f)
        {
            // Reached only when nothing overlapped. A point under 10 units from the origin is
            // moved outward along its own direction to 20 plus the safe distance. Example: (3,4)
            // with safe distance 2 becomes (0.6,0.8) × 22 = (13.2,17.6).
            spawnPoint = desiredPoint.normalized * (20f + safeSpawnDistance);
        }

        return spawnPoint;
    }
}
