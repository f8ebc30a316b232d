/*
 * Runs a travel menu between stations. A station calls ShowStations with its own name, which
 * rebuilds one button for each other station, opens the panel and puts the player in tablet mode.
 * Clicking a button stores that station's index and opens a confirmation panel whose confirm
 * button is enabled only if the money covers the travel fee. Confirm moves and turns the player to
 * that station's spawn point, charges the fee and closes the menu. Escape closes the confirmation
 * first, then the menu, and closing turns every station collider back on after 0.2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.SimpleLocalization.Scripts;
using Managers;
using UnityEngine;
using UnityEngine.UI;

public class StationManager : MonoBehaviour
{
    public static StationManager Instance;

    [SerializeField] private Transform player;
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private GameObject panel;
    [SerializeField] private Transform buttonsParent;
    [SerializeField] private GameObject buttonPrefab;
    [SerializeField] private GameObject confirmationPanel;
    [SerializeField] private Button confirmButton;
    [SerializeField] private float travelFee;
    [SerializeField] private List<StationController> stationControllers = new List<StationController>();

    private List<GameObject> buttons = new List<GameObject>();
    private int currentId;
    
    private void Awake() 
    {
        // When an Instance already exists, this copy destroys its whole GameObject.
        if(Instance == null) 
        {
            Instance = this;
        }
        else 
        {
            Destroy(gameObject);
            return;
        }
    }

    void Start()
    {
        // Replaces any serialized player with the transform of the PlayerController singleton.
        player = PlayerController.instance.transform;
    }

    private void Update()
    {
        if (!panel.activeSelf) return;
        
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (confirmationPanel.activeSelf)
            {
                Cancel();
                return;
            }
            
            CloseStations();
        }
    }

    public void ShowStations(string _name)
    {
        if (panel.activeSelf) return;
        
        // Buttons from the previous opening are destroyed first, so the list never holds
        // duplicates.
        foreach (var item in buttons)
        {
            Destroy(item);
        }
        
        buttons.Clear();
        
        foreach (var item in stationControllers)
        {
            if (item.StationName != _name)
            {
                var button = Instantiate(buttonPrefab, buttonsParent).GetComponent<Button>();
                buttons.Add(button.gameObject);
                button.image.sprite = item.Image;
                button.GetComponentInChildren<Text>().text = LocalizationManager.Localize(item.StationName);
                // The lambda captures the loop item and passes its index in stationControllers,
                // not its button position: with stations A, B and C opened from A, B's button
                // passes 1.
                button.onClick.AddListener(() => ChoseStation(stationControllers.IndexOf(item)));
            }
        }

        StartCoroutine(ForceScrollDown());
        panel.SetActive(true);
        MainCanvasManager.Instance.OpenEditSign();
        PlayerController.instance.Tablet(true);
    }

    public void CloseStations()
    {
        MainCanvasManager.Instance.EditSignClosed();
        PlayerController.instance.Tablet(false);
        Cancel();
        panel.SetActive(false);
        // The 0.2-second delay keeps the collider of the station that opened the menu off for a
        // moment after closing.
        Invoke("FixColliders", 0.2f);
    }

    public void ChoseStation(int id)
    {
        currentId = id;
        confirmButton.interactable = MoneyManager.Instance.GetMoney() >= travelFee;
        confirmationPanel.SetActive(true);
    }

    public void Confirm()
    {
        player.GetComponent<PlayerController>().SetPosition(stationControllers[currentId].SpawnPoint.position);
        player.transform.rotation = stationControllers[currentId].SpawnPoint.rotation;
        MoneyManager.Instance.MoneyDiscount(travelFee, false);
        CloseStations();
    }

    IEnumerator MovePlayer()
    {
        yield return null;
    }
    
    void FixColliders()
    {
        foreach (var item in stationControllers)
        {
            item.FixCollider();
        }
    }
    
    public void Cancel()
    {
        confirmationPanel.SetActive(false);
    }
    
    IEnumerator ForceScrollDown()
    {
        // Waits until the new buttons are laid out, then sets the horizontal position to 0, the
        // left end of the scroll view.
        yield return new WaitForEndOfFrame();
 
        Canvas.ForceUpdateCanvases ();
        scrollRect.horizontalNormalizedPosition = 0;
        Canvas.ForceUpdateCanvases ();
    }
}
