using UnityEngine;

/// <summary>
/// Loads four tuning assets from the Resources folder and exposes them statically. Each property is
/// null until Init runs, and stays null if its asset is missing. Init must run before code such as
/// ModalUser's high-score limit reads them.
/// </summary>
public static class Tuning
{
    public static GameTuning _game { get; private set; }
    public static EnvironmentTuning _environment { get; private set; }
    public static EnemyTuning _enemy { get; private set; }
    public static CharacterTuning _character { get; private set; }

    public static void Init()
    {
        _game = Resources.Load<GameTuning>("Tuning/GameTuning");
        _environment = Resources.Load<EnvironmentTuning>("Tuning/EnvironmentTuning");
        _enemy = Resources.Load<EnemyTuning>("Tuning/EnemyTuning");
        _character = Resources.Load<CharacterTuning>("Tuning/CharacterTuning");
    }
}
