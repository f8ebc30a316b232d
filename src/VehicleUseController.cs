using UnityEngine;

/// <summary>
/// On a car: its minimap icon, and the drive lock while the car is on sale.
/// </summary>
public class VehicleUseController : MonoBehaviour
{
    [SerializeField] private GameObject mapIcon;

    private car carController;

    private void Awake()
    {
        carController = GetComponent<car>();
    }

    public void ShowMapIcon()
    {
        mapIcon.SetActive(true);
    }

    public void CloseMapIcon()
    {
        mapIcon.SetActive(false);
    }

    /// <summary>
    /// A listed car can't be driven away until it is taken off sale.
    /// </summary>
    public void OnSale(bool check)
    {
        carController.enabled = !check;
    }
}
