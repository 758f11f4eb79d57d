/*
 * Builds every prefab the game loads, in code: Asset makes and registers each root under its
 * Resources path, then children, colliders and components are added and given their field values
 * through chained Set calls. Register's order matters, because pickups are built first and handed
 * to the crate and the enemies that drop them. The layer constants keep hit boxes, hurt boxes,
 * pickups and triggers apart, and Scenes reuses them for the collision matrix. Menus are built the
 * same way and registered under Menus/ plus their class name.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// The game's prefabs, as the asset files would hold them: only the components the code uses, blank
/// art. Each is registered under the Resources path that the tuning names.
/// </summary>
public static class Prefabs
{
    /// <summary>
    /// Layer numbers used as bit positions: Bullet shifts them into a mask, and Scenes passes them
    /// to Physics2D.IgnoreLayerCollision. Child defaults to layer 0, which none of these uses.
    /// </summary>
    public const int PlayerLayer = 1, EnemyLayer = 2, PickupLayer = 3, TriggerLayer = 4, PlayerHurtLayer = 5, EnemyHurtLayer = 6, CrateLayer = 7;

    public static void Register()
    {
        Terrain("Prefabs/Water", 2.5f);
        Terrain("Prefabs/Rock", 1f);
        Terrain("Prefabs/Tree", 0.8f);
        // Pickups are built before anything that drops them. The dictionary is indexed directly
        // below, so a PickupType with no Scrap, Meat, PistolAmmo, Berry or Health value would
        // throw KeyNotFoundException.
        var pickups = new Dictionary<Globals.PickupType, GameObject>();
        foreach (Globals.PickupType type in System.Enum.GetValues(typeof(Globals.PickupType)))
        {
            // None gets no prefab, so every other enum value gets exactly one, under
            // Prefabs/Pickups/ plus its name.
            if (type != Globals.PickupType.None) pickups[type] = Pickup(type);
        }
        Crate(pickups);
        Enemy("Prefabs/Enemy", false, pickups[Globals.PickupType.Scrap]);
        Enemy("Prefabs/Animal", true, pickups[Globals.PickupType.Meat]);
        Flier();
        Bullet();
        Footprint();
        Menus();
    }

    /// <summary>A new prefab root, registered before anything is added so that it never runs.</summary>
    public static GameObject Asset(string path, bool ui = false)
    {
        // The name is the text after the last slash, so Prefabs/Pickups/Berry gives Berry. With no
        // slash, LastIndexOf returns -1 and the whole path is kept.
        var go = ui ? new GameObject(path.Substring(path.LastIndexOf('/') + 1), typeof(RectTransform)) : new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        Engine.RegisterResource(path, go);
        return go;
    }

    public static GameObject Child(GameObject parent, string name, float x = 0f, float y = 0f, int layer = 0, bool ui = false)
    {
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // worldPositionStays is false, so the position set next is local to the parent.
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, 0f);
        go.layer = layer;
        return go;
    }

    public static T Circle<T>(GameObject go, float radius, bool trigger = false) where T : Component
    {
        var c = go.AddComponent<CircleCollider2D>();
        c.radius = radius;
        c.isTrigger = trigger;
        // Returns the first T on the object, not necessarily the new collider. Callers pass
        // Collider2D and use the result only to reach its gameObject, so the next component lands
        // on the same child.
        return go.GetComponent<T>();
    }

    private static void Terrain(string path, float radius)
    {
        GameObject go = Asset(path);
        go.AddComponent<SpriteRenderer>();
        // A solid circle, not a trigger; water, rock and tree differ only in radius.
        Circle<Collider2D>(go, radius);
    }

    private static GameObject Pickup(Globals.PickupType type)
    {
        GameObject go = Asset("Prefabs/Pickups/" + type);
        go.layer = PickupLayer;
        go.AddComponent<SpriteRenderer>();
        Circle<Collider2D>(go, 0.5f, true);
        go.AddComponent<PickupItem>().Set("_pickupType", type).Set("_amount", Globals.GetPickupAmount(type));
        return go;
    }

    private static void Crate(Dictionary<Globals.PickupType, GameObject> pickups)
    {
        GameObject go = Asset("Prefabs/Crate");
        go.layer = CrateLayer;
        var box = go.AddComponent<BoxCollider2D>();
        GameObject active = Child(go, "Active");
        GameObject broken = Child(go, "Broken");
        broken.SetActive(false);
        active.AddComponent<SpriteRenderer>();
        broken.AddComponent<SpriteRenderer>();
        // The drop lists are built in step, with entry i of each describing one drop: PistolAmmo
        // with range (1, 3) and weight 0.5, Berry (1, 3) at 0.4, Scrap (1, 2) at 0.3, Health (1,
        // 2) at 0.1. A new drop therefore needs an entry in all three lists.
        Crate crate = go.AddComponent<Crate>()
            .Set("_activeDisplay", active).Set("_inactiveDisplay", broken).Set("_collider", box)
            .Set("_shadowCaster", go.AddComponent<ShadowCaster2D>())
            .Set("_dropItems", new List<GameObject> { pickups[Globals.PickupType.PistolAmmo], pickups[Globals.PickupType.Berry], pickups[Globals.PickupType.Scrap], pickups[Globals.PickupType.Health] })
            .Set("_dropAmounts", new List<IntRange> { new IntRange(1, 3), new IntRange(1, 3), new IntRange(1, 2), new IntRange(1, 2) })
            .Set("_dropItemsWeights", new List<float> { 0.5f, 0.4f, 0.3f, 0.1f });
        go.AddComponent<HitBox>().Set("_entity", crate);
    }

    /// <summary>A ground enemy, or with food set a food animal that flees.</summary>
    private static void Enemy(string path, bool food, GameObject drop)
    {
        GameObject go = Asset(path);
        go.AddComponent<Rigidbody2D>();
        var agent = go.AddComponent<NavMeshAgent>();
        var animator = go.AddComponent<Animator>();
        go.AddComponent<SpriteRenderer>();
        var hurtBoxes = new List<HurtBox>();
        // Only non-food enemies get a hurt box: a trigger of radius 0.6, offset 0.5 along x, on
        // EnemyHurtLayer. Animals keep an empty list.
        if (!food) hurtBoxes.Add(Circle<Collider2D>(Child(go, "HurtBox", 0.5f, 0f, EnemyHurtLayer), 0.6f, true).gameObject.AddComponent<HurtBox>());
        // Food animals start with 10 health and enemies with 20. Each drops the single prefab
        // passed in: Scrap for the enemy, Meat for the animal.
        AIController ai = go.AddComponent<AIController>()
            .Set("_animator", animator).Set("_navMeshAgent", agent).Set("_isFood", food)
            .Set("_attackDistance", 1.5f).Set("_health", food ? 10 : 20)
            .Set("_hurtBoxes", hurtBoxes).Set("_dropItems", new List<GameObject> { drop });
        Circle<Collider2D>(Child(go, "HitBox", 0f, 0f, EnemyLayer), 0.6f).gameObject.AddComponent<HitBox>().Set("_entity", ai);
    }

    /// <summary>
    /// Unlike Enemy, the flier gets no NavMeshAgent and always has one hurt box, at 0.4 along x
    /// with radius 0.5, plus a shorter attack distance of 1.2.
    /// </summary>
    private static void Flier()
    {
        GameObject go = Asset("Prefabs/Flier");
        go.AddComponent<Rigidbody2D>();
        var animator = go.AddComponent<Animator>();
        go.AddComponent<SpriteRenderer>();
        HurtBox hurtBox = Circle<Collider2D>(Child(go, "HurtBox", 0.4f, 0f, EnemyHurtLayer), 0.5f, true).gameObject.AddComponent<HurtBox>();
        AIFlierController ai = go.AddComponent<AIFlierController>()
            .Set("_animator", animator).Set("_attackDistance", 1.2f).Set("_hurtBoxes", new List<HurtBox> { hurtBox });
        Circle<Collider2D>(Child(go, "HitBox", 0f, 0f, EnemyLayer), 0.5f).gameObject.AddComponent<HitBox>().Set("_entity", ai);
    }

    private static void Bullet()
    {
        GameObject go = Asset("Prefabs/Bullet");
        go.AddComponent<TrailRenderer>();
        // The mask covers the player, pickup, trigger and both hurt-box layers: 2 + 8 + 16 + 32 +
        // 64 = 122. EnemyLayer, CrateLayer and layer 0 stay out of it.
        int ignore = (1 << PlayerLayer) | (1 << PickupLayer) | (1 << TriggerLayer) | (1 << PlayerHurtLayer) | (1 << EnemyHurtLayer);
        go.AddComponent<Bullet>().Set("_layersToIgnore", (LayerMask)ignore).Set("_bulletSpeed", 40f).Set("_lifeTime", 1f);
    }

    private static void Footprint()
    {
        GameObject go = Asset("Prefabs/Footprint");
        go.AddComponent<Footprint>().Set("_sprite", go.AddComponent<SpriteRenderer>());
    }

    // ---- UI ---------------------------------------------------------------------------------

    public static TMP_Text Text(GameObject parent, string name, string text, float x = 0f, float y = 0f)
    {
        TMP_Text t = Child(parent, name, x, y, 0, true).AddComponent<TMP_Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// The button object and its Label both carry the given name, which is what the console's
    /// button command matches. The listener hands target to onClick, so each lambda gets the menu
    /// or display it was built for.
    /// </summary>
    public static Button Button<T>(GameObject parent, string name, T target, System.Action<T> onClick, float x = 0f, float y = 0f) where T : Object
    {
        GameObject go = Child(parent, name, x, y, 0, true);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        button.onClick.AddListener(target, onClick);
        Text(go, "Label", name);
        return button;
    }

    private static void Menus()
    {
        // Buttons sit 100 apart in y. The console's button command clicks the first active match,
        // so names need to be unique only among objects that are active together.
        MainMenu main = Menu<MainMenu>("Play, customize or change options");
        Button(main.gameObject, "Play", main, m => m.OnPlayGame(), 0f, 100f);
        Button(main.gameObject, "Customize", main, m => m.OnCustomize(), 0f, 0f);
        Button(main.gameObject, "Options", main, m => m.OnOptionsPressed(), 0f, -100f);

        CombatMenu combat = Menu<CombatMenu>("Combat");
        // Start swaps to Gameplay through LevelManager. StartAdditive goes through
        // GameSceneManager, which Scenes sets up with Main as the master scene and Gameplay as the
        // game scene.
        Button(combat.gameObject, "Start", combat, m => LevelManager.Instance.LoadNextLevel("Gameplay"), 0f, 100f);
        Button(combat.gameObject, "StartAdditive", combat, m => GameSceneManager.Instance.GoToGameScene(), 0f, 0f);
        Back(combat);

        Back(Menu<CustomizeMenu>("Customize"));
        OptionsMenu options = Menu<OptionsMenu>("Options");
        options.Slider = Child(options.gameObject, "Slider", 0f, 0f, 0, true).AddComponent<Slider>();
        Back(options);

        UpgradeWeaponMenu weapons = Menu<UpgradeWeaponMenu>("Upgrades");
        var displays = new List<UpgradeDisplay>();
        // Rows start at y 200 and step down 150, giving 200, 50 and -100 for Visor, Intake and
        // Filter.
        float y = 200f;
        foreach (CharacterTuning.UpgradeType type in new[] { CharacterTuning.UpgradeType.Visor, CharacterTuning.UpgradeType.Intake, CharacterTuning.UpgradeType.Filter })
        {
            displays.Add(Upgrade(weapons.gameObject, type, y));
            y -= 150f;
        }
        weapons.Set("_upgradeDisplay", displays);
        Back(weapons);

        Back(Menu<UpgradeDynamiteMenu>("Dynamite"));
        Back(Menu<UpgradeWallMenu>("Walls"));

        PauseMenu pause = Menu<PauseMenu>("Paused");
        Button(pause.gameObject, "Resume", pause, m => m.OnResumePressed(), 0f, 50f);
        // Quit goes back to the menus: through GameSceneManager when the level was loaded beside them.
        Button(pause.gameObject, "Quit", pause, m =>
        {
            m.OnQuitPressed();
            if (UnityEngine.SceneManagement.SceneManager.GetSceneByName("Main").isLoaded) GameSceneManager.Instance.GoToMasterScene();
            else LevelManager.Instance.LoadNextLevel("Main");
        }, 0f, -50f);
    }

    private static T Menu<T>(string title) where T : Menu
    {
        // Registered as, for example, Menus/PauseMenu: the path Scenes loads and the type name
        // MenuManager.CreateInstance matches. The title sits at y 400 on a 1920 by 1080 rect.
        GameObject go = Asset("Menus/" + typeof(T).Name, true);
        ((RectTransform)go.transform).sizeDelta = new Vector2(1920f, 1080f);
        Text(go, "Title", title, 0f, 400f);
        return go.AddComponent<T>();
    }

    private static void Back(Menu menu)
    {
        // Back sits at (-800, 450) near the top-left corner and calls the menu's OnBackPressed,
        // the same call MenuManager makes on Escape.
        Button(menu.gameObject, "Back", menu, m => m.OnBackPressed(), -800f, 450f);
    }

    private static UpgradeDisplay Upgrade(GameObject menu, CharacterTuning.UpgradeType type, float y)
    {
        // Each row is named after its upgrade type. Its buy button is named Buy plus the type,
        // such as BuyVisor, and its Cost text starts empty.
        GameObject go = Child(menu, type.ToString(), 0f, y, 0, true);
        Text(go, "Name", type.ToString(), -400f);
        GameObject pips = Child(go, "Pips", 0f, 0f, 0, true);
        Image pip = Child(pips, "Pip", 0f, 0f, 0, true).AddComponent<Image>();
        UpgradeDisplay display = go.AddComponent<UpgradeDisplay>();
        display.Set("_upgradeType", type).Set("_levelItemContainer", pips).Set("_levelImage", pip).Set("_maxLevels", 3)
            .Set("_costDisplay", Text(go, "Cost", "", 300f))
            .Set("_upgradeButton", Button(go, "Buy" + type, display, d => d.OnPurchaseUpdate(), 400f));
        return display;
    }
}
