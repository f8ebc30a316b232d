/*
 * An asset that hands out candy types from a finite pool, refilled one batch at a time. The ratios
 * become running totals. Each refill draws 1250 types: it picks a uniform value up to the total
 * and takes the first entry whose running total reaches it, then adds 7 candy5x, 6 candy10x and 5
 * candy20x. GetARandomCandyType removes one pool entry at random and refills when the pool is
 * empty, so over a batch the mix follows the ratios. Init empties the pool and recomputes the
 * totals, so edited ratios apply from the next refill.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Computer.Games.ScriptableObjects
{
    [CreateAssetMenu(fileName = "CandyRatios", menuName = "Games/CandyGame/CandyRatios", order = 0)]
    public class CandyRatios : ScriptableObject
    {
        [SerializeField]
        private List<CandyRatioData> candyRatioDataContainer;
        /// <summary>
        /// Running sums of the ratios, one per entry in list order; for example, ratios 2, 3, 5
        /// give 2, 5, 10.
        /// </summary>
        private List<float> _accumulatedProbabilities;
        private float _totalProbability;

        public CandyType GetARandomCandyType()
        {
            if (_candyPool.Count == 0)
                FillThePool();
            
            // Ordering by a fresh random key and taking the first element picks one entry at
            // random. Remove then drops the first equal entry, which has the same type.
            var selectedCandy = _candyPool.OrderBy(c => Random.Range(0, 1000)).First();
            _candyPool.Remove(selectedCandy);
            return selectedCandy;
        }

        public void Init()
        {
            _candyPool.Clear();
            CalculateProbabilities();
        }
        
        private void FillThePool()
        {
            // Recomputes when the total is zero, which is its value before any calculation has
            // run.
            if (_totalProbability == 0)
            {
                CalculateProbabilities();
            }
            
            _candyPool.Clear();
            for (int i = 0; i < 1250; i++)
            {
                var randomValue = GetRandomValue();
                for (int j = 0; j < _accumulatedProbabilities.Count; j++)
                {
                    // The first running total at or above the draw wins; with totals 2, 5, 10, a
                    // draw of 4.2 picks the second entry.
                    if (randomValue <= _accumulatedProbabilities[j])
                    {
                        _candyPool.Add(candyRatioDataContainer[j].CandyType);
                        break;
                    }
                }
            }
            
            for (int i = 0; i < 7; i++)
            {
                _candyPool.Add(CandyType.candy5x);
            }
            for (int i = 0; i < 6; i++)
            {
                _candyPool.Add(CandyType.candy10x);
            }
            for (int i = 0; i < 5; i++)
            {
                _candyPool.Add(CandyType.candy20x);
            }
        }

        /// <summary>
        /// Returns a uniform float between 0 and the total of all ratios.
        /// </summary>
        private float GetRandomValue()
        {
            var random = 0f;
            for (int i = 0; i < 100; i++)
            {
                random += Random.Range(0, _totalProbability);
            }
            return Random.Range(0, _totalProbability);
        }

        private List<CandyType> _candyPool = new List<CandyType>();

        private void CalculateProbabilities()
        {
            _accumulatedProbabilities = new List<float>();
            _totalProbability = 0f;
            foreach (var candyRatioData in candyRatioDataContainer)
            {
                _totalProbability += candyRatioData.Ratio;
                _accumulatedProbabilities.Add(_totalProbability);
            }
        }

        /// <summary>
        /// Draws count types one after another; each draw removes from the pool and refills it when
        /// needed. A count of 0 or less gives an empty list.
        /// </summary>
        public List<CandyType> GetRandomCandyTypes(int count)
        {
            List<CandyType> candyTypes = new List<CandyType>();
            for (int i = 0; i < count; i++)
            {
                candyTypes.Add(GetARandomCandyType());
            }
            return candyTypes;
        }
    }
}
