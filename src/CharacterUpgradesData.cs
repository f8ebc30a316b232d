/*
 * Editor-created asset of tuning values for character upgrades. The Range attributes limit only
 * the Inspector sliders, so the unannotated fields and the three quick-sell counts can take any
 * value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CharacterUpgradesData", menuName = "Data/Character Upgrades Data")]
public class CharacterUpgradesData : ScriptableObject
{
    [Range(0, 20)]
    public float alphaSeller = 5;
    [Range(0, 20)]
    public float bigTraderEnergy = 5;
    [Range(0, 30)]
    public float peopleLoseLessPatienceDown = 10;
    public float patienceUpgrade = 10;
    public int firstQuickSellCount = 5;
    public int secondQuickSellCount = 10;
    public int thirdQuickSellCount = 15;

    [Range(0, 10)]
    public float valueablePersonProfit = 5;
}
