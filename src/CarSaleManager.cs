using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Car sale settings shared by the sale areas: the buyers' price cap by rarity, the buyer pace and
/// the buyer prefabs.
/// </summary>
public class CarSaleManager : MonoBehaviour
{
    public static CarSaleManager Instance;

    [Header("Price Multipliers")]
    public List<float> priceMultipliers = new List<float>();

    [Header("Timer settings for buyers")]
    [SerializeField] private float minNpcSpawnTime = 10f;
    [SerializeField] private float maxNpcSpawnTime = 20f;

    [SerializeField] private List<GameObject> npcs = new List<GameObject>();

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
    /// The wait grows with the price against the base price, e.g. twice the base price waits twice
    /// as long. A price of zero is unset and counts as the base price, as the sign shows it.
    /// </summary>
    public float GetNpcSpawnTime(float price, float basePrice)
    {
        if (price == 0)
        {
            price = basePrice;
        }

        return Random.Range(minNpcSpawnTime, maxNpcSpawnTime) * price / basePrice;
    }

    public GameObject GetAnNpc()
    {
        return npcs[Random.Range(0, npcs.Count)];
    }
}
