/*
 * Serializable tutorial entry holding a point flag and the object it uses.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class TutorialItem
{
    public bool isPoint;
    public GameObject tutorialObject;
}
