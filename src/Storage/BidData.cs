/*
 * Runs one storage auction. The constructor prices the lot from the storage's value and creates
 * four NPC bidders. The current price then climbs through Bid1x, Bid2x and Bid, while CheckBidders
 * asks the other bidders whether they will raise. BidDone ends the sale and opens the storage only
 * when the player won. Prices come from StorageData.StorageValue, so a skill that lowers that
 * value also lowers the start and quick-buy prices.
 */
using Managers;
using ScriptableObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Storage
{
    public class BidData
    {
        public StorageZone Zone => _zone;
        public int StorageDataId => _storageData.Id;
        public float StartValue => _startValue;
        public float CurrentValue => _currentValue;
        /// <summary>
        /// The step is recomputed from the current price on every read, so it grows or shrinks
        /// after each bid.
        /// </summary>
        public float Bix1XValue => _bidIncreaseAmountHolder.IncreaseAmount(_currentValue);
        public float QuickBuyValue => quickBuyValue;
        public bool IsBidDone => _storageData.BidDone;
        private StorageData _storageData;
        private StorageZone _zone;
        private float _startValue;
        private float _currentValue;
        private float quickBuyValue;
        private BidIncreaseAmountHolder _bidIncreaseAmountHolder;

        private List<BidderData> _bidderDataContainer = new List<BidderData>();

        public BidData(StorageData storageData, BidIncreaseAmountHolder bidIncreaseAmountHolder,
            float startValueRatio = 40)
        {
            _bidIncreaseAmountHolder = bidIncreaseAmountHolder;
            _bidderDataContainer = GenerateBidderList();
            _storageData = storageData;
            _zone = storageData.StorageZone;
            // With the default ratio of 40 and a storage value of 1000, bidding opens at 400,
            // while quick-buy stays at the full 1000.
            _startValue = _storageData.StorageValue() * startValueRatio / 100;
            _currentValue = _startValue;
            quickBuyValue = _storageData.StorageValue();
        }

        private List<BidderData> GenerateBidderList(int bidderCount = 4)
        {
            var bidderDataContainers = new List<BidderData>();
            for (int i = 0; i < bidderCount; i++)
            {
                var bidderData = new BidderData(0.5f, 1);
                bidderDataContainers.Add(bidderData);
            }

            return bidderDataContainers;
        }

        public List<BidderData> GetBidders()
        {
            return _bidderDataContainer.ToList();
        }

        /// <summary>
        /// Works in two passes. Every bidder except the current leader is first offered a double
        /// step, and those who decline are then offered a single step. The willing bidder with the
        /// lowest freshly rolled BidSpeed wins, and null means nobody raises. Each chosen bidder's
        /// BidAmount holds the step it agreed to.
        /// </summary>
        public BidderData CheckBidders(BidderData currentBidderData)
        {
            var bid1x = Bix1XValue;
            // The ratio places the resulting price between the start and the full value. With
            // start 400, value 1000, current 400 and step 50, the double step gives 100/600 ≈ 0.17
            // and the single step gives 50/600 ≈ 0.08.
            var normalizedValue = (_currentValue + bid1x * 2 - _startValue) / (_storageData.StorageValue() - _startValue);
            List<BidderData> bidders = new();
            var tempBidders = _bidderDataContainer.Where(b => b != currentBidderData).ToList();

            foreach (var tempBidder in tempBidders)
            {
                if (!tempBidder.IsBidding(normalizedValue, bid1x * 2))
                    continue;
                bidders.Add(tempBidder);
            }

            normalizedValue = (_currentValue + bid1x - _startValue) / (_storageData.StorageValue() - _startValue);
            foreach (var tempBidder in tempBidders.Where(b => !bidders.Contains(b)))
            {
                if (!tempBidder.IsBidding(normalizedValue, bid1x))
                    continue;
                bidders.Add(tempBidder);
            }

            return bidders.OrderBy(b => b.BidSpeed).FirstOrDefault();
        }

        public void Bid1x()
        {
            _currentValue += Bix1XValue;
        }

        public void Bid2x()
        {
            _currentValue += Bix1XValue * 2;
        }

        public void Bid(float value)
        {
            _currentValue += value;
        }

        public void PlayerPurchased()
        {
            _storageData.OpenStorage();
        }

        /// <summary>
        /// The storage is opened before the outcome is stored, and the auction is marked done
        /// either way.
        /// </summary>
        public void BidDone(bool isPlayerPurchased)
        {
            if (isPlayerPurchased)
            {
                PlayerPurchased();
            }

            _storageData.SetBidDone(isPlayerPurchased);
        }
    }
}
