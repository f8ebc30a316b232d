/*
 * Marks one travel station by exposing its spawn point, sprite and name. It turns off its own
 * collider while StationManager shows the station list, and StationManager turns the collider back
 * on through FixCollider.
 */
using UnityEngine;

public class StationController : MonoBehaviour
{
    [SerializeField] private Transform spawnPoint;
    [SerializeField] private Sprite image;
    [SerializeField] private string stationName;

    public Transform SpawnPoint { get => spawnPoint; }
    public Sprite Image { get => image; }
    public string StationName { get => stationName; }
    private Collider collider;

    private void Awake()
    {
        collider = GetComponent<Collider>();
    }

    public void ShowStations()
    {
        collider.enabled = false;
        StationManager.Instance.ShowStations(stationName);
    }
    
    public void FixCollider()
    {
        collider.enabled = true;
    }
}
