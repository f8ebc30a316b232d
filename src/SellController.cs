/*
 * Holds public price fields for selling, defaulting price to 1800 and basePrice to 1000.
 */
using DG.Tweening;
using Random = UnityEngine.Random;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Assets.SimpleLocalization.Scripts;

public class SellController : MonoBehaviour
{
    public float currentPrice;
    public float price = 1800;
    public float basePrice = 1000;
}
