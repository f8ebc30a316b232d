/*
 * Serializable entry pairing a tag with a prefab and a size.
 */
using UnityEngine;

namespace Managers
{
    [System.Serializable]
    public class Pool
    {
        public string tag;
        public GameObject prefab;
        public int size;
    }
}
