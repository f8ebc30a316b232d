/*
 * Editor-created asset listing upgrade prices for the repair tool and for the scanner tool.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ToolsData", menuName = "Data/Tools Data")]
public class ToolsData : ScriptableObject
{
    public List<float> repairToolUpgradePrices = new List<float>();
    public List<float> scannerToolUpgradePrices = new List<float>();
}
