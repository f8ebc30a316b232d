/*
 * One NPC bidder whose tenacity is drawn once between the given bounds. Each IsBidding call rolls
 * whether it raises, rolls a new speed and records the amount offered.
 */
using UnityEngine;

namespace Storage
{
    public class BidderData
    {
        public float BidSpeed => _bidSpeed;
        public float BidAmount => _bidAmount;
        
        public string bidderName;
        private float _bidTenacity;
        private float _bidSpeed;
        public Sprite bidderImage;
        public GameObject npc;
        public BidderNpcController npcController;
        private float _bidAmount;


        public BidderData(float minBidTenacity, float maxBidTenacity)
        {
            _bidTenacity = Random.Range(minBidTenacity, maxBidTenacity);
            _bidSpeed = 0;
        }

        public bool IsBidding(float ratio, float bidAmount)
        {
            _bidAmount = bidAmount;
            // The chance is (1 - ratio)^3 times tenacity, so ratio 0.5 with tenacity 0.8 gives
            // 0.1. At ratio 1 or above the bidder never bids.
            bool bid = Mathf.Pow(1 - ratio, 3) * _bidTenacity > Random.Range(0f, 1f);
            _bidSpeed = Random.Range(0.3f, 1f);

            return bid;
        }
    }
}
