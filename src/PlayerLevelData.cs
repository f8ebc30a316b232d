/*
 * Editor-created asset holding an ordered list of PlayerLevel entries.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "PlayerLevelData", menuName = "Data/Player Level Data")]
public class PlayerLevelData : ScriptableObject
{
    public List<PlayerLevel> levels = new();
}
