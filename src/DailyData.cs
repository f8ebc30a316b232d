/*
 * Plain serializable containers for one day's earning and spending, plus a random price value with
 * a text description.
 */
using UnityEngine;

[System.Serializable]
public class DailyData
{
    public float earning;
    public float spending;
    public DailyRandomPrice dailyRandom;
}
[System.Serializable]
public class DailyRandomPrice
{
    public float value;
    public string description = "";
}
