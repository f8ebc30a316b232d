/*
 * Plain serializable data classes with no behaviour: waypoint links with optional crosswalks, an
 * auction plan that pairs a time vector with a storage id, and a car's saved name, pose, purchase
 * flag and item.
 */
using System.Collections.Generic;
using Managers;
using UnityEngine;

[System.Serializable]
public class NpcWayPoint
{
    public Transform forward;
    public Transform backward;
    public bool hasCrosswalk;
    
    public List<Transform> crosswalks = new List<Transform>();
}

[System.Serializable]
public class AuctionPlan
{
    public Vector2 _time;
    public int _storageId;

    public AuctionPlan(Vector2 time, int storageId)
    {
        _time = time;
        _storageId = storageId;
    }
}

[System.Serializable]
public class CarSaveData
{
    public string name;

    public Vector3 pos;
    public Vector3 rot;
    public bool isPurchased;
    public Item itemData;
}
