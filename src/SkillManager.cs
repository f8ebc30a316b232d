using UnityEngine;

/// <summary>
/// Holds the skill upgrade values; which skills are unlocked is read from gameData.
/// </summary>
public class SkillManager : MonoBehaviour
{
    public static SkillManager Instance;

    public CharacterUpgradesData characterUpgradesData;
    public TradeUpgradesData tradeUpgradesData;

    [SerializeField] private GameData gameData;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The day's quick sells: the highest quick sell skill unlocked (character skills 4, 5 and 6)
    /// sets the count, none gives zero.
    /// </summary>
    public int GetQuickSellCount()
    {
        if (gameData.charackterSkills[6])
            return characterUpgradesData.thirdQuickSellCount;
        if (gameData.charackterSkills[5])
            return characterUpgradesData.secondQuickSellCount;
        if (gameData.charackterSkills[4])
            return characterUpgradesData.firstQuickSellCount;

        return 0;
    }
}
