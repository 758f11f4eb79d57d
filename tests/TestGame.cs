/*
 * Boots the game for each test on a reset engine with a new temporary persistentDataPath, so no
 * test sees another's save. It clears SaveManager's static game field and registers prefabs and
 * scenes once per process. It then initialises tuning and the save before loading the start scene.
 * StartLevel also loads Gameplay and waits until the level is generated, while Find and Get give
 * tests access to active objects and private fields. Test parallelization is disabled for the
 * assembly.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the start does, on a fresh engine, with the save in a temporary folder.
/// </summary>
public static class TestGame
{
    /// <summary>
    /// Registration outlives Engine.Reset, so Register runs only on the first Start of the process.
    /// </summary>
    private static bool _registered;

    public static void Start(string scene = "Main")
    {
        Engine.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "survival-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Application.persistentDataPath);
        // Clearing the static game field makes SaveManager.Init start from the new empty folder
        // rather than from the previous test's state.
        typeof(SaveManager).GetField("game", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        if (!_registered)
        {
            Prefabs.Register();
            Scenes.Register();
            _registered = true;
        }
        Tuning.Init();
        SaveManager.Init();
        if (scene != null)
        {
            SceneManager.LoadScene(scene);
        }
    }

    /// <summary>Loads Gameplay through LevelManager and runs until the level is generated.</summary>
    public static PlayerController StartLevel()
    {
        Start();
        LevelManager.Instance.LoadNextLevel("Gameplay");
        Engine.Run(4f);
        Assert.True(LevelGenerator.Instance.IsLevelLoaded());
        return GameplayManager.Instance.GetPlayer();
    }

    /// <summary>
    /// Matches only objects active in the hierarchy, so an inactive object also yields null.
    /// </summary>
    public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);

    public static T Find<T>() where T : Component =>
        Engine.Objects.Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);

    public static T Get<T>(object target, string field)
    {
        // Walks up the base types because GetField with DeclaredOnly ignores private fields of
        // base classes; throws MissingFieldException if no type declares the field.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new MissingFieldException(field);
    }
}
