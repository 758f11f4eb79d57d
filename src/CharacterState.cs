/*
 * Holds one character's saved progress: a level seed, upgrade levels, item and ammo counts, money,
 * health, hunger time, weapon ownership, and one WeaponState of upgrade levels for each of the
 * three weapons. The parameterless constructor seeds the level from the clock, and the copy
 * constructor duplicates every field. Validate replaces a missing health value with the maximum
 * reported by ModalCharacter.
 */
using System;
using UnityEngine;

[Serializable]
public class WeaponState
{
    /// <summary>
    /// Each upgrade level starts at 1, so a fresh weapon counts as already owning its first level.
    /// </summary>
    public int AmmoLevel = 1;
    public int DamageLevel = 1;
    public int ReloadLevel = 1;
}

[Serializable]
public class CharacterState
{
    public int LevelSeed;

    public int VisorLevel = 1;

    public int FilterLevel = 1;

    public int IntakeLevel = 1;

    public int BerryCount = 0;

    public int MeatCount = 0;

    public int HealthCount = 0;

    public int ScrapCount = 0;

    public int PistolAmmoCount = 50;

    public int RifleAmmoCount = 0;

    public int ShotgunAmmoCount = 0;

    // meta
    public int MoneyCount;

    /// <summary>
    /// Nullable so that a missing value can be told apart from zero health; Validate fills the gap.
    /// </summary>
    public int? CurrentHealth = 500;

    public bool OwnsRifle;

    public bool OwnsShotgun;

    public float RemainingHungerTime = 1800f;

    public WeaponState PistolData = new WeaponState();

    public WeaponState RifleData = new WeaponState();

    public WeaponState ShotgunData = new WeaponState();

    public CharacterState()
    {
        // Casting the long tick count to int keeps only its low 32 bits, so the seed can be
        // negative and differs between runs.
        LevelSeed = (int)DateTime.Now.Ticks;
    }

    /// <summary>
    /// Copies every field of the source; a null source throws.
    /// </summary>
    public CharacterState(CharacterState copy)
    {
        LevelSeed = copy.LevelSeed;
        VisorLevel = copy.VisorLevel;
        FilterLevel = copy.FilterLevel;
        IntakeLevel = copy.IntakeLevel;
        BerryCount = copy.BerryCount;
        MeatCount = copy.MeatCount;
        HealthCount = copy.HealthCount;
        ScrapCount = copy.ScrapCount;
        PistolAmmoCount = copy.PistolAmmoCount;
        RifleAmmoCount = copy.RifleAmmoCount;
        ShotgunAmmoCount = copy.ShotgunAmmoCount;
        MoneyCount = copy.MoneyCount;
        CurrentHealth = copy.CurrentHealth;
        OwnsRifle = copy.OwnsRifle;
        OwnsShotgun = copy.OwnsShotgun;
        RemainingHungerTime = copy.RemainingHungerTime;

        // The weapon levels are copied into the WeaponState objects this instance created, not by
        // sharing the source's objects, so later edits to one state's weapons leave the other
        // unchanged.
        PistolData.AmmoLevel = copy.PistolData.AmmoLevel;
        PistolData.DamageLevel = copy.PistolData.DamageLevel;
        PistolData.ReloadLevel = copy.PistolData.ReloadLevel;
        RifleData.AmmoLevel = copy.RifleData.AmmoLevel;
        RifleData.DamageLevel = copy.RifleData.DamageLevel;
        RifleData.ReloadLevel = copy.RifleData.ReloadLevel;
        ShotgunData.AmmoLevel = copy.ShotgunData.AmmoLevel;
        ShotgunData.DamageLevel = copy.ShotgunData.DamageLevel;
        ShotgunData.ReloadLevel = copy.ShotgunData.ReloadLevel;
    }

    /// <summary>
    /// Only a null CurrentHealth is changed; any number, even zero or negative, is kept.
    /// </summary>
    public void Validate()
    {
        if (!CurrentHealth.HasValue)
        {
            CurrentHealth = ModalCharacter.GetMaxHealth();
        }
    }
}
