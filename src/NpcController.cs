/*
 * Pooled pedestrian that walks from waypoint to waypoint and can be turned into a ragdoll. Init
 * restores the ragdoll bones to the pose captured in Awake, heads for the given waypoint and
 * starts a route search. Touching a WayPoint trigger starts the next search. CheckWays casts four
 * rays from the current waypoint, prefers a hit that lies in front of the NPC and sets it as the
 * new destination. A hit by a Car-tagged object with Speed above 10, or by a layer-6 rigidbody
 * moving faster than 4, frees the ragdoll, removes the NPC from NpcManager and returns it to the
 * pool after 5 s. isCrossing keeps route searches from overlapping, and isDied blocks further
 * triggers and early pooling.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

public class NpcController : MonoBehaviour
{
    [SerializeField] private NavMeshAgent agent;
    [SerializeField] private Animator animator;
    [SerializeField] private Rigidbody child;
    [SerializeField] private LayerMask layer;
    private bool isCrossing;
    public string _tag;
    /// <summary>
    /// Local bone positions and rotations, stored in the same order as rigidbodies, so Init can
    /// restore bone i from entry i.
    /// </summary>
    private List<Vector3> collidersPos = new List<Vector3>();
    private List<Vector3> collidersRots = new List<Vector3>();
    private Rigidbody[] rigidbodies;
    private Transform currentWayPoint;
    private new Collider collider;
    private Coroutine coroutine;
    private Transform startPos;
    private bool isDied;


    private void Awake()
    {
        rigidbodies = child.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody body in rigidbodies)
        {
            this.collidersPos.Add(body.transform.localPosition);
            this.collidersRots.Add(body.transform.localEulerAngles);
        }
        collider = GetComponent<Collider>();
    }

    /// <summary>
    /// Init relies on the poses captured in Awake. The collider stays off for the first 2 s, until
    /// FixCollider, so no trigger fires right after spawning, and each spawn gets a random yaw.
    /// </summary>
    public void Init(Transform pos, string tag)
    {
        isDied = false;
        agent.isStopped = false;
        collider.enabled = false;
        child.isKinematic = true;
        transform.eulerAngles = Vector3.up * Random.Range(0f, 360f);
        for (int i = rigidbodies.Count() - 1; i >= 0; i--)
        {
            rigidbodies[i].isKinematic = true;
            rigidbodies[i].transform.localPosition = collidersPos[i];
            rigidbodies[i].transform.localEulerAngles = collidersRots[i];
        }
        animator.enabled = true;

        agent.SetDestination(pos.position);
        currentWayPoint = pos;
        startPos = pos;
        _tag = tag;
        // isCrossing is set before the first search so WayPoint triggers are ignored until it
        // finishes.
        isCrossing = true;
        coroutine = StartCoroutine(CheckWays());
        Invoke("FixCollider", 2f);
    }

    public void FixCollider()
    {
        collider.enabled = true;
    }
    /// <summary>
    /// A ragdolled NPC already has SetPool scheduled, so it is not pooled a second time.
    /// </summary>
    public void Destroy()
    {
        if (isDied) return;
        agent.isStopped = true;
        SetPool();
    }
    public void SetPool()
    {
        // The object returns to the pool under the tag it was given in Init.
        ObjectPooler.instance.AddGameObjectInPool(_tag, gameObject);
    }

    private void OnTriggerEnter(Collider other)
    {
         // A ragdolled NPC already waits for its one return to the pool.
         if (isDied) return;

         if (other.CompareTag("WayPoint"))
         {
             if(isCrossing) return;
             
             isCrossing = true;
             coroutine = StartCoroutine(CheckWays());
         }

         // This check requires the Car-tagged collider to carry a car component.
         if (other.CompareTag("Car") && other.GetComponent<car>().Speed > 10)
         {
             isDied = true;
             agent.isStopped = true;
             child.isKinematic = false;
             foreach (Rigidbody rb in rigidbodies)
             {
                 rb.isKinematic = false;
             }
             animator.enabled = false;
             // Once removed from the list, NpcDestroyer no longer sees this NPC.
             NpcManager.Instance.npcs.Remove(gameObject);
             if(coroutine != null)
                StopCoroutine(coroutine);
             Invoke("SetPool", 5f);

         }
         else if (other.gameObject.layer == 6 && other.TryGetComponent(out Rigidbody body))
         {
             if (body.velocity.magnitude > 4f)
             {
                 isDied = true;
                 agent.isStopped = true;
                 child.isKinematic = false;
                 foreach (Rigidbody rb in rigidbodies)
                 {
                     rb.isKinematic = false;
                 }
                 animator.enabled = false;
                 NpcManager.Instance.npcs.Remove(gameObject);
                 if(coroutine != null)
                     StopCoroutine(coroutine);
                 Invoke("SetPool", 5f);
             }
         }
    }

    IEnumerator CheckWays()
    {
        // Each search starts after 0.5 s, including each retry.
        yield return new WaitForSeconds(0.5f);
        Transform chosenWaypoint = currentWayPoint;
        List<Transform> possibleWaypoints = new List<Transform>();

        // The rays are cast forward, right, left and back from the current waypoint, and a
        // direction that hits nothing adds no candidate.
        chosenWaypoint = RayCaster(currentWayPoint.forward);
        if(chosenWaypoint)
            possibleWaypoints.Add(chosenWaypoint);
        
        chosenWaypoint = RayCaster(currentWayPoint.right);
        if(chosenWaypoint)
            possibleWaypoints.Add(chosenWaypoint);  
        
        chosenWaypoint = RayCaster(currentWayPoint.right * -1);
        if(chosenWaypoint)
            possibleWaypoints.Add(chosenWaypoint);
        
        chosenWaypoint = RayCaster(currentWayPoint.forward * -1);
        if(chosenWaypoint)
            possibleWaypoints.Add(chosenWaypoint);

        // Sorting by random keys shuffles the candidates, so ties ahead are broken at random.
        possibleWaypoints = possibleWaypoints.OrderBy(s => Random.Range(0, 100)).ToList();

        foreach (Transform t in possibleWaypoints)
        {
            // A negative dot with the NPC's back direction means the target lies in its front
            // half. A point straight ahead gives a dot below zero and is accepted.
            if (Vector3.Dot(transform.TransformDirection(Vector3.back), t.position - transform.position) < 0)
            {
                chosenWaypoint = t;
                break;
            }
        }

        // If nothing lies ahead, chosenWaypoint still holds the last ray result, which may be the
        // current waypoint or nothing; a random candidate is picked then.
        if (possibleWaypoints.Count > 0 && (chosenWaypoint == null || currentWayPoint == chosenWaypoint))
        {
            currentWayPoint = possibleWaypoints[Random.Range(0, possibleWaypoints.Count)];
        }else if (chosenWaypoint != null)
        {
            currentWayPoint = chosenWaypoint;
        }
        else
        {
            // With no candidate at all, a new search is scheduled and isCrossing stays true, so
            // retries continue until a ray hits.
            coroutine = StartCoroutine(CheckWays());
            yield break;
        }
        agent.SetDestination(currentWayPoint.position);
        // Clearing isCrossing lets the next WayPoint trigger start a new search.
        isCrossing = false;
    }

    Transform RayCaster(Vector3 dir)
    {
        RaycastHit hit;

        // The ray has unlimited length and is filtered by the layer mask, and the method returns
        // whatever transform it hits first.
        if (Physics.Raycast(currentWayPoint.position, dir, out hit, Mathf.Infinity, layer))
        {
            return hit.transform;
        }
        
        return null;
    }
}
