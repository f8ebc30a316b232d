using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The town's points for walking characters: spawn points where car buyers appear, and the
/// pedestrians' walking points (waypoints).
/// </summary>
public class NpcSpawner : MonoBehaviour
{
    public static NpcSpawner Instance;

    [SerializeField] private List<Transform> spawnPoints = new List<Transform>();
    [SerializeField] private List<Transform> walkingPoints = new List<Transform>();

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

    public Vector3 GetRandomSpawnPoint(float distance, Vector3 position)
    {
        return GetRandomPoint(spawnPoints, distance, position).position;
    }

    public Transform GetRandomWalkingPosition(float distance, Vector3 position)
    {
        return GetRandomPoint(walkingPoints, distance, position);
    }

    /// <summary>
    /// A random point within distance of position; with none that near, the nearest point.
    /// </summary>
    private Transform GetRandomPoint(List<Transform> points, float distance, Vector3 position)
    {
        var nearPoints = points.Where(x => Vector3.Distance(x.position, position) <= distance).ToList();

        if (nearPoints.Count == 0)
        {
            return points.OrderBy(x => Vector3.Distance(x.position, position)).First();
        }

        return nearPoints[Random.Range(0, nearPoints.Count)];
    }
}
