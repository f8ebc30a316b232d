/*
 * Serializable level entry with experience, skill points and a level name.
 */
using System;
using DG.Tweening;
using Managers;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class PlayerLevel
{
    public float exp;
    public float skillPoints;
    public string levelName;
}
