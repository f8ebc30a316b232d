/*
 * Trigger volume for objects on layer 6 that carry a StorableObject. It first tries to quick-sell
 * the item's data and destroys the object only if that sale returns false.
 */
using Storage;
using UnityEngine;

public class ItemDestroyerForFallenObjects : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 6)
        {
            other.TryGetComponent(out StorableObject storableObject);
            if (storableObject != null)
            {
                if (!PersonalStorage.Instance.QuickSell(storableObject.ItemData))
                {
                    storableObject.DestroyObject();
                }
            }
        }
    }
}
