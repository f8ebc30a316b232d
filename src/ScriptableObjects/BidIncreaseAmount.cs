using System;

namespace ScriptableObjects
{
    /// <summary>
    /// One step of the bid increase table: from Threshold up, a raise adds Amount.
    /// </summary>
    [Serializable]
    public struct BidIncreaseAmount
    {
        public float Threshold;
        public float Amount;
    }
}
