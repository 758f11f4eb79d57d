using System;
using System.IO;
using UnityEngine;

[System.Serializable]
public class GameState
{
    public StatState Stats;
    public CharacterState Characters;

    public void Create()
    {
        Stats = new StatState();
        Characters = new CharacterState();
    }

    public void Validate()
    {
        Characters.Validate();
    }
}

/// <summary>
/// Holds the single in-memory game state and writes it as indented JSON to game.json in the
/// persistent data path.
/// </summary>
public class SaveManager
{
    private static GameState game = null;

    static string GetFullFilePath()
    {
        return Application.persistentDataPath + "/game.json";
    }

    public static bool IsInitialized()
    {
        return game != null;
    }

    /// <summary>
    /// Only creates a state when none is loaded, but the modal Init still runs and resets the stats
    /// on whatever state is present.
    /// </summary>
    public static void Init()
    {
        //Start a new game with no previous data
        if (game == null)
        {
            game = new GameState();
            game.Create();
        }

        // Init modals
        ModalUser.Init(game);
        ModalCharacter.Init(game);
    }

    public static void Save()
    {
        string jsonString = JsonUtility.ToJson(game, true);
        // Overwrites the whole file on every call, and coin changes call it each time.
        File.WriteAllText(GetFullFilePath(), jsonString);
    }

    public static bool Load()
    {
        string gamePath = GetFullFilePath();

        //Load game data
        if (File.Exists(gamePath))
        {
            string jsonString = File.ReadAllText(gamePath);
            // Replaces the state fully; Validate fixes up the character data before the modals see
            // it. A file that holds no state, such as an empty one, counts as no save.
            GameState loaded = JsonUtility.FromJson<GameState>(jsonString);
            if (loaded == null)
            {
                return false;
            }
            game = loaded;
            game.Validate();

            // Load modals
            ModalUser.Load(game);
            ModalCharacter.Load(game);
            return true;
        }

        // With no file, the existing state is left as it is.
        return false;
    }

    public static bool HasSaveGame()
    {
        return File.Exists(GetFullFilePath());
    }
}
