/*
 * Returns the bid increment for a current bid from a list of threshold/amount steps, using the
 * amount of the highest threshold that is not above the bid.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ScriptableObjects
{
    [CreateAssetMenu(fileName = "BidIncreaseAmountHolder", menuName = "Storage/BidIncreaseAmountHolder")]
    public class BidIncreaseAmountHolder : ScriptableObject
    {
        [SerializeField] private List<BidIncreaseAmount> bidIncreaseAmounts;

        public float IncreaseAmount(float currentValue)
        {
            float increaseAmount = 0;
            // The serialized list is sorted in place on every call, so the asset order does not
            // matter. With steps 0→5 and 100→10, a bid of 50 gives 5, 150 gives 10, and any bid
            // below the lowest threshold gives 0.
            bidIncreaseAmounts = bidIncreaseAmounts.OrderBy(b => b.Threshold).ToList();
            foreach (var b in bidIncreaseAmounts)
            {
                if (currentValue < b.Threshold)
                {
                    return increaseAmount;
                }

                increaseAmount = b.Amount;
            }

            return increaseAmount;
        }
    }
}
