/*
 * Static access point for the character part of a saved GameState. Init or Load must store the
 * state before any other call, because every member dereferences _gs. It reads and writes upgrade
 * levels, weapon levels, inventory counts, money, weapon ownership and run stats. It turns saved
 * levels into gameplay values by indexing the Tuning tables with level minus one, so stored levels
 * are 1-based. Shop methods price items, deduct money, and grant either the weapon or a bundle of
 * pickups.
 */
using UnityEngine;

public class ModalCharacter
{
    /// <summary>
    /// Shared by every method. Init and Load swap in the whole object, and ResetGamePlay replaces
    /// its Characters member in place.
    /// </summary>
    private static GameState _gs;

    /// <summary>
    /// Only stores the reference, so every later getter and setter works directly on that GameState
    /// object.
    /// </summary>
    public static void Init(GameState gs)
    {
        _gs = gs;
    }

    public static void Load(GameState gs)
    {
        _gs = gs;
    }

	public static CharacterState GetData()
	{
        return new CharacterState(_gs.Characters);
	}

    /// <summary>
    /// Only Visor, Intake and Filter are stored per character. Weapon upgrade types fall through
    /// and return 0, so they have to be read through GetWeaponLevel.
    /// </summary>
    public static int GetLevel(CharacterTuning.UpgradeType upgradeType)
    {
        int level = 0;
        switch(upgradeType)
        {
            case CharacterTuning.UpgradeType.Visor:
                level = _gs.Characters.VisorLevel;
                break;

            case CharacterTuning.UpgradeType.Intake:
                level = _gs.Characters.IntakeLevel;
                break;

            case CharacterTuning.UpgradeType.Filter:
                level = _gs.Characters.FilterLevel;
                break;
        }

        return level;
    }

    /// <summary>
    /// Picks the saved WeaponState that matches the weapon type, then reads the requested upgrade
    /// from it. A weapon type without a case yields 0.
    /// </summary>
    public static int GetWeaponLevel(CharacterTuning.WeaponType weaponType, CharacterTuning.UpgradeType upgradeType)
    {
        int level = 0;
        switch(weaponType)
        {
            case CharacterTuning.WeaponType.Pistol:
                level = GetWeaponLevel(_gs.Characters.PistolData, upgradeType);
                break;

            case CharacterTuning.WeaponType.Rifle:
                level = GetWeaponLevel(_gs.Characters.RifleData, upgradeType);
                break;

            case CharacterTuning.WeaponType.Shotgun:
                level = GetWeaponLevel(_gs.Characters.ShotgunData, upgradeType);
                break;
        }

        return level;
    }

    /// <summary>
    /// Only ReloadSpeed, Damage and AmmoCount are tracked per weapon. Any other upgrade type
    /// returns 0.
    /// </summary>
    private static int GetWeaponLevel(WeaponState weapon, CharacterTuning.UpgradeType upgradeType)
    {
        int level = 0;

        switch(upgradeType)
        {
            case CharacterTuning.UpgradeType.ReloadSpeed:
                level = weapon.ReloadLevel;
                break;

            case CharacterTuning.UpgradeType.Damage:
                level = weapon.DamageLevel;
                break;

            case CharacterTuning.UpgradeType.AmmoCount:
                level = weapon.AmmoLevel;
                break;
        }

        return level;
    }


    public static int GetIntValue(CharacterTuning.UpgradeType upgradeType, int level = -1)
    {
        return 0;
    }

    public static float GetFloatValue(CharacterTuning.UpgradeType upgradeType, int level = -1)
    {
        return 0.0f;
    }
    
    /// <summary>
    /// Pairs the saved state of one weapon with its tuning data. With the default level of -1, the
    /// saved level is used; a caller can pass an explicit level to preview another level's value.
    /// </summary>
    public static int GetIntValue(CharacterTuning.WeaponType weaponType, CharacterTuning.UpgradeType upgradeType, int level = -1)
    {
        int value = 0;
        switch(weaponType)
        {
            case CharacterTuning.WeaponType.Pistol:
                value = GetWeaponIntValue(_gs.Characters.PistolData, Tuning._character._pistolData, upgradeType, level);
                break;

            case CharacterTuning.WeaponType.Rifle:
                value = GetWeaponIntValue(_gs.Characters.RifleData, Tuning._character._rifleData, upgradeType, level);
                break;

            case CharacterTuning.WeaponType.Shotgun:
                value = GetWeaponIntValue(_gs.Characters.ShotgunData, Tuning._character._shotgunData, upgradeType, level);
                break;
        }


        return value;
    }

    public static float GetFloatValue(CharacterTuning.WeaponType weaponType, CharacterTuning.UpgradeType upgradeType, int level = -1)
    {
        float value = 0.0f;
        switch(weaponType)
        {
            case CharacterTuning.WeaponType.Pistol:
                value = GetWeaponFloatValue(_gs.Characters.PistolData, Tuning._character._pistolData, upgradeType, level);
                break;

            case CharacterTuning.WeaponType.Rifle:
                value = GetWeaponFloatValue(_gs.Characters.RifleData, Tuning._character._rifleData, upgradeType, level);
                break;

            case CharacterTuning.WeaponType.Shotgun:
                value = GetWeaponFloatValue(_gs.Characters.ShotgunData, Tuning._character._shotgunData, upgradeType, level);
                break;
        }


        return value;
    }

    /// <summary>
    /// Levels are 1-based here. With a Damage level of 3, for example, the value comes from
    /// _damageLevelData[2]. A level of 0, or one past the table length, indexes outside the list
    /// and throws. ReloadSpeed gives 0 here because its value is a float.
    /// </summary>
    private static int GetWeaponIntValue(WeaponState weapon, CharacterTuning.WeaponData data, CharacterTuning.UpgradeType upgradeType, int level = -1)
    {
        int value = 0;
        switch(upgradeType)
        {
            case CharacterTuning.UpgradeType.AmmoCount:
                if(level < 0)
                {
                    level = weapon.AmmoLevel;
                }
                value = data._ammoCountLevelData[level-1]._value;
                break;

            case CharacterTuning.UpgradeType.Damage:
                if(level < 0)
                {
                    level = weapon.DamageLevel;
                }
                value = data._damageLevelData[level-1]._value;
                break;
        }


        return value;
    }

    /// <summary>
    /// Only ReloadSpeed produces a value here, using the same 1-based lookup and the same fallback
    /// to the saved level when level is negative.
    /// </summary>
    private static float GetWeaponFloatValue(WeaponState weapon, CharacterTuning.WeaponData data, CharacterTuning.UpgradeType upgradeType, int level = -1)
    {
        float value = 0.0f;
        switch(upgradeType)
        {
            case CharacterTuning.UpgradeType.ReloadSpeed:
                if(level < 0)
                {
                    level = weapon.ReloadLevel;
                }
                value = data._reloadLevelData[level-1]._value;
                break;
        }


        return value;
    }
    
    /// <summary>
    /// Stores the level without a range check. Every later lookup indexes level minus one, so the
    /// stored value has to stay between 1 and the length of the tuning table.
    /// </summary>
    public static void SetLevel(CharacterTuning.UpgradeType upgradeType, int level)
    {
        switch(upgradeType)
        {
            case CharacterTuning.UpgradeType.Visor:
                _gs.Characters.VisorLevel = level;
                break;

            case CharacterTuning.UpgradeType.Intake:
                _gs.Characters.IntakeLevel = level;
                break;

            case CharacterTuning.UpgradeType.Filter:
                _gs.Characters.FilterLevel = level;
                break;
        }
    }

    public static void SetLevel(CharacterTuning.WeaponType weaponType, CharacterTuning.UpgradeType upgradeType, int level)
    {
        switch(weaponType)
        {
            case CharacterTuning.WeaponType.Pistol:
                SetLevel(_gs.Characters.PistolData, upgradeType, level);
                break;

            case CharacterTuning.WeaponType.Rifle:
                SetLevel(_gs.Characters.RifleData, upgradeType, level);
                break;

            case CharacterTuning.WeaponType.Shotgun:
                SetLevel(_gs.Characters.ShotgunData, upgradeType, level);
                break;
        }
    }

    /// <summary>
    /// Writes into the WeaponState taken from _gs.Characters, so the change lands in the shared
    /// game state that later reads see.
    /// </summary>
    private static void SetLevel(WeaponState weaponState, CharacterTuning.UpgradeType upgradeType, int level)
    {
        switch(upgradeType)
        {
            case CharacterTuning.UpgradeType.ReloadSpeed:
                weaponState.ReloadLevel = level;
                break;

            case CharacterTuning.UpgradeType.Damage:
                weaponState.DamageLevel = level;
                break;

            case CharacterTuning.UpgradeType.AmmoCount:
                weaponState.AmmoLevel = level;
                break;
        }
    }


    /// <summary>
    /// Builds a fresh snapshot from the current saved levels each call, so Weapon.Init picks up any
    /// upgrades bought since the previous call. _highlightedObject stays unset and _critDamageScale
    /// keeps its default.
    /// </summary>
    public static Weapon.WeaponData GetCurrentWeaponData(CharacterTuning.WeaponType weaponType)
    {
        Weapon.WeaponData data = new Weapon.WeaponData();
        data._damage = GetIntValue(weaponType, CharacterTuning.UpgradeType.Damage);
        data._maxShots = GetIntValue(weaponType, CharacterTuning.UpgradeType.AmmoCount);
        data._reloadTime = GetFloatValue(weaponType, CharacterTuning.UpgradeType.ReloadSpeed);

        return data;
    }

    /// <summary>
    /// Returns -1 when the table has no entry for the level, which tells callers no more upgrades
    /// exist. With a three-entry visor table, level 3 reads index 2 and level 4 returns -1. A level
    /// of 0 passes the check but indexes -1 and throws. Upgrade types without a case also give -1.
    /// </summary>
    public static int GetLevelCost(CharacterTuning.UpgradeType upgradeType, int level)
    {
        int value = -1;
        switch(upgradeType)
        {
            case CharacterTuning.UpgradeType.Visor:
                if(level-1 < Tuning._character._visorData._cameraSize.Count)
                {
                    value = Tuning._character._visorData._cameraSize[level-1]._upgradeCost;
                }
                break;

            case CharacterTuning.UpgradeType.Intake:
                if(level-1 < Tuning._character._intakeData._movementSpeed.Count)
                {
                    value = Tuning._character._intakeData._movementSpeed[level-1]._upgradeCost;
                }
                break;

            case CharacterTuning.UpgradeType.Filter:
                if(level-1 < Tuning._character._filterData._exploreDuration.Count)
                {
                    value = Tuning._character._filterData._exploreDuration[level-1]._upgradeCost;
                }
                break;
        }


        return value;
    }

    /// <summary>
    /// Copies the live player's hunger timer into the save only while a GameplayManager exists.
    /// Otherwise the stored value is left as it was.
    /// </summary>
    public static void SetRemainingHungerTime()
    {
        if(GameplayManager.Instance != null)
        {
            _gs.Characters.RemainingHungerTime = GameplayManager.Instance.GetPlayer().GetRemainingHungerDuration();
        }
    }

    /// <summary>
    /// Same snapshot pattern as the hunger timer: the stored health is overwritten only when a
    /// gameplay session is present.
    /// </summary>
    public static void SetRemainingHealth()
    {
        if(GameplayManager.Instance != null)
        {
            _gs.Characters.CurrentHealth = GameplayManager.Instance.GetPlayer().GetHealth();
        }
    }

    public static float GetRemainingHungerTime()
    {
        return _gs.Characters.RemainingHungerTime;
    }

    /// <summary>
    /// amount may be negative, as in Weapon's reload, which passes -1 per round. Results are
    /// clamped at zero, so removing 5 berries when holding 2 leaves 0. Carry weight is not checked
    /// here, and None is ignored.
    /// </summary>
    public static void IncrementItemCount(Globals.PickupType pickupType, int amount)
    {
        switch(pickupType)
        {
            case Globals.PickupType.Health:
                _gs.Characters.HealthCount = Mathf.Max(_gs.Characters.HealthCount + amount, 0);
                break;

            case Globals.PickupType.Berry:
                _gs.Characters.BerryCount = Mathf.Max(_gs.Characters.BerryCount + amount, 0);
                break;

            case Globals.PickupType.Meat:
                _gs.Characters.MeatCount = Mathf.Max(_gs.Characters.MeatCount + amount, 0);
                break;

            case Globals.PickupType.Scrap:
                _gs.Characters.ScrapCount = Mathf.Max(_gs.Characters.ScrapCount + amount, 0);
                break;

            case Globals.PickupType.PistolAmmo:
                _gs.Characters.PistolAmmoCount = Mathf.Max(_gs.Characters.PistolAmmoCount + amount, 0);
                break;

            case Globals.PickupType.RifleAmmo:
                _gs.Characters.RifleAmmoCount = Mathf.Max(_gs.Characters.RifleAmmoCount + amount, 0);
                break;

            case Globals.PickupType.ShotgunAmmo:
                _gs.Characters.ShotgunAmmoCount = Mathf.Max(_gs.Characters.ShotgunAmmoCount + amount, 0);
                break;
        }
    }

    /// <summary>
    /// None, or any type without a case, reports 0.
    /// </summary>
    public static int GetItemCount(Globals.PickupType pickupType)
    {
        switch(pickupType)
        {
            case Globals.PickupType.Health:
                return _gs.Characters.HealthCount;

            case Globals.PickupType.Berry:
                return _gs.Characters.BerryCount;

            case Globals.PickupType.Meat:
                return _gs.Characters.MeatCount;

            case Globals.PickupType.Scrap:
                return _gs.Characters.ScrapCount;

            case Globals.PickupType.PistolAmmo:
                return _gs.Characters.PistolAmmoCount;

            case Globals.PickupType.RifleAmmo:
                return _gs.Characters.RifleAmmoCount;

            case Globals.PickupType.ShotgunAmmo:
                return _gs.Characters.ShotgunAmmoCount;
        }
        return 0;
    }

    /// <summary>
    /// Only the four carriable item kinds add weight, and ammo never counts. For example, 2 health
    /// packs and 3 scrap give 2×3 + 3×5 = 21.
    /// </summary>
    public static int GetCurrentWeight()
    {
        int weight = 0;
        weight += _gs.Characters.HealthCount * Globals.GetItemWeight(Globals.PickupType.Health);
        weight += _gs.Characters.BerryCount * Globals.GetItemWeight(Globals.PickupType.Berry);
        weight += _gs.Characters.MeatCount * Globals.GetItemWeight(Globals.PickupType.Meat);
        weight += _gs.Characters.ScrapCount * Globals.GetItemWeight(Globals.PickupType.Scrap);

        return weight;
    }

    /// <summary>
    /// Intake level 1 reads _carryWeight[0]. An intake level of 0 would index -1 and throw.
    /// </summary>
    public static int GetMaxCarryWeight()
    {
        int intakeLevel = GetLevel(CharacterTuning.UpgradeType.Intake);
        return Tuning._character._intakeData._carryWeight[intakeLevel-1]._value;
    }

    /// <summary>
    /// Acts only when no GameplayManager instance exists. During gameplay this call changes
    /// nothing. A berry adds 60 to the stored hunger timer, and every other type adds 180. The
    /// total is capped at 1800, so 1750 plus a berry gives 1800, not 1810.
    /// </summary>
    public static void ConsumeFoodItem(Globals.PickupType pickupType)
    {
        if(GameplayManager.Instance == null)
        {
            float timeAmount = 0;
            if(pickupType == Globals.PickupType.Berry)
            {
                timeAmount = 60;
            }
            else
            {
                timeAmount = 180;
            }

            _gs.Characters.RemainingHungerTime = Mathf.Min(_gs.Characters.RemainingHungerTime + timeAmount, 1800);

        }
    }

    public static int GetRifleCost()
    {
        return 250;
    }
    public static int GetShotgunCost()
    {
        return 600;
    }

    /// <summary>
    /// Money is deducted and ownership is set only when the full price is available. On failure it
    /// returns false and leaves the state untouched.
    /// </summary>
    public static bool PurchaseRifle()
    {
        if(GetRifleCost() <= _gs.Characters.MoneyCount)
        {
            _gs.Characters.MoneyCount -= GetRifleCost();
            _gs.Characters.OwnsRifle = true;

            return true;
        }

        return false;
    }
    /// <summary>
    /// Same rule as PurchaseRifle, using the shotgun price.
    /// </summary>
    public static bool PurchaseShotgun()
    {
        if(GetShotgunCost() <= _gs.Characters.MoneyCount)
        {
            _gs.Characters.MoneyCount -= GetShotgunCost();
            _gs.Characters.OwnsShotgun = true;

            return true;
        }

        return false;
    }

    /// <summary>
    /// The pistol counts as always owned. The other two weapons read their stored flags, and an
    /// unlisted type is reported as not owned.
    /// </summary>
    public static bool OwnsWeapon(CharacterTuning.WeaponType weaponType)
    {
        switch(weaponType)
        {
            case CharacterTuning.WeaponType.Pistol:
                return true;

            case CharacterTuning.WeaponType.Rifle:
                return _gs.Characters.OwnsRifle;

            case CharacterTuning.WeaponType.Shotgun:
                return _gs.Characters.OwnsShotgun;
        }

        return false;
    }

    public static int GetNumRuns()
    {
        return _gs.Stats.RunsCompleted;
    }

    /// <summary>
    /// Clears the run count and replaces all character data with a default CharacterState. Levels,
    /// inventory, money and ownership all go back to that object's defaults, while the other Stats
    /// fields are kept.
    /// </summary>
    public static void ResetGamePlay()
    {
        _gs.Stats.RunsCompleted = 0;
        _gs.Characters = new CharacterState();
    }

    public static void IncreaseRunsCompleted()
    {
        _gs.Stats.RunsCompleted++;
    }

    /// <summary>
    /// With 7 scrap, money rises by 70 and scrap drops to 0. Scrap is zeroed only after the money
    /// has been added.
    /// </summary>
    public static void ConvertScrapToMoney()
    {
        _gs.Characters.MoneyCount += _gs.Characters.ScrapCount * Globals.GetScrapToMoneyConversion();
        _gs.Characters.ScrapCount = 0;
    }

    public static int GetLevelSeed()
    {
        return _gs.Characters.LevelSeed;
    }

    /// <summary>
    /// Buying rifle or shotgun ammo while that weapon is not owned buys the weapon instead and
    /// returns, granting no rounds. Otherwise the price comes from GetPurchaseCost. The cost &gt; 0
    /// check rejects types with no price, such as None. On success a whole pickup bundle is added:
    /// 5 money buys 20 pistol rounds.
    /// </summary>
    public static void PurchaseItem(Globals.PickupType pickupType)
    {
        if(pickupType == Globals.PickupType.RifleAmmo)
        {
            if(!_gs.Characters.OwnsRifle)
            {
                PurchaseRifle();
                return;
            }
        }
        else if(pickupType == Globals.PickupType.ShotgunAmmo)
        {
            if(!_gs.Characters.OwnsShotgun)
            {
                PurchaseShotgun();
                return;
            }
        }

        int cost = GetPurchaseCost(pickupType);
        if(cost > 0 && cost <= _gs.Characters.MoneyCount)
        {
            _gs.Characters.MoneyCount -= cost;
            IncrementItemCount(pickupType, Globals.GetPickupAmount(pickupType));
        }

    }

    /// <summary>
    /// Ammo has fixed prices. Rifle and shotgun ammo are priced at the weapon cost until the weapon
    /// is owned, which matches what PurchaseItem buys in that case. Every other item costs twice
    /// its sell value, so Scrap costs 20 and Health costs 10.
    /// </summary>
    public static int GetPurchaseCost(Globals.PickupType pickupType)
    {
        if(pickupType == Globals.PickupType.PistolAmmo)
        {
            return 5;
        }
        else if(pickupType == Globals.PickupType.RifleAmmo)
        {
            if(_gs.Characters.OwnsRifle)
            {
                return 10;
            }
            return GetRifleCost();
        }
        else if(pickupType == Globals.PickupType.ShotgunAmmo)
        {
            if(_gs.Characters.OwnsShotgun)
            {
                return 20;
            }
            return GetShotgunCost();
        }

        return Globals.GetItemSell(pickupType) * 2;
    }

    /// <summary>
    /// Clamped so money never goes below zero, even when amount is larger than the balance.
    /// </summary>
    public static void SubMoney(int amount)
    {
        _gs.Characters.MoneyCount = Mathf.Max(_gs.Characters.MoneyCount - amount, 0);
    }

    /// <summary>
    /// Uses the same price and the same positive-cost rule as PurchaseItem, so it also reports
    /// whether an unowned weapon can be bought.
    /// </summary>
    public static bool CanAfford(Globals.PickupType pickupType)
    {
        int cost = GetPurchaseCost(pickupType);

        return (cost > 0 && cost <= _gs.Characters.MoneyCount);
    }

	public static int GetCurrentMoney()
	{
        return _gs.Characters.MoneyCount;
	}

    /// <summary>
    /// A fixed value here, not tied to any upgrade level.
    /// </summary>
    public static int GetMaxHealth()
    {
        return 500;
    }
    public static int GetCurrentHealth()
    {
        return _gs.Characters.CurrentHealth.Value;
    }

    public static void SetHealth(int health)
    {
        _gs.Characters.CurrentHealth = health;
    }

}
