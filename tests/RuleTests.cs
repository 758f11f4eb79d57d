/*
 * Checks game rules one at a time, below the UI: the ModalCharacter and ModalUser state helpers,
 * SaveManager persistence, EventManager listeners and coroutine waits, wave lookup, region
 * clamping, weapon cycling and reloading, crate drops and carry weight. Most tests boot through
 * TestGame.Start or StartLevel, so each begins on a fresh engine with an empty save folder. State
 * reaches the private static GameState behind ModalCharacter so a test can set money, hunger time
 * or coins directly. Runner is an empty MonoBehaviour that only serves as a host for
 * StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using Pickup = Globals.PickupType;
using Upgrade = CharacterTuning.UpgradeType;
using WeaponType = CharacterTuning.WeaponType;

public class RuleTests
{
    private class Runner : MonoBehaviour
    {
    }

    /// <summary>
    /// Reads the static _gs field through reflection, so it returns whatever state ModalCharacter
    /// holds at that moment; call it after TestGame.Start.
    /// </summary>
    private static GameState State() =>
        (GameState)typeof(ModalCharacter).GetField("_gs", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    /// <summary>
    /// Taps a control, then runs 0.1 s of simulated time.
    /// </summary>
    private static void Press(string control)
    {
        InputFeed.Tap(control);
        Engine.Run(0.1f);
    }

    [Fact]
    public void CharacterItemsWeightPurchaseAndLevels()
    {
        TestGame.Start();
        // Counts stop at zero: adding 2 and then removing 100 leaves 0, not -98.
        ModalCharacter.IncrementItemCount(Pickup.Berry, 2);
        ModalCharacter.IncrementItemCount(Pickup.Berry, -100);
        Assert.Equal(0, ModalCharacter.GetItemCount(Pickup.Berry));

        // One each of Health, Berry, Meat and Scrap, plus 100 rifle and 100 shotgun ammo, must
        // weigh 3 + 1 + 2 + 5 = 11 in total.
        foreach (Pickup p in new[] { Pickup.Health, Pickup.Berry, Pickup.Meat, Pickup.Scrap })
        {
            ModalCharacter.IncrementItemCount(p, 1);
        }
        ModalCharacter.IncrementItemCount(Pickup.RifleAmmo, 100);
        ModalCharacter.IncrementItemCount(Pickup.ShotgunAmmo, 100);
        Assert.Equal(3 + 1 + 2 + 5, ModalCharacter.GetCurrentWeight());

        // Intake level 2 reads index 1 of the carry weight list, so level n uses entry n - 1.
        ModalCharacter.SetLevel(Upgrade.Intake, 2);
        Assert.Equal(Tuning._character._intakeData._carryWeight[1]._value, ModalCharacter.GetMaxCarryWeight());

        // With rifle ammo cleared and no money, buying rifle ammo neither grants the rifle nor
        // changes money.
        ModalCharacter.IncrementItemCount(Pickup.RifleAmmo, -1000);
        ModalCharacter.PurchaseItem(Pickup.RifleAmmo);
        Assert.False(ModalCharacter.OwnsWeapon(WeaponType.Rifle));
        Assert.Equal(0, ModalCharacter.GetCurrentMoney());

        // 29 scrap plus the 1 already held makes 30, which converts to 300 money and leaves no
        // scrap; buying rifle ammo then grants the rifle for GetRifleCost and leaves the rifle
        // ammo count at 0.
        ModalCharacter.IncrementItemCount(Pickup.Scrap, 29);
        ModalCharacter.ConvertScrapToMoney();
        Assert.Equal(300, ModalCharacter.GetCurrentMoney());
        Assert.Equal(0, ModalCharacter.GetItemCount(Pickup.Scrap));
        ModalCharacter.PurchaseItem(Pickup.RifleAmmo);
        Assert.True(ModalCharacter.OwnsWeapon(WeaponType.Rifle));
        Assert.Equal(300 - ModalCharacter.GetRifleCost(), ModalCharacter.GetCurrentMoney());
        Assert.Equal(0, ModalCharacter.GetItemCount(Pickup.RifleAmmo));

        // Eating meat from 1700 remaining hunger time must give exactly 1800.
        State().Characters.RemainingHungerTime = 1700f;
        ModalCharacter.ConsumeFoodItem(Pickup.Meat);
        Assert.Equal(1800f, ModalCharacter.GetRemainingHungerTime());

        // Weapon levels map to entry level - 1: damage level 3 reads _damageLevelData[2], ammo
        // level 2 reads [1], and the unchanged reload level reads [0].
        ModalCharacter.SetLevel(WeaponType.Shotgun, Upgrade.Damage, 3);
        ModalCharacter.SetLevel(WeaponType.Shotgun, Upgrade.AmmoCount, 2);
        CharacterTuning.WeaponData tuning = Tuning._character._shotgunData;
        Weapon.WeaponData data = ModalCharacter.GetCurrentWeaponData(WeaponType.Shotgun);
        Assert.Equal(tuning._damageLevelData[2]._value, data._damage);
        Assert.Equal(tuning._ammoCountLevelData[1]._value, data._maxShots);
        Assert.Equal(tuning._reloadLevelData[0]._value, data._reloadTime);

        int levels = Tuning._character._visorData._cameraSize.Count;
        // The top level's cost is the last table entry's _upgradeCost, and one level past it
        // returns -1.
        Assert.Equal(Tuning._character._visorData._cameraSize[levels - 1]._upgradeCost, ModalCharacter.GetLevelCost(Upgrade.Visor, levels));
        Assert.Equal(-1, ModalCharacter.GetLevelCost(Upgrade.Visor, levels + 1));
    }

    [Fact]
    public void UserHighScoresAndCoins()
    {
        TestGame.Start();
        // Only three scores are kept, highest first: 50, 30, 40, 10 gives 50, 40, 30, and adding
        // 60 drops 30.
        foreach (int score in new[] { 50, 30, 40, 10 })
        {
            ModalUser.AddHighScore(score, 1f);
        }
        Assert.Equal(new[] { 50, 40, 30 }, State().Stats.BestScores.Select(s => s.Score));
        ModalUser.AddHighScore(60, 1f);
        Assert.Equal(new[] { 60, 50, 40 }, State().Stats.BestScores.Select(s => s.Score));

        // CoinsUpdated carries the running total, 100 then 120; SubCoins(500) from 120 gives 0,
        // not -380. RemoveListener sits in finally so a failure never leaves the listener
        // registered.
        var seen = new List<int>();
        EventManager.EventDelegate<GameEvents.CoinsUpdated> onCoins = (e, t) => seen.Add(e.totalCoins);
        EventManager.AddListener(onCoins);
        try
        {
            ModalUser.AddCoins(100);
            ModalUser.AddCoins(20);
            ModalUser.SubCoins(500);
        }
        finally
        {
            EventManager.RemoveListener(onCoins);
        }
        Assert.Equal(new[] { 100, 120, 0 }, seen);
        Assert.Equal(0, ModalUser.GetCoins());
        // The new total is already in game.json.
        string file = Path.Combine(Application.persistentDataPath, "game.json");
        Assert.Equal(0, JsonUtility.FromJson<GameState>(File.ReadAllText(file)).Stats.TotalCoins);
    }

    [Fact]
    public void SaveLoadRoundTripAndValidate()
    {
        TestGame.Start();
        ModalCharacter.IncrementItemCount(Pickup.Meat, 4);
        // Load with no save file yet returns false and leaves the live state, 4 meat, untouched.
        Assert.False(SaveManager.Load());
        Assert.Equal(4, ModalCharacter.GetItemCount(Pickup.Meat));

        ModalCharacter.SetLevel(Upgrade.Filter, 3);
        ModalCharacter.SetLevel(WeaponType.Pistol, Upgrade.ReloadSpeed, 2);
        ModalUser.AddCoins(70);
        ModalCharacter.SetHealth(123);
        // Save, change every saved value, then Load must bring back the saved values.
        SaveManager.Save();
        ModalCharacter.IncrementItemCount(Pickup.Meat, 5);
        ModalCharacter.SetLevel(Upgrade.Filter, 1);
        ModalCharacter.SetLevel(WeaponType.Pistol, Upgrade.ReloadSpeed, 3);
        State().Stats.TotalCoins = 5;
        ModalCharacter.SetHealth(7);

        Assert.True(SaveManager.Load());
        Assert.Equal(4, ModalCharacter.GetItemCount(Pickup.Meat));
        Assert.Equal(3, ModalCharacter.GetLevel(Upgrade.Filter));
        Assert.Equal(2, ModalCharacter.GetWeaponLevel(WeaponType.Pistol, Upgrade.ReloadSpeed));
        Assert.Equal(70, ModalUser.GetCoins());
        Assert.Equal(123, ModalCharacter.GetCurrentHealth());

        string file = Path.Combine(Application.persistentDataPath, "game.json");
        // The regex swaps CurrentHealth's value, up to the next comma, line break or brace, for
        // null; Load must still succeed and set health to the maximum.
        string json = Regex.Replace(File.ReadAllText(file), "\"CurrentHealth\"\\s*:\\s*[^,\\r\\n}]+", "\"CurrentHealth\": null");
        Assert.Contains("\"CurrentHealth\": null", json);
        File.WriteAllText(file, json);
        Assert.True(SaveManager.Load());
        Assert.Equal(ModalCharacter.GetMaxHealth(), ModalCharacter.GetCurrentHealth());

        // An empty file makes Load return false and keeps the current state, 70 coins.
        File.WriteAllText(file, "");
        Assert.False(SaveManager.Load());
        Assert.Equal(70, ModalUser.GetCoins());
    }

    /// <summary>
    /// Runs inner as a nested coroutine to its end, then calls done, so the test can see when
    /// WaitForEvent has finished.
    /// </summary>
    private static IEnumerator Then(IEnumerator inner, System.Action done)
    {
        yield return inner;
        done();
    }

    [Fact]
    public void EventListenersAndWaitForEvent()
    {
        TestGame.Start();
        int calls = 0;
        EventManager.EventDelegate<GameEvents.GamePaused> onPaused = (e, t) => calls++;
        // Adding the same delegate twice still gives one call per raise, other event types never
        // reach it, and a single RemoveListener removes it fully.
        EventManager.AddListener(onPaused);
        EventManager.AddListener(onPaused);
        EventManager.Raise(new GameEvents.GamePaused(true));
        EventManager.Raise(new GameEvents.ApplicationPaused(true));
        Assert.Equal(1, calls);
        EventManager.RemoveListener(onPaused);
        EventManager.Raise(new GameEvents.GamePaused(true));
        Assert.Equal(1, calls);

        bool done = false;
        Runner runner = new GameObject("w").AddComponent<Runner>();
        // WaitForEvent must not finish on steps or on other events, only after CoinsUpdated; two
        // steps after the raise let both the wait and Then resume.
        runner.StartCoroutine(Then(EventManager.WaitForEvent<GameEvents.CoinsUpdated>(), () => done = true));
        Engine.Step();
        Engine.Step();
        EventManager.Raise(new GameEvents.GamePaused(false));
        Engine.Step();
        Assert.False(done);
        EventManager.Raise(new GameEvents.CoinsUpdated(3));
        Engine.Step();
        Engine.Step();
        Assert.True(done);
    }

    private static LevelTuning.WaveData Wave(float min, float max) =>
        new LevelTuning.WaveData { _minGameTime = min, _maxGameTime = max };

    [Fact]
    public void WaveForTime()
    {
        // a spans 0 to 10 and b spans 5 to 20, so they overlap. At 7 a is returned, at 10 b, and
        // at 25, in the gap before c, c.
        LevelTuning.WaveData a = Wave(0f, 10f), b = Wave(5f, 20f), c = Wave(30f, 40f);
        LevelTuning level = ScriptableObject.CreateInstance<LevelTuning>();
        level._waves = new List<LevelTuning.WaveData> { a, b, c };
        Assert.Same(a, level.GetWaveDataForTime(0f));
        Assert.Same(a, level.GetWaveDataForTime(7f));
        Assert.Same(b, level.GetWaveDataForTime(10f));
        Assert.Same(c, level.GetWaveDataForTime(25f));
    }

    [Fact]
    public void SpawnPointsAndRegion()
    {
        TestGame.Start();
        // The object stays inactive while AddComponent and Set fill _minRange and _maxRange, so
        // the generator's Awake runs only on SetActive(true), with both fields set.
        GameObject go = new GameObject("g");
        go.SetActive(false);
        GameObject min = new GameObject("min"), max = new GameObject("max");
        min.transform.position = new Vector3(-50f, 0f, 0f);
        max.transform.position = new Vector3(50f, 500f, 0f);
        LevelGenerator gen = go.AddComponent<LevelGenerator>().Set("_minRange", min.transform).Set("_maxRange", max.transform);
        go.SetActive(true);

        // Points are clamped axis by axis into the box from (-50, 0) to (50, 500).
        Assert.Equal(new Vector2(-50f, 500f), gen.ClampPointInRegion(new Vector2(-80f, 600f)));
        Assert.Equal(new Vector2(50f, 0f), gen.ClampPointInRegion(new Vector2(80f, -5f)));
        // With radius 3, (2, 0) is moved to (23, 0), while (30, 40) comes back unchanged.
        Assert.Equal(new Vector2(23f, 0f), gen.GetSafeSpawnPoint(new Vector2(2f, 0f), 3f));
        Assert.Equal(new Vector2(30f, 40f), gen.GetSafeSpawnPoint(new Vector2(30f, 40f), 3f));
    }

    [Fact]
    public void WeaponCyclingSkipsUnowned()
    {
        PlayerController player = TestGame.StartLevel();
        // Money is set to exactly the shotgun price, so the purchase succeeds; two e presses must
        // then land on index 2, passing over the unowned weapon in between.
        State().Characters.MoneyCount = ModalCharacter.GetShotgunCost();
        Assert.True(ModalCharacter.PurchaseShotgun());
        Press("e");
        Press("e");
        Assert.Equal(2, TestGame.Get<int>(player, "_activeWeaponIndex"));
    }

    [Fact]
    public void ReloadStopsWhenCarriedAmmoRunsOut()
    {
        PlayerController player = TestGame.StartLevel();
        Press("e");
        Weapon pistol = TestGame.Get<Weapon>(player, "_activeWeapon");
        // Carried pistol ammo is set to exactly 2 by clearing it and then adding 2.
        ModalCharacter.IncrementItemCount(Pickup.PistolAmmo, -1000);
        ModalCharacter.IncrementItemCount(Pickup.PistolAmmo, 2);
        // Fires until the magazine is empty, giving up after 30 shots.
        for (int i = 0; i < 30 && pistol.GetShotsRemaining() > 0; i++)
        {
            InputFeed.Tap("leftButton");
            Engine.Run(0.3f);
        }
        Assert.Equal(0, pistol.GetShotsRemaining());
        // The reload can load only the 2 carried rounds; it then stops with none left carried.
        Engine.Run(3f);
        Assert.Equal(2, pistol.GetShotsRemaining());
        Assert.Equal(0, ModalCharacter.GetItemCount(Pickup.PistolAmmo));
        Assert.False(pistol.IsReloading());
    }

    [Fact]
    public void CrateFallbackDrop()
    {
        TestGame.Start();
        GameObject go = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Crate"));
        // With all four drop weights at zero, breaking the crate drops PistolAmmo and never Berry
        // or Scrap.
        Crate crate = go.GetComponent<Crate>().Set("_dropItemsWeights", new List<float> { 0f, 0f, 0f, 0f });
        crate.DoDamage(new HurtBox.DamageData { amount = 100 });
        Assert.False(crate.CanBeDamaged());
        Assert.Contains(Engine.Objects, o => o.name == "PistolAmmo(Clone)");
        Assert.DoesNotContain(Engine.Objects, o => o.name == "Berry(Clone)" || o.name == "Scrap(Clone)");
    }

    [Fact]
    public void PickupRefusedOverCarryWeight()
    {
        PlayerController player = TestGame.StartLevel();
        // Two scrap bring the weight exactly to the limit, so a berry spawned on the player is not
        // picked up and stays in the scene.
        ModalCharacter.IncrementItemCount(Pickup.Scrap, 2);
        Assert.Equal(ModalCharacter.GetMaxCarryWeight(), ModalCharacter.GetCurrentWeight());
        int berries = ModalCharacter.GetItemCount(Pickup.Berry);
        GameObject berry = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Pickups/Berry"), player.transform.position, Quaternion.identity);
        Engine.Run(0.2f);
        Assert.Equal(berries, ModalCharacter.GetItemCount(Pickup.Berry));
        Assert.False(berry == null);
    }
}
