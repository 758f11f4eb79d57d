/*
 * Builds the Main and Gameplay scenes in code when Engine loads them by name. Each builder creates
 * its roots inactive through Root, hangs children and components on them, passes field values
 * through Set and loads prefabs that Prefabs registered. It activates the roots at the end, so
 * their Awake and OnEnable run only once everything is wired. BuildGameplay also fills the 2D
 * collision matrix from the Prefabs layer numbers before building anything.
 */
using System.Collections.Generic;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem.UI;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using static Prefabs;

/// <summary>
/// What the scene files would do: create the objects inactive, set their serialized fields, wire the
/// buttons, then activate them in a working order.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Main", BuildMain);
        Engine.RegisterScene("Gameplay", BuildGameplay);
    }

    private static GameObject Root(string name, float x = 0f, float y = 0f, int layer = 0, bool ui = false)
    {
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // Roots start inactive so that no component on them or their children wakes before its
        // fields are set; each builder's last lines activate them.
        go.SetActive(false);
        go.transform.position = new Vector3(x, y, 0f);
        go.layer = layer;
        return go;
    }

    private static GameObject Canvas()
    {
        // Centred at (960, 540), the middle of the 1920 by 1080 rect set next.
        GameObject canvas = Root("Canvas", 960f, 540f, 0, true);
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920f, 1080f);
        return canvas;
    }

    private static GameObject Screen(GameObject canvas, string name, string title)
    {
        GameObject go = Child(canvas, name, 0f, 0f, 0, true);
        ((RectTransform)go.transform).sizeDelta = new Vector2(1920f, 1080f);
        go.AddComponent<Image>();
        Text(go, "Title", title, 0f, 300f);
        return go;
    }

    public static void BuildMain()
    {
        GameObject levelManager = Root("LevelManager", 0f, 0f, 0, true);
        // The loading screen stays active under LevelManager. The scene-switch screen below starts
        // inactive and appears only through LoadingScreen.Show.
        GameObject loading = Screen(levelManager, "LoadingScreen", "Loading...");
        levelManager.AddComponent<LevelManager>().Set("_loadingScreen", loading.transform);

        GameObject sceneManager = Root("GameSceneManager", 0f, 0f, 0, true);
        GameObject transition = Screen(sceneManager, "SceneLoadingScreen", "Loading...");
        transition.SetActive(false);
        LoadingScreen loadingScreen = transition.AddComponent<LoadingScreen>().Set("_image", transition.GetComponent<Image>());
        // Main is the master scene and Gameplay the game scene: the names that the pause menu's
        // Quit button and StartAdditive rely on.
        sceneManager.AddComponent<GameSceneManager>().Set("_loadingScreen", loadingScreen).Set("_masterScene", "Main").Set("_gameScene", "Gameplay");

        GameObject canvas = Canvas();
        var menus = new List<Menu>();
        foreach (string name in new[] { "MainMenu", "CombatMenu", "CustomizeMenu", "OptionsMenu", "UpgradeWeaponMenu", "UpgradeDynamiteMenu", "UpgradeWallMenu" })
        {
            // Each name must equal a menu class name, the path Prefabs.Menu registers. A missing
            // one makes Resources.Load return null, and GetComponent then throws.
            menus.Add(Resources.Load<GameObject>("Menus/" + name).GetComponent<Menu>());
        }
        Child(canvas, "MenuManager", 0f, 0f, 0, true).AddComponent<MenuManager>().Set("_menuPrefabs", menus);

        GameObject bars = Child(canvas, "GlobalUIBars", 0f, -480f, 0, true);
        bars.AddComponent<GlobalUIBars>();
        float x = -300f;
        // One nav button per NavigationState value, 300 apart starting at x -300. The foreach
        // variable is fresh on each pass, so each lambda keeps its own state. Any value other than
        // Weapon or Dynamite opens the wall upgrades.
        foreach (NavigationBarButton.NavigationState state in System.Enum.GetValues(typeof(NavigationBarButton.NavigationState)))
        {
            GameObject go = Child(bars, state + "Nav", x, 0f, 0, true);
            NavigationBarButton nav = go.AddComponent<NavigationBarButton>();
            Button button = Button(go, state + "Upgrades", nav, n =>
            {
                if (state == NavigationBarButton.NavigationState.Weapon) n.OnOpenWeaponUpgrade();
                else if (state == NavigationBarButton.NavigationState.Dynamite) n.OnOpenDynamiteUpgrade();
                else n.OnOpenWallUpgrade();
            });
            nav.Set("_state", state).Set("_button", button);
            x += 300f;
        }

        levelManager.SetActive(true);
        sceneManager.SetActive(true);
        canvas.SetActive(true);
        // Comes after the canvas is active, because MenuManager sets its static Instance in
        // OnEnable.
        MainMenu.Show();
    }

    public static void BuildGameplay()
    {
        // These settings belong to Physics2D, not to the scene, so they stay set after the scene
        // is left. The player's melee box never touches the player's own layer.
        Physics2D.IgnoreLayerCollision(PlayerHurtLayer, PlayerLayer);
        // The third argument is true for every layer but PlayerLayer, so each of the three layers
        // also ignores itself; 32 is the number of layers.
        for (int layer = 0; layer < 32; layer++)
        {
            // Pickups, the end-run trigger and enemy hurt boxes meet only the player.
            Physics2D.IgnoreLayerCollision(PickupLayer, layer, layer != PlayerLayer);
            Physics2D.IgnoreLayerCollision(TriggerLayer, layer, layer != PlayerLayer);
            Physics2D.IgnoreLayerCollision(EnemyHurtLayer, layer, layer != PlayerLayer);
        }

        GameObject camera = Root("Main Camera");
        camera.transform.position = new Vector3(0f, 0f, -10f);
        camera.AddComponent<Camera>();
        GameObject rig = Root("CinemachineCamera");
        CinemachineCamera cinemachine = rig.AddComponent<CinemachineCamera>();
        rig.AddComponent<CinemachineBasicMultiChannelPerlin>();
        CameraShake shake = rig.AddComponent<CameraShake>().Set("_cinemachineCamera", cinemachine);

        GameObject level = Root("Level");
        GameObject generator = Root("LevelGenerator");
        // The generator's bounds are the Min and Max children at (-50, 0) and (50, 500), and Level
        // is passed as its parent transform.
        generator.AddComponent<LevelGenerator>()
            .Set("_minRange", Child(generator, "Min", -50f, 0f).transform)
            .Set("_maxRange", Child(generator, "Max", 50f, 500f).transform)
            .Set("_levelParent", level.transform)
            .Set("_navMeshSurfave", generator.AddComponent<NavMeshPlus.Components.NavMeshSurface>());

        PlayerController player = Player(cinemachine);
        cinemachine.Follow = player.transform;

        GameObject canvas = Canvas();
        GameObject cursor = Child(canvas, "CustomCursor", 0f, 0f, 0, true);
        ((RectTransform)cursor.transform).sizeDelta = new Vector2(32f, 32f);
        cursor.AddComponent<VirtualMouseInput>();
        // The cursor interacts only with enemies and crates: (1 << 2) | (1 << 7) = 132.
        cursor.AddComponent<CustomCursor>().Set("_cursorImage", cursor.AddComponent<Image>()).Set("_canvasTransform", canvas.transform)
            .Set("_layersToInteractWith", (LayerMask)((1 << EnemyLayer) | (1 << CrateLayer))).Set("_highlightColor", Color.yellow);
        Child(canvas, "MenuManager", 0f, 0f, 0, true).AddComponent<MenuManager>()
            .Set("_menuPrefabs", new List<Menu> { Resources.Load<GameObject>("Menus/PauseMenu").GetComponent<PauseMenu>() });

        GameObject inventory = Screen(canvas, "Inventory", "Inventory");
        // The inventory is switched off here, while the game-over and end-run screens hide
        // themselves in Awake when the canvas is activated.
        inventory.SetActive(false);
        GameObject gameOver = Screen(canvas, "GameOverScreen", "Game Over");
        GameOverScreen gameOverScreen = gameOver.AddComponent<GameOverScreen>();
        // Both screens return to Main through LevelManager. Their buttons are named MainMenu and
        // Return for the button command.
        Button(gameOver, "MainMenu", gameOverScreen, s => LevelManager.Instance.LoadNextLevel("Main"));
        GameObject endRun = Screen(canvas, "EndRunScreen", "End the run?");
        EndRunScreen endRunScreen = endRun.AddComponent<EndRunScreen>();
        Button(endRun, "Return", endRunScreen, s => LevelManager.Instance.LoadNextLevel("Main"));

        GameObject reload = Child(canvas, "ReloadAnim", 0f, -400f, 0, true);
        GameObject spinner = Child(reload, "Spinner", 0f, 0f, 0, true);
        var shells = new List<GameObject>();
        for (int i = 0; i < 6; i++) shells.Add(Child(spinner, "Shell" + i, 0f, 0f, 0, true));
        reload.AddComponent<ReloadAnim>().Set("_spinner", spinner.transform).Set("_shells", shells);

        GameObject fade = Child(canvas, "EnterLevelFadeIn", 0f, 0f, 0, true);
        GameObject overlay = Child(fade, "Overlay", 0f, 0f, 0, true);
        ((RectTransform)overlay.transform).sizeDelta = new Vector2(1920f, 1080f);
        fade.AddComponent<EnterLevelFadeIn>().Set("_overlay", overlay.AddComponent<Image>());

        GameObject trigger = Root("ReturnToMainTrigger", 0f, -5f, TriggerLayer);
        // A trigger of radius 2 at (0, -5) on TriggerLayer, which the matrix lets only the player
        // meet.
        Circle<Collider2D>(trigger, 2f, true);
        trigger.AddComponent<ReturnToMainTrigger>().Set("_endRunScreen", endRunScreen);

        GameObject manager = Root("GameplayManager");
        manager.AddComponent<GameplayManager>()
            .Set("_camera", camera.GetComponent<Camera>()).Set("_cameraShake", shake).Set("_player", player)
            .Set("_pauseMenu", Resources.Load<GameObject>("Menus/PauseMenu").GetComponent<PauseMenu>())
            .Set("_inventoryScreen", inventory).Set("_gameOverScreen", gameOverScreen);

        // Roots wake in this array's order: camera, rig, level and generator before
        // GameplayManager, then the player, the canvas and the trigger last.
        foreach (GameObject go in new[] { camera, rig, level, generator, manager, player.gameObject, canvas, trigger }) go.SetActive(true);
    }

    private static PlayerController Player(CinemachineCamera cinemachine)
    {
        // The root and its HitBox child both sit on PlayerLayer with radius 0.5. The melee box is
        // a trigger 1 unit along x on PlayerHurtLayer.
        GameObject go = Root("Player", 0f, 0f, PlayerLayer);
        go.AddComponent<Rigidbody2D>();
        Circle<Collider2D>(go, 0.5f);
        go.AddComponent<SpriteRenderer>();
        PlayerController player = go.AddComponent<PlayerController>().Set("_rotationSpeed", 10f);
        Circle<Collider2D>(Child(go, "HitBox", 0f, 0f, PlayerLayer), 0.5f).gameObject.AddComponent<HitBox>().Set("_entity", player);
        GameObject melee = Child(go, "MeleeBox", 1f, 0f, PlayerHurtLayer);
        melee.AddComponent<BoxCollider2D>().isTrigger = true;

        var weapons = new List<Weapon>();
        // One Weapon child per WeaponType value. Each holds a GunController with its muzzle flash
        // and bullet spawn point 0.8 along x, and all fire the registered Bullet prefab.
        foreach (CharacterTuning.WeaponType type in System.Enum.GetValues(typeof(CharacterTuning.WeaponType)))
        {
            GameObject weapon = Child(go, type.ToString(), 0.3f, -0.3f);
            GameObject gun = Child(weapon, "GunController");
            GameObject flash = Child(gun, "MuzzleFlash", 0.8f);
            weapons.Add(weapon.AddComponent<Weapon>()
                .Set("_weaponType", type).Set("_bulletPrefab", Resources.Load<GameObject>("Prefabs/Bullet"))
                .Set("_gunController", gun.transform).Set("_muzzleFlash", flash).Set("_bulletSpawnLocation", Child(gun, "Muzzle", 0.8f).transform));
        }

        var displays = new List<Transform>();
        foreach (string name in new[] { "Visor", "Intake", "Filter" })
        {
            GameObject display = Child(go, name + "Display");
            // Three inactive level children per display, for example Visor1 to Visor3.
            for (int level = 1; level <= 3; level++) Child(display, name + level).SetActive(false);
            displays.Add(display.transform);
        }

        go.AddComponent<FootprintController>().Set("_footprintPrefab", Resources.Load<GameObject>("Prefabs/Footprint"));
        // The displays list keeps the order Visor, Intake, Filter, so indices 0 to 2 must match
        // the three fields they fill.
        return player.Set("_cinCamera", cinemachine).Set("_viewLight", Child(go, "ViewLight").AddComponent<Light2D>())
            .Set("_animator", go.AddComponent<Animator>()).Set("_meleeHurtBox", melee.AddComponent<HurtBox>()).Set("_weapons", weapons)
            .Set("_visorDisplay", displays[0]).Set("_intakeDisplay", displays[1]).Set("_filterDisplay", displays[2]);
    }
}
