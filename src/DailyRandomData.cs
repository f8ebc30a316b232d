/*
 * Unity asset holding the list of random daily entries the daily report draws from.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName ="DailyRandomData", menuName ="Data/Daily Random Data")]
public class DailyRandomData : ScriptableObject
{
    public List<DailyRandomPrice> dailyRandomPrices = new List<DailyRandomPrice>();
}
