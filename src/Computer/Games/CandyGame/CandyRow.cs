/*
 * Manages one column of candy clusters: it records their layout positions, assigns random types to
 * empty slots and runs bulk moves for positioning, popping, bursting and clearing. Each cluster
 * reports back through CandyPopped, BombBurst, CandyPositioned or CandyCleared, and the row
 * notifies the controller only once every cluster has reached that state. A popped cluster moves
 * to the end of the list, and GetDefaultPosition looks positions up by current list index, so that
 * cluster takes the last recorded position.
 */
namespace Computer.Games.CandyGame
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Computer.Games.ScriptableObjects;
    using UnityEngine;
    using UnityEngine.UI;

    [System.Serializable]
    public class CandyRow
    {
        /// <summary>
        /// List order is also the key into _defaultCandyPositions.
        /// </summary>
        [SerializeField] private List<CandyCluster> _candyClusters;
        [SerializeField] private VerticalLayoutGroup verticalLayoutGroup;
        private CandyGameController _candyGameController;
        /// <summary>
        /// Filled once, in list order, by DisableVerticalLayoutGroup.
        /// </summary>
        private List<Vector3> _defaultCandyPositions = new();
        private WaitForSeconds _waitTime;

        /// <summary>
        /// The layout group must be on so that it arranges the clusters before their positions are
        /// recorded.
        /// </summary>
        public void Init(CandyGameController candyGameController)
        {
            this._candyGameController = candyGameController;
            this.verticalLayoutGroup.enabled = true;
        }

        /// <summary>
        /// Waits two frames so the layout has placed the clusters, then records each cluster's
        /// position only while the list is still short, so repeated calls add no duplicates.
        /// Disabling the layout then lets clusters move freely. It also creates the wait used by
        /// PositionCandiesRoutine.
        /// </summary>
        public IEnumerator DisableVerticalLayoutGroup()
        {
            yield return null; // Disable VertialLayoutGroup trick!
            yield return null; // Disable VertialLayoutGroup trick!
            this._waitTime = new WaitForSeconds(0.05f);
            foreach (var c in this._candyClusters)
            {
                var position = c.Init(this);
                if (this._defaultCandyPositions.Count != this._candyClusters.Count)
                {
                    this._defaultCandyPositions.Add(position);
                }
            }

            this.verticalLayoutGroup.enabled = false;
        }

        /// <summary>
        /// Only inactive clusters get new types. The types are sorted in enum order and assigned in
        /// list order.
        /// </summary>
        public void AssignRandomCandyTypes(CandyRatios candyRatios, CandyDataHolder candyDataHolder, float time)
        {
            var notActiveCandyClusters = this._candyClusters.Where(cluster => !cluster.Active).ToList();
            var randomCandyTypes = candyRatios.GetRandomCandyTypes(notActiveCandyClusters.Count).OrderBy(c => c).ToList();
            foreach (var candyCluster in notActiveCandyClusters)
            {
                var candyType = randomCandyTypes[0];
                randomCandyTypes.RemoveAt(0);
                var candyValues = candyDataHolder.GetCandyValues(candyType);
                candyCluster.ChangeType(candyType, candyValues.Item1, candyValues.Item2);
            }
        }

        public void StopAnimations()
        {
            foreach (var c in this._candyClusters)
            {
                c.StopAnimations();
            }
        }

        public void ResetAllClusters()
        {
            foreach (var c in this._candyClusters)
            {
                c.ResetCluster();
            }
        }

        public List<CandyType> GetCandyTypes()
        {
            var candyTypes = new List<CandyType>();
            foreach (var candyCluster in this._candyClusters)
            {
                candyTypes.Add(candyCluster.CandyType);
            }

            return candyTypes;
        }

        public void PositionCandies(float time, AnimationCurve animationCurve)
        {
            foreach (var c in this._candyClusters)
            {
                c.PositionCandy(time, animationCurve);
            }
        }

        /// <summary>
        /// Starts each cluster 0.05 s after the previous one.
        /// </summary>
        public IEnumerator PositionCandiesRoutine(float time, AnimationCurve animationCurve)
        {
            foreach (var c in this._candyClusters)
            {
                c.PositionCandy(time, animationCurve);
                yield return this._waitTime;
            }
        }

        public void PopCandies(CandyType candyType, float time)
        {
            // FindAll returns a new list, so CandyPopped reordering _candyClusters cannot disturb
            // this loop.
            foreach (var c in this._candyClusters.FindAll(x => x.CandyType == candyType))
            {
                c.PopCandy(time);
            }
        }

        public void BurstBombs()
        {
            foreach (var c in this._candyClusters.FindAll(x => x.CandyType == CandyType.candy5x || x.CandyType == CandyType.candy10x || x.CandyType == CandyType.candy20x || x.CandyType == CandyType.candy50x || x.CandyType == CandyType.candy100x))
            {
                c.BurstBomb();
            }
        }

        public void ClearCandies(float time)
        {
            foreach (var c in this._candyClusters)
            {
                c.ClearCandy(time);
            }
        }

        /// <summary>
        /// Moving the cluster to the end happens before the check, so the controller is notified
        /// only when every cluster has popped.
        /// </summary>
        public void CandyPopped(CandyCluster candyCluster)
        {
            this._candyClusters.Remove(candyCluster);
            this._candyClusters.Add(candyCluster);
            if (this.AllCandiesPopped())
            {
                this._candyGameController.CandiesPopped();
            }
        }

        public void BombBurst(CandyCluster candyCluster)
        {
            if (this.AllCandiesBurst())
            {
                this._candyGameController.BombsBurst();
            }
        }

        public void CandyPositioned()
        {
            if (this.AllCandiesPositioned())
            {
                this._candyGameController.CandiesPositioned();
            }
        }

        public void CandyCleared()
        {
            if (this.AllCandiesCleared())
            {
                this._candyGameController.CandiesCleared();
            }
        }

        public bool AllCandiesPositioned()
        {
            return this._candyClusters.TrueForAll(c => c.InPosition);
        }

        public bool AllCandiesPopped()
        {
            return this._candyClusters.TrueForAll(c => c.Popped);
        }

        public bool AllCandiesBurst()
        {
            return this._candyClusters.TrueForAll(c => c.Popped);
        }

        public bool AllCandiesCleared()
        {
            return this._candyClusters.TrueForAll(c => !c.Active);
        }

        /// <summary>
        /// Returns zero for a cluster not in this row. Example: with five clusters, one popped from
        /// index 1 moves to index 4 and gets the fifth recorded position.
        /// </summary>
        public Vector3 GetDefaultPosition(CandyCluster candyCluster)
        {
            if (!this._candyClusters.Contains(candyCluster))
            {
                return Vector3.zero;
            }

            var index = this._candyClusters.IndexOf(candyCluster);
            return this._defaultCandyPositions[index];
        }
    }
}
