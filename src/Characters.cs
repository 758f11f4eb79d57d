/*
 * Defines inspector-editable character tuning: an integer range type that draws random values, and
 * a ScriptableObject asset, created from the Tuning/Character menu, that holds upgrade tables.
 * Each table is a serializable list of cost/value pairs. The tables are grouped into visor, intake
 * and filter sections plus one weapon section per weapon field. Nothing in this file reads the
 * tables; Unity serializes them into the asset for other code to consume.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using static CharacterTuning;

[System.Serializable]
public class IntRange
{
    public IntRange()
    { }

    public IntRange(int min, int max)
    {
        this._minValue = min;
        this._maxValue = max;
    }

    /// <summary>
    /// Copies both bounds, so later edits to either instance leave the other unchanged.
    /// </summary>
    public IntRange(IntRange copy)
    {
        this._minValue = copy._minValue;
        this._maxValue = copy._maxValue;
    }

    public int _minValue;
    public int _maxValue;

    /// <summary>
    /// The upper bound is exclusive on both paths, so min 1 and max 4 yields 1, 2 or 3. Passing a
    /// System.Random gives a repeatable sequence for a given seed; otherwise Unity's shared
    /// generator is used.
    /// </summary>
    public int GetRandomValue(System.Random rand = null)
    {
        if (rand != null)
            return rand.Next(_minValue, _maxValue);

        return UnityEngine.Random.Range(_minValue, _maxValue);
    }
}

[CreateAssetMenu(menuName = "Tuning/Character", fileName = "New Character Tuning")]
public class CharacterTuning : ScriptableObject
{
    public enum UpgradeType
    {
        ReloadSpeed,
        Bag,
        AmmoCount,
        Range,
        Damage,
        Visor,
        Intake,
        Filter
    }

    public enum WeaponType
    {
        Pistol,
        Rifle,
        Shotgun
    }

    /// <summary>
    /// One table entry: an upgrade cost paired with an integer value.
    /// </summary>
    [System.Serializable]
    public class UpgradeDataInt
    {
        public int _upgradeCost;
        public int _value;
    }

    /// <summary>
    /// Same shape as UpgradeDataInt, but with a float value for fractional stats.
    /// </summary>
    [System.Serializable]
    public class UpgradeDataFloat
    {
        public int _upgradeCost;
        public float _value;
    }

    [System.Serializable]
    public class WeaponData
    {
        public List<UpgradeDataInt> _ammoCountLevelData = new();
        public List<UpgradeDataInt> _damageLevelData = new();
        public List<UpgradeDataFloat> _reloadLevelData = new();
    }

    [System.Serializable]
    public class VisorData
    {
        public List<UpgradeDataFloat> _cameraSize = new();
        public List<UpgradeDataFloat> _fovAngle = new();
        public List<UpgradeDataFloat> _viewDistance = new();
    }

    [System.Serializable]
    public class IntakeData
    {
        public List<UpgradeDataFloat> _movementSpeed = new();
        public List<UpgradeDataFloat> _sprintSpeed = new();
        public List<UpgradeDataInt> _carryWeight = new();
    }

    [System.Serializable]
    public class FilterData
    {
        public List<UpgradeDataFloat> _exploreDuration = new();
    }


    public VisorData _visorData = new();
    public IntakeData _intakeData = new();
    public FilterData _filterData = new();
    public WeaponData _pistolData = new();
    public WeaponData _rifleData = new();
    public WeaponData _shotgunData = new();
}
