/*
 * Runs the for-sale sign of one car sale area. It shows the car's name, description and asking
 * price, lets the player edit them through a sign camera and the main canvas, and lists or unlists
 * the car with the area controller. EditSign opens editing and BackSign closes it; the editing
 * flag both blocks reopening and enables Escape in Update. OnSale lists or unlists from the typed
 * price, but stops with a warning when the car is one of three named cars and at most one car is
 * owned; Accept lists from that warning without the check. Listing stores the price, title and
 * description on the car's Item data and locks the fields.
 */
using Assets.SimpleLocalization.Scripts;
using Managers;
using UnityEngine;
using UnityEngine.UI;

public class CarSaleSignController : MonoBehaviour
{
    [SerializeField] private CarSaleAreaController carSaleAreaController;
    [SerializeField] private GameObject signCam;
    [SerializeField] private GameObject warningUi;
    [SerializeField] private GameObject signCanvas;
    [SerializeField] private GameObject onSaleText;

    [SerializeField] private InputField nameText;
    [SerializeField] private InputField descriptionText;
    [SerializeField] private InputField signText;

    [SerializeField] private Button onSaleButton;
    [SerializeField] private Button removeFromSaleButton;
    [SerializeField] private Button backButton;
    public Item carData;
    
    private bool editing;
    private bool onSale;
    
    // Start is called before the first frame update
    void Start()
    {
        // Start runs BackSign so the camera, buttons and canvas begin closed and the sign shows
        // the current car.
        BackSign();
    }

    public void ShowSaleSign()
    {
        carData = carSaleAreaController._car.GetComponent<CarIdentifier>().itemData;
        // A set price wins over the base price, and zero falls back to it. The format keeps at
        // most one decimal, so 1234.56 shows as "$1234.6" and 1500 as "$1500".
        signText.text = "$" + (carData.price!=0?carData.price:carData.basePrice).ToString("0.#");
        descriptionText.text = LocalizationManager.Localize(carData.description);
        // A blank or single-space title counts as unset, and the localized car name is shown
        // instead.
        if (carData.title == "" || carData.title == " ")
        {
            nameText.text = LocalizationManager.Localize(carData.name);
        }
        else
        {
            nameText.text = carData.title;
        }
    }

    public void EditSign()
    {
        // Nothing opens while a session is open, within 0.2 s of closing, or while the game is
        // paused with a zero frame time.
        if (editing || Time.deltaTime == 0)
        {
            return;
        }

        signText.text = "0";
        signText.contentType = InputField.ContentType.DecimalNumber;

        signCam.SetActive(true);
        editing = true;
        ShowSaleSign();
        MainCanvasManager.Instance.OpenEditSign();
        PlayerController.instance.Tablet(true);

        onSaleButton.gameObject.SetActive(!onSale);
        removeFromSaleButton.gameObject.SetActive(onSale);
        backButton.gameObject.SetActive(true);
        
        // A listed car's fields are read-only, so the player can only remove it from sale.
        signText.readOnly = onSale;
        nameText.readOnly = onSale;
        descriptionText.readOnly = onSale;
        if (!onSale)
        {
            signText.ActivateInputField();
        }

    }
    
    public void BackSign()
    {
        signCam.SetActive(false);
        
        PlayerController.instance.Tablet(false);
        
        onSaleButton.gameObject.SetActive(false);
        removeFromSaleButton.gameObject.SetActive(false);
        backButton.gameObject.SetActive(false);
        
        signText.readOnly = true;
        MainCanvasManager.Instance.EditSignClosed();

        signText.contentType = InputField.ContentType.Standard;

        ShowSaleSign();

        warningUi.SetActive(false);
        
        // editing is cleared only after 0.2 s, so the click or key that closed the sign can't
        // reopen it at once.
        Invoke(nameof(ChangeEditing),0.2f);
    }

    void ChangeEditing()
    {
        editing = false;
    }
    

    public void OnSale(bool check)
    {
        if (carData.name == "Car0" || carData.name == "Car1" || carData.name == "Car2")
        {
            // With one of those three cars and at most one car owned, listing is stopped and the
            // warning is shown; unlisting is never stopped here.
            if (VehicleManager.Instance.GetCarCount()<=1 & check)
            {
                warningUi.SetActive(true);
                return;
            }
        }
        
        // An empty price field, or a lone sign or point, gives zero, which the sign later shows as
        // the base price.
        float value = 0;
        if (signText.text != string.Empty)
        {
            float.TryParse(signText.text, out value);
        }
        
        // The title is stored only when the name field differs from the localized default name, so
        // an untouched name leaves the title as it was.
        if (nameText.text != LocalizationManager.Localize(carData.name))
        {
            carData.title = nameText.text;
        }

        // Unlisting leaves the stored price untouched, although the typed value is still passed to
        // the area controller.
        if (check)
        {
            carData.price = value;
        }
        
        carSaleAreaController.CarOnSale(check, value);
        onSale = check;

        onSaleText.SetActive(check);
        onSaleButton.gameObject.SetActive(!check);
        removeFromSaleButton.gameObject.SetActive(check);
        
        signText.readOnly = check;
        nameText.readOnly = check;
        descriptionText.readOnly = check;

        carData.description = descriptionText.text;

        // Listing closes the sign; unlisting keeps it open with the price field focused for a new
        // price.
        if (check)
        {
            BackSign();
        }
        else
        {
            signText.ActivateInputField();
        }
    }

    /// <summary>
    /// Lists the car after the warning is shown, skipping the owned car check in OnSale; a car
    /// saved on sale is listed again this way, from the sign's "$" price.
    /// </summary>
    public void Accept()
    {
        bool check = true;
        
        float value = 0;
        warningUi.SetActive(false);
        
        if (signText.text != string.Empty)
        {
            // Dropping a leading "$" lets the shown price parse, so "$1500" becomes 1500, while
            // "$" alone or other text leaves the value at 0.
            float.TryParse(signText.text.TrimStart('$'), out value);
        }
        
        if (nameText.text != LocalizationManager.Localize(carData.name))
        {
            carData.title = nameText.text;
        }

        if (check)
        {
            carData.price = value;
        }
        
        carSaleAreaController.CarOnSale(check, value);
        onSale = check;

        onSaleText.SetActive(check);
        onSaleButton.gameObject.SetActive(!check);
        removeFromSaleButton.gameObject.SetActive(check);
        
        signText.readOnly = check;
        nameText.readOnly = check;
        descriptionText.readOnly = check;

        carData.description = descriptionText.text;

        if (check)
        {
            BackSign();
        }
        else
        {
            signText.ActivateInputField();
        }
    }

    public void OnValueChange()
    {
        // The list button is usable only while the price field holds any text.
        if (signText.text != string.Empty)
        {
            onSaleButton.interactable = true;
        }
        else
        {
            onSaleButton.interactable = false;
        }
    }

    public void UnUsable()
    {
        // UnUsable and Usable set the editing flag from outside: while it is set, EditSign does
        // nothing and Escape runs BackSign.
        editing = true;
    }

    public void Usable()
    {
        editing = false;
    }

    private void Update()
    {
        if (!editing)
        {
            return;
        }
        
        // A zero frame time, as when the game is paused, means Escape is ignored.
        if (Time.deltaTime == 0)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackSign();
        }
    }
}
