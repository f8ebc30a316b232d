using Managers;
using UnityEngine;

/// <summary>
/// Opens the car chat when the player talks to a buyer waiting at a car: the haggle camera looks
/// at the buyer from beside the car, and the player is held with the cursor free until the chat is
/// closed.
/// </summary>
public class CarSaleTradeManager : MonoBehaviour
{
    public static CarSaleTradeManager Instance;

    [SerializeField] private GameObject haggleCanvas;
    [SerializeField] private GameObject haggleCam;
    [SerializeField] private CarSaleMessagePageController messagePageController;

    [SerializeField] private float camHeight = 1.6f;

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

        haggleCanvas.SetActive(false);
        haggleCam.SetActive(false);
    }

    public void StartHaggle(Vector3 carPos, Transform npcPoint, float price, float basePrice, CustomerData customerData, Item carData, CarSaleNpcController npc)
    {
        // Halfway from the car to the buyer, at eye height.
        haggleCam.transform.position = Vector3.Lerp(carPos, npcPoint.position, 0.5f) + Vector3.up * camHeight;
        haggleCam.transform.LookAt(npcPoint.position + Vector3.up * camHeight);
        haggleCam.SetActive(true);

        haggleCanvas.SetActive(true);
        PlayerController.instance.Trading();

        messagePageController.StartHaggle(price, basePrice, customerData, carData, npc);
    }

    /// <summary>
    /// The chat's close button.
    /// </summary>
    public void FinishHaggle()
    {
        haggleCanvas.SetActive(false);
        haggleCam.SetActive(false);
        PlayerController.instance.FinishTrade();
    }
}
