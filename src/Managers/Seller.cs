/*
 * Serializable seller traits, each on a 0–100 scale shown as inspector sliders.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Managers
{
    [System.Serializable]
    public class Seller
    {
        [Range(0, 100)] public float generosity = 50;
        [Range(0, 100)] public float maxPatiencePriceDown = 50;
        [Range(0, 100)] public float patience = 50;

        /// <summary>
        /// By default all three traits are drawn uniformly from 0 to 100; passing false keeps the
        /// defaults of 50.
        /// </summary>
        public Seller(bool randomizeValues = true)
        {
            if (randomizeValues)
            {
                generosity = UnityEngine.Random.Range(0f, 100f);
                maxPatiencePriceDown = UnityEngine.Random.Range(0f, 100f);
                patience = UnityEngine.Random.Range(0f, 100f);
            }
        }
    }
}
