/*
 * Editor-created asset type with no fields, so its instances carry no data.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "ItemWebData", menuName = "Data/Item Web Data")]
public class ItemWebData : ScriptableObject
{
}
