using Managers;
using Storage;
using UnityEngine;

namespace YardSale
{
    /// <summary>
    /// One place on a yard sale table: it holds an item locked at its price until the player
    /// grabs it and can pay.
    /// </summary>
    public class YardSaleSlot : MonoBehaviour
    {
        [SerializeField] private StoringPriority storingPriority;
        [SerializeField] private Renderer slotRenderer;

        private SellerData _sellerData;
        private float _price;

        public StoringPriority StoringPriority => storingPriority;

        public float Price => _price;

        public void Init(SellerData sellerData)
        {
            _sellerData = sellerData;
        }

        public BoundsData GetBoundsData() => Helpers.GetBoundsData(slotRenderer);

        public void SetStorableObject(StorableObject storableObject, float price)
        {
            _price = price;

            storableObject.StoreObject(BuyObject, this);
        }

        /// <summary>
        /// Runs on every grab of the locked item; the item stays locked while the player cannot
        /// pay.
        /// </summary>
        private bool BuyObject(StorableObject storableObject)
        {
            if (MoneyManager.Instance.GetMoney() < _price)
            {
                NotificationController.instance.SetNotification("NoMoney");
                return false;
            }

            MoneyManager.Instance.MoneyDiscount(_price);
            storableObject.ObjectPurchased();

            var expData = LevelManager.instance.expData;
            float exp = storableObject.ItemData.rarity switch
            {
                Rarity.Rare => expData.yardSaleRareExp,
                Rarity.Epic => expData.yardSaleEpicExp,
                Rarity.Legendary => expData.yardSaleLegandaryExp,
                _ => expData.yardSaleCommonExp
            };
            LevelManager.instance.ExpEarned("Bought" + storableObject.ItemData.rarity + "Item", exp);

            return true;
        }
    }
}
