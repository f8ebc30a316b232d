/*
 * Editor-created asset holding two lists of SkillProperties, one for character skills and one for
 * trade skills.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SkillData", menuName = "Data/Skill Data")]
public class SkillData : ScriptableObject
{
    public List<SkillProperties> characterSkills = new List<SkillProperties>();
    public List<SkillProperties> tradeSkills = new List<SkillProperties>();
}
