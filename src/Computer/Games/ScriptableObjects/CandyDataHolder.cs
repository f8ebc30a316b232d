/*
 * An asset that holds settings for each candy type: a value, a sprite and three default values
 * banded by count. Each lookup scans the serialized list and takes the first entry whose type
 * matches. When no entry matches, GetCandyValue quietly returns 0. GetCandyValues and
 * GetDefaultValue log an error and return 0, with GetCandyValues also returning a null sprite.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Computer.Games.ScriptableObjects
{
    [CreateAssetMenu(fileName = "CandyDataHolder", menuName = "Games/CandyGame/CandyDataHolder", order = 0)]
    public class CandyDataHolder : ScriptableObject
    {
        [SerializeField]
        private List<CandyData> candyDataContainer;
        
        /// <summary>
        /// FirstOrDefault over a sequence of floats yields 0 when no entry has the type, so a
        /// missing type looks the same as a real zero value.
        /// </summary>
        public float GetCandyValue(CandyType candyType)
        {
            return (from candyData in candyDataContainer where candyData.CandyType == candyType select candyData.CandyValue).FirstOrDefault();
        }

        public (float, Sprite) GetCandyValues(CandyType candyType)
        {
            var candyData = candyDataContainer.Where(data => data.CandyType == candyType).FirstOrDefault();
            if (candyData != null)
            {
                return (candyData.CandyValue, candyData.CandySprite);
            }
            Debug.LogError("Could not find candy data for type: " + candyType);
            return (0, null);
        }

        /// <summary>
        /// Hands off to the matching entry's banded default; for example, count 9 returns that
        /// entry's _8_9DefaultValue.
        /// </summary>
        public float GetDefaultValue(CandyType candyType, int count)
        {
            var candyData = candyDataContainer.Where(data => data.CandyType == candyType).FirstOrDefault();
            if (candyData != null)
            {
                return candyData.GetDefaultValue(count);
            }
            Debug.LogError("Could not find candy data for type: " + candyType);
            return 0;
        }
    }

    [System.Serializable]
    public class CandyData
    {
        [SerializeField]
        private float candyValue;
        public float CandyValue => candyValue;
        
        [SerializeField]
        private CandyType candyType;
        public CandyType CandyType => candyType;
        
        [SerializeField]
        private Sprite candySprite;
        public Sprite CandySprite => candySprite;

        [SerializeField]
        private float _8_9DefaultValue;
        [SerializeField]
        private float _10_11DefaultValue;
        [SerializeField]
        private float _12_DefaultValue;

        /// <summary>
        /// Counts below 8 give 0, 8–9 give _8_9DefaultValue, 10–11 give _10_11DefaultValue, and 12
        /// or more give _12_DefaultValue. For example, count 11 fails count &lt; 10, passes count
        /// &lt; 12, and so returns _10_11DefaultValue.
        /// </summary>
        public float GetDefaultValue(int count)
        {
            float value = 0f;
            if (count < 8)
            {
                //no change
            }
            else if (count < 10)
            {
                value = _8_9DefaultValue;
            }
            else if (count < 12)
            {
                value = _10_11DefaultValue;
            }
            else
            {
                value = _12_DefaultValue;
            }
            
            return value;
        }
    }
}
