/*
 * Swaps which collider is live: when a junk collider is set, this object's collider starts off.
 * One second after Start, the junk body turns kinematic, its collider goes off and this one comes
 * on. ShowCar then shows the map icon, re-enables the junk collider and hides this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarMystBlankedController : MonoBehaviour
{
    [SerializeField]
    VehicleUseController vehicleUseController;

    [SerializeField]
    Collider junkCollider;

    private void Awake()
    {
        if(junkCollider)
        {
            GetComponent<Collider>().enabled = false;
        }
    }

    IEnumerator Start()
    {
        yield return new WaitForSeconds(1f);

        if (junkCollider)
        {
            junkCollider.GetComponent<Rigidbody>().isKinematic = true;

            junkCollider.enabled = false;

            GetComponent<Collider>().enabled = true;
        }
    }

    public void ShowCar()
    {
        if(vehicleUseController)
        {
            vehicleUseController.ShowMapIcon();
        }

        if (junkCollider)
        {
            junkCollider.enabled = true;
        }

        gameObject.SetActive(false);
    }    
}
