/*
 * A component that holds one private list of storage data and has no methods.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Computer.WebSite
{
    public class BidView : MonoBehaviour
    {
        private List<Storage.StorageData> _storageDatas;
    }
}
