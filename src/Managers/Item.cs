/*
 * Serializable item record holding catalog fields, prices, a placement pose, and scan and purchase
 * flags.
 */
using UnityEngine;

namespace Managers
{
    [System.Serializable]
    public class Item
    {
        public int id;

        public int saleAreaId;
        public string title;
        public string name;
        public Rarity rarity;
        public ItemType itemType;
        public SituationType situationType;
        public Sprite img;
        public string description;
        
        public float basePrice;
        public float price;
        public ItemState state = ItemState.FarFromGarrage;

        public Vector3 pos;

        public Vector3 rot;
        public bool isScanned;
        public bool isPurchased;

        /// <summary>
        /// Shallow copy: value fields and the Vector3s are copied, while the Sprite and the strings
        /// remain shared references.
        /// </summary>
        public Item Clone() => (Item)this.MemberwiseClone();
    }
}
