/*
 * Editor-created asset pairing a Seller record, built with the true argument, with a portrait, a
 * name and a dialogue set.
 */
using Managers;
using UnityEngine;

[CreateAssetMenu(fileName = "CustomerData", menuName = "Data/Customer Data")]
public class CustomerData : ScriptableObject
{
    public Seller data = new Seller(true);

    public Sprite profileImage;
    public string customerName;

    public DialogueData dialogueData;
}
