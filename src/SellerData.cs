/*
 * Editor-created asset pairing a Seller record with a dialogue set; Clone returns a shallow copy
 * of the asset object.
 */
using Managers;
using UnityEngine;

[CreateAssetMenu(fileName = "SellerData", menuName = "Data/Seler Data")]
public class SellerData : ScriptableObject
{
    public Seller data = new Seller(true);

    public SellerData Clone()
    {
        return (SellerData)MemberwiseClone();
    }

    public DialogueData dialogueData;
}
