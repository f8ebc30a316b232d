using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the skill upgrade values; which skills are unlocked is read from gameData, and the skill
/// page's buttons buy them with skill points.
/// </summary>
public class SkillManager : MonoBehaviour
{
    public static SkillManager Instance;

    public CharacterUpgradesData characterUpgradesData;
    public TradeUpgradesData tradeUpgradesData;

    [SerializeField] private GameData gameData;
    [SerializeField] private SkillData skillData;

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

    /// <summary>
    /// A skill button's OnClick: buys character skill index for its skillCost points.
    /// </summary>
    public void BuyCharacterSkill(int index)
    {
        BuySkill(gameData.charackterSkills, index, skillData.characterSkills[index].skillCost);
    }

    public void BuyTradeSkill(int index)
    {
        BuySkill(gameData.tradeSkills, index, skillData.tradeSkills[index].skillCost);
    }

    // A skill already active is not bought again; too few points are refused with a notice.
    private void BuySkill(List<bool> skills, int index, int cost)
    {
        if (skills[index])
            return;

        if (gameData.skillPoints < cost)
        {
            NotificationController.instance.SetNotification("NoSkillPoint");
            return;
        }

        gameData.skillPoints -= cost;
        skills[index] = true;
    }
}
