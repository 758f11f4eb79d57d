/*
 * Drives whole-game scenarios end to end. Each test boots a fresh game through TestGame.Start or
 * TestGame.StartLevel, presses buttons through Program.Run and controls through InputFeed, and
 * advances simulated time with Engine.Step and Engine.Run. It then checks menus, scene objects,
 * the save file and component fields. Tap and Click follow each press with enough simulated time
 * to take effect. TestGame.Find returns only objects active in the hierarchy, so a null result is
 * how a test checks that a screen or button has gone. Private fields are read through TestGame.Get
 * and written through Set, which ties these tests to field names such as _moveSpeed and _animator.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

/// <summary>
/// One test a job, through the game as the start joins it: the start's scenes, frames and input.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Presses a UI button by name through Program.Run and fails at once unless the returned text
    /// starts with "clicked", so a later assertion never runs against a press that did not happen.
    /// </summary>
    private static void Click(string button) => Assert.StartsWith("clicked", Program.Run(new[] { "button", button }));

    /// <summary>
    /// Taps a control, then runs 0.04 s of simulated time so the press is handled before the next
    /// assertion reads state.
    /// </summary>
    private static void Tap(string control)
    {
        InputFeed.Tap(control);
        Engine.Run(0.04f);
    }

    /// <summary>
    /// Instantiates a Resources prefab at a position, turned by angle degrees about the z axis, the
    /// same axis the tests read facing from through eulerAngles.z.
    /// </summary>
    private static GameObject Spawn(string prefab, Vector3 position, float angle = 0f) =>
        Object.Instantiate(Resources.Load<GameObject>(prefab), position, Quaternion.Euler(0f, 0f, angle));

    [Fact]
    public void StartShowsTheMainMenuWithTheBars()
    {
        // Booting the Main scene must leave MainMenu on top with the global bars active, and the
        // rendered output must contain the menu's subtitle in quotes.
        TestGame.Start();

        Assert.True(Menu<MainMenu>.IsTopScreen());
        Assert.True(GlobalUIBars.Instance.gameObject.activeInHierarchy);
        Assert.Contains("\"Play, customize or change options\"", Program.Render());
    }

    [Fact]
    public void MenusStackGoBackAndToggleTheBars()
    {
        TestGame.Start();

        // Play and Options each hide the global bars, and escape or Back pops to MainMenu and
        // shows them again.
        Click("Play");
        Assert.True(Menu<CombatMenu>.IsTopScreen());
        Assert.False(GlobalUIBars.Instance.gameObject.activeSelf);
        Tap("escape");
        Assert.True(Menu<MainMenu>.IsTopScreen());
        Assert.True(GlobalUIBars.Instance.gameObject.activeSelf);

        Click("Options");
        Assert.False(GlobalUIBars.Instance.gameObject.activeSelf);
        Click("Back");
        Assert.True(Menu<MainMenu>.IsTopScreen());

        Click("WeaponUpgrades");
        Assert.True(Menu<UpgradeWeaponMenu>.IsTopScreen());
        // On the weapon upgrade screen the WeaponUpgrades button is not interactable, while
        // WallUpgrades still is.
        Assert.False(TestGame.Find("WeaponUpgrades").GetComponent<Button>().interactable);
        Assert.True(TestGame.Find("WallUpgrades").GetComponent<Button>().interactable);
        Tap("escape");
        Assert.True(Menu<MainMenu>.IsTopScreen());

        // Escape with MainMenu on top does not pop a screen; it sets Engine.QuitRequested instead.
        Tap("escape");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void UpgradesBuyLevelsWithCoinsAndHideAtMax()
    {
        TestGame.Start();
        // With 150 coins one Visor level costs 100, so level 1 becomes 2 and 50 coins remain, too
        // few for the next level, so the buy button turns non-interactable.
        ModalUser.AddCoins(150);
        Click("WeaponUpgrades");
        GameObject visor = TestGame.Find("Visor");
        Assert.Equal("100", TestGame.Find("Cost").GetComponent<TMPro.TMP_Text>().text);

        Click("BuyVisor");

        Assert.Equal(2, ModalCharacter.GetLevel(CharacterTuning.UpgradeType.Visor));
        Assert.Equal(50, ModalUser.GetCoins());
        // The purchase is written to game.json in this test's data folder straight away, before
        // any quit or scene change.
        Assert.Contains("\"VisorLevel\": 2", File.ReadAllText(Path.Combine(Application.persistentDataPath, "game.json")));
        // Child 1 of the Visor row holds one Image pip per level; at level 2 the first two pips
        // are yellow and the third white.
        Image[] pips = visor.transform.GetChild(1).Cast<Transform>().Select(t => t.GetComponent<Image>()).ToArray();
        Assert.Equal(new[] { Color.yellow, Color.yellow, Color.white }, pips.Select(p => p.color));
        Assert.False(TestGame.Find("BuyVisor").GetComponent<Button>().interactable);

        // With plenty of coins the last level is bought; at level 3 the buy button is no longer
        // active, so Find returns null.
        ModalUser.AddCoins(1000);
        Click("BuyVisor");
        Assert.Equal(3, ModalCharacter.GetLevel(CharacterTuning.UpgradeType.Visor));
        Assert.Null(TestGame.Find("BuyVisor"));
    }

    [Fact]
    public void RunStartGeneratesTheSameTerrainForTheSameSeed()
    {
        TestGame.Start();
        LevelManager.Instance.LoadNextLevel("Gameplay");
        // One step after LoadNextLevel the loading screen is up, and 3.2 s later the level is
        // built and the screen gone.
        Engine.Step();
        Assert.True(TestGame.Find("LoadingScreen").activeSelf);

        Engine.Run(3.2f);

        Assert.Null(TestGame.Find("LoadingScreen"));
        Assert.InRange(((RectTransform)TestGame.Find("Overlay").transform).sizeDelta.x, 1f, 1900f);
        Transform level = TestGame.Find("Level").transform;
        // Each of these five clone names must appear at least once among Level's direct children.
        string[] names = { "Water(Clone)", "Rock(Clone)", "Tree(Clone)", "Crate(Clone)", "Enemy(Clone)" };
        Assert.All(names, n => Assert.Contains(level.Cast<Transform>(), t => t.name == n));
        // Terrain fingerprints only the first three kinds, water, rock and tree, as name plus
        // position in child order; crates and enemies are left out of the comparison.
        string Terrain(Transform parent) => string.Join(";", parent.Cast<Transform>()
            .Where(t => names.Take(3).Contains(t.name)).Select(t => t.name + t.position));

        string first = Terrain(level);
        // Loading Gameplay a second time must rebuild exactly the same terrain string.
        LevelManager.Instance.LoadNextLevel("Gameplay");
        Engine.Run(4f);

        Assert.Equal(first, Terrain(TestGame.Find("Level").transform));
    }

    [Fact]
    public void GameSceneManagerSwitchesAdditivelyAndBack()
    {
        TestGame.Start();

        // GoToGameScene shows SceneLoadingScreen on the next step; after 1.2 s Gameplay is loaded
        // next to Main, Main's Canvas root is inactive, and the loading screen is gone.
        GameSceneManager.Instance.GoToGameScene();
        Engine.Step();
        Assert.True(TestGame.Find("SceneLoadingScreen").activeSelf);
        Engine.Run(1.2f);

        Assert.True(SceneManager.GetSceneByName("Gameplay").isLoaded);
        Assert.False(SceneManager.GetSceneByName("Main").GetRootGameObjects().Single(go => go.name == "Canvas").activeSelf);
        Assert.Null(TestGame.Find("SceneLoadingScreen"));

        // GoToMasterScene unloads Gameplay and brings MainMenu back to the top.
        GameSceneManager.Instance.GoToMasterScene();
        Engine.Run(1.2f);

        Assert.False(SceneManager.GetSceneByName("Gameplay").isLoaded);
        Assert.True(Menu<MainMenu>.IsTopScreen());
    }

    [Fact]
    public void PlayerMovesAimsSprintsStarvesMeleesAndDies()
    {
        PlayerController player = TestGame.StartLevel();
        Vector3 start = player.transform.position;

        // Mouse far right with w and left shift held must move the player more than 5 units along
        // +x in 1 s, raise the sprint ratio above 0.15 and leave an active footprint.
        InputFeed.MoveMouse(1800f, 540f);
        InputFeed.Hold("w");
        InputFeed.Hold("leftShift");
        Engine.Run(1f);
        Assert.True(player.transform.position.x - start.x > 5f);
        Assert.True(player.GetSprintRatio() > 0.15f);
        Assert.Contains(Engine.Objects, go => go.name == "Footprint(Clone)" && go.activeSelf);
        // After 5.5 s of sprinting in total the player is cooling down.
        Engine.Run(4.5f);
        Assert.True(player.IsCoolingDown());
        InputFeed.Release("w");
        InputFeed.Release("leftShift");

        // Mouse straight above centre turns the player to 80 to 100 degrees. Holding w for 0.5 s
        // must then cover 0.42 to 0.52 times _moveSpeed; at a speed of 6, for example, that is
        // 2.52 to 3.12 units.
        InputFeed.MoveMouse(960f, 1000f);
        Engine.Run(1f);
        Assert.InRange(player.transform.eulerAngles.z, 80f, 100f);
        Vector3 facing = player.transform.position;
        InputFeed.Hold("w");
        Engine.Run(0.5f);
        InputFeed.Release("w");
        Assert.InRange(Vector3.Distance(facing, player.transform.position) / TestGame.Get<float>(player, "_moveSpeed"), 0.42f, 0.52f);

        int health = player.GetHealth();
        // Setting _hungerDuration to -4.999 makes the very next step take exactly 5 health.
        player.Set("_hungerDuration", -4.999f);
        Engine.Step();
        Assert.Equal(health - 5, player.GetHealth());

        Tap("f");
        Assert.True(TestGame.Get<Animator>(player, "_animator").GetBool("Melee"));

        // 1000 damage kills the player: the game over screen shows and the controller is disabled.
        player.DoDamage(new HurtBox.DamageData { amount = 1000 });
        Engine.Step();
        Assert.True(TestGame.Find("GameOverScreen").activeSelf);
        Assert.False(player.enabled);
    }

    [Fact]
    public void WeaponsSwitchShootCritReloadAndCancel()
    {
        PlayerController player = TestGame.StartLevel();
        // The first e selects the pistol; its _gunController transform shows recoil as a negative
        // local x.
        Tap("e");
        Weapon pistol = TestGame.Get<Weapon>(player, "_activeWeapon");
        Transform gun = TestGame.Get<Transform>(pistol, "_gunController");
        // The enemy sits 5 units right with _moveSpeed 0, so it does not move out of the line of
        // fire.
        AIController enemy = Spawn("Prefabs/Enemy", player.transform.position + new Vector3(5f, 0f, 0f)).GetComponent<AIController>().Set("_moveSpeed", 0f);
        // Mouse x is 960 + 5 * 1080 / 16 = 1297.5 on row 540, which must make the enemy's child 1
        // the highlighted object.
        InputFeed.MoveMouse(960f + 5f * 1080f / 16f, 540f);
        Engine.Run(0.3f);
        Assert.Equal(enemy.transform.GetChild(1).gameObject, GameplayManager.Instance.GetHighlightedObject());

        // A shot kicks the gun back within 0.06 s; 0.3 s later the recoil is back at zero, 7 shots
        // remain and enemy health is 20 - 7.
        InputFeed.Tap("leftButton");
        Engine.Run(0.06f);
        Assert.True(gun.localPosition.x < -0.1f);
        Engine.Run(0.3f);

        Assert.Equal(7, pistol.GetShotsRemaining());
        Assert.Equal(20 - 7, TestGame.Get<int>(enemy, "_health"));
        Assert.Equal(Vector3.zero, gun.localPosition);

        // r shows the Spinner, and after 0.5 s the magazine is back at 8 with 49 pistol ammo left
        // in the inventory.
        Tap("r");
        Assert.True(TestGame.Find("Spinner").activeSelf);
        Engine.Run(0.5f);
        Assert.Equal(8, pistol.GetShotsRemaining());
        Assert.Equal(49, ModalCharacter.GetItemCount(Globals.PickupType.PistolAmmo));

        // Eight shots 0.16 s apart empty the magazine, and a reload then starts by itself.
        for (int i = 0; i < 8; i++)
        {
            Tap("leftButton");
            Engine.Run(0.16f);
        }
        Assert.True(pistol.IsReloading());
        // A click during that reload cancels it, so after 1 s the pistol is not reloading and
        // holds only 1 or 2 shots.
        Tap("leftButton");
        Engine.Run(1f);
        Assert.False(pistol.IsReloading());
        Assert.InRange(pistol.GetShotsRemaining(), 1, 2);

        // With only the pistol owned, e cycles past it to no weapon, index -1.
        Tap("e");
        Assert.Equal(-1, TestGame.Get<int>(player, "_activeWeaponIndex"));
    }

    [Fact]
    public void EnemiesWanderHearSeeAttackFleeAndDie()
    {
        PlayerController player = TestGame.StartLevel();
        Vector3 origin = player.transform.position;
        // Three agents: a wanderer 15 units left, an animal 8 units above and a hunter 6 units
        // right, each turned about z by its angle.
        AIController wanderer = Spawn("Prefabs/Enemy", origin + new Vector3(-15f, 0f, 0f), 180f).GetComponent<AIController>();
        AIController animal = Spawn("Prefabs/Animal", origin + new Vector3(0f, 8f, 0f), 90f).GetComponent<AIController>();
        AIController hunter = Spawn("Prefabs/Enemy", origin + new Vector3(6f, 0f, 0f), 180f).GetComponent<AIController>();

        Engine.Run(1f);
        // The wanderer has moved within 1 s; shrinking _wanderToIdleTime then sends it idle, so
        // its animator's Speed parameter reads 0.
        Assert.NotEqual(origin.x - 15f, wanderer.transform.position.x);
        wanderer.Set("_wanderToIdleTime", 0.01f);
        Engine.Run(0.1f);
        Assert.Equal(0f, TestGame.Get<Dictionary<string, object>>(TestGame.Get<Animator>(wanderer, "_animator"), "_parameters")["Speed"]);

        // A gunshot raised 6 units above the player must set the animal's NavMeshAgent speed to 7
        // within one step.
        EventManager.Raise(new GameEvents.GunShotSound(origin + new Vector3(0f, 6f, 0f)));
        Engine.Step();
        Assert.Equal(7f, TestGame.Get<UnityEngine.AI.NavMeshAgent>(animal, "_navMeshAgent").speed);

        // 1.5 s later the animal's state is Flee, and 0.5 s after that the player's health is
        // below 500.
        Engine.Run(1.5f);
        Assert.Equal("Flee", TestGame.Get<object>(animal, "_behaviorState").ToString());
        Engine.Run(0.5f);
        Assert.True(player.GetHealth() < 500);

        // 100 damage kills the hunter at once: it can no longer be damaged and its animator has
        // Dead set.
        hunter.DoDamage(new HurtBox.DamageData { amount = 100 });
        Assert.False(hunter.CanBeDamaged());
        Assert.True(TestGame.Get<Animator>(hunter, "_animator").GetBool("Dead"));

        int health = player.GetHealth();
        // A Flier spawned 3 units left of the player must lower the player's health within 3 s.
        Spawn("Prefabs/Flier", player.transform.position + new Vector3(-3f, 0f, 0f));
        Engine.Run(3f);
        Assert.True(player.GetHealth() < health);
    }

    [Fact]
    public void CratesBreakAndDropAndPickupsFillTheInventory()
    {
        PlayerController player = TestGame.StartLevel();
        // Two pistol shots 0.2 s apart break a crate 4 units right: it can no longer be damaged,
        // and a pickup lies within 1.1 units of it.
        Crate crate = Spawn("Prefabs/Crate", player.transform.position + new Vector3(4f, 0f, 0f)).GetComponent<Crate>();
        Tap("e");
        for (int i = 0; i < 2; i++)
        {
            Tap("leftButton");
            Engine.Run(0.2f);
        }
        Assert.False(crate.CanBeDamaged());
        Assert.Contains(Engine.Objects, go => go.GetComponent<PickupItem>() != null && Vector3.Distance(go.transform.position, crate.transform.position) < 1.1f);

        // Moving the player onto a berry collects it within 0.1 s; the == null check uses Unity's
        // destroyed-object comparison, so it is true once the berry is destroyed.
        GameObject berry = Spawn("Prefabs/Pickups/Berry", player.transform.position + new Vector3(-1.5f, 0f, 0f));
        player.transform.position += new Vector3(-1.5f, 0f, 0f);
        Engine.Run(0.1f);
        Assert.Equal(1, ModalCharacter.GetItemCount(Globals.PickupType.Berry));
        Assert.True(berry == null);
    }

    [Fact]
    public void PauseFreezesTheGameResumesAndQuits()
    {
        PlayerController player = TestGame.StartLevel();
        AIController enemy = Spawn("Prefabs/Enemy", player.transform.position + new Vector3(-15f, 0f, 0f)).GetComponent<AIController>();
        Engine.Run(0.1f);

        // p pushes PauseMenu and pauses, and 0.5 s of held w then moves neither the player nor the
        // enemy.
        Tap("p");
        Assert.True(Menu<PauseMenu>.IsTopScreen());
        Assert.True(GameplayManager.Instance.IsPaused());
        Vector3 playerAt = player.transform.position, enemyAt = enemy.transform.position;
        InputFeed.Hold("w");
        Engine.Run(0.5f);
        Assert.Equal(playerAt, player.transform.position);
        Assert.Equal(enemyAt, enemy.transform.position);

        // A second p resumes, and the w still held now moves the player.
        Tap("p");
        Assert.False(GameplayManager.Instance.IsPaused());
        Engine.Run(0.5f);
        Assert.NotEqual(playerAt, player.transform.position);
        InputFeed.Release("w");

        // tab shows Inventory and a second tab hides it again.
        Tap("tab");
        Assert.True(TestGame.Find("Inventory").activeSelf);
        Tap("tab");
        Assert.Null(TestGame.Find("Inventory"));

        // Quit from the pause menu returns to MainMenu within 3.5 s.
        Tap("p");
        Click("Quit");
        Engine.Run(3.5f);
        Assert.True(Menu<MainMenu>.IsTopScreen());
    }

    [Fact]
    public void EndRunTriggerAndCursorHighlight()
    {
        PlayerController player = TestGame.StartLevel();
        // Standing at y -5 shows EndRunScreen, and moving back to the origin hides it.
        player.transform.position = new Vector3(0f, -5f, 0f);
        Engine.Run(0.1f);
        Assert.True(TestGame.Find("EndRunScreen").activeSelf);
        player.transform.position = Vector3.zero;
        Engine.Run(0.1f);
        Assert.Null(TestGame.Find("EndRunScreen"));

        GameObject highlighted = null;
        // The listener records each highlighted object and is removed before the assertions.
        EventManager.EventDelegate<GameEvents.HighlightedObject> listener = (e, t) => highlighted = e.highlightedObject;
        EventManager.AddListener(listener);
        Crate crate = Spawn("Prefabs/Crate", new Vector3(3f, 0f, 0f)).GetComponent<Crate>();
        // Same mouse formula as the weapon test, with 3 in place of 5: 960 + 3 * 1080 / 16 =
        // 1162.5.
        InputFeed.MoveMouse(960f + 3f * 1080f / 16f, 540f);
        Engine.Run(0.3f);
        EventManager.RemoveListener(listener);

        Assert.Equal(crate.gameObject, highlighted);
        // While over the crate the custom cursor is 48 by 48 and not rotated.
        RectTransform cursor = (RectTransform)CustomCursor.Instance.transform;
        Assert.Equal(new Vector2(48f, 48f), cursor.sizeDelta);
        Assert.Equal(0f, cursor.eulerAngles.z, 2);
        // A mouse x of 2500 must leave the virtual mouse at (1920, 540).
        InputFeed.MoveMouse(2500f, 540f);
        Engine.Run(0.1f);
        Assert.Equal(new Vector2(1920f, 540f), cursor.GetComponent<VirtualMouseInput>().virtualMouse.position.value);
    }
}
