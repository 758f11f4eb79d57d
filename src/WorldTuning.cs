/*
 * Asset grouping level tuning assets into one ordered list.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Tuning/World", fileName = "New World Tuning")]
public class WorldTuning : ScriptableObject
{
    public List<LevelTuning> _levels = new();
}
