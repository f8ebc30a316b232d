/*
 * Serializable skill description with a name, text, cost and sprites for its default, inactive and
 * active looks.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SkillProperties
{
    public string skillName;
    public string skillDescription;
    public Sprite skillImage;
    public int skillCost;
    public Sprite skillInactiveImage;
    public Sprite skillActiveImage;
}
