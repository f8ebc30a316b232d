/*
 * Serializable pair of an active flag and its list of UI buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Skill
{
    public bool isActive;
    public List<Button> skills = new List<Button>();
}
