/*
 * Simulates a seller haggling with random customer offers: each Space press draws an offer, then
 * accepts it, counters it or turns it down, and currentOffer holds the standing price between
 * presses.
 */
using UnityEngine;

public class AIBuyer : MonoBehaviour
{
    public int productPrice = 1000;
    private int currentOffer;
    private float negotiationChance = 0.5f;

    void Start()
    {
        // The standing offer opens at double the product price, 2000 for the default 1000, and
        // only moves down to an accepted or countered figure.
        currentOffer = productPrice * 2;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Negotiate();
        }
    }

    void Negotiate()
    {
        // Integer Random.Range leaves out the maximum, so with a price of 1000 the draw lies
        // between 1000 and 2999.
        int customerOffer = Random.Range(productPrice, productPrice * 3);
        Debug.Log("Teklif" + customerOffer);

        if (customerOffer <= currentOffer)
        {
            if (Random.value < negotiationChance)
            {
                Debug.Log("Teklifim kabul edilebilecek bir noktada. Pazarlık yapıyorum...");
                CounterOffer(customerOffer);
            }
            else
            {
                AcceptOffer(customerOffer);
            }
        }
        else
        {
            Debug.Log("Teklifim reddedildi. Yeni teklif bekleniyor...");
        }
    }

    void CounterOffer(int offer)
    {
        int counterOffer = Random.Range(offer, currentOffer);

        if (counterOffer <= currentOffer)
        {
            Debug.Log("Karşı teklif kabul edildi! Ürünü " + counterOffer + " dolara satıyorum.");
            currentOffer = counterOffer;
        }
        else
        {
            Debug.Log("Karşı teklif reddedildi. Teklifim geçerli.");
        }
    }

    void AcceptOffer(int offer)
    {
        Debug.Log("Teklifim kabul edildi! Ürünü " + offer + " dolara satıyorum.");
        currentOffer = offer;
    }
}
